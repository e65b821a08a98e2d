// Stand-in for Rhino's geometry types: Rhino is a CAD host that is not available here.
namespace Rhino.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public override string ToString() { return X + "," + Y + "," + Z; }
    }
}

namespace Rhino.Geometry.Intersect
{
    /// <summary>Intersections between geometry; no caller asks one yet.</summary>
    public static class Intersection { }
}
