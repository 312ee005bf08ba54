// Stand-in for the CAD host's geometry API (Autodesk.AutoCAD.Geometry): the global tolerance,
// points and point collections.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Tolerance
    {
        public Tolerance(double equalVector, double equalPoint)
        {
            EqualVector = equalVector;
            EqualPoint = equalPoint;
        }

        public double EqualPoint { get; }
        public double EqualVector { get; }

        /// <summary>The host's tolerance for comparing points and vectors.</summary>
        public static Tolerance Global { get; set; } = new Tolerance(1e-12, 1e-10);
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
    }

    public sealed class Point3dCollection : System.Collections.ObjectModel.Collection<Point3d> { }
}
