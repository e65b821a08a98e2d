/*
 * Represents a strain load on beam elements, given by an element list, a load case and one
 * magnitude, and writes it into an IFC load case as a single displacement.
 */
using ZenviNia.Ifc;

using System;
using System.Collections.Generic;

using Rhino.Geometry;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadBeamStrain : StructLoad
    {
        /// <summary>
        /// Construct StructLoadBeamStrain
        /// </summary>
        /// <param name="list">StructList of loaded elements</param>
        /// <param name="caseID">Identifier of loadcase</param>
        /// <param name="load">Magnitude of strain</param>
        public StructLoadBeamStrain(string list, int caseID, double load) : base(list, caseID, load) { }
        internal static new StructLoadBeamStrain Parse(string str, StructureModel.ScaleFactors scale) { return FromFields6(getFields(str), scale); }
        internal static StructLoadBeamStrain FromFields6(List<string> words, StructureModel.ScaleFactors scale)
        {
            return null;
        }
        internal override void AddToIfcModel(IfcStructuralAnalysisModel model, IfcStructuralLoadCase lc)
        {
            // Strains within 1e-8 of zero are skipped; any other magnitude becomes the X component
            // of a displacement named Strain, applied as a constant on the curve members from
            // GetCurveMembers.
            if (Math.Abs(LoadValue) > 1e-8)
            {
                IfcStructuralLoadSingleDisplacement action = new IfcStructuralLoadSingleDisplacement(model.m_db) { Name = "Strain", Displacement = new Rhino.Geometry.Vector3d(LoadValue, 0, 0) };
                lc.addLoad(mId, GetCurveMembers(), action, true, false, IfcStructuralCurveActivityTypeEnum.CONST, new List<int>());
            }
        }
    }
}
