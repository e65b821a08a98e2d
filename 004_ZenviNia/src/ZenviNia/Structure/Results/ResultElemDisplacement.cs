/*
 * Holds the start and end displacement vectors of one element for one load case, and renders them
 * as two BeamDisplacement lines joined by CRLF, start first.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure.Results
{
    public class ResultElemDisplacement : Result
    {
        internal Vector3d StartDisplacement, EndDisplacement;
        /// <param name="node">id of element</param>
        /// <param name="loadCase">id of load case</param>
        public ResultElemDisplacement(int node, int loadCase, double startX, double startY, double startZ, double endX, double endY, double endZ) : base(node, loadCase)
        {
            StartDisplacement = new Vector3d(startX, startY, startZ);
            EndDisplacement = new Vector3d(endX, endY, endZ);
        }
        public override string ToString()
        {
            // Both lines carry the same id and case with no start or end marker, so anything
            // reading this text must rely on line order to tell the two ends apart.
            return "BeamDisplacement, " + mID.ToString() + ", " + mCase.ToString() + ", " + StartDisplacement.X.ToString(ggBasic.ni) + ", " + StartDisplacement.Y.ToString(ggBasic.ni) + ", " + StartDisplacement.Z.ToString(ggBasic.ni) + "\r\n" +
                "BeamDisplacement, " + mID.ToString() + ", " + mCase.ToString() + ", " + EndDisplacement.X.ToString(ggBasic.ni) + ", " + EndDisplacement.Y.ToString(ggBasic.ni) + ", " + EndDisplacement.Z.ToString(ggBasic.ni);
        }
    }
}
