// Stands in for AutoCAD, the host program: it opens a drawing, loads one add-in, calls its
// Initialize, registers its [CommandMethod] commands and runs the commands typed on standard
// input, one a line, on its UI thread while the WinForms message loop runs. Its own commands are
// PLINE, LIST, NEW, CLOSE and QUIT. What AutoCAD would show on screen is written out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AcadHost
{
    public class Host
    {
        /// <summary>
        /// One instance of a command's class serves every drawing here, and the add-in's
        /// IExtensionApplication object is reused for its own commands. AutoCAD instead makes a new
        /// instance of the class for each document.
        /// </summary>
        private readonly Dictionary<string, MethodInfo> _commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public IExtensionApplication ExtensionApplication { get; private set; }

        /// <summary>Loads the add-in, runs its Initialize and registers its commands.</summary>
        public void Load(string path)
        {
            var assembly = Assembly.LoadFrom(path);
            var types = assembly.GetTypes();
            var extensionType = types.FirstOrDefault(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract);
            if (extensionType != null)
            {
                ExtensionApplication = (IExtensionApplication)Activator.CreateInstance(extensionType);
                _instances[extensionType] = ExtensionApplication;
                ExtensionApplication.Initialize();
            }

            foreach (var method in types.SelectMany(t => t.GetMethods()))
            foreach (var attribute in method.GetCustomAttributes<CommandMethodAttribute>())
                _commands[attribute.GlobalName] = method;
            Console.WriteLine($"loaded {assembly.GetName().Name}: {string.Join(" ", _commands.Keys)}");
        }

        /// <summary>Runs one command line; false after QUIT.</summary>
        public bool Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            // The prefixes _, ' and . are dropped and have no effect here. In AutoCAD they pick
            // the global name, transparent use or the built-in command.
            var name = words[0].TrimStart('_', '\'', '.').ToUpperInvariant();
            Console.WriteLine("Command: " + line.Trim());
            try
            {
                switch (name)
                {
                    case "QUIT":
                        return false;
                    // Points, CLOSE and COLOR r,g,b come on the same line here, whereas AutoCAD's
                    // PLINE prompts for its points one after another.
                    case "PLINE":
                        Console.WriteLine("handle " + Pline(words.Skip(1).ToArray()));
                        break;
                    case "LIST":
                        List();
                        break;
                    case "NEW":
                        Application.DocumentManager.Add("acad.dwt");
                        break;
                    // Closes without asking to save, where AutoCAD's CLOSE asks about unsaved
                    // changes.
                    case "CLOSE":
                        Application.DocumentManager.MdiActiveDocument?.CloseAndDiscard();
                        break;
                    default:
                        if (!_commands.TryGetValue(name, out var method))
                        {
                            Console.WriteLine($"Unknown command \"{name}\".");
                            break;
                        }

                        object instance = null;
                        if (!method.IsStatic && !_instances.TryGetValue(method.DeclaringType, out instance))
                            _instances[method.DeclaringType] = instance = Activator.CreateInstance(method.DeclaringType);
                        method.Invoke(instance, null);
                        break;
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine("; error: " + (e.InnerException ?? e).Message);
            }

            return true;
        }

        /// <summary>Runs what is waiting in the command input; false after QUIT.</summary>
        public bool RunPending()
        {
            while (CommandInput.TryTake(out var line))
                if (!Run(line))
                    return false;
            return true;
        }

        /// <summary>PLINE x,y x,y ... [CLOSE] [COLOR r,g,b]: appends a polyline to model space.</summary>
        private static Handle Pline(string[] args)
        {
            var polyline = new Polyline();
            polyline.SetDatabaseDefaults();
            for (var i = 0; i < args.Length; i++)
            {
                var word = args[i].ToUpperInvariant();
                if (word == "CLOSE")
                {
                    polyline.Closed = true;
                    continue;
                }

                if (word == "COLOR")
                {
                    var rgb = args[++i].Split(',').Select(int.Parse).ToArray();
                    polyline.Color = Color.FromColor(System.Drawing.Color.FromArgb(rgb[0], rgb[1], rgb[2]));
                    continue;
                }

                var xy = args[i].Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                polyline.AddVertexAt(polyline.NumberOfVertices, new Point2d(xy[0], xy[1]), 0, 0, 0);
            }

            var database = Application.DocumentManager.MdiActiveDocument.Database;
            using (var trans = database.TransactionManager.StartTransaction())
            {
                var blockTable = (BlockTable)trans.GetObject(database.BlockTableId, OpenMode.ForRead);
                var modelSpace = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                modelSpace.AppendEntity(polyline);
                trans.AddNewlyCreatedDBObject(polyline, true);
                trans.Commit();
            }

            return polyline.Handle;
        }

        private static void List()
        {
            var database = Application.DocumentManager.MdiActiveDocument.Database;
            using (var trans = database.TransactionManager.StartTransaction())
            {
                var blockTable = (BlockTable)trans.GetObject(database.BlockTableId, OpenMode.ForRead);
                foreach (var id in (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                    Console.WriteLine(trans.GetObject(id, OpenMode.ForRead));
                trans.Commit();
            }
        }

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: AcadHost.exe ADD-IN.dll");
                return 2;
            }

            System.Windows.Forms.Application.EnableVisualStyles();
            Application.DocumentManager.Add("acad.dwt");
            var host = new Host();
            host.Load(args[0]);

            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    CommandInput.Type(line);
                CommandInput.EndOfInput();
            }) { IsBackground = true }.Start();

            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                if (host.RunPending() && !CommandInput.Ended)
                    timer.Start();
                else
                    System.Windows.Forms.Application.Exit();
            };
            timer.Start();
            System.Windows.Forms.Application.Run();
            return 0;
        }
    }
}
