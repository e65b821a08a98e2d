/*
 * Gives a load factor for a point. The base class returns 0, TribLoadConstantPressure returns its
 * fixed pressure for any point, and TribLoadByBrep reads a height off a Brep. In the Brep case,
 * the point's coordinates in the sReference plane are reused in the lReference plane. A unit line
 * along that plane's Z axis is then moved by SolviFen.mXformToCAD and intersected with the Brep.
 */
using ZenviNia.SolviFen;
using ZenviNia.Ifc;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System.Collections.Generic;

namespace ZenviNia.Structure.Models
{
    public abstract class TribLoadDefinition
    {
        internal virtual double factor(Point3d pt, double providedDistance) { return 0; }
    }

    public class TribLoadConstantPressure : TribLoadDefinition
    {
        double mPressure = 0;
        public TribLoadConstantPressure(double pressure)
        {
            mPressure = pressure;
        }
        internal override double factor(Point3d pt, double providedDistance) { return mPressure; }
    }

    public class TribLoadByBrep : TribLoadDefinition
    {
        Brep mBrep;
        Plane mSReference = Plane.WorldXY;
        Plane mLReference = Plane.WorldXY;
        public TribLoadByBrep(Brep brep, Plane sRef, Plane lRef)
        {
            mBrep = brep;
            mSReference = sRef;
            mLReference = lRef;
        }
        internal override double factor(Point3d pt, double providedDistance)
        {
            bool worked = mSReference.ClosestParameter(pt, out double ss, out double ll);
            Point3d ptp = mLReference.PointAt(ss, ll);
            Point3d result;
            Curve c = new LineCurve(ptp, ptp + mLReference.ZAxis);
            c.Transform(SolviFen.SolviFen.mXformToCAD);
            Curve[] cOut = new Curve[] { };
            Point3d[] ptsOut = new Point3d[] { };
            // providedDistance serves as the intersection tolerance, and the first hit point is
            // used.
            if(Intersection.CurveBrep(c, mBrep, providedDistance, out cOut, out ptsOut) && ptsOut.Length >= 1)
                result = ptsOut[0];
            else
            {
                // With no hit, the line is extended toward the Brep from its start and then from
                // its end; the result is 0 when neither extension reaches it.
                Curve c1 = c.ExtendByLine(CurveEnd.Start, new List<GeometryBase> { mBrep });
                if (c1 != null)
                    result = c1.PointAtStart;
                else
                {
                    Curve c2 = c.ExtendByLine(CurveEnd.End, new List<GeometryBase> { mBrep });
                    if (c2 == null)
                        return 0;
                    result = c2.PointAtEnd;
                }
            }
            // After the point is expressed in lReference coordinates, its Z value is the returned
            // factor.
            result.Transform(Transform.ChangeBasis(Plane.WorldXY, mLReference));
            return result.Z;
        }
    }
}
