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

namespace PaletteEventBinding
{
    /// <summary>
    /// Keeps the palette and transient highlighting in step with document, view and selection
    /// events.
    /// </summary>
    internal class PaletteEventHandlers
    {
        /// <summary>
        /// Set when the palette was hidden because no document was left, so it can be shown again
        /// once one is active.
        /// </summary>
        private bool _restoreVisibility;

        public bool GetRestoreVisibility()
        {
            return _restoreVisibility;
        }

        internal void SubscribeDocumentEvents()
        {
            // Attaches to the current document only; handlers from an earlier activation are
            // removed first, so a document activated more than once has each handler once.
            Application.DocumentManager.CurrentDocument.ViewChanged -= OnViewChanged;
            Application.DocumentManager.CurrentDocument.ImpliedSelectionChanged -= OnImpliedSelectionChanged;
            Application.DocumentManager.CurrentDocument.ViewChanged += OnViewChanged;
            Application.DocumentManager.CurrentDocument.ImpliedSelectionChanged += OnImpliedSelectionChanged;
        }

        internal void SubscribePaletteState()
        {
            ObnoLin.GbStart.MainPaletteSet.StateChanged += OnPaletteStateChanged;
        }

        internal void SubscribePaletteVisibility(ObnoLin.GbPalette Palette)
        {
            ObnoLin.GbStart.ContourPalette.VisibleChanged += OnPaletteVisibleChanged;
        }

        /// <summary>
        /// Реакция на изменение видимости палитры
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPaletteVisibleChanged(object sender, System.EventArgs e)
        {
            if (!ObnoLin.GbStart.MainPaletteSet.Visible)
            {
                // Transients are not part of the drawing, so they are removed when the panel is
                // hidden to stop them lingering.
                TransientHighlighting.TransientHighlighter.ClearTransients();
            }
        }

        /// <summary>
        /// Реакция на состояние палитры
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPaletteStateChanged(object sender, PaletteSetStateEventArgs e)
        {
            if (e.NewState == StateEventIndex.Hide)
            {
                TransientHighlighting.TransientHighlighter.ClearTransients();
            }
        }

        /// <summary>
        /// Реакция на события вида
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnViewChanged(object sender, System.EventArgs e)
        {
            // View changes drop highlights unless the setting keeps them.
            if (!ObnoLin.Settings.Default.TransientLight)
            {
                TransientHighlighting.TransientHighlighter.ClearTransients();
            }
        }

        /// <summary>
        /// Реакция на выделенные объекты
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnImpliedSelectionChanged(object sender, System.EventArgs e)
        {
            TransientHighlighting.TransientHighlighter.ClearTransients();
        }

        /// <summary>
        /// Реакция на создание проекта в итоге закрытие и при уходе на начальную страницу.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            // A null active document means the start page or no open drawing, where the palette is
            // hidden and remembered.
            if (Application.DocumentManager.MdiActiveDocument == null)
            {
                if (ObnoLin.GbStart.MainPaletteSet?.Visible ?? false)
                {
                    _restoreVisibility = true;
                    ObnoLin.GbStart.MainPaletteSet.Visible = false;
                }

                return;
            }

            if (_restoreVisibility)
            {
                ObnoLin.GbStart.MainPaletteSet.Visible = true;
                _restoreVisibility = false;
            }

            SubscribeDocumentEvents();
        }

        /// <summary>
        /// Реакция на закрытие проекта, сохранение и скрытие палитры.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
            // Count of 1 means the last drawing is closing, so palette visibility is saved for the
            // next session.
            if ((Application.DocumentManager?.Count ?? 0) == 1
                && ObnoLin.GbStart.MainPaletteSet != null)
            {
                _restoreVisibility = ObnoLin.GbStart.MainPaletteSet.Visible;

                ObnoLin.Settings.Default.PsVisible = ObnoLin.GbStart.MainPaletteSet.Visible;
                ObnoLin.Settings.Default.Save();
                ObnoLin.GbStart.MainPaletteSet.Visible = false;
            }
        }

        internal void SubscribeDocumentLifecycle()
        {
            Application.DocumentManager.DocumentActivated += OnDocumentActivated;
            Application.DocumentManager.DocumentDestroyed += OnDocumentDestroyed;
        }
    }
}
