/*
 * Holds one in-plane force result of a 2D element at one corner position for one load case, and
 * writes it as a comma-separated line tagged Plate2d.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure.Results
{
    public class ResultElem2dForce : Result
    {
        internal Vector3d Forces;
        internal int ForcePosition;
        /// <param name="elem">element id</param>
        /// <param name="loadCase">load case id</param>
        /// <param name="pos"> 1-4 indicating corner</param>
        public ResultElem2dForce(int elem, int loadCase, int pos, double xx, double yy, double xy)
            : base(elem, loadCase)
        {
            ForcePosition = pos;
            // The xy component is kept in the vector's Z slot, so ToString prints xx, yy, xy in
            // that order.
            Forces = new Vector3d(xx, yy, xy);
        }
        public override string ToString()
        {
            return "Plate2d, " + mID.ToString() + ", " + mCase.ToString() + ", " + ForcePosition.ToString() + ", " + Forces.X.ToString(ggBasic.ni)
                 + ", " + Forces.Y.ToString(ggBasic.ni) + ", " + Forces.Z.ToString(ggBasic.ni);
        }
    }
}
