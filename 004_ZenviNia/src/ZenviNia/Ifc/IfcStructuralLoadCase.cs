/*
 * Represents a structural load case that, from IFC4 on, also carries self-weight coefficients, and
 * that builds and groups the structural actions applied to model members. The constructor lets the
 * base register the case with its analysis model as a LOAD_CASE and then adds a group-assignment
 * relation for it. BuildStringSTEP and parseSTEP add the coefficient attribute after the base
 * attributes, in the same order. The Create helpers make one action per target, give them all the
 * same name and load, and append their STEP ids to a list the caller owns. SelfWeightVector reads
 * and writes the same coefficients as a Rhino vector.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    [Serializable]
    public partial class IfcStructuralLoadCase : IfcStructuralLoadGroup
    {
        /// <summary>
        /// IFC2x3 has no load case entity, so it is written as the load group it extends.
        /// </summary>
        public override string StepClassName { get { return Database.mRelease < ReleaseVersion.IFC4 ? "IFCSTRUCTURALLOADGROUP" : base.StepClassName; } }
        /// <summary>
        /// Null means no self-weight was given, and it is written as "$".
        /// </summary>
        internal Tuple<double, double, double> mSelfWeightCoefficients = null;
        internal int mID;
        public Tuple<double, double, double> SelfWeightCoefficients { get { return mSelfWeightCoefficients; } set { mSelfWeightCoefficients = value; } }
        internal IfcStructuralLoadCase() : base() { }
        /// <summary>
        /// The base constructor runs first, so Name is already set when the relation is named. For
        /// example, a case named "Dead" gives the relation the name "Dead Assigns".
        /// </summary>
        public IfcStructuralLoadCase(IfcStructuralAnalysisModel model, string name) : base(model, name, IfcLoadGroupTypeEnum.LOAD_CASE)
        {
            IfcRelAssignsToGroup ra = new IfcRelAssignsToGroup(this);
            ra.Name = Name + " Assigns";
            ra.Description = Description;
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // The self-weight attribute exists only from IFC4 on. Null coefficients write "$"
            // instead of a three-value list, and this must stay in step with parse below.
            return base.BuildStringSTEP(release) + (release < ReleaseVersion.IFC4 ? "" : 
                (mSelfWeightCoefficients != null ? ",(" + ParserSTEP.DoubleToString(mSelfWeightCoefficients.Item1) + "," + ParserSTEP.DoubleToString(mSelfWeightCoefficients.Item2) + "," + ParserSTEP.DoubleToString(mSelfWeightCoefficients.Item3) + ")" : ",$"));
        }
        internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.parseSTEP(str, ref pos, release, len, dictionary);
            // From IFC4 on, one more field is consumed after the base attributes. Only a bracketed
            // list sets the coefficients; any other token leaves them null.
            if (release < ReleaseVersion.IFC4)
                return;
            // This consumes exactly one field and moves pos past it.
            string attr1 = ParserSTEP.StripField(str, ref pos, len);
            if (attr1.StartsWith("("))
            {
                // The outer brackets are cut off, so "(0.,0.,-1.)" becomes "0.,0.,-1.", which
                // splits into three fields. A list with fewer than three entries makes the
                // indexing below throw.
                List<string> attrs3 = ParserSTEP.SplitLineFields(attr1.Substring(1, attr1.Length - 2));
                this.mSelfWeightCoefficients = new Tuple<double, double, double>(double.Parse(attrs3[0], ParserSTEP.NumberFormat), double.Parse(attrs3[1], ParserSTEP.NumberFormat), double.Parse(attrs3[2], ParserSTEP.NumberFormat));
            }
        }

        /// <summary>
        /// Every action shares the one pointLoad object and the same name. Ids are appended in the
        /// order of the connections. An empty connection list returns an empty list and adds no
        /// ids.
        /// </summary>
        internal List<IfcStructuralPointAction> CreatePointActions(string name, List<IfcStructuralPointConnection> connections, IfcStructuralLoadSingleForce pointLoad, bool Linear, List<int> ids)
        {
            List<IfcStructuralPointAction> actions = new List<IfcStructuralPointAction>(connections.Count);
            for (int i = 0; i < connections.Count; i++)
                actions.Add(new IfcStructuralPointAction(this, connections[i], pointLoad, Linear) { Name = name });
            ids.AddRange(actions.ConvertAll(x => x.StepId));
            return actions;
        }
        /// <summary>
        /// This works like CreatePointActions, but it takes a displacement load instead of a force.
        /// </summary>
        internal List<IfcStructuralPointAction> CreatePointDisplacementActions(string name, List<IfcStructuralPointConnection> connections, IfcStructuralLoadSingleDisplacement pointLoad, bool Linear, List<int> ids)
        {
            List<IfcStructuralPointAction> actions = new List<IfcStructuralPointAction>(connections.Count);
            for (int i = 0; i < connections.Count; i++)
                actions.Add(new IfcStructuralPointAction(this, connections[i], pointLoad, Linear) { Name = name });
            ids.AddRange(actions.ConvertAll(x => x.StepId));
            return actions;
        }
        /// <summary>
        /// Projected and Local are passed unchanged to each action. There is one action per curve
        /// member, in list order.
        /// </summary>
        internal List<IfcStructuralLinearAction> CreateLinearActions(string name, List<IfcStructuralCurveMember> members, IfcStructuralLoadLinearForce Linear, bool Projected, bool Local, List<int> ids)
        {
            List<IfcStructuralLinearAction> actions = new List<IfcStructuralLinearAction>(members.Count);
            for (int i = 0; i < members.Count; i++)
                actions.Add(new IfcStructuralLinearAction(this, members[i], Linear, Projected, Local) { Name = name });
            ids.AddRange(actions.ConvertAll(x => x.StepId));
            return actions;
        }
        /// <summary>
        /// Each action gets the same load, flags and activity type. There is one action per member,
        /// in list order.
        /// </summary>
        internal List<IfcStructuralCurveAction> CreateCurveActions(string name, List<IfcStructuralCurveMember> connections, IfcStructuralLoadStatic loadEffects, bool projected, bool local, IfcStructuralCurveActivityTypeEnum type, List<int> ids)
        {
            List<IfcStructuralCurveAction> actions = new List<IfcStructuralCurveAction>(connections.Count);
            for (int i = 0; i < connections.Count; i++)
                actions.Add(new IfcStructuralCurveAction(this, connections[i], loadEffects, projected, local, type) { Name = name });
            ids.AddRange(actions.ConvertAll(x => x.StepId));
            return actions;
        }

        /// <summary>
        /// The members are enumerated once, by ToList, so the ids are read from the built list and
        /// keep the enumeration order, even for a lazy sequence.
        /// </summary>
        internal List<IfcStructuralPlanarAction> CreatePlanarActions(string name, IEnumerable<IfcStructuralSurfaceMember> members, IfcStructuralLoadPlanarForce planeLoad, bool projected, bool local, List<int> ids)
        {
            List<IfcStructuralPlanarAction> actions = members.Select(x => new IfcStructuralPlanarAction(this, x, planeLoad, projected, local) { Name = name }).ToList();
            ids.AddRange(actions.Select(x => x.StepId));
            return actions;
        }

        /// <summary>
        /// ID is kept in mID and is separate from the STEP id.
        /// </summary>
        public int ID { get { return mID; } set { mID = value; } }
        /// <summary>
        /// Uuid is another name for the inherited Guid, so reading or writing either one affects
        /// both.
        /// </summary>
        public Guid Uuid { get { return Guid; } set { Guid = value; } }
        public bool Dummy { get { return false; } set { } }
        /// <summary>
        /// removeHigher is passed to Dispose, and the result is true in every case.
        /// </summary>
        public virtual bool deleteObj(bool removeHigher)
        {
            Dispose(removeHigher);
            return true;
        }
        public void Dispose() { }
        public virtual bool deleteObj() { return true; }
        /// <summary>
        /// The getter cannot tell absent coefficients from (0,0,0), because both come back as
        /// Vector3d.Zero.
        /// </summary>
        public Rhino.Geometry.Vector3d SelfWeightVector
        {
            get
            {
                if (mSelfWeightCoefficients != null)
                    return new Rhino.Geometry.Vector3d(mSelfWeightCoefficients.Item1, mSelfWeightCoefficients.Item2, mSelfWeightCoefficients.Item3);
                return Rhino.Geometry.Vector3d.Zero;
            }
            // A vector that fails IsValid clears the coefficients. The getter then returns Zero
            // and the STEP output writes "$". Setting Vector3d.Zero stores (0,0,0) and writes an
            // explicit list.
            set { mSelfWeightCoefficients = value.IsValid ? new Tuple<double, double, double>(value.X, value.Y, value.Z) : null; }
        }
    }
}
