/*
 * Holds one moment result of a 2D element at one corner position for one load case, and writes it
 * as a comma-separated line tagged Plate2dm.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure.Results
{
    public class ResultElem2dMoment : Result
    {
        internal Vector3d Moments;
        internal int MomentPosition;
        /// <param name="elem"> id of element</param>
        /// <param name="loadCase"> id of load case </param>
        /// <param name="pos">1-4 indicating corner</param>
        public ResultElem2dMoment(int elem, int loadCase, int pos, double xx, double yy, double xy)
            : base(elem, loadCase)
        {
            MomentPosition = pos;
            // Z carries the xy moment, and pos is stored exactly as passed, with no check that it
            // lies in 1-4.
            Moments = new Vector3d(xx, yy, xy);
        }
        public override string ToString()
        {
            return "Plate2dm, " + mID.ToString() + ", " + mCase.ToString() + ", " + MomentPosition.ToString() + ", " + Moments.X.ToString(ggBasic.ni)
                 + ", " + Moments.Y.ToString(ggBasic.ni) + ", " + Moments.Z.ToString(ggBasic.ni);
        }
    }
}
