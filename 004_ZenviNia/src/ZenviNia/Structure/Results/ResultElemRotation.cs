/*
 * Holds the start and end rotation vectors of one element for one load case, and writes them as
 * two BeamRotation lines, start then end.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure.Results
{
    public class ResultElemRotation : Result
    {
        internal Vector3d StartRotation, EndRotation;
        /// <param name="node"> id of element</param>
        /// <param name="loadCase">id of load case</param>
        public ResultElemRotation(int node, int loadCase, double startX, double startY, double startZ, double endX, double endY, double endZ) : base(node, loadCase)
        {
            // The first argument is named node but is documented as an element id; it is handed to
            // the base constructor as the result's id.
            StartRotation = new Vector3d(startX, startY, startZ);
            EndRotation = new Vector3d(endX, endY, endZ);
        }

        public override string ToString()
        {
            // The two CRLF-separated lines share the same id and case, so only their order marks
            // start versus end.
            return "BeamRotation, " + mID.ToString() + ", " + mCase.ToString() + ", " + StartRotation.X.ToString(ggBasic.ni) + ", " + StartRotation.Y.ToString(ggBasic.ni) + ", " + StartRotation.Z.ToString(ggBasic.ni) + "\r\n" +
                "BeamRotation, " + mID.ToString() + ", " + mCase.ToString() + ", " + EndRotation.X.ToString(ggBasic.ni) + ", " + EndRotation.Y.ToString(ggBasic.ni) + ", " + EndRotation.Z.ToString(ggBasic.ni);
        }
    }
}
