/*
 * Represents a prestress force on beam elements, read from a text record and written to an IFC
 * load case as a single force along X. FromFields5 looks for the keyword and reads list, case and
 * magnitude after it, with an optional name before them.
 */
using ZenviNia.Ifc;

using System;
using System.Collections.Generic;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadBeamPrestress : StructLoad
    {
        /// <summary>
        /// Construct StructLoadBeamPrestress
        /// </summary>
        /// <param name="list">StructList of loaded elements</param>
        /// <param name="caseID">Identifier of loadcase</param>
        /// <param name="load">Magnitude of (compressive) prestress</param>
        public StructLoadBeamPrestress(string list, int caseID, double load) : base(list,caseID,load) { }
        internal static new StructLoadBeamPrestress Parse(string str, StructureModel.ScaleFactors scale) { return FromFields5(getFields(str), scale); }
        internal static StructLoadBeamPrestress FromFields5(List<string> words, StructureModel.ScaleFactors scale)
        {
            if (words == null)
                return null;
            // Every branch of the loop body returns on its first pass, so only words[0] is ever
            // compared with the keyword.
            int offset = 0;
            while (offset < words.Count)
            {
                if (string.Compare(FieldKeywords.removeDoubleDotPrefix(words[offset]), EmbeddedResourceLoader.GetResourceString(20213), true) == 0)
                {
                    offset += 1;
                    // Offset is 1 here. Four words mean keyword, list, case, magnitude; any other
                    // count takes words[1] as the name and reads list, case and magnitude from
                    // words[2] to words[4].
                    switch(words.Count)
                    {
                        case 4:
                            return new StructLoadBeamPrestress(words[offset], int.Parse(words[offset + 1]), double.Parse(words[offset + 2], valleBex.ni)) { m_type = FieldKeywords.getKeyword(words[offset - 1]) };
                        default:
                            return new StructLoadBeamPrestress(words[1 + offset], int.Parse(words[2 + offset]), double.Parse(words[3 + offset], valleBex.ni)) { m_type = FieldKeywords.getKeyword(words[0 + offset - 1]), Name = words[offset] };
                    }
                }
                return null;
            }
            return null;
        }
        internal override void AddToIfcModel(IfcStructuralAnalysisModel model, IfcStructuralLoadCase lc)
        {
            // Magnitudes within 1e-8 of zero add nothing to the load case; any other value becomes
            // ForceX of one force entity named Pre-Stress, applied as a constant on the curve
            // members from GetCurveMembers.
            if (Math.Abs(LoadValue) > 1e-8)
            {
                IfcStructuralLoadSingleForce forceAction = new IfcStructuralLoadSingleForce(model.m_db) { Name = "Pre-Stress", ForceX = LoadValue };
                lc.addLoad(mId, GetCurveMembers(), forceAction, true, false, IfcStructuralCurveActivityTypeEnum.CONST, new List<int>());
            }
        }
    }
}
