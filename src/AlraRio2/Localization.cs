using System.Globalization;
using System.Threading;

namespace AlraRio2
{
    /// <summary>
    /// Culture set-up of the dialog and the texts of the request that depend on it.
    /// </summary>
    internal static class Localization
    {
        /// <summary>
        /// The request's version field, in the same "&lt;TAG: value" form as the fields after it.
        /// </summary>
        internal const string VersionField = "<VERSION: {0}";

        /// <summary>
        /// A neutral culture (language without region) cannot format numbers and dates, so the
        /// thread gets the specific culture that the neutral one stands for.
        /// </summary>
        internal static void SetCultureSpecificFromHints()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            if (culture.IsNeutralCulture)
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(culture.Name);
        }
    }
}
