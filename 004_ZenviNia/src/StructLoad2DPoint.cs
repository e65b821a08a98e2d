/*
 * Parses a whitespace-split record into a two-dimensional point load on a list of elements, with a
 * direction and a value. Parse splits the text with getFields and hands the words to FromFields,
 * which checks the leading keyword and reads the remaining fields by their position.
 */
using ZenviNia;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;

using System;
using System.Collections.Generic;

internal class StructLoad2DPoint : StructLoad
{
    internal DIRECTION2d Direction;
    /// <summary>
    /// Construct StructLoad2DPoint
    /// </summary>
    /// <param name="list">StructList of loaded elements</param>
    /// <param name="caseID">Identifier of loadcase</param>
    /// <param name="dir">Direction of load</param>
    /// <param name="load">Load value applied at point</param>
    internal StructLoad2DPoint(string list, int caseID, DIRECTION2d dir, double load) : base(list, caseID, load) { Direction = dir; }
    internal static StructLoad2DPoint Parse(string str) { return FromFields(getFields(str)); }
    internal static StructLoad2DPoint FromFields(List<string> words)
    {
        if (words == null)
            return null;
        // The first word, with any double-dot prefix removed, must match the embedded keyword
        // ignoring case; otherwise no load is made.
        if (string.Compare(FieldKeywords.removeDoubleDotPrefix(words[0]), EmbeddedResourceLoader.GetResourceString(19506), true) != 0)
            return null;
        // Six words are the named form: keyword, name, list, case, direction, value. Any other
        // count is read as keyword, list, case, direction, value, so fewer than five words make
        // the indexing throw.
        switch (words.Count)
        {
            case 6:
                return new StructLoad2DPoint(words[2], int.Parse(words[3]), (DIRECTION2d)Enum.Parse(typeof(DIRECTION2d), words[4]), double.Parse(words[5], valleBex.ni)) { m_type = FieldKeywords.getKeyword(words[0]), Name = words[1] };
            default:
                return new StructLoad2DPoint(words[1], int.Parse(words[2]), (DIRECTION2d)Enum.Parse(typeof(DIRECTION2d), words[3]), double.Parse(words[4], valleBex.ni)) { m_type = FieldKeywords.getKeyword(words[0]) };
        }
    }
}
