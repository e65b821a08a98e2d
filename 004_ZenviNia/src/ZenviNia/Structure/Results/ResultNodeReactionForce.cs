/*
 * Holds the support reaction force vector at one node for one load case, and writes it as a
 * comma-separated NodeReactionForce line.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure.Results
{
    public class ResultNodeReactionForce : Result
    {
        internal Vector3d ReactionForce;
        /// <param name="node">node id</param>
        /// <param name="loadCase">load case id</param>
        public ResultNodeReactionForce(int node, int loadCase, double x, double y, double z) : base(node, loadCase)
        {
            ReactionForce = new Vector3d(x, y, z);
        }
        public override string ToString()
        {
            // Output order is id, load case, then X, Y, Z, with each vector component formatted
            // through ggBasic.ni.
            return "NodeReactionForce, " + mID.ToString() + ", " + mCase.ToString() + ", " + ReactionForce.X.ToString(ggBasic.ni)
                + ", " + ReactionForce.Y.ToString(ggBasic.ni) + ", " + ReactionForce.Z.ToString(ggBasic.ni);
        }
    }
}
