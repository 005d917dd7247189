/*
 * Holds the static state shared across the plug-in: the palette set, the contour palette and the
 * list of external polylines that the commands and the transient highlighter read. The GBC command
 * toggles the palette set, building it on first use. The constructor creates the event-handler
 * object before any setup runs, because SetupPalette subscribes through it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using ObnoLin.Extensions;
using PaletteEventBinding;
using NorraLix;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace ObnoLin
{
    public partial class GbStart : IExtensionApplication
    {
        public static PaletteSet MainPaletteSet;
        private PaletteEventHandlers _eventHandlers;
        /// <summary>
        /// This initial instance is replaced whenever SetupPalette builds a new palette set.
        /// </summary>
        public static GbPalette ContourPalette = new GbPalette();
        public static List<Polyline> ExternalPlines = new List<Polyline>();

        public void Terminate()
        {
        }

        /// <summary>
        /// Activate-Hide panel
        /// </summary>
        [CommandMethod("GBC")]
        public void PaletteSetShow()
        {
            // An existing palette set only has its visibility flipped and is never rebuilt here.
            if (MainPaletteSet != null)
            {
                if (MainPaletteSet.Visible)
                {
                    MainPaletteSet.Visible = false;
                }
                else
                {
                    MainPaletteSet.Visible = true;
                }
            }
            else
            {
                SetupPalette();
                // Showing is forced after setup, so the saved visibility applied inside
                // SetupPalette has no effect on this path.
                MainPaletteSet.Visible = true;
            }
        }
        
        private void SetupPalette()
        {
            // A set that is null or disposed is rebuilt, which also replaces ContourPalette with a
            // fresh palette.
            if (MainPaletteSet == null || MainPaletteSet.IsDisposed)
            {
                MainPaletteSet = new PaletteSet("GC", new Guid("BEA87DAF-A8FF-410D-7496-0717D3E967B9"))
                {
                    Style = PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton |
                            PaletteSetStyles.ShowPropertiesMenu | PaletteSetStyles.Snappable
                };
                ContourPalette = new GbPalette();
                // The palette is initialized before it is added as a tab under the version string.
                ContourPalette.Initialize();
                MainPaletteSet.Add(Utils.AppVersion.VersionString, ContourPalette);
                MainPaletteSet.MinimumSize = new Size(300, 200);
                MainPaletteSet.Visible = Settings.Default.PsVisible;
                // The state subscription lets hiding the set clear transient highlights.
                _eventHandlers.SubscribePaletteState();
                MainPaletteSet.Name = "GC" + Utils.AppVersion.VersionString;
            }
        }
        public GbStart()
        {
            _eventHandlers = new PaletteEventHandlers();
        }
    }
}
