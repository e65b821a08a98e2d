using ZenviNia;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;

using System;
using System.Collections.Generic;

/// <summary>
/// Distributed load on 2D elements, optionally with a second value.
/// </summary>
internal class StructLoad2DDistributed : StructLoad
{
    internal DIRECTION2d Direction;
    /// <summary>
    /// Stays NaN when the record has no extra value.
    /// </summary>
    internal double SecondValue = double.NaN;
    /// <summary>
    /// Construct StructLoad2DDistributed
    /// </summary>
    /// <param name="list">StructList of loaded elements</param>
    /// <param name="caseID">Identifier of loadcase</param>
    /// <param name="dir">Direction of load</param>
    /// <param name="load">Load value</param>
    internal StructLoad2DDistributed(string list, int caseID, DIRECTION2d dir, double load) : base(list, caseID, load) { Direction = dir; }
    internal static StructLoad2DDistributed Parse(string str, StructureModel.ScaleFactors scale) { return FromFields8(getFields(str), scale); }
    internal static StructLoad2DDistributed FromFields8(List<string> words, StructureModel.ScaleFactors scale)
    {
        if (words == null)
            return null;
        StructLoad2DDistributed load = null;
        if (string.Compare(FieldKeywords.removeDoubleDotPrefix(words[0]), EmbeddedResourceLoader.GetResourceString(19470), true) != 0)
            return load;
        DIRECTION2d dir;
        // The named form is recognised by words[4] being a direction's name, not by count, so a
        // load value never reads as one. A name that is a direction would confuse the forms.
        if (Enum.IsDefined(typeof(DIRECTION2d), words[4]) && Enum.TryParse(words[4], out dir))
        {
            load = new StructLoad2DDistributed(words[2], int.Parse(words[3]), dir, double.Parse(words[5], valleBex.ni)) { m_type = FieldKeywords.getKeyword(words[0]), Name = words[1] };
            if (words.Count > 6)
                load.SecondValue = double.Parse(words[6], valleBex.ni);
        }
        else
        {
            // The result is ignored, so an unknown direction falls back to the enum default value.
            Enum.TryParse(words[3], out dir);
            load = new StructLoad2DDistributed(words[1], int.Parse(words[2]), dir, double.Parse(words[4], valleBex.ni)) { m_type = FieldKeywords.getKeyword(words[0]) };
            if (words.Count > 5)
                load.SecondValue = double.Parse(words[5], valleBex.ni);
        }
        return load;
    }
}
