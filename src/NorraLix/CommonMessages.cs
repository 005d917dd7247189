/*
 * Holds fixed product names used as captions; CommonTools passes the first one as a message box
 * title.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace NorraLix
{
    public static class CommonMessages
    {
        public static string Lorvarel => "Lorvarel";
        public static string LorvarelContours => "LorvaRel Contours";
    }
}
