/*
 * Holds the two shear components of a 2D element at one corner position for one load case, and
 * writes them as a line tagged Plate2ds.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure.Results
{
    public class ResultElem2dShear : Result
    {
        internal Vector2d Shears;
        internal int ShearPosition;
        /// <param name="elem">id of element</param>
        /// <param name="loadCase">id of load case</param>
        /// <param name="pos">1-4 indicating corner</param>
        public ResultElem2dShear(int elem, int loadCase, int pos, double x, double y)
            : base(elem, loadCase)
        {
            ShearPosition = pos;
            Shears = new Vector2d(x, y);
        }
        public override string ToString()
        {
            // Fields appear as id, load case, corner, X, Y. Only the two shear values go through
            // ggBasic.ni; the integers use default formatting.
            return "Plate2ds, " + mID.ToString() + ", " + mCase.ToString() + ", " + ShearPosition.ToString() + ", " + Shears.X.ToString(ggBasic.ni)
                 + ", " + Shears.Y.ToString(ggBasic.ni);
        }
    }
}
