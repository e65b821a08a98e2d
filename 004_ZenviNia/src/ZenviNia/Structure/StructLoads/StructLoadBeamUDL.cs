/*
 * Represents a uniformly distributed load on beam elements, with an axis system, a projected flag,
 * a direction and one value, read from a text record and written into an IFC load case.
 * FromFields7 reads the fields after the keyword, with or without a name, and a second constructor
 * builds the load for one element id and a load case object. AddToIfcModel turns the direction
 * into a force or moment vector and registers one linear-force entity against the curve members.
 */
using ZenviNia.Ifc;

using System;
using System.Collections.Generic;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadBeamUDL : StructLoadDist
    {
        /// <summary>
        /// Construct StructLoadUDL
        /// </summary>
        public StructLoadBeamUDL() : base() { }
        /// <summary>
        /// Construct StructLoadUDL as Uniformly Distributed Load
        /// </summary>
        /// <param name="list">List of loaded elements</param>
        /// <param name="caseID">ID of loadcase</param>
        /// <param name="axis">Axis system for load interpretation</param>
        /// <param name="proj">Is length projected or measured along object</param>
        /// <param name="dir">Direction of load</param>
        /// <param name="load">Load value applied at perpendicular</param>
        public StructLoadBeamUDL(string list, int caseID, Structure.StructLoads.AxisReference axis, bool proj, ZenviNia.Structure.DIRECTION dir, double load) : base(list, caseID, axis, proj, dir, load) { }
        internal static StructLoadBeamUDL Parse(string str) { return FromFields7(getFields(str), new StructureModel.ScaleFactors()); }

        internal static StructLoadBeamUDL FromFields7(List<string> words, StructureModel.ScaleFactors scale)
        {
            if (words == null)
                return null;
            int offset = 0;
            // The loop body either returns or breaks on its first pass, so only words[0] is
            // compared with the keyword.
            while (offset < words.Count)
            {
                if (string.Compare(FieldKeywords.removeDoubleDotPrefix(words[offset]), EmbeddedResourceLoader.GetResourceString(19102), true) == 0)
                {
                    offset += 1;

                    // Offset is 1 here. Seven words mean keyword, list, case, axis, projected
                    // flag, direction, value; any other count takes words[1] as the name and
                    // shifts the rest by one, so eight words are needed.
                    switch (words.Count)
                    {
                        case 7:
                            // Projected is true only for ACCEPT.YES, and all enum fields must
                            // match their names exactly because Enum.Parse is called without
                            // ignoring case.
                            return new StructLoadBeamUDL(words[offset], int.Parse(words[1 + offset]), (Structure.StructLoads.AxisReference)Enum.Parse(typeof(Structure.StructLoads.AxisReference), words[2 + offset]), (ACCEPT)Enum.Parse(typeof(ACCEPT), words[3 + offset]) == ACCEPT.YES, (ZenviNia.Structure.DIRECTION)Enum.Parse(typeof(ZenviNia.Structure.DIRECTION), words[4 + offset]), double.Parse(words[5 + offset], valleBex.ni)) { m_type = FieldKeywords.getKeyword(words[0 + offset - 1]) };
                        default:
                            return new StructLoadBeamUDL(words[1 + offset], int.Parse(words[2 + offset]), (Structure.StructLoads.AxisReference)Enum.Parse(typeof(Structure.StructLoads.AxisReference), words[3 + offset]), (ACCEPT)Enum.Parse(typeof(ACCEPT), words[4 + offset]) == ACCEPT.YES, (ZenviNia.Structure.DIRECTION)Enum.Parse(typeof(ZenviNia.Structure.DIRECTION), words[5 + offset]), double.Parse(words[6 + offset], valleBex.ni)) { m_type = FieldKeywords.getKeyword(words[offset - 1]), Name = words[offset] };
                    }
                }
                break;
            }
            return null;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pd">Identifier of loaded element</param>
        /// <param name="lc">LoadCase</param>
        /// <param name="axis">Axis system for load interpretation</param>
        /// <param name="proj">Is length projected or measured along object</param>
        /// <param name="dir">Direction of load</param>
        /// <param name="load">Load value</param>
        internal StructLoadBeamUDL(int pd, StructLoadCase lc, AxisReference axis, bool proj, ZenviNia.Structure.DIRECTION dir, double load) : base(pd.ToString(), lc.m_ID, axis, proj, dir, load) { }

        internal override void AddToIfcModel(IfcStructuralAnalysisModel model, IfcStructuralLoadCase lc)
        {
            // Only AxisReference.LOCAL makes the load local; every other axis setting is passed on
            // as global.
            bool globalLoad = mAxisRef != AxisReference.LOCAL;
            // X, Y and Z scale the matching unit axis by LoadValue into the force, and XX, YY and
            // ZZ do the same for the moment, leaving the other vector zero. For example, YY with 4
            // gives moment (0,4,0) and no force.
            Rhino.Geometry.Vector3d force = LoadValue * (mDir == ZenviNia.Structure.DIRECTION.X ? Rhino.Geometry.Vector3d.XAxis : (mDir == ZenviNia.Structure.DIRECTION.Y ? Rhino.Geometry.Vector3d.YAxis : (mDir == ZenviNia.Structure.DIRECTION.Z ? Rhino.Geometry.Vector3d.ZAxis : Rhino.Geometry.Vector3d.Zero)));
            Rhino.Geometry.Vector3d moment = LoadValue * (mDir == ZenviNia.Structure.DIRECTION.XX ? Rhino.Geometry.Vector3d.XAxis : (mDir == ZenviNia.Structure.DIRECTION.YY ? Rhino.Geometry.Vector3d.YAxis : (mDir == ZenviNia.Structure.DIRECTION.ZZ ? Rhino.Geometry.Vector3d.ZAxis : Rhino.Geometry.Vector3d.Zero)));
            IfcStructuralLoadLinearForce forceAction = new IfcStructuralLoadLinearForce(model.m_db) { Name = mId };
            // Zero vectors are left unset, so the entity carries only the component in use.
            if (!force.IsZero)
                forceAction.LinearForce = force;
            if (!moment.IsZero)
                forceAction.LinearMoment = moment;
            // The stored projected flag and the axis choice are both passed on, together with the
            // single shared entity for every curve member.
            lc.addLoad(mId, GetCurveMembers(), forceAction, globalLoad, mProjected, new List<int>());
        }
    }
}
