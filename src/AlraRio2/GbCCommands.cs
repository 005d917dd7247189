/*
 * Two AutoCAD commands move polylines between the drawing and the shared static state on GbStart.
 * GBADDEPLNS takes the polylines held in GbStart.ExternalPlines and appends them to model space in
 * one transaction, then zooms to them and leaves them selected. GBGETC24 asks the user to pick
 * polylines and stores them in the palette's selected contour: in single-selection mode the pick
 * becomes MainLine, otherwise the picks join InLines. It then recomputes the contour's coordinates
 * and type, saves it through ContourDao and refreshes its tree node, so the palette set must
 * already exist.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using ObnoLin.Extensions;
using NorraLix;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using ApplicationMain = ObnoLin.GbStart;

namespace AlraRio2
{
    public class GbCCommands
    {
        /// <summary>
        /// Реакция на кнопку добавить полилинии для обрезки стен
        /// </summary>
        [CommandMethod("GBADDEPLNS", CommandFlags.Transparent | CommandFlags.NoHistory)]
        public void ExecuteGBADDEPLNS()
        {
            // A null or empty list ends the command before a transaction is opened, so nothing is
            // added.
            if (ApplicationMain.ExternalPlines == null || !ApplicationMain.ExternalPlines.Any())
            {
                return;
            }

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
            {
                // The entities must be appended before their ObjectId is read, because a new
                // entity has no id until it is added to the database.
                AppendToModelSpace(trans, doc, ApplicationMain.ExternalPlines);
                ObjectId[] objectIds =
                    ApplicationMain.ExternalPlines.Select(s => s.ObjectId).ToArray();
                ed.ZoomObjects(objectIds);
                // The new polylines become the pickfirst selection, so the next command can act on
                // them straight away.
                ed.SetImpliedSelection(objectIds);
                trans.Commit();
            }
        }

        private void AppendToModelSpace(Transaction trans, Document doc, IEnumerable<Entity> entities)
        {
            BlockTable blockTable =
                trans.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
            // Entities always go into model space, whatever space is current, and the record is
            // opened for write so AppendEntity can add to it.
            BlockTableRecord curSpace =
                trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as
                    BlockTableRecord;
            foreach (Entity ent in entities)
            {
                curSpace.AppendEntity(ent);
                // Registering each entity with the transaction ties it to the commit or abort of
                // the caller's transaction.
                trans.AddNewlyCreatedDBObject(ent, true);
            }
        }

        /// <summary>
        /// Сбор данных по основной полилинии контура и внутренним полилиниям
        /// </summary>
        [CommandMethod("GBGETC24")]
        public void CollectingBaselineData()
        {
            try
            {
                // A palette set that was never created (null) or has been disposed ends the
                // command silently.
                if (ApplicationMain.MainPaletteSet?.IsDisposed ?? true)
                {
                    return;
                }

                // A contour with no main line yet forces single selection, so the first pick
                // always fills MainLine.
                if (ApplicationMain.ContourPalette.SelectedContour.MainLine == null)
                {
                    ApplicationMain.ContourPalette.SingleSel = true;
                }

                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database database = doc.Database;
                Editor ed = doc.Editor;

                ObjectId[] objectIds = ApplicationMain.ContourPalette.SingleSel
                    ? CommonTools.ReturnSelectedObjects(ed, CommonDXF.DxfPolyline, "\nВыберите полилинию контура:", true)
                    : CommonTools.ReturnSelectedObjects(ed, CommonDXF.DxfPolyline, "\nВыберите полилинии контура:", false);
                // A null result from the selection helper shows the palette again and stops before
                // any transaction.
                if (objectIds == null)
                {
                    ApplicationMain.ContourPalette.Show();
                    return;
                }

                using (Transaction trans = database.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objectId in objectIds)
                    {
                        Entity ent = (Entity)trans.GetObject(objectId, OpenMode.ForRead);

                        // The exact type comparison skips anything that is not precisely a
                        // Polyline, including derived types.
                        if (ent.GetType() != typeof(Polyline))
                        {
                            continue;
                        }

                        Polyline plineEntity = ent as Polyline;

                        if (ApplicationMain.ContourPalette.SingleSel)
                        {
                            ApplicationMain.ContourPalette.SelectedContour.MainLine = plineEntity;
                        }
                        else if (plineEntity != null)
                        {
                            // A polyline already in InLines, or equal to MainLine, is not added
                            // again, so repeated picks create no duplicates.
                            if (!ApplicationMain.ContourPalette.SelectedContour.InLines.Exists(
                                    a => a.ObjectId == plineEntity.ObjectId))
                            {
                                if (ApplicationMain.ContourPalette.SelectedContour.MainLine
                                        ?.ObjectId != plineEntity.ObjectId)
                                {
                                    ApplicationMain.ContourPalette.SelectedContour.InLines.Add(plineEntity);
                                }
                            }
                        }

                        // The colour is overwritten on each pass, so the last processed polyline
                        // sets the contour colour.
                        if (ObnoLin.Settings.Default.ContourColorByObject)
                        {
                            ApplicationMain.ContourPalette.SelectedContour.Color
                                = ent.Color.ColorValue.ToArgb();
                        }
                    }

                    ApplicationMain.ContourPalette.SelectedContour.UpdateCoordinates();
                    string contourType = string.Empty;
                    // A polyline counts as open only when it is not flagged Closed and its ends
                    // differ; for example, Closed false with matching start and end points still
                    // gives "Закрытый", which maps to 1, and open maps to 2.
                    if (!ApplicationMain.ContourPalette.SelectedContour.MainLine.Closed
                        && ApplicationMain.ContourPalette.SelectedContour.MainLine.StartPoint
                        != ApplicationMain.ContourPalette.SelectedContour.MainLine.EndPoint)
                    {
                        contourType = "Открытый";
                    }
                    else
                    {
                        contourType = "Закрытый";
                    }

                    ApplicationMain.ContourPalette.SelectedContour.ContourType =
                        contourType == "Закрытый" ? 1 : 2;

                    // The contour is saved only after its lines, coordinates and type are set, and
                    // the tree node is redrawn from that same object.
                    ApplicationMain.ContourPalette.ContourDao.UpdateContour(ApplicationMain.ContourPalette
                        .SelectedContour);
                    TreeBuilders.ContourTreeHelper.UpdateNodeAppearance(
                        ApplicationMain.ContourPalette.tvContours.SelectedNode,
                        ApplicationMain.ContourPalette.SelectedContour);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure during selection, reading or saving ends in a warning box that shows
                // the exception message.
                MessageBox.Show(@"Ошибка данных:" + ex.Message, CommonMessages.LorvarelContours,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }
    }
}
