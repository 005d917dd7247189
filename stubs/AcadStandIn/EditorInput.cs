// Stands in for the AutoCAD API (Autodesk.AutoCAD.EditorInput): the command line's prompts, the
// implied selection and the view. Picks are read as handles from the command input.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        Cancel,
        Error
    }

    public class PromptSelectionOptions
    {
        public bool AllowDuplicates { get; set; }
        public bool SingleOnly { get; set; }
        public string MessageForAdding { get; set; }
    }

    public class SelectionFilter
    {
        private readonly TypedValue[] _values;

        public SelectionFilter(TypedValue[] value)
        {
            _values = value;
        }

        /// <summary>Only the entity type (DxfCode.Start) is filtered, without regard to case.</summary>
        internal bool Accepts(Entity entity)
        {
            // A Start value must equal the DXF name in full here; AutoCAD's filter also accepts
            // wildcards and comma-separated lists such as "LINE,LWPOLYLINE".
            return _values.Where(v => v.TypeCode == (int)DxfCode.Start)
                .All(v => string.Equals(entity.DxfName, v.Value as string, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class SelectionSet
    {
        private readonly ObjectId[] _ids;

        internal SelectionSet(ObjectId[] ids)
        {
            _ids = ids;
        }

        public ObjectId[] GetObjectIds() => (ObjectId[])_ids.Clone();
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class Editor
    {
        private ViewTableRecord _view = new ViewTableRecord { CenterPoint = new Point2d(0, 0), Width = 100, Height = 100 };

        internal Editor(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        public void WriteMessage(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// The body is empty in this stub; AutoCAD's Editor.UpdateScreen redraws the drawing
        /// window.
        /// </summary>
        public void UpdateScreen()
        {
        }

        /// <summary>
        /// Prints the prompt and reads the picked handles from the next input line; an empty line
        /// cancels. Entities that the filter refuses are not picked.
        /// </summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            Console.WriteLine(string.IsNullOrEmpty(options.MessageForAdding) ? "Select objects:" : options.MessageForAdding);
            var line = CommandInput.ReadLine();
            if (string.IsNullOrWhiteSpace(line))
            {
                Console.WriteLine("*Cancel*");
                // An empty line returns Cancel here; in AutoCAD, Esc gives Cancel, while Enter
                // with nothing picked gives Error.
                return new PromptSelectionResult(PromptStatus.Cancel, null);
            }

            var database = Document.Database;
            var picked = new List<ObjectId>();
            foreach (var token in line.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                long handle;
                if (!long.TryParse(token, System.Globalization.NumberStyles.HexNumber, null, out handle))
                    continue;
                var id = database.GetObjectId(false, new Handle(handle), 0);
                if (id.IsNull || !(database.GetObject(id) is Entity entity) || !filter.Accepts(entity))
                    continue;
                if (!options.AllowDuplicates && picked.Contains(id))
                    continue;
                picked.Add(id);
                if (options.SingleOnly)
                    break;
            }

            Console.WriteLine($"{picked.Count} found");
            return picked.Count == 0
                ? new PromptSelectionResult(PromptStatus.Error, null)
                : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(picked.ToArray()));
        }

        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            Console.WriteLine("selected: " + string.Join(" ", selectedObjects.Select(id => id.ToString())));
            Document.OnImpliedSelectionChanged();
        }

        public ViewTableRecord GetCurrentView()
        {
            return new ViewTableRecord { CenterPoint = _view.CenterPoint, Width = _view.Width, Height = _view.Height };
        }

        public void SetCurrentView(ViewTableRecord value)
        {
            _view = new ViewTableRecord { CenterPoint = value.CenterPoint, Width = value.Width, Height = value.Height };
            Console.WriteLine($"view: center {_view.CenterPoint} width {_view.Width} height {_view.Height}");
            Document.OnViewChanged();
        }
    }
}
