/*
 * Talks to the host application's late-bound object model through Type.InvokeMember, using member
 * names from CommonInvokeMembers. GetMenuGroups reads the menu groups collection. HasToolbarMenu
 * scans that collection by name, and LoadMenuGroup loads a menu file into it. PathAddToSupportPath
 * reads the semicolon-separated support path from Preferences.Files and appends a folder when it
 * is not already listed.
 */
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Globalization;
using System.Reflection;

namespace NorraLix
{
    public class CommonReflectionMethods
    {
        public object GetMenuGroups()
        {
            return Application.AcadApplication.GetType().InvokeMember(
                            CommonInvokeMembers.AcadApplicationMenuGroups,
                            BindingFlags.GetProperty,
                            null,
                            Application.AcadApplication,
                            null,
                            CultureInfo.CurrentCulture);
        }

        public bool HasToolbarMenu(string menuName, object menuGroups)
        {
            var hasMenu = false;
            // Count comes back as a boxed object and is cast to int in the loop condition, which
            // is checked on every pass.
            var menuGroupsCount = Application.AcadApplication.GetType().InvokeMember(
                            CommonInvokeMembers.MenuGroupsCount,
                            BindingFlags.GetProperty,
                            null,
                            menuGroups,
                            null,
                            CultureInfo.CurrentCulture);
            for (var i = 0; i < (int)menuGroupsCount; i++)
            {
                // Item is called with the index i from 0 to Count minus one; with three groups,
                // indices 0, 1 and 2 are tried.
                var item = Application.AcadApplication.GetType().InvokeMember(
                            CommonInvokeMembers.MenuGroupsItem,
                            BindingFlags.InvokeMethod,
                            null,
                            menuGroups,
                            new object[] { i },
                            CultureInfo.CurrentCulture);
                var itemName = Application.AcadApplication.GetType().InvokeMember(
                            CommonInvokeMembers.MenuGroupsItemName,
                            BindingFlags.GetProperty,
                            null,
                            item,
                            null,
                            CultureInfo.CurrentCulture);

                // The string comparison is ordinal and case-sensitive, so a group named "alrario"
                // does not match "ALRARIO".
                if (itemName.ToString() != menuName) continue;
                hasMenu = true;
                break;
            }

            return hasMenu;
        }

        public void PathAddToSupportPath(string path)
        {
            var preferences = Application.AcadApplication.GetType().InvokeMember(
                            CommonInvokeMembers.Preferences,
                            BindingFlags.GetProperty,
                            null,
                            Application.AcadApplication,
                            null,
                            CultureInfo.CurrentCulture);
            var files = preferences.GetType().InvokeMember(
                            CommonInvokeMembers.PreferencesFiles,
                            BindingFlags.GetProperty,
                            null,
                            preferences,
                            null,
                            CultureInfo.CurrentCulture);
            var supportPath = files.GetType().InvokeMember(
                            CommonInvokeMembers.PreferencesSupportPath,
                            BindingFlags.GetProperty,
                            null,
                            files,
                            null,
                            CultureInfo.CurrentCulture);

            //check support path exists 
            var supportPathPaths = supportPath.ToString().Split(';');
            // The match is exact, so a listed folder that differs only in case or by a trailing
            // backslash counts as absent and is appended again.
            var pathExists = false;
            foreach (var itemPath in supportPathPaths)
            {
                if (itemPath != path) continue;
                pathExists = true;
                break;
            }
            //if yes return
            if (pathExists) return;

            //if not add to it
            supportPath += @";" + path;


            //set property
            preferences.GetType().InvokeMember(
                            CommonInvokeMembers.PreferencesSupportPath,
                            BindingFlags.SetProperty,
                            null,
                            files,
                            new[] { supportPath },
                            CultureInfo.CurrentCulture);
        }

        public void LoadMenuGroup(object menuGroup, string menuPath)
        {
            try
            {
                // Load receives the menu file path as its only argument; InitializeApp passes the
                // collection returned by GetMenuGroups as the target.
                menuGroup.GetType().InvokeMember(
                    CommonInvokeMembers.MenuGroupsMethodLoad,
                    BindingFlags.InvokeMethod,
                    null,
                    menuGroup,
                    new object[] { menuPath },
                    CultureInfo.CurrentCulture);
            }
            catch (Exception e)
            {
                // The exception is written to the console and then rethrown, so the caller still
                // sees the failure.
                Console.WriteLine(e);
                throw;
            }
        }
    }
}
