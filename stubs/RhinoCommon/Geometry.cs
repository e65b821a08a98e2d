// Stand-in for Rhino's geometry types: Rhino is a CAD host that is not available here.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    /// <summary>A point. Unset has NaN coordinates; == treats NaN as equal to NaN.</summary>
    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        /// <summary>
        /// Unset is NaN on each axis in this stub; in RhinoCommon each coordinate of Point3d.Unset
        /// is RhinoMath.UnsetValue, a finite number.
        /// </summary>
        public static Point3d Unset => new Point3d(double.NaN, double.NaN, double.NaN);
        public bool IsValid => Ok(X) && Ok(Y) && Ok(Z);
        static bool Ok(double d) => !double.IsNaN(d) && !double.IsInfinity(d);
        public double DistanceTo(Point3d other) => (this - other).Length;
        public void Transform(Transform xform) { this = xform.Apply(this); }
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator *(Point3d p, double f) => new Point3d(p.X * f, p.Y * f, p.Z * f);
        public static Point3d operator *(double f, Point3d p) => p * f;
        public static Point3d operator /(Point3d p, double f) => new Point3d(p.X / f, p.Y / f, p.Z / f);
        public static bool operator ==(Point3d a, Point3d b) => a.X.Equals(b.X) && a.Y.Equals(b.Y) && a.Z.Equals(b.Z);
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override bool Equals(object obj) => obj is Point3d p && this == p;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        /// <summary>
        /// This uses the current culture's number format, unlike RhinoCommon, which formats each
        /// coordinate with the invariant culture; a culture with a decimal comma gives ambiguous
        /// text such as 1,5,2,5,0.
        /// </summary>
        public override string ToString() { return X + "," + Y + "," + Z; }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public static Vector3d Zero => new Vector3d(0, 0, 0);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        /// <summary>
        /// Only NaN fails here, so infinite coordinates pass; RhinoCommon's Vector3d.IsValid also
        /// rejects infinity and RhinoMath.UnsetValue.
        /// </summary>
        public bool IsValid => !double.IsNaN(X) && !double.IsNaN(Y) && !double.IsNaN(Z);
        /// <summary>1 when the vectors point the same way within the angle, -1 when opposite ways, 0 otherwise.</summary>
        public int IsParallelTo(Vector3d other, double angleTolerance)
        {
            double cos = (X * other.X + Y * other.Y + Z * other.Z) / (Length * other.Length);
            return cos >= Math.Cos(angleTolerance) ? 1 : cos <= -Math.Cos(angleTolerance) ? -1 : 0;
        }
        /// <summary>Scales to length 1; false, and unchanged, for a zero or non-finite vector.</summary>
        public bool Unitize()
        {
            double l = Length;
            if (!(l > 0) || double.IsInfinity(l))
                return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }
        /// <summary>True when the angle between the two is within angleTolerance (radians) of 90 degrees.</summary>
        public bool IsPerpendicularTo(Vector3d other, double angleTolerance = Math.PI / 180)
        {
            double l = Length * other.Length;
            return l > 0 && Math.Abs(Dot(this, other)) / l <= Math.Sin(angleTolerance);
        }
        internal static double Dot(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d v) => new Vector3d(-v.X, -v.Y, -v.Z);
        public static Vector3d operator *(Vector3d v, double f) => new Vector3d(v.X * f, v.Y * f, v.Z * f);
        public static Vector3d operator *(double f, Vector3d v) => v * f;
        public static Vector3d operator /(Vector3d v, double f) => new Vector3d(v.X / f, v.Y / f, v.Z / f);
    }

    public struct Interval
    {
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
        public double T0 { get; set; }
        public double T1 { get; set; }
        /// <summary>
        /// Both ends are NaN here, while RhinoCommon's Interval.Unset uses RhinoMath.UnsetValue.
        /// </summary>
        public static Interval Unset => new Interval(double.NaN, double.NaN);
    }

    /// <summary>An axis-aligned box. Empty has Min above Max and is not valid.</summary>
    public struct BoundingBox
    {
        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public BoundingBox(IEnumerable<Point3d> points) : this()
        {
            double inf = double.PositiveInfinity;
            double x0 = inf, y0 = inf, z0 = inf, x1 = -inf, y1 = -inf, z1 = -inf;
            foreach (Point3d p in points)
            {
                x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y); z0 = Math.Min(z0, p.Z);
                x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y); z1 = Math.Max(z1, p.Z);
            }
            Min = new Point3d(x0, y0, z0);
            Max = new Point3d(x1, y1, z1);
        }
        public Point3d Min { get; set; }
        public Point3d Max { get; set; }
        /// <summary>
        /// Min is positive infinity and Max is negative infinity on each axis here, while
        /// RhinoCommon's BoundingBox.Empty has Min (1,0,0) and Max (-1,0,0); both fail IsValid.
        /// </summary>
        public static BoundingBox Empty => new BoundingBox(new Point3d[0]);
        public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public Point3d Center => new Point3d((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2);
    }
}

namespace Rhino.Geometry.Intersect
{
    public static class Intersection
    {
        /// <summary>
        /// Whether the infinite line through line.From and line.To meets the box grown by tolerance
        /// on every side. lineParameters are where it enters and leaves, in line.PointAt terms.
        /// </summary>
        public static bool LineBox(Line line, BoundingBox box, double tolerance, out Interval lineParameters)
        {
            lineParameters = Interval.Unset;
            Vector3d d = line.Direction;
            if (!box.IsValid || !(d.Length > 0))
                return false;
            double[] f = { line.From.X, line.From.Y, line.From.Z }, dir = { d.X, d.Y, d.Z };
            double[] lo = { box.Min.X, box.Min.Y, box.Min.Z }, hi = { box.Max.X, box.Max.Y, box.Max.Z };
            double t0 = double.NegativeInfinity, t1 = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                double a = lo[i] - tolerance, b = hi[i] + tolerance;
                if (dir[i] == 0)
                {
                    if (f[i] < a || f[i] > b)
                        return false;
                    continue;
                }
                double ta = (a - f[i]) / dir[i], tb = (b - f[i]) / dir[i];
                t0 = Math.Max(t0, Math.Min(ta, tb));
                t1 = Math.Min(t1, Math.Max(ta, tb));
            }
            if (t0 > t1)
                return false;
            lineParameters = new Interval(t0, t1);
            return true;
        }
    }
}
