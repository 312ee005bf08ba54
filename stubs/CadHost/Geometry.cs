// Stand-in for the CAD host's geometry API (Autodesk.AutoCAD.Geometry): the global tolerance.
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
}
