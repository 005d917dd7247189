// Stands in for the AutoCAD API (Autodesk.AutoCAD.Geometry): points and extents.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        public override string ToString() => $"({X},{Y})";
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override bool Equals(object obj) => obj is Point3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        public override string ToString() => $"({X},{Y},{Z})";
    }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        /// <summary>Grows these extents to hold the other ones too.</summary>
        public void AddExtents(Extents3d src)
        {
            MinPoint = new Point3d(System.Math.Min(MinPoint.X, src.MinPoint.X), System.Math.Min(MinPoint.Y, src.MinPoint.Y),
                System.Math.Min(MinPoint.Z, src.MinPoint.Z));
            MaxPoint = new Point3d(System.Math.Max(MaxPoint.X, src.MaxPoint.X), System.Math.Max(MaxPoint.Y, src.MaxPoint.Y),
                System.Math.Max(MaxPoint.Z, src.MaxPoint.Z));
        }
    }

    /// <summary>Viewport numbers; empty means every viewport.</summary>
    public class IntegerCollection
    {
    }
}
