/*
 * Holds the names of two AutoCAD system variables as string constants.
 */
using Autodesk.AutoCAD.ApplicationServices;

namespace NorraLix
{
    public static class CommonVariables
    {
        public const string Trustedpaths = "TRUSTEDPATHS";
        public const string ErrNo = "ERRNO";
    }
}
