/*
 * A face load given in global axes that keeps four corner values, p1 to p4 in that order, in
 * mCorners, while the list, case, axis reference, projection and direction go to the base
 * constructor.
 */
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

internal class StructLoadGlobal2DFace : StructLoad2DFace
{
    double[] mCorners = new double[4];
    internal StructLoadGlobal2DFace():base() { }
    internal StructLoadGlobal2DFace(string list, int caseID, AxisReference axisref, bool projected, CARTAXIS dir, double load, double p1, double p2, double p3, double p4) : base(list, caseID, axisref, projected, dir, 0)
    {
        mCorners[0] = p1;
        mCorners[1] = p2;
        mCorners[2] = p3;
        mCorners[3] = p4;
    }
}
