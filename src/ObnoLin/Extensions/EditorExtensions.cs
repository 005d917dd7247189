using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace ObnoLin.Extensions
{
    /// <summary>
    /// Zooms of the drawing window; the view is in plan, so drawing and view coordinates agree.
    /// </summary>
    public static class EditorExtensions
    {
        /// <summary>
        /// Centres the current view on the extents and sizes it to hold them.
        /// </summary>
        public static void Zoom(this Editor editor, Extents3d extents)
        {
            using (var view = editor.GetCurrentView())
            {
                view.CenterPoint = new Point2d((extents.MinPoint.X + extents.MaxPoint.X) / 2,
                    (extents.MinPoint.Y + extents.MaxPoint.Y) / 2);
                view.Width = extents.MaxPoint.X - extents.MinPoint.X;
                view.Height = extents.MaxPoint.Y - extents.MinPoint.Y;
                editor.SetCurrentView(view);
            }
        }

        /// <summary>
        /// Zooms to the joined extents of the entities; nothing happens for an empty list.
        /// </summary>
        public static void ZoomObjects(this Editor editor, ObjectId[] objectIds)
        {
            if (objectIds == null || objectIds.Length == 0)
                return;

            using (var trans = editor.Document.Database.TransactionManager.StartTransaction())
            {
                var extents = objectIds.Select(id => ((Entity)trans.GetObject(id, OpenMode.ForRead)).GeometricExtents)
                    .Aggregate((e1, e2) =>
                    {
                        e1.AddExtents(e2);
                        return e1;
                    });
                editor.Zoom(extents);
                trans.Commit();
            }
        }
    }
}
