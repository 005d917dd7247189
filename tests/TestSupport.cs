/*
 * Gives the tests one STA thread running a Windows Forms message loop. The first time a host or
 * the invoker is asked for, a drawing is opened on that thread and each add-in is loaded by its
 * own AcadHost.Host. Run and Run<T> send work to the thread through a hidden control's Invoke, and
 * Click, Command, Pline and ModelSpace build on them. A 50 ms timer on the same thread presses the
 * button named by the first queued answer in an open modal form, so a click that opens a dialog
 * can return.
 */
extern alias alra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Contours.Tests
{
    /// <summary>
    /// One UI thread with a message loop, as in the host: a drawing is open and each add-in is
    /// loaded once, by its own host. Modal dialogs are answered by Answer.
    /// </summary>
    public static class Acad
    {
        /// <summary>
        /// Makes sure Start runs once even when two threads ask for a host at the same moment.
        /// </summary>
        private static readonly object Gate = new object();
        private static readonly Queue<string> Answers = new Queue<string>();
        /// <summary>
        /// Set on the UI thread once its handle exists; null until the first Started call.
        /// </summary>
        private static Control _invoker;
        /// <summary>
        /// The time a modal dialog with no queued answer was first seen; null while no modal form
        /// is open.
        /// </summary>
        private static DateTime? _unexpectedSince;
        private static AcadHost.Host _obnoLinHost;
        private static AcadHost.Host _alraRioHost;

        public static AcadHost.Host ObnoLinHost => Started(() => _obnoLinHost);
        public static AcadHost.Host AlraRioHost => Started(() => _alraRioHost);

        private static T Started<T>(Func<T> value)
        {
            lock (Gate)
            {
                // Start blocks until the drawing is open and both add-ins are loaded, so value()
                // always sees the hosts set.
                if (_invoker == null)
                    Start();
            }

            return value();
        }

        private static void Start()
        {
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                var invoker = new Control();
                // CreateControl makes the handle on this thread, so every action passed to Invoke
                // runs here.
                invoker.CreateControl();
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                // The timer also ticks inside the nested loop of a modal dialog, which is how
                // dialogs opened during an invoked call get answered.
                timer.Tick += (sender, e) => ClickAnswer();
                timer.Start();
                _invoker = invoker;
                ready.Set();
                System.Windows.Forms.Application.Run();
            }) { IsBackground = true };
            // Windows Forms needs a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            _invoker.Invoke((Action)(() =>
            {
                // A drawing is opened from the acad.dwt template before either add-in loads.
                Application.DocumentManager.Add("acad.dwt");
                _obnoLinHost = new AcadHost.Host();
                _obnoLinHost.Load(typeof(global::ObnoLin.GbStart).Assembly.Location);
                _alraRioHost = new AcadHost.Host();
                _alraRioHost.Load(typeof(alra::AlraRio2.AlraRio).Assembly.Location);
            }));
        }

        /// <summary>
        /// Invoke blocks the test's thread until the action finishes on the UI thread and rethrows
        /// any exception it raised.
        /// </summary>
        public static void Run(Action action) => Started(() => _invoker).Invoke(action);

        public static T Run<T>(Func<T> func) => (T)Started(() => _invoker).Invoke(func);

        /// <summary>Calls a handler of the control, as its button or menu item does.</summary>
        public static void Click(object control, string handler, EventArgs e = null)
        {
            // Handlers are looked up by name among public and non-public instance methods and
            // called with a null sender and empty args when none are given.
            Run(() => control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(control, new object[] { null, e ?? EventArgs.Empty }));
        }

        public static T Field<T>(object owner, string name)
        {
            return Field<T>(owner, owner.GetType(), name);
        }

        public static T Field<T>(object owner, Type type, string name)
        {
            // Instance and static fields both match; a static field is read with a null owner.
            return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        /// <summary>The next modal dialog that opens is answered with this button.</summary>
        public static void Answer(string button)
        {
            // Locked because the timer reads the queue on the UI thread while tests add to it from
            // their own thread.
            lock (Answers)
                Answers.Enqueue(button);
        }

        /// <summary>Runs the typed lines through the host, each picking line answering a prompt.</summary>
        public static void Command(AcadHost.Host host, params string[] lines)
        {
            Run(() =>
            {
                foreach (var line in lines)
                    CommandInput.Type(line);
                host.RunPending();
            });
        }

        public static Handle Pline(string args)
        {
            return Run(() =>
            {
                var before = ModelSpace().ToList();
                ObnoLinHost.Run("PLINE " + args);
                // Single throws unless exactly one entity remains once those present before are
                // removed.
                return ModelSpace().Except(before).Single().Handle;
            });
        }

        public static List<Polyline> ModelSpace()
        {
            var database = Application.DocumentManager.MdiActiveDocument.Database;
            using (var trans = database.TransactionManager.StartTransaction())
            {
                var blockTable = (BlockTable)trans.GetObject(database.BlockTableId, OpenMode.ForRead);
                var modelSpace = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                // Each entity is cast to Polyline, so any other entity type in model space makes
                // this throw.
                return modelSpace.Select(id => (Polyline)trans.GetObject(id, OpenMode.ForRead)).ToList();
            }
        }

        private static void ClickAnswer()
        {
            var dialogs = System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray();
            string answer = null;
            lock (Answers)
            {
                if (Answers.Count > 0)
                    answer = Answers.Peek();
            }

            if (answer == null)
            {
                // A dialog that no test expects is closed after a while, so that the test fails
                // instead of waiting for ever.
                _unexpectedSince = dialogs.Length == 0 ? (DateTime?)null : _unexpectedSince ?? DateTime.Now;
                if (_unexpectedSince == null || DateTime.Now - _unexpectedSince < TimeSpan.FromSeconds(5))
                    return;
                // Prints the dialog's title and its string fields, to show what it said.
                Console.WriteLine("unexpected dialog: " + dialogs[0].Text + ": " + string.Join(" ", dialogs[0].GetType()
                    .GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(dialogs[0]))));
                dialogs[0].Close();
                _unexpectedSince = null;
                return;
            }

            foreach (var form in dialogs)
            {
                // Button texts are compared with '&' removed, so "&Yes" matches Yes; a form
                // without such a button is skipped and the answer stays queued.
                var button = All(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == answer);
                if (button == null)
                    continue;
                lock (Answers)
                    Answers.Dequeue();
                button.PerformClick();
                return;
            }
        }

        private static IEnumerable<Control> All(Control control)
        {
            // Every descendant control, each parent before its children.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }
    }

    public static class Shapes
    {
        /// <summary>The vertices as "x,y x,y ...".</summary>
        public static string Points(Polyline polyline)
        {
            // Vertex i lies at parameter i, so the vertices are read in order; a closed polyline's
            // first point is not repeated.
            return string.Join(" ", Enumerable.Range(0, polyline.NumberOfVertices)
                .Select(i => polyline.GetPointAtParameter(i)).Select(p => $"{p.X},{p.Y}"));
        }
    }
}
