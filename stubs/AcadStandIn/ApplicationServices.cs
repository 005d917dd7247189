// Stands in for the AutoCAD API (Autodesk.AutoCAD.ApplicationServices and .Core): the application,
// its drawings and system variables, and the command input that AutoCAD keeps for itself.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Interop;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;

        /// <summary>The automation object, reached by late binding.</summary>
        public static object AcadApplication { get; } = new AcadApplication();

        public static void ShowModelessDialog(Form formToShow)
        {
            formToShow.Show();
        }
    }

    public class Document
    {
        internal Document(string name)
        {
            Name = name;
            Database = new Database();
            Editor = new Editor(this);
            Window = new Windows.Window();
        }

        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public Windows.Window Window { get; }

        public event EventHandler ViewChanged;
        public event EventHandler ImpliedSelectionChanged;

        /// <summary>The text goes into the command input ahead of what is typed: an ESC cancels what
        /// was sent before it, and what follows runs as if typed, a space or a line break ending it.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            CommandInput.Send(command);
        }

        public void CloseAndDiscard()
        {
            Core.Application.DocumentManager.Close(this);
        }

        internal void OnViewChanged() => ViewChanged?.Invoke(this, EventArgs.Empty);
        internal void OnImpliedSelectionChanged() => ImpliedSelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    public class DocumentDestroyedEventArgs : EventArgs
    {
        internal DocumentDestroyedEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);

    public class DocumentCollection
    {
        private readonly List<Document> _documents = new List<Document>();

        public Document MdiActiveDocument { get; private set; }
        public Document CurrentDocument => MdiActiveDocument;
        public int Count => _documents.Count;

        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentDestroyedEventHandler DocumentDestroyed;

        /// <summary>Opens a new drawing and makes it the active one.</summary>
        public Document Add(string templateFileName)
        {
            var document = new Document($"Drawing{_documents.Count + 1}.dwg");
            _documents.Add(document);
            Activate(document);
            return document;
        }

        /// <summary>DocumentDestroyed comes while the drawing still counts; then another one, or
        /// none, is activated.</summary>
        internal void Close(Document document)
        {
            DocumentDestroyed?.Invoke(this, new DocumentDestroyedEventArgs(document.Name));
            _documents.Remove(document);
            Console.WriteLine($"closed {document.Name}");
            Activate(_documents.LastOrDefault());
        }

        private void Activate(Document document)
        {
            MdiActiveDocument = document;
            Console.WriteLine(document == null ? "no drawing open" : $"active drawing: {document.Name}");
            DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(document));
        }
    }

    /// <summary>
    /// The stand-in's own command input: what the host reads from its user, and what
    /// SendStringToExecute sends, which comes first. Prompts read from it too.
    /// </summary>
    public static class CommandInput
    {
        private static readonly Queue<string> Sent = new Queue<string>();
        private static readonly BlockingCollection<string> Typed = new BlockingCollection<string>();

        public static void Type(string line) => Typed.Add(line);

        public static void EndOfInput() => Typed.CompleteAdding();

        /// <summary>Nothing is left and nothing more will come.</summary>
        public static bool Ended => Sent.Count == 0 && Typed.IsCompleted;

        internal static void Send(string text)
        {
            var escape = text.LastIndexOf((char)27);
            if (escape >= 0)
            {
                Sent.Clear();
                text = text.Substring(escape + 1);
            }

            foreach (var item in text.Split(new[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                Sent.Enqueue(item);
        }

        /// <summary>The next line if one is there, without waiting.</summary>
        public static bool TryTake(out string line)
        {
            if (Sent.Count > 0)
            {
                line = Sent.Dequeue();
                return true;
            }

            return Typed.TryTake(out line);
        }

        /// <summary>Waits for the next line while the windows go on; null at the end of input.</summary>
        public static string ReadLine()
        {
            string line;
            while (!TryTake(out line))
            {
                if (Ended)
                    return null;
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }

            return line;
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly Dictionary<string, object> SystemVariables = new Dictionary<string, object>
        {
            ["TILEMODE"] = (short)1,
            ["TRUSTEDPATHS"] = string.Empty,
            ["ERRNO"] = (short)0
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static Version Version { get; } = new Version(24, 2);

        public static object GetSystemVariable(string name)
        {
            if (!SystemVariables.TryGetValue(name.ToUpperInvariant(), out var value))
                throw new ArgumentException("eInvalidInput: " + name);
            return value;
        }

        public static void SetSystemVariable(string name, object value)
        {
            GetSystemVariable(name);
            SystemVariables[name.ToUpperInvariant()] = value;
            Console.WriteLine($"{name.ToUpperInvariant()} = {value}");
        }
    }
}
