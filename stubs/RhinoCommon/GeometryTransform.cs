// Stand-in for Rhino's geometry types: Rhino is a CAD host that is not available here.
using System;

namespace Rhino.Geometry
{
    /// <summary>
    /// A 4x4 matrix acting on column vectors (p' = M p). default(Transform) is all zeros. The
    /// array is shared between copies, so the indexer copies it before writing.
    /// </summary>
    public struct Transform
    {
        double[] m;
        Transform(double[] rowMajor) { m = rowMajor; }
        public double this[int row, int col]
        {
            get { return m == null ? 0 : m[row * 4 + col]; }
            set
            {
                double[] c = m == null ? new double[16] : (double[])m.Clone();
                c[row * 4 + col] = value;
                m = c;
            }
        }
        static Transform Affine(double a, double b, double c, double d, double e, double f, double g, double h, double i, double j, double k, double l)
            => new Transform(new[] { a, b, c, d, e, f, g, h, i, j, k, l, 0, 0, 0, 1 });
        public static Transform Identity => Affine(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0);
        public bool IsIdentity
        {
            get
            {
                for (int i = 0; i < 16; i++)
                    if (this[i / 4, i % 4] != (i % 5 == 0 ? 1 : 0))
                        return false;
                return true;
            }
        }
        public static Transform Translation(Vector3d motion) => Affine(1, 0, 0, motion.X, 0, 1, 0, motion.Y, 0, 0, 1, motion.Z);
        /// <summary>Uniform scale about anchor: p' = anchor + factor (p - anchor).</summary>
        public static Transform Scale(Point3d anchor, double factor)
        {
            double g = 1 - factor;
            return Affine(factor, 0, 0, g * anchor.X, 0, factor, 0, g * anchor.Y, 0, 0, factor, g * anchor.Z);
        }
        /// <summary>
        /// Maps coordinates expressed in frame plane0 to coordinates of the same point expressed in
        /// frame plane1 (both orthonormal). ChangeBasis(Plane.WorldXY, P) gives world to P-local.
        /// </summary>
        public static Transform ChangeBasis(Plane plane0, Plane plane1)
        {
            Vector3d[] a = { plane0.XAxis, plane0.YAxis, plane0.ZAxis }, b = { plane1.XAxis, plane1.YAxis, plane1.ZAxis };
            Vector3d o = plane0.Origin - plane1.Origin;
            double[] r = new double[16];
            r[15] = 1;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                    r[i * 4 + j] = Vector3d.Dot(b[i], a[j]);
                r[i * 4 + 3] = Vector3d.Dot(b[i], o);
            }
            return new Transform(r);
        }
        /// <summary>a * b applies b first, then a.</summary>
        public static Transform operator *(Transform a, Transform b)
        {
            double[] r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a[i, k] * b[k, j];
            return new Transform(r);
        }
        internal Point3d Apply(Point3d p)
        {
            double w = this[3, 0] * p.X + this[3, 1] * p.Y + this[3, 2] * p.Z + this[3, 3];
            return new Point3d(Row(0, p.X, p.Y, p.Z) + this[0, 3], Row(1, p.X, p.Y, p.Z) + this[1, 3], Row(2, p.X, p.Y, p.Z) + this[2, 3]) / w;
        }
        internal Vector3d ApplyVector(Vector3d v) => new Vector3d(Row(0, v.X, v.Y, v.Z), Row(1, v.X, v.Y, v.Z), Row(2, v.X, v.Y, v.Z));
        double Row(int i, double x, double y, double z) => this[i, 0] * x + this[i, 1] * y + this[i, 2] * z;
    }

    /// <summary>An orthonormal frame: Origin with XAxis, YAxis and ZAxis (the Normal).</summary>
    public struct Plane
    {
        /// <summary>XAxis is xDirection unitised, ZAxis is xDirection x yDirection unitised, YAxis = ZAxis x XAxis.</summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            Vector3d x = xDirection;
            x.Unitize();
            Vector3d z = Vector3d.CrossProduct(x, yDirection);
            z.Unitize();
            Origin = origin;
            XAxis = x;
            ZAxis = z;
            YAxis = Vector3d.CrossProduct(z, x);
        }
        /// <summary>Through origin, with xPoint on the X axis and yPoint in the plane (Y side).</summary>
        public Plane(Point3d origin, Point3d xPoint, Point3d yPoint) : this(origin, xPoint - origin, yPoint - origin) { }
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }
        public Vector3d Normal => ZAxis;
        public double OriginZ
        {
            get { return Origin.Z; }
            set { Origin = new Point3d(Origin.X, Origin.Y, value); }
        }
        public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
        public bool IsValid => Origin.IsValid && Unit(XAxis) && Unit(YAxis) && Unit(ZAxis)
            && (Vector3d.CrossProduct(XAxis, YAxis) - ZAxis).Length < 1e-8;
        static bool Unit(Vector3d v) => Math.Abs(v.Length - 1) < 1e-8;
        public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;
        /// <summary>Moves the origin and turns the axes, then orthonormalises them again.</summary>
        public bool Transform(Transform xform)
        {
            this = new Plane(xform.Apply(Origin), xform.ApplyVector(XAxis), xform.ApplyVector(YAxis));
            return IsValid;
        }
        /// <summary>ptPlane gets ptSample's coordinates along XAxis, YAxis and ZAxis from Origin.</summary>
        public bool RemapToPlaneSpace(Point3d ptSample, out Point3d ptPlane)
        {
            Vector3d d = ptSample - Origin;
            ptPlane = new Point3d(Vector3d.Dot(d, XAxis), Vector3d.Dot(d, YAxis), Vector3d.Dot(d, ZAxis));
            return IsValid;
        }
    }
}
