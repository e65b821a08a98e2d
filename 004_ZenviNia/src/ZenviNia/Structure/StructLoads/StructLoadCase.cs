/*
 * Models load cases, load combinations and single loads of a structure, and maps them to IFC load
 * objects. Every lookup goes through the shared model in ModelRegistry.mModel. A load belongs to a
 * case through its CaseNumber, and a combination names cases by id in its definition text.
 * StructLoad.FromFields builds a concrete load by trying each subclass parser in turn. Loads
 * resolve their list text into node or element ids, and those ids select the IFC connections or
 * members that AddToIfcModel attaches the load to.
 */
using ZenviNia.Ifc;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.StructLists;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Structure.StructLoads
{
    public struct StructLoadDirection
    {
        public AxisReference mDefinedBy;
        public DIRECTION mDir;
        public StructLoadDirection(AxisReference reference, DIRECTION axis)
        {
            mDefinedBy = reference;
            mDir = axis;
        }
    }
    public class StructLoadAggregate : StructObj
    {
        public StructLoadAggregate() : base() { }
        public StructLoadAggregate(StructLoadAggregate a) : base(a) { }
        public StructLoadAggregate(int id, string name) : base(id, name) { }
    }
    public class StructLoadCase : StructLoadAggregate
    {
        public enum TYPE2
        {
            UNDEF, //UNDEFINED
            PERM_SELF, //Permanent Load Self Weight and other fixed installed components
            PERM_SOIL, //Permanent Load from Soil and ground water
            PERM_EQUIV, //Permanent Load Equivalent to Prestress
            PRESTRESS, //Prestress after resistance is obtained
            VAR_IMP, //Variable Load Imposed
            VAR_ROOF, //Variable Load Imposed Roof
            VAR_WIND, //Variable Load Wind
            VAR_SNOW, //Variable Load Snow
            VAR_RAIN, //Variable Load Rain
            VAR_TEMP, //Variable Load Temperature
            VAR_EQUIV, //Variable Load Equivalent to Prestress
            ACCIDENTAL, //Accidental Load
            EQE_ACC //EQE Accidental Load
        }
        /// <summary>
        /// Load case category; the three static methods below map it to and from the IFC action
        /// source and action type.
        /// </summary>
        public enum TYPE
        {
            DEAD,
            IMPOSED,
            WIND,
            SNOW,
            NOTIONAL,
            SEISMIC,
            UNDEF,
        }
        public TYPE mType;
        public bool mBridge = false;
        string mDescription = "";
        public string Description { get { return mDescription; } set { mDescription = value; } }
        /// <summary>
        /// Loads held by this case. retractLists rewrites these, while getLoads ignores this list
        /// and scans the model's mLoads instead.
        /// </summary>
        internal List<StructLoad> loads = new List<StructLoad>();
        internal IfcStructuralLoadCase IfcLoadCase = null;
        public StructLoadCase() : base() { }
        public StructLoadCase(int caseID, string title, TYPE type, bool bridge) : base(caseID, title)
        {
            mType = type;
            mBridge = bridge;
        }
        protected StructLoadCase(int caseID, string title) : base(caseID, title) { }
        /// <summary>
        /// Rewrites each held load's list text in compact form. The text is parsed as a list of the
        /// load's own list type and compacted, and the trimmed definition replaces it in place.
        /// </summary>
        public void retractLists()
        {
            foreach (StructLoad l in loads)
            { 
                StructListType slType = l.GetListType();
                StructList slOut = new StructList(0, "", slType, l.loadList, ModelRegistry);
                slOut.CompactDefinition();
                l.loadList = slOut.definition.Trim();
            }    
        }
        /// <summary>
        /// Returns every non-null load in the model whose CaseNumber equals this case's mID. For
        /// each hit, the short class name (such as StructLoadNode) is appended to types, so types
        /// lines up with the result only if it starts empty.
        /// </summary>
        public List<StructLoad> getLoads(List<string> types)
        {
            List<StructLoad> rs = new List<StructLoad>();
            foreach (StructLoad sl in ModelRegistry.mModel.mLoads)
            {
                if (sl == null)
                    continue;
                if (mID != sl.CaseNumber)
                    continue;
                types.Add(sl.GetType().ToString().Split('.').Last());
                rs.Add(sl);
            }
            return rs;
        }
        /// <summary>
        /// Six IFC action sources map to a category; every other source becomes UNDEF.
        /// </summary>
        internal static TYPE TypeFromActionSource(IfcActionSourceTypeEnum a)
        {
            switch (a)
            {
                case IfcActionSourceTypeEnum.DEAD_LOAD_G:
                    return TYPE.DEAD;
                case IfcActionSourceTypeEnum.LIVE_LOAD_Q:
                    return TYPE.IMPOSED;
                case IfcActionSourceTypeEnum.WIND_W:
                    return TYPE.WIND;
                case IfcActionSourceTypeEnum.SNOW_S:
                    return TYPE.SNOW;
                case IfcActionSourceTypeEnum.SYSTEM_IMPERFECTION:
                    return TYPE.NOTIONAL;
                case IfcActionSourceTypeEnum.EARTHQUAKE_E:
                    return TYPE.SEISMIC;
            }
            return TYPE.UNDEF;
        }
        /// <summary>
        /// NOTIONAL and UNDEF both fall to USERDEFINED, so passing the result back through
        /// TypeFromActionSource gives UNDEF for them; the other five categories come back
        /// unchanged.
        /// </summary>
        internal static IfcActionSourceTypeEnum ActionSourceFromType(TYPE a)
        {
            switch (a)
            {
                case TYPE.DEAD:
                    return IfcActionSourceTypeEnum.DEAD_LOAD_G;
                case TYPE.IMPOSED:
                    return IfcActionSourceTypeEnum.LIVE_LOAD_Q;
                case TYPE.WIND:
                    return IfcActionSourceTypeEnum.WIND_W;
                case TYPE.SNOW:
                    return IfcActionSourceTypeEnum.SNOW_S;
                case TYPE.SEISMIC:
                    return IfcActionSourceTypeEnum.EARTHQUAKE_E;
            }
            return IfcActionSourceTypeEnum.USERDEFINED;
        }
        /// <summary>
        /// Only DEAD is permanent. IMPOSED, SNOW, WIND and SEISMIC are variable, and NOTIONAL and
        /// UNDEF give NOTDEFINED.
        /// </summary>
        internal static IfcActionTypeEnum ActionTypeFromType(TYPE a)
        {
            switch (a)
            {
                case TYPE.DEAD:
                    return IfcActionTypeEnum.PERMANENT_G;
                case TYPE.IMPOSED:
                case TYPE.SNOW:
                case TYPE.WIND:
                case TYPE.SEISMIC:
                    return IfcActionTypeEnum.VARIABLE_Q;
            }
            return IfcActionTypeEnum.NOTDEFINED;
        }
        /// <summary>
        /// Builds a new IFC load case named after this case, with this object's Guid and its
        /// numeric id as the description. Each call replaces the case cached in IfcLoadCase.
        /// </summary>
        internal IfcStructuralLoadCase ToIfc(IfcStructuralAnalysisModel model)
        {
            IfcStructuralLoadCase slc = new IfcStructuralLoadCase(model, mName) { Guid = Guid, Description = mID.ToString() };
            slc.ActionType = ActionTypeFromType(mType);
            slc.ActionSource = ActionSourceFromType(mType);
            IfcLoadCase = slc;
            return IfcLoadCase;
        }
    }
    public class StructLoadCaseCombination : StructLoadAggregate
    {
        IfcStructuralLoadGroup mLoadGroup = null;
        public string mDef = "";
        public StructLoadCaseCombination() : base() { }
        public StructLoadCaseCombination(int id, string title, string combination) : base(id, title) { mDef = combination; }
        protected StructLoadCaseCombination(int caseID, string title) : base(caseID, title) { }

        internal static StructLoadCaseCombination Parse(string str)
        {
            return FromFields(StructObj.getFields(str));
        }
        /// <summary>
        /// Returns null for a null list or when the normalized first field is not "COMBI" in any
        /// letter case. Otherwise fields 1 to 3 become id, title and definition, so a non-numeric
        /// id or fewer than four fields throws.
        /// </summary>
        internal static StructLoadCaseCombination FromFields(List<string> fields)
        {
            if (fields == null)
                return null;
            if (string.Compare(FieldKeywords.Normalize(fields[0]), "COMBI", true) == 0)
                return new StructLoadCaseCombination(int.Parse(fields[1]), fields[2], fields[3]);
            return null;
        }

        /// <summary>
        /// Parses mDef into (factor, case) pairs in order. Text before each 'A' is the factor, and
        /// the digits after it are a case id in mCases; '+' and spaces are ignored. For example,
        /// "1.35A1+1.5A2" gives (1.35, case 1) and (1.5, case 2).
        /// </summary>
        public List<Tuple<double,StructLoadCase>> Cases()
        {
            List<Tuple<double,StructLoadCase>> rs = new List<Tuple<double,StructLoadCase>>();
            int sign = 1;
            string str = "";
            for (int i = 0; i < mDef.Length;)
            {
                char c = mDef[i];
                if (c == 'A')
                {
                    double value = 1;
                    // TryParse leaves value at 0 when it fails, so it is set back to 1. A term
                    // with no factor text, such as "A3", therefore counts once.
                    if (!double.TryParse(str, out value))
                        value = 1;
                    // A definition that ends in 'A' gives a term with no case id, which is skipped.
                    c = ++i < mDef.Length ? mDef[i] : ' ';
                    str = "";
                    while (char.IsDigit(c))
                    {
                        str += c;
                        if (++i == mDef.Length)
                            break;
                        c = mDef[i];
                    }
                    int index = 0;
                    // When no digits follow 'A', no term is added, and a case id whose mCases
                    // entry is null adds nothing either.
                    if (int.TryParse(str, out index))
                    {
                        StructLoadCase slc = ModelRegistry.mModel.mCases[index];
                        if (slc != null)
                            rs.Add(new Tuple<double, StructLoadCase>(value * sign, slc));
                    }
                    sign = 1;
                    str = "";
                }
                // The character that ended the digit run falls through to this switch. A '-' right
                // after a case id therefore negates only the next term: "A1-A2" gives (1, case 1)
                // and (-1, case 2).
                switch (c)
                {
                    case ' ':
                    case '+':
                        break;
                    case '-':
                        sign = -1;
                        break;
                    default:
                        str += c;
                        break;
                }
                i++;
            }
            return rs;
        }
        internal void AddToModel(IfcStructuralAnalysisModel model, List<int> factoredLoadCaseIndicies)
        {
        }
    }
    /// <summary>
    /// A single load, made of the text list of the items it acts on, the id of its case and its
    /// value.
    /// </summary>
    public class StructLoad : StructObj
    {
        internal string loadList = "";
        internal int CaseNumber = 0;
        internal double LoadValue = 0.0;
        public int CaseId
        {
            get { return CaseNumber; }
        }
        public void SetLoad(double loadValue)
        {
            LoadValue = loadValue;
        }
        public StructLoad() : base() { }
        protected StructLoad(string list, int caseID, double load)
        {
            loadList = list;
            CaseNumber = caseID;
            LoadValue = load;
        }
        protected StructLoad(StructLoad sl) : base(sl)
        {
            loadList = sl.loadList;
            CaseNumber = sl.CaseNumber;
            LoadValue = sl.LoadValue;
        }
        internal static StructLoad Parse(string str)
        {
            return FromFields(StructObj.getFields(str), new StructureModel.ScaleFactors());
        }
        /// <summary>
        /// Offers the fields to each parser in a fixed order and returns the first non-null result,
        /// or null. If two parsers accept the same fields, the earlier one wins, so reordering
        /// changes which load type is built.
        /// </summary>
        internal static StructLoad FromFields(List<string> fields, StructureModel.ScaleFactors sf)
        {
            StructLoad sl = StructLoadBeamMoment.FromFields9(fields, sf);
            if (sl != null)
                return sl;
            sl = StructLoadBeamPartialDist.FromFields10(fields, sf);
            if (sl != null)
                return sl;
            sl = StructLoadBeamPrestress.FromFields5(fields, sf);
            if (sl != null)
                return sl;
            sl = StructLoadBeamLinearVarying.FromFields11(fields, sf);
            if (sl != null)
                return sl;
            sl = StructLoadBeamStrain.FromFields6(fields, sf);
            if (sl != null)
                return sl;
            sl = StructLoadBeamPoint.FromFields4(fields, sf);
            if (sl != null)
                return sl;
            sl = StructLoadBeamTemp.ParseBeamTemp(fields, sf);
            if (sl != null)
                return sl;
            sl = StructLoadBeamUDL.FromFields7(fields, sf);
            if (sl != null)
                return sl;
            sl = StructLoadNode.ParseNodeLoad(fields, sf);
            if (sl != null)
                return sl;
            sl = StructLoadGravity.ParseGravity(fields, sf);
            if (sl != null)
                return sl;
            sl = StructLoadSettlement.ParseSettlement(fields, sf);
            if (sl != null)
                return sl;
            sl = StructLoad2DFace.FromFields2(fields, sf);
            if (sl != null)
                return sl;
            sl = StructLoad2DDistributed.FromFields8(fields, sf);
            if (sl != null)
                return sl;
            return null;
        }
        /// <summary>
        /// The list type used to read loadList is ELEMENT unless a subclass overrides it;
        /// retractLists and GetPointConnections both depend on it.
        /// </summary>
        internal virtual StructListType GetListType() { return StructListType.ELEMENT; }
        public StructLoadCase getLoadCase()
        {
            return ModelRegistry.mModel.mCases[CaseNumber];
        }
        /// <summary>
        /// Scales the value without storing it; for example, a value of 5 with a factor of 1.5
        /// returns 7.5.
        /// </summary>
        public double getLoad(double scaleFactor)
        {
            return LoadValue * scaleFactor;
        }
        /// <summary>
        /// Returns null for null or empty text. After trimming, one pair of enclosing quotes is
        /// removed. Text that still starts with a quote is looked up as a named list, after every
        /// occurrence of resource string 19500 is stripped. Anything else, or a name that finds no
        /// list, is parsed as a list of the given type; for example, quoted "1 2 3" becomes 1 2 3.
        /// </summary>
        public List<int> getIDs(StructListType type)
        {
            if (string.IsNullOrEmpty(loadList))
                return null;
            string ls = loadList.Trim();
            if (ls[0] == '"')
            {
                if (ls[ls.Length - 1] == '"')
                    ls = ls.Substring(1, ls.Length - 2);
            }
            if (ls[0] == '"')
            {
                StructList list = ModelRegistry.mModel.mListObjects.establishByName(ls.Replace(EmbeddedResourceLoader.GetResourceString(19500), ""));
                if (list != null)
                    return list.GetIds(ModelRegistry.mModel.mListObjects);
            }
            StructList lsNew = new StructList(0, "", type, ls);
            return lsNew.GetIds(ModelRegistry.mModel.mListObjects);
        }
        /// <summary>
        /// The base version does nothing; subclasses override it to add the load under the given
        /// IFC load case.
        /// </summary>
        internal virtual void AddToIfcModel(IfcStructuralAnalysisModel model, IfcStructuralLoadCase ifcLlc) { }
        /// <summary>
        /// Resolves the list to node connections, skipping missing nodes. An empty list gives no
        /// connections.
        /// </summary>
        internal List<IfcStructuralPointConnection> GetPointConnections()
        {
            StructListType listType = GetListType();
            List<int> indexes = getIDs(listType) ?? new List<int>();
            List<IfcStructuralPointConnection> members = new List<IfcStructuralPointConnection>(indexes.Count);
            foreach (int i in indexes)
            {
                StructNode sn = ModelRegistry.mModel.mNodes[i];
                if (sn != null)
                    members.Add(sn.mStructuralPointConnection);
            }
            return members;
        }
        /// <summary>
        /// Reads loadList as an ELEMENT list whatever GetListType returns, and passes no list
        /// registry, unlike getIDs. Missing elements and elements without a curve member are
        /// skipped.
        /// </summary>
        internal List<IfcStructuralCurveMember> GetCurveMembers()
        {
            StructList sl = new StructList(0, "", StructListType.ELEMENT, loadList);
            List<int> indexes = sl.GetIds(null);
            List<IfcStructuralCurveMember> members = new List<IfcStructuralCurveMember>(indexes.Count);
            foreach (int i in indexes)
            {
                StructElem sel = ModelRegistry.mModel.mElements[i];
                if (sel == null)
                    continue;
                IfcStructuralCurveMember ac = sel.mStructuralMember as IfcStructuralCurveMember;
                if (ac != null)
                    members.Add(ac);
            }
            return members;
        }
        /// <summary>
        /// Uses the same id resolution as GetCurveMembers, keeping only elements whose structural
        /// member is a surface member.
        /// </summary>
        internal List<IfcStructuralSurfaceMember> GetSurfaceMembers()
        {
            StructList sl = new StructList(0, "", StructListType.ELEMENT, loadList);
            List<int> indexes = sl.GetIds(null);
            List<IfcStructuralSurfaceMember> members = new List<IfcStructuralSurfaceMember>(indexes.Count);
            foreach (int i in indexes)
            {
                StructElem selem = ModelRegistry.mModel.mElements[i];
                if (selem == null)
                    continue;
                if(selem.mStructuralMember is IfcStructuralSurfaceMember)
                    members.Add(selem.mStructuralMember as IfcStructuralSurfaceMember);
            }
            return members;
        }
    }
    /// <summary>
    /// A distributed load with a direction, an axis reference that says which axes the direction is
    /// measured in, and a projected flag.
    /// </summary>
    public abstract class StructLoadDist : StructLoad, IStructLoadDirected, IStructDistributedLoad
    {
        public AxisReference mAxisRef;
        internal int AxisIndex = 0;
        public DIRECTION mDir = DIRECTION.X;
        public bool mProjected = false;
        /// <summary>
        /// Matches the keywords in any letter case, with MEMBER giving ELEMENT. Numeric text gives
        /// AXIS and is written to axis. Because TryParse writes its out argument, unknown text also
        /// resets axis to 0 before falling back to GLOBAL. For example, "3" gives AXIS with axis 3.
        /// </summary>
        internal static AxisReference ParseAxisReference(string str, ref int axis)
        {
            if (string.Compare(str, "GLOBAL", StringComparison.OrdinalIgnoreCase) == 0)
                return AxisReference.GLOBAL;
            if (string.Compare(str, "LOCAL", StringComparison.OrdinalIgnoreCase) == 0)
                return AxisReference.LOCAL;
            if (string.Compare(str, "MEMBER", StringComparison.OrdinalIgnoreCase) == 0)
                return AxisReference.ELEMENT;
            if (int.TryParse(str, out axis))
                return AxisReference.AXIS;
            return AxisReference.GLOBAL;
        }
        public StructLoadDist() : base() { }
        protected StructLoadDist(StructLoadDist ld) : base(ld)
        {
            LoadValue = ld.LoadValue;
            mDir = ld.mDir;
            mAxisRef = ld.mAxisRef;
            AxisIndex = ld.AxisIndex;
            mProjected = ld.mProjected;
        }
        /// <summary>
        /// The sign of axis picks the reference: above 0 gives AXIS, below 0 gives LOCAL and 0
        /// gives GLOBAL. AxisIndex keeps the raw value, so -1 stays -1.
        /// </summary>
        protected StructLoadDist(string list, int caseID, int axis, bool projected, DIRECTION dir, double load) : this(list, caseID, projected, dir, load)
        {
            AxisIndex = axis;
            if (axis > 0)
                mAxisRef = AxisReference.AXIS;
            else if (axis < 0)
                mAxisRef = AxisReference.LOCAL;
            else
                mAxisRef = AxisReference.GLOBAL;
        }
        /// <summary>
        /// AxisIndex stays 0 here, so an AXIS reference built through this constructor reads
        /// mAxes[0].
        /// </summary>
        protected StructLoadDist(string list, int caseID, AxisReference axisref, bool projected, DIRECTION dir, double load) : this(list, caseID, projected, dir, load)
        {
            mAxisRef = axisref;
        }
        private StructLoadDist(string list, int caseID, bool projected, DIRECTION dir, double load) : base(list, caseID, load)
        {
            mDir = dir;
            mProjected = projected;
        }
        /// <summary>
        /// Only a numbered axis (AXIS) looks up a stored axis; every other reference gets a fresh
        /// world-XY global axis.
        /// </summary>
        public StructAxis StructAxis()
        {
            if (mAxisRef == AxisReference.AXIS)
                return ModelRegistry.mModel.mAxes[AxisIndex];
            return new StructAxis(0, "GLOBAL", STRUCTAXISTYPE.CART, Plane.WorldXY);
        }
    }
    public class StructLoad2DFace : StructLoadDist
    {
        internal double ParamX = double.NaN, ParamY = double.NaN, ParamZ = double.NaN;
        internal StructLoad2DFace() : base() { }
        internal StructLoad2DFace(StructLoad2DFace s) : base(s) { }
        internal static StructLoad2DFace Parse(string str)
        {
            return FromFields2(StructObj.getFields(str), new StructureModel.ScaleFactors());
        }
        internal static StructLoad2DFace FromFields2(List<string> fields, StructureModel.ScaleFactors scaleFactors)
        {
            return null;
        }
        /// <summary>
        /// The force is LoadValue times the global X, Y or Z unit vector, or zero for other
        /// directions; for example, -2 in Z gives (0, 0, -2). It goes to loadList's surface members
        /// and is flagged global only when mAxisRef is GLOBAL.
        /// </summary>
        internal override void AddToIfcModel(IfcStructuralAnalysisModel model, IfcStructuralLoadCase ifcLlc)
        {
            Vector3d f = LoadValue * (mDir == DIRECTION.X ? Vector3d.XAxis : mDir == DIRECTION.Y ? Vector3d.YAxis : mDir == DIRECTION.Z ? Vector3d.ZAxis : Vector3d.Zero);
            Vector3d m = LoadValue * (mDir == DIRECTION.XX ? Vector3d.XAxis : mDir == DIRECTION.YY ? Vector3d.YAxis : mDir == DIRECTION.ZZ ? Vector3d.ZAxis : Vector3d.Zero);
            ifcLlc.addForce(mName, GetSurfaceMembers(), new IfcStructuralLoadPlanarForce(model.Project) { Name=mName, PlanarForce=f }, mAxisRef== AxisReference.GLOBAL, mProjected, new List<int>());
        }
    }
}
