/*
 * Holds the support reaction moment vector at one node for one load case, and writes it as one
 * NodeReactionMoment line.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure.Results
{
    public class ResultNodeReactionMoment : Result
    {
        internal Vector3d ReactionMoment;
        /// <param name="node">node id</param>
        /// <param name="loadCase">load case id</param>
        public ResultNodeReactionMoment(int node, int loadCase, double x, double y, double z) : base(node, loadCase)
        {
            ReactionMoment = new Vector3d(x, y, z);
        }
        public override string ToString()
        {
            // The layout matches the reaction force line and differs only in the tag: id, case,
            // then X, Y, Z through ggBasic.ni.
            return "NodeReactionMoment, " + mID.ToString() + ", " + mCase.ToString() + ", " + ReactionMoment.X.ToString(ggBasic.ni)
                + ", " + ReactionMoment.Y.ToString(ggBasic.ni) + ", " + ReactionMoment.Z.ToString(ggBasic.ni);
        }
    }
}
