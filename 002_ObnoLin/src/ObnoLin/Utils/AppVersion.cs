using System.Reflection;

namespace ObnoLin.Utils
{

    public static class AppVersion
    {
        public static readonly string Version;
        public static readonly string VersionString;
        static AppVersion()
        {

            AssemblyName an = Assembly.GetExecutingAssembly().GetName();
            Version = $"v{an.Version.Major}." +
                               $"{an.Version.Minor}." +
                               $"{an.Version.Build}";


            VersionString = "Версия: " + Version;
        }
    }
}
