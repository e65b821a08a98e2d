/*
 * Holds a load that varies linearly along beam elements between two positions and two magnitudes,
 * read from a text record and written into an IFC structural analysis model. The constructor
 * passes the start magnitude to the base as LoadValue and keeps the end magnitude and both
 * positions here. FromFields11 picks the unnamed or named field layout by word count.
 * AddToIfcModel turns the direction into start and end force or moment vectors, builds
 * linear-force entities from them, and creates one curve action per listed element.
 */
using ZenviNia;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;

using System;
using System.Collections.Generic;

using Rhino.Geometry;

internal class StructLoadBeamLinearVarying : StructLoadDist
{
    /// <summary>
    /// These are positions along the member, not magnitudes; a negative position is later read as a
    /// fraction of the member's length.
    /// </summary>
    internal double StartValue, EndValue;
    /// <summary>
    /// Magnitude at the end position; the start magnitude is the base LoadValue.
    /// </summary>
    internal double EndMagnitude = double.NaN;
    /// <summary>
    /// Construct StructLoadBeamLinearVarying
    /// </summary>
    /// <param name="list">StructList of loaded elements</param>
    /// <param name="caseID">Identifier of loadcase</param>
    /// <param name="axis">Axis system for load interpretation</param>
    /// <param name="projected">Is length projected or measured along object</param>
    /// <param name="dir">Direction of load</param>
    /// <param name="posStart">Position along loaded member that load starts from</param>
    /// <param name="loadStart">Load value applied at start</param>
    /// <param name="posEnd">Position along loaded member that load ends</param>
    /// <param name="loadEnd">Load value applied at end</param>
    internal StructLoadBeamLinearVarying(string list, int caseID, AxisReference axis, bool projected, ZenviNia.Structure.DIRECTION dir, double posStart, double loadStart, double posEnd, double loadEnd) : base(list, caseID, axis, projected, dir, loadStart)
    {
        EndMagnitude = loadEnd;
        StartValue = posStart;
        EndValue = posEnd;
    }
    /// <summary>
    /// Default scale factors are passed, and FromFields11 does not read them.
    /// </summary>
    internal static StructLoadBeamLinearVarying Parse(string str) { return FromFields11(getFields(str), new StructureModel.ScaleFactors()); }
    internal static StructLoadBeamLinearVarying FromFields11(List<string> words, StructureModel.ScaleFactors scale)
    {
        if (words == null)
            return null;
        // The first word, without any double-dot prefix, must match the embedded keyword ignoring
        // case.
        if (string.Compare(FieldKeywords.removeDoubleDotPrefix(words[0]), EmbeddedResourceLoader.GetResourceString(19722), true) != 0)
            return null;
        // Ten words are the unnamed layout: keyword, list, case, axis, projected flag, direction,
        // start position, start value, end position, end value. Any other count is read with a
        // name at words[1] and every later field shifted by one, which needs at least eleven
        // words.
        if (words.Count == 10)
        {
            double posStart = parsePosition(words[6]);
            double posEnd = parsePosition(words[8]);
            // The projected flag is true only when the field parses to ACCEPT.YES; Enum.Parse is
            // case-sensitive here, so names must match exactly.
            return new StructLoadBeamLinearVarying(words[1], int.Parse(words[2]), (AxisReference)Enum.Parse(typeof(AxisReference), words[3]), (ACCEPT)Enum.Parse(typeof(ACCEPT), words[4]) == ACCEPT.YES, (ZenviNia.Structure.DIRECTION)Enum.Parse(typeof(ZenviNia.Structure.DIRECTION), words[5]), posStart, double.Parse(words[7], valleBex.ni), posEnd, double.Parse(words[9], valleBex.ni)) { m_type = FieldKeywords.getKeyword(words[0]) };
        }
        double start = parsePosition(words[7]);
        double end = parsePosition(words[9]);
        return new StructLoadBeamLinearVarying(words[2], int.Parse(words[3]), (AxisReference)Enum.Parse(typeof(AxisReference), words[4]), (ACCEPT)Enum.Parse(typeof(ACCEPT), words[5]) == ACCEPT.YES, (ZenviNia.Structure.DIRECTION)Enum.Parse(typeof(ZenviNia.Structure.DIRECTION), words[6]), start, double.Parse(words[8], valleBex.ni), end, double.Parse(words[10], valleBex.ni)) { m_type = FieldKeywords.getKeyword(words[0]), Name = words[1] };
    }

    internal override void AddToIfcModel(IfcStructuralAnalysisModel model, IfcStructuralLoadCase lc)
    {
        // Only element ids are requested; a null result leaves the model untouched.
        List<int> ids = getIDs(ZenviNia.Structure.StructLists.StructListType.ELEMENT);
        if (ids != null)
        {
            bool globalLoad = true;
            bool proj = false;

            Rhino.Geometry.Vector3d forceStart = Vector3d.Zero, forceEnd = Vector3d.Zero, momentStart = Vector3d.Zero, momentEnd = Vector3d.Zero;
            // X, Y and Z fill the force vectors and XX, YY and ZZ fill the moment vectors; any
            // other direction leaves all four zero. For example, Z with start 3 and end 7 gives
            // forces (0,0,3) and (0,0,7) and zero moments.
            if (mDir == ZenviNia.Structure.DIRECTION.X)
            {
                forceStart = new Rhino.Geometry.Vector3d(LoadValue, 0, 0);
                forceEnd = new Rhino.Geometry.Vector3d(EndMagnitude, 0, 0);
            }
            else if (mDir == ZenviNia.Structure.DIRECTION.Y)
            {
                forceStart = new Rhino.Geometry.Vector3d(0, LoadValue, 0);
                forceEnd = new Rhino.Geometry.Vector3d(0, EndMagnitude, 0);
            }
            else if (mDir == ZenviNia.Structure.DIRECTION.Z)
            {
                forceStart = new Rhino.Geometry.Vector3d(0, 0, LoadValue);
                forceEnd = new Rhino.Geometry.Vector3d(0, 0, EndMagnitude);
            }
            if (mDir == ZenviNia.Structure.DIRECTION.XX)
            {
                momentStart = new Rhino.Geometry.Vector3d(LoadValue, 0, 0);
                momentEnd = new Rhino.Geometry.Vector3d(EndMagnitude, 0, 0);
            }
            else if (mDir == ZenviNia.Structure.DIRECTION.YY)
            {
                momentStart = new Rhino.Geometry.Vector3d(0, LoadValue, 0);
                momentEnd = new Rhino.Geometry.Vector3d(0, EndMagnitude, 0);
            }
            else if (mDir == ZenviNia.Structure.DIRECTION.ZZ)
            {
                momentStart = new Rhino.Geometry.Vector3d(0, 0, LoadValue);
                momentEnd = new Rhino.Geometry.Vector3d(0, 0, EndMagnitude);
            }

            IfcStructuralLoadLinearForce forceActionStart = new IfcStructuralLoadLinearForce(model.m_db) { Name = "Line Load " + CaseNumber.ToString() + ": " + mId };
            IfcStructuralLoadLinearForce forceActionEnd = null;
            // Zero vectors are not assigned, so the entity carries only the force or the moment
            // that is in use.
            if (!forceStart.IsZero)
                forceActionStart.LinearForce = forceStart;
            if (!momentStart.IsZero)
                forceActionStart.LinearMoment = momentStart;

            // Equal start and end vectors reuse one entity; 5 and -5 get one each.
            if ((forceStart - forceEnd).Length < 1e-9 && (momentStart - momentEnd).Length < 1e-9)
                forceActionEnd = forceActionStart;
            else
            {
                forceActionEnd = new IfcStructuralLoadLinearForce(model.m_db) { Name = "Line Load " + CaseNumber.ToString() + ": " + mId };
                if (!forceEnd.IsZero)
                    forceActionEnd.LinearForce = forceEnd;
                if (!momentEnd.IsZero)
                    forceActionEnd.LinearMoment = momentEnd;
            }

            // With both positions non-negative one configuration is shared by every element;
            // otherwise it stays null here and is built per element from that element's length.
            IfcStructuralLoadConfiguration loadConfig = null;
            if (StartValue >= 0 && EndValue >= 0)
                loadConfig = new IfcStructuralLoadConfiguration(forceActionStart, StartValue, forceActionEnd, EndValue);
            List<IfcStructuralAction> actions = new List<IfcStructuralAction>();
            for (int iRef = 0; iRef < ids.Count; iRef++)
            {
                IfcStructuralLoadConfiguration internalConfig = loadConfig;
                // Each id indexes ModelRegistry.CurrentModel.m_elems directly, so it must be
                // present there.
                ZenviNia.Structure.Elements.StructElem elem = ModelRegistry.CurrentModel.m_elems[ids[iRef]];
                // A negative position is a fraction of the member's length; a positive one stays as
                // it is. For example, start 2 and end -0.5 on a 10 m member give 2 and 5.
                if (StartValue < 0 || EndValue < 0)
                {
                    Rhino.Geometry.Line line = elem.GetLine();
                    internalConfig = new IfcStructuralLoadConfiguration(forceActionStart, StartValue < 0 ? -StartValue * line.Length : StartValue, forceActionEnd, EndValue < 0 ? -EndValue * line.Length : EndValue);
                }
                // The element's IFC object is cast to a curve member, which gives null for any
                // other type; globalLoad is true and proj false whatever the stored axis and
                // projected settings are, and the activity type is LINEAR.
                actions.Add(new IfcStructuralCurveAction(lc, elem.m_ifcObj as IfcStructuralCurveMember, internalConfig, globalLoad, proj, IfcStructuralCurveActivityTypeEnum.LINEAR));
            }
        }
    }
}
