/*
 * Reads the executing assembly's version once, in the static constructor, and exposes it as a
 * short tag and a display label.
 */
using System.Reflection;

namespace ObnoLin.Utils
{

    public static class AppVersion
    {
        public static readonly string Version;
        public static readonly string VersionString;
        static AppVersion()
        {

            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
            Version = $"v{assemblyName.Version.Major}." +
                               $"{assemblyName.Version.Minor}." +
                               $"{assemblyName.Version.Build}";


            VersionString = "Версия: " + Version;
        }
    }
}
