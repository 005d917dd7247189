// Stands in for the AutoCAD API (Autodesk.AutoCAD.GraphicsInterface): transient graphics, drawn
// on screen over the drawing but not part of it. What AutoCAD would draw is written out a line each.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class Drawable
    {
    }

    public enum TransientDrawingMode
    {
        Main,
        Highlight
    }

    public class TransientManager
    {
        private readonly List<Drawable> _transients = new List<Drawable>();

        public static TransientManager CurrentTransientManager { get; } = new TransientManager();

        /// <summary>What is drawn now; the stand-in's own, for a run to read.</summary>
        public IReadOnlyList<Drawable> Transients => _transients;

        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, IntegerCollection viewportNumbers)
        {
            _transients.Add(drawable);
            Console.WriteLine($"transient added ({mode}): {drawable}");
            return true;
        }

        public bool EraseTransient(Drawable drawable, IntegerCollection viewportNumbers)
        {
            if (!_transients.Remove(drawable))
                return false;
            Console.WriteLine($"transient erased: {drawable}");
            return true;
        }
    }
}
