// Stands in for the AutoCAD API (Autodesk.AutoCAD.Interop): the automation objects behind
// Application.AcadApplication. Like COM objects they answer a member by name through any of
// their types: each member is declared once on AcadObject and answered by the object that has it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.AutoCAD.Interop
{
    public abstract class AcadObject
    {
        public virtual object MenuGroups => throw new MissingMemberException(GetType().Name, nameof(MenuGroups));
        public virtual object Preferences => throw new MissingMemberException(GetType().Name, nameof(Preferences));
        public virtual object Files => throw new MissingMemberException(GetType().Name, nameof(Files));
        public virtual int Count => throw new MissingMemberException(GetType().Name, nameof(Count));
        public virtual string Name => throw new MissingMemberException(GetType().Name, nameof(Name));

        public virtual string SupportPath
        {
            get => throw new MissingMemberException(GetType().Name, nameof(SupportPath));
            set => throw new MissingMemberException(GetType().Name, nameof(SupportPath));
        }

        public virtual object Item(object index) => throw new MissingMemberException(GetType().Name, nameof(Item));
        public virtual object Load(string menuFileName) => throw new MissingMemberException(GetType().Name, nameof(Load));
    }

    public class AcadApplication : AcadObject
    {
        private readonly AcadMenuGroups _menuGroups = new AcadMenuGroups();
        private readonly AcadPreferences _preferences = new AcadPreferences();

        public override object MenuGroups => _menuGroups;
        public override object Preferences => _preferences;
    }

    public class AcadPreferences : AcadObject
    {
        private readonly AcadPreferencesFiles _files = new AcadPreferencesFiles();

        public override object Files => _files;
    }

    public class AcadPreferencesFiles : AcadObject
    {
        private string _supportPath = Path.Combine(Path.GetDirectoryName(typeof(AcadPreferencesFiles).Assembly.Location), "Support");

        public override string SupportPath
        {
            get => _supportPath;
            set
            {
                _supportPath = value;
                Console.WriteLine("support path: " + value);
            }
        }
    }

    public class AcadMenuGroups : AcadObject
    {
        private readonly List<AcadMenuGroup> _groups = new List<AcadMenuGroup>();

        public override int Count => _groups.Count;

        /// <summary>
        /// Only a number works here, since Convert.ToInt32 fails on a group's name; AutoCAD's Item
        /// also accepts the name.
        /// </summary>
        public override object Item(object index) => _groups[Convert.ToInt32(index)];

        /// <summary>Loads a menu file; the group takes the name that the file gives its MenuGroup.</summary>
        public override object Load(string menuFileName)
        {
            // The file is read as plain XML text; AutoCAD's .cuix menu files are zip packages, and
            // its Load also takes a base-menu argument that this stub leaves out.
            var name = XDocument.Parse(File.ReadAllText(menuFileName)).Descendants("MenuGroup").First().Attribute("Name").Value;
            var group = new AcadMenuGroup(name);
            _groups.Add(group);
            Console.WriteLine($"menu group {name} loaded from {menuFileName}");
            return group;
        }
    }

    public class AcadMenuGroup : AcadObject
    {
        private readonly string _name;

        internal AcadMenuGroup(string name)
        {
            _name = name;
        }

        public override string Name => _name;
    }
}
