/*
 * Holds the rotation vector of one node for one load case, and writes it as a single NodeRotation
 * line.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure.Results
{
    public class ResultNodeRotation : Result
    {
        internal Vector3d Rotation;
        /// <param name="node"> node id</param>
        /// <param name="loadCase">load case id</param>
        public ResultNodeRotation(int node, int loadCase, double x, double y, double z) : base(node, loadCase)
        {
            Rotation = new Vector3d(x, y, z);
        }
        public override string ToString()
        {
            // Unlike the element rotation record, this produces one line with no split into start
            // and end values.
            return "NodeRotation, " + mID.ToString() + ", " + mCase.ToString() + ", " + Rotation.X.ToString(ggBasic.ni)
                + ", " + Rotation.Y.ToString(ggBasic.ni) + ", " + Rotation.Z.ToString(ggBasic.ni);
        }
    }
}
