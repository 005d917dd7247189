// Stands in for the AutoCAD API (Autodesk.AutoCAD.Runtime): what an add-in implements and marks
// for the host that loads it.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Created by the host when it loads the add-in; Initialize runs once.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        Session = 2,
        NoHistory = 4
    }

    /// <summary>Marks a method that the host registers as a command under GlobalName.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal)
        {
        }

        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }
}
