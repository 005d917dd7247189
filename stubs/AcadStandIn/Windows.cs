// Stands in for the AutoCAD API (Autodesk.AutoCAD.Windows): a drawing's window and the palette
// set, a window of its own that holds the add-in's control.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    public class Window
    {
        private static nint _lastHandle;

        internal Window()
        {
            Handle = ++_lastHandle;
        }

        public nint Handle { get; }
    }

    [Flags]
    public enum PaletteSetStyles
    {
        ShowPropertiesMenu = 1,
        ShowAutoHideButton = 2,
        ShowCloseButton = 4,
        Snappable = 8
    }

    public enum StateEventIndex
    {
        Show,
        Hide
    }

    public class PaletteSetStateEventArgs : EventArgs
    {
        internal PaletteSetStateEventArgs(StateEventIndex newState)
        {
            NewState = newState;
        }

        public StateEventIndex NewState { get; }
    }

    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    public class PaletteSet
    {
        private readonly Form _window;

        public PaletteSet(string name, Guid toolId)
        {
            _window = new Form { Text = name, ShowInTaskbar = false, FormBorderStyle = FormBorderStyle.SizableToolWindow, Size = new Size(340, 560) };
            // Closing a palette set hides it, as the close button does in AutoCAD.
            _window.FormClosing += (sender, e) =>
            {
                if (e.CloseReason != CloseReason.UserClosing)
                    return;
                e.Cancel = true;
                Visible = false;
            };
        }

        /// <summary>
        /// The value is only stored and nothing reads it; AutoCAD applies these styles to the
        /// palette set's title bar and buttons.
        /// </summary>
        public PaletteSetStyles Style { get; set; }
        public bool IsDisposed => _window.IsDisposed;

        public string Name
        {
            get => _window.Text;
            set => _window.Text = value;
        }

        public Size MinimumSize
        {
            get => _window.MinimumSize;
            set => _window.MinimumSize = value;
        }

        /// <summary>A change raises StateChanged with Show or Hide.</summary>
        public bool Visible
        {
            get => _window.Visible;
            set
            {
                if (value == _window.Visible)
                    return;
                _window.Visible = value;
                Console.WriteLine($"palette set {Name} {(value ? "shown" : "hidden")}");
                StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
            }
        }

        public event PaletteSetStateEventHandler StateChanged;

        /// <summary>
        /// The name is ignored and each control fills the one window; AutoCAD's PaletteSet puts
        /// each added control on a palette of its own, titled with that name.
        /// </summary>
        public void Add(string name, Control control)
        {
            control.Dock = DockStyle.Fill;
            _window.Controls.Add(control);
        }
    }
}
