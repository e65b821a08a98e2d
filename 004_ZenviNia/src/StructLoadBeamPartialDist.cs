/*
 * Represents a distributed load on beam elements that carries a second value beside the base load,
 * and reads it from a text record. Parse splits the text and calls FromFields10 with default scale
 * factors, which it does not use; FromFields10 checks the keyword and chooses the field layout by
 * word count.
 */
using ZenviNia;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;

using System;
using System.Collections.Generic;

internal class StructLoadBeamPartialDist : StructLoadDist, IStructDistributedLoad
{
    /// <summary>
    /// Second number of the record, stored as read; the first number goes to the base as the load
    /// value.
    /// </summary>
    internal double SecondValue;
    /// <summary>
    /// Construct StructLoadBeamPartialDist
    /// </summary>
    public StructLoadBeamPartialDist() { }
    /// <summary>
    /// Construct StructLoadBeamPartialDist
    /// </summary>
    /// <param name="list">StructList of loaded elements</param>
    /// <param name="caseID">Identifier of loadcase</param>
    /// <param name="axis">Axis system for load interpretation</param>
    /// <param name="projected">Is length projected or measured along object</param>
    /// <param name="dir">Direction of load</param>
    /// <param name="load">Load value</param>
    /// <param name="second">Second value of the load</param>
    internal StructLoadBeamPartialDist(string list, int caseID, AxisReference axis, bool projected, ZenviNia.Structure.DIRECTION dir, double load, double second) : base(list, caseID, axis, projected, dir, load) { SecondValue = second; }
    internal static StructLoadBeamPartialDist Parse(string str) { return FromFields10(getFields(str), new StructureModel.ScaleFactors()); }
    internal static StructLoadBeamPartialDist FromFields10(List<string> words, StructureModel.ScaleFactors scale)
    {
        if (words == null)
            return null;
        // The first word, without any double-dot prefix, must match the embedded keyword ignoring
        // case; otherwise null is returned.
        if (string.Compare(FieldKeywords.removeDoubleDotPrefix(words[0]), EmbeddedResourceLoader.GetResourceString(19957), true) != 0)
            return null;
        // Eight words are the unnamed layout: keyword, list, case, axis, projected flag,
        // direction, value, second value. Any other count is read with a name at words[1] and each
        // later field shifted by one, so nine words are needed.
        switch (words.Count)
        {
            case 8:
                // Projected is true only for ACCEPT.YES, and the enum names must match exactly
                // because Enum.Parse is called without ignoring case.
                return new StructLoadBeamPartialDist(words[1], int.Parse(words[2]), (AxisReference)Enum.Parse(typeof(AxisReference), words[3]), (ACCEPT)Enum.Parse(typeof(ACCEPT), words[4]) == ACCEPT.YES, (ZenviNia.Structure.DIRECTION)Enum.Parse(typeof(ZenviNia.Structure.DIRECTION), words[5]), double.Parse(words[6], valleBex.ni), double.Parse(words[7], valleBex.ni)) { m_type = FieldKeywords.getKeyword(words[0]) };
            default:
                return new StructLoadBeamPartialDist(words[2], int.Parse(words[3]), (AxisReference)Enum.Parse(typeof(AxisReference), words[4]), (ACCEPT)Enum.Parse(typeof(ACCEPT), words[5]) == ACCEPT.YES, (ZenviNia.Structure.DIRECTION)Enum.Parse(typeof(ZenviNia.Structure.DIRECTION), words[6]), double.Parse(words[7], valleBex.ni), double.Parse(words[8], valleBex.ni)) { m_type = FieldKeywords.getKeyword(words[0]), Name = words[1] };
        }
    }
}
