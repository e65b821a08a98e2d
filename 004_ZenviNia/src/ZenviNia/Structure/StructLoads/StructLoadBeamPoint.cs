using ZenviNia.Ifc;

using System.Collections.Generic;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Point load on beam members, placed along each member by a position factor and applied in one
    /// global direction.
    /// </summary>
    public class StructLoadBeamPoint : StructLoadDist
    {
        /// <summary>
        /// Factor of loaded member length that load is applied
        /// </summary>
        public double Position { get { return PositionValue; } set { PositionValue = value; } }
        /// <summary>
        /// Defaults to mid-length. A negative value is handled in AddToIfcModel as a factor applied
        /// to each member's own line length.
        /// </summary>
        internal double PositionValue = 0.5;
        /// <summary>
        /// Construct StructLoadPoint
        /// </summary>
        /// <param name="list">StructList of loaded elements</param>
        /// <param name="caseID">Identifier of loadcase</param>
        /// <param name="axis">Axis system for load interpretation</param>
        /// <param name="projected">Is length projected or measured along object</param>
        /// <param name="dir">Direction of load</param>
        /// <param name="pos">Factor of loaded member length that load is applied. 0 indicates start, 1 indicates end</param>
        /// <param name="load">Load value applied at point</param>
        public StructLoadBeamPoint(string list, int caseID, Structure.StructLoads.AxisReference axis, bool projected, ZenviNia.Structure.DIRECTION dir, double pos, double load) : base(list, caseID, axis, projected, dir, load) { PositionValue = pos; }

        /// <summary>
        /// Construct StructLoadPoint
        /// </summary>
        /// <param name="list">StructList of loaded elements</param>
        /// <param name="caseID">Identifier of loadcase</param>
        /// <param name="axis">Axis system for load interpretation</param>
        /// <param name="projected">Is length projected or measured along object</param>
        /// <param name="dir">Direction of load</param>
        /// <param name="pos">Factor of loaded member length that load is applied. 0 indicates start, 1 indicates end</param>
        /// <param name="load">Load value applied at point</param>
        public StructLoadBeamPoint(string list, int caseID, int axis, bool projected, ZenviNia.Structure.DIRECTION dir, double pos, double load) : base(list, caseID, axis, projected, dir, load) { PositionValue = pos; }
        /// <summary>
        /// Parsing uses default scale factors, so no unit scaling comes from the caller.
        /// </summary>
        internal static StructLoadBeamPoint Parse(string str) { return FromFields4(getFields(str), new StructureModel.ScaleFactors()); }
        internal static StructLoadBeamPoint FromFields4(List<string> words, StructureModel.ScaleFactors scale)
        {
            // Always returns null, so Parse never yields a point load from text.
            return null;
        }
        internal override void AddToIfcModel(IfcStructuralAnalysisModel model, IfcStructuralLoadCase lc)
        {
            ZenviNia.Structure.StructLists.StructListType listtype = GetListType();
            List<int> ids = getIDs(listtype);

            if (ids != null)
            {
                // Only one of force or moment gets a component. The other stays zero, and a
                // direction outside X..ZZ leaves both zero.
                Rhino.Geometry.Vector3d force = new Rhino.Geometry.Vector3d();
                Rhino.Geometry.Vector3d moment = new Rhino.Geometry.Vector3d();
                if (mDir == ZenviNia.Structure.DIRECTION.X)
                    force = new Rhino.Geometry.Vector3d(LoadValue, 0, 0);
                else if (mDir == ZenviNia.Structure.DIRECTION.Y)
                    force = new Rhino.Geometry.Vector3d(0, LoadValue, 0);
                else if (mDir == ZenviNia.Structure.DIRECTION.Z)
                    force = new Rhino.Geometry.Vector3d(0, 0, LoadValue);
                if (mDir == ZenviNia.Structure.DIRECTION.XX)
                    moment = new Rhino.Geometry.Vector3d(LoadValue, 0, 0);
                else if (mDir == ZenviNia.Structure.DIRECTION.YY)
                    moment = new Rhino.Geometry.Vector3d(0, LoadValue, 0);
                else if (mDir == ZenviNia.Structure.DIRECTION.ZZ)
                    moment = new Rhino.Geometry.Vector3d(0, 0, LoadValue);

                IfcStructuralLoadSingleForce forceAction = new IfcStructuralLoadSingleForce(model.m_db) { Name = "Point Load " + CaseNumber.ToString() + ": " + mId, Force = force, Moment = moment };

                // Non-negative positions share one configuration across all members.
                double pos = PositionValue;
                IfcStructuralLoadConfiguration loadConfig = null;
                if (PositionValue >= 0)
                    loadConfig = new IfcStructuralLoadConfiguration(forceAction, pos);
                List<IfcStructuralAction> actions = new List<IfcStructuralAction>();
                for (int iRef = 0; iRef < ids.Count; iRef++)
                {
                    IfcStructuralLoadConfiguration internalConfig = loadConfig;
                    // Indexes the current model's element table directly, so an id not present
                    // there throws rather than being skipped.
                    ZenviNia.Structure.Elements.StructElem elem = ModelRegistry.CurrentModel.m_elems[ids[iRef]];
                    IfcStructuralCurveMember curveMember = elem.m_ifcObj as IfcStructuralCurveMember;
                    // Elements without an IFC curve member are skipped silently.
                    if (curveMember == null)
                        continue;
                    bool globalLoad = true;
                    // Negative position means a factor of member length. For example, -0.25 on a 8
                    // m member gives 2.0.
                    if (PositionValue < 0)
                    {
                        Rhino.Geometry.Line line = elem.GetLine();
                        pos = line.Length * -PositionValue;
                        internalConfig = new IfcStructuralLoadConfiguration(forceAction, pos);
                    }
                    // The actions list is local and never returned or stored, so this method's
                    // only effect is whatever the IfcStructuralCurveAction constructor does.
                    actions.Add(new IfcStructuralCurveAction(lc, curveMember, internalConfig, globalLoad, false, IfcStructuralCurveActivityTypeEnum.DISCRETE));
                }
            }
        }
    }
}
