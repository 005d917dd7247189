/*
 * Registers an AutoCAD extension that sets up its menu and paths on load and provides two commands
 * working through one shared dialog. On load it adds the application path to the support and
 * trusted paths and loads the menu group only if it is not present yet. GBC opens the modeless
 * dialog, or brings back the existing one, and keeps it in a static field. GBGETC reads that
 * field, so it only works after GBC has created a dialog. It lets the user pick polylines and
 * stores one as the main line or adds the others as auxiliary lines, then refreshes the dialog's
 * counters.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using ObnoLin;
using NorraLix;

using System;
using System.Linq;
using System.Windows.Forms;

namespace AlraRio2
{
    public class AlraRio : IExtensionApplication
    {
        /// <summary>
        /// Cached once for the exact type comparison in GBGETC; because GetType equality is used,
        /// subclasses of Polyline are not accepted.
        /// </summary>
        private readonly Type _polylineType;

        private static MainForm _dialog;   //Статическая переменная, чтобы избежать появления нового окна при последующих вызовах GBC
        private CommonReflectionMethods _reflectionMethods;
        private CommonVariablesMethods _variablesMethods;

        public AlraRio()
        {
            _polylineType = typeof(Polyline);
            _reflectionMethods = new CommonReflectionMethods();
            _variablesMethods = new CommonVariablesMethods();
        }

        public void Initialize()
        {
            try
            {
                // The same menu groups object is passed to both the presence check and the load,
                // so both work on one collection.
                object groups     = _reflectionMethods.GetMenuGroups();
                var hasToolbarMenu = _reflectionMethods.HasToolbarMenu(CommonProperties.ApplicationAlraRioMenuName, groups);
                _reflectionMethods.PathAddToSupportPath(CommonProperties.ApplicationPath);

                _variablesMethods.SetTrustedPath(CommonProperties.ApplicationPath);

                // Loading only when absent keeps a second copy of the menu group from being added
                // each time the extension loads.
                if(!hasToolbarMenu)
                    _reflectionMethods.LoadMenuGroup(groups, CommonProperties.ApplicationAlraRioMenuFullPath);
            }
            catch (Exception ex)
            {
                // Any setup failure is shown as a warning and not rethrown, so the remaining steps
                // after the failing one are simply skipped.
                MessageBox.Show(ex.Message, CommonMessages.Lorvarel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public void Terminate()
        {
        }

        /// <summary>
        /// The Session flag runs the command in the application context rather than inside a single
        /// document's command context.
        /// </summary>
        [CommandMethod("GBC", CommandFlags.Session)]
        public void GetContour()
        {
            try
            {
                // A form closed by the user is disposed, so a new one is built only when none
                // exists or the old one was closed; otherwise the same form is shown and focused.
                if (_dialog != null && !_dialog.IsDisposed)
                {
                        _dialog.Show();
                        _dialog.Select();
                        return;
                    }
                    _dialog = new MainForm();

                    // Modeless, so the command returns while the form stays open and GBGETC can
                    // later fill it.
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(_dialog);
                
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не могу создать окно.\n" + ex.Message, CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        [CommandMethod("GBGETC")]
        public void CollectingBaselineData()
        {
            try
            {
                // Without an open dialog there is nothing to fill, so the command does nothing.
                if (_dialog == null || _dialog.IsDisposed)
                    return;
                // With no main line chosen yet, single selection is forced so the first pick
                // becomes the main line.
                if (_dialog.MainLine == null)
                    _dialog.SingleSel = true;

                var doc            = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db         = doc.Database;
                Editor editor       = doc.Editor;
                var curSel         = _dialog.SingleSel ? CommonTools.ReturnSelectedObjects(editor, CommonDXF.DxfPolyline, "Выберите базовую объект на чертеже:", true) 
                                                       : CommonTools.ReturnSelectedObjects(editor, CommonDXF.DxfPolyline, "Выберите базовую объект на чертеже:", false);
                // When the selection returns null, the dialog is shown again unchanged.
                if(curSel == null)
                {
                    _dialog.Show();
                    return;
                }
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in curSel)
                    {
                        var obj = (Entity)tr.GetObject(id, OpenMode.ForRead);
                        if (obj.GetType() == _polylineType)
                        {
                            var ent = obj as Polyline;
                            // In single mode each polyline overwrites MainLine, so if several are
                            // picked the last one iterated wins.
                            if (_dialog.SingleSel)
                                _dialog.MainLine = ent;
                            else
                            if (ent != null)
                            {
                                // Duplicates are skipped by ObjectId, and the current main line is
                                // never added as an auxiliary line.
                                if (_dialog.InLines.Exists(a => a.ObjectId == ent.ObjectId)) 
                                    continue;
                                var mainObjectId = _dialog.MainLine?.ObjectId;
                                var curObjectId = ent.ObjectId;
                                if (!mainObjectId.HasValue || mainObjectId.GetValueOrDefault() != curObjectId)
                                    _dialog.InLines.Add(ent);
                            }
                        }
                    }
                }
                //Считаем точки
                var linesTotal = _dialog.MainLine.NumberOfVertices;
                foreach (var i in _dialog.InLines)
                    linesTotal += i.NumberOfVertices;
                //Готовимся их выводить
                _dialog.lblCost.Text = string.Format("Главная полилиния выбрана: {0} из 500", _dialog.MainLine.NumberOfVertices);
                _dialog.lblVert.Text = string.Format("Вспомогательных полилиний: {0} из 20", _dialog.InLines.Count);
                _dialog.lblPoints.Text = string.Format("Всего: {0} точек", linesTotal);
                // Above 500 points the total is only highlighted; the selection is kept, and the
                // 500 and 20 limits in the labels are not enforced here.
                if (linesTotal  > 500)
                    _dialog.lblPoints.ForeColor = System.Drawing.Color.OrangeRed;
                // The color button mirrors the main line's color only when the default color
                // setting is off.
                if (_dialog.SingleSel && !Settings.Default.UseDefaultColor)
                    _dialog.btnColor.BackColor = _dialog.MainLine.Color.ColorValue;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка!\n" + ex.Message, CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Runs after both success and a caught error, so the form always comes back after
            // selection.
            _dialog.Show();
        }
    }
}
