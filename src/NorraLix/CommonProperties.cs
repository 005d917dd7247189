/*
 * Works out once, when the type is first used, the folder of the running assembly, the full paths
 * of two menu files in it, and two menu group names.
 */
using System.IO;
using System.Reflection;

namespace NorraLix
{
    public static class CommonProperties
    {
        public static readonly string ApplicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Paths are built by plain string concatenation with a backslash separator.
        /// </summary>
        public static readonly string ApplicationAlraRioMenuFullPath = ApplicationPath + @"\AlraRioMenu.cuix";
        public static readonly string ApplicationGbCSMenuFullPath = ApplicationPath + @"\GbCSMenu.cuix";
        public static readonly string ApplicationAlraRioMenuName = @"ALRARIO";
        public static readonly string ApplicationGbCSMenuName = @"GBCS";
    }
}
