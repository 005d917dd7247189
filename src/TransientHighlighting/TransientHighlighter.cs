using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Windows;
using ObnoLin.Extensions;
using NorraLix;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

namespace TransientHighlighting
{
    /// <summary>
    /// Draws GbStart.ExternalPlines as transient highlights in the active document window and later
    /// erases them. Each window handle maps to the list that was drawn in it, so ClearTransients
    /// erases only the active window's entry and leaves other windows untouched. Both methods work
    /// on MdiActiveDocument.
    /// </summary>
    internal class TransientHighlighter
    {
        /// <summary>
        /// The stored value is the ExternalPlines list itself, not a copy, so later changes to that
        /// list change what is erased.
        /// </summary>
        public static Dictionary<nint, List<Polyline>> highlightsByWindow = new Dictionary<nint, List<Polyline>>();

        public static void ClearTransients(bool updateScreen = false)
        {
            if (highlightsByWindow.Count == 0)
            {
                return;
            }

            Document doc = Application.DocumentManager.MdiActiveDocument;
           
            // With no active document the key becomes 0, which normally matches no entry, so the
            // method returns.
            if (!highlightsByWindow.ContainsKey(doc?.Window?.Handle ?? 0))
            {
                return;
            }
            
            foreach (Polyline polyline in highlightsByWindow[doc.Window.Handle])
            {
                TransientManager.CurrentTransientManager.EraseTransient(polyline, new IntegerCollection());
            }
            
            // The entry is removed after erasing, so a second call for the same window does
            // nothing.
            highlightsByWindow.Remove(doc.Window.Handle);
            // The screen is repainted only when asked, so callers can batch clears.
            if (!updateScreen)
            {
                return;
            }

            Application.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
        }
        /// <summary>
        /// Показ внешних полилиний во временной графике текущего окна
        /// </summary>
        /// <param name="zoom"></param>
        public static void ShowTransients(bool zoom = false)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            if (zoom)
            {
                // When zoom is true, ExternalPlines must not be empty, since Aggregate throws on
                // an empty sequence; the extents are merged into one box covering all the
                // polylines.
                ed.Zoom(ObnoLin.GbStart.ExternalPlines.Select(s => s.GeometricExtents)
                    .Aggregate((e1, e2) =>
                    {
                        e1.AddExtents(e2);
                        return e1;
                    }));
                ed.UpdateScreen();
            }

            foreach (Polyline polyline in ObnoLin.GbStart.ExternalPlines)
            {
                TransientManager.CurrentTransientManager.AddTransient(polyline,
                    TransientDrawingMode.Highlight, 128,
                    new IntegerCollection());
                
            }
            // Showing again replaces the window's entry with the current list.
            if (highlightsByWindow.ContainsKey(doc.Window.Handle))
            {
                highlightsByWindow[doc.Window.Handle] = ObnoLin.GbStart.ExternalPlines;
            }
            else
            {
                highlightsByWindow.Add(doc.Window.Handle, ObnoLin.GbStart.ExternalPlines);
            }
            
            ed.UpdateScreen();
        }
    }
}
