using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;

using System.Collections.Generic;

/// <summary>
/// Moment load on beams. No IFC export is defined here.
/// </summary>
internal class StructLoadBeamMoment : StructLoad
{
    /// <summary>
    /// Construct StructLoadBeamMoment
    /// </summary>
    /// <param name="list">StructList of loaded elements</param>
    /// <param name="caseID">Identifier of loadcase</param>
    /// <param name="load">Load value</param>
    internal StructLoadBeamMoment(string list, int caseID, double load) : base(list, caseID, load) { }
    internal static StructLoadBeamMoment Parse(string str, StructureModel.ScaleFactors scale) { return FromFields9(getFields(str), scale); }
    internal static StructLoadBeamMoment FromFields9(List<string> words, StructureModel.ScaleFactors scale)
    {
        // Always returns null, so moment records are never parsed from text.
        return null;
    }
}
