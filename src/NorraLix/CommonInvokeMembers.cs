/*
 * Names the host properties and methods that are reached by string through reflection on the
 * late-bound application object. Each name sits in a private field and is exposed by a read-only
 * property. Callers pass these names to InvokeMember instead of typing member names inline.
 */
namespace NorraLix
{
    public static class CommonInvokeMembers
    {
        private static readonly string PathField = @"Path";
        private static readonly string PreferencesProperty = @"Preferences";
        private static readonly string PreferencesSupportPathProperty = @"SupportPath";
        /// <summary>
        /// Files sits between Preferences and SupportPath in the property chain: Preferences, then
        /// Files, then SupportPath.
        /// </summary>
        private static readonly string PreferencesFilesProperty = @"Files";
        private static readonly string AcadApplicationMenuGroupsProperty = @"MenuGroups";
        private static readonly string MenuGroupsCountProperty = @"Count";
        /// <summary>
        /// Item is invoked as a method with an integer index, not read as a property.
        /// </summary>
        private static readonly string MenuGroupsItemMethod = @"Item";
        private static readonly string MenuGroupsItemNameProperty = @"Name";
        private static readonly string MenuGroupsLoadMethod = @"Load";

        public static string Path => PathField;
        public static string Preferences => PreferencesProperty;
        public static string PreferencesSupportPath => PreferencesSupportPathProperty;
        public static string PreferencesFiles => PreferencesFilesProperty;
        public static string AcadApplicationMenuGroups => AcadApplicationMenuGroupsProperty;
        public static string MenuGroupsCount => MenuGroupsCountProperty;
        public static string MenuGroupsItem => MenuGroupsItemMethod;
        public static string MenuGroupsItemName => MenuGroupsItemNameProperty;
        public static string MenuGroupsMethodLoad => MenuGroupsLoadMethod;
    }
}
