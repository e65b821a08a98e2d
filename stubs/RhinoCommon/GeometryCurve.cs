// Stand-in for Rhino's geometry types: Rhino is a CAD host that is not available here.
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public struct Line
    {
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(double x0, double y0, double z0, double x1, double y1, double z1)
            : this(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1)) { }
        public Point3d From { get; set; }
        public Point3d To { get; set; }
        /// <summary>
        /// Both ends are NaN here, whereas RhinoCommon's Line.Unset has every coordinate at
        /// RhinoMath.UnsetValue.
        /// </summary>
        public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);
        public Vector3d Direction => To - From;
        public Vector3d UnitTangent { get { Vector3d d = Direction; d.Unitize(); return d; } }
        public double Length => Direction.Length;
        /// <summary>From + t (To - From).</summary>
        public Point3d PointAt(double t) => From + Direction * t;
        public bool Transform(Transform xform)
        {
            From = xform.Apply(From);
            To = xform.Apply(To);
            return true;
        }
    }

    public class Polyline : List<Point3d>
    {
        public Polyline() { }
        public Polyline(IEnumerable<Point3d> points) : base(points) { }
        public BoundingBox BoundingBox => new BoundingBox(this);
        /// <summary>At least three segments' worth of points, the last equal to the first.</summary>
        public bool IsClosed => Count > 3 && this[0] == this[Count - 1];
        public int SegmentCount => Count > 0 ? Count - 1 : 0;
        public double Length
        {
            get
            {
                double l = 0;
                for (int i = 1; i < Count; i++)
                    l += this[i].DistanceTo(this[i - 1]);
                return l;
            }
        }
    }

    public abstract class Curve
    {
        public abstract Point3d PointAtStart { get; }
        public abstract Point3d PointAtEnd { get; }
        public abstract bool IsClosed { get; }
        /// <summary>A new polyline through the curve's points; changing it leaves the curve alone.</summary>
        public abstract bool TryGetPolyline(out Polyline polyline);
        public abstract bool Transform(Transform xform);
    }

    public class LineCurve : Curve
    {
        public LineCurve(Line line) { Line = line; }
        public Line Line { get; set; }
        public override Point3d PointAtStart => Line.From;
        public override Point3d PointAtEnd => Line.To;
        public override bool IsClosed => false;
        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline { Line.From, Line.To };
            return true;
        }
        public override bool Transform(Transform xform)
        {
            Line l = Line;
            l.Transform(xform);
            Line = l;
            return true;
        }
    }

    public class PolylineCurve : Curve
    {
        readonly Polyline points;
        public PolylineCurve(IEnumerable<Point3d> points) { this.points = new Polyline(points); }
        public override Point3d PointAtStart => points[0];
        public override Point3d PointAtEnd => points[points.Count - 1];
        public override bool IsClosed => points.IsClosed;
        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline(points);
            return true;
        }
        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < points.Count; i++)
                points[i] = xform.Apply(points[i]);
            return true;
        }
    }
}
