/*
 * Adds a folder to the system variable named by CommonVariables.Trustedpaths, but only when the
 * host version passes two checks and the folder is not already listed.
 */
using Autodesk.AutoCAD.ApplicationServices;
using static Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace NorraLix
{
    public class CommonVariablesMethods
    {
        public void SetTrustedPath(string path)
        {
            if (Version.Major < 19) return;

            // Major plus minor must reach 20, e.g. version 19.1 passes while 19.0 returns.
            if (Version.Major + Version.Minor < 20)
                return;

            var pathsString = GetSystemVariable(CommonVariables.Trustedpaths).ToString();
            var paths = pathsString.Split(';');
            var hasPath = false;
            foreach (var item in paths)
            {
                if (item != path) continue;
                hasPath = true;
                break;
            }

            if (hasPath) return;
            // An empty variable splits into one empty entry, so the folder becomes the whole value
            // without a leading semicolon.
            var pathsValue = string.IsNullOrEmpty(paths[0]) ? path : string.Join(@";", paths) + @";" + path;
            SetSystemVariable(CommonVariables.Trustedpaths, pathsValue);
        }
    }
}
