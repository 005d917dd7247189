/*
 * Prepares the host for the app. It reads the host's menu groups through late-bound calls and adds
 * the app folder to the support path and the trusted paths. It loads the menu file only when no
 * group with the given name is loaded yet. If that file is missing, a warning box is shown and
 * loading stops, but the path changes already made stay in place.
 */
using System.IO;
using System.Windows.Forms;

namespace NorraLix
{
    public class CommonInitializer
    {
        private readonly CommonReflectionMethods _commonReflectionMethods;
        private readonly CommonVariablesMethods _commonVariablesMethods;

        public CommonInitializer()
        {
            _commonReflectionMethods = new CommonReflectionMethods();
            _commonVariablesMethods = new CommonVariablesMethods();
        }

        public void InitializeApp(string appMenuName, string appPath, string appFullPath)
        {
            var menuGroups = _commonReflectionMethods.GetMenuGroups();
            var hasToolbarMenu = _commonReflectionMethods.HasToolbarMenu(appMenuName, menuGroups);

            _commonReflectionMethods.PathAddToSupportPath(appPath);

            _commonVariablesMethods.SetTrustedPath(appPath);

            if (!hasToolbarMenu)
            {
                if (!File.Exists(appFullPath))
                {
                    MessageBox.Show(@"Please, notify Lorvarel about the problem" + appFullPath, appMenuName,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // The menu groups collection itself receives the Load call, with the full menu
                // file path.
                _commonReflectionMethods.LoadMenuGroup(menuGroups, appFullPath);
            }

        }
    }
}
