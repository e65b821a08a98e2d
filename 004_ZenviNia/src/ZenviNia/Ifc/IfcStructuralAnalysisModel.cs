/*
 * Builds the structural analysis model and writes and reads it as STEP records. The model is a
 * system that groups point connections, curve members and surface members, and records the load
 * groups acting on it. Items join the model in their base constructor through addItem, which also
 * keeps point connections in a list so that FindOrCreatePoint can reuse a node within a tolerance.
 * Member-to-connection and activity-to-item relations are objects whose connect method fills both
 * sides; parseSTEP calls the same method, so the back lists are rebuilt on reading. A boundary
 * node condition holds six stiffness selects, each written as "$", an IFCBOOLEAN or a stiffness
 * measure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	/// <summary>A structural analysis model: the point connections and members grouped in it, and the load groups it is loaded by.</summary>
	[Serializable]
	public partial class IfcStructuralAnalysisModel : IfcSystem
	{
		internal IfcAnalysisModelTypeEnum mPredefinedType = IfcAnalysisModelTypeEnum.NOTDEFINED;
		/// <summary>
		/// Written in the LoadedBy slot; addResultGroup appends to it without a duplicate check.
		/// </summary>
		internal List<IfcStructuralLoadGroup> mLoadedBy = new List<IfcStructuralLoadGroup>();
		internal IfcObjectPlacement mSharedPlacement = null;
		/// <summary>
		/// Point connections that came in through addItem; FindOrCreatePoint searches only this
		/// list.
		/// </summary>
		internal List<IfcStructuralPointConnection> mPoints = new List<IfcStructuralPointConnection>();
		public IfcAnalysisModelTypeEnum PredefinedType { get { return mPredefinedType; } set { mPredefinedType = value; } }
		public List<IfcStructuralLoadGroup> LoadedBy { get { return mLoadedBy; } }
		public IfcObjectPlacement SharedPlacement { get { return mSharedPlacement; } set { mSharedPlacement = value; } }
		internal IfcStructuralAnalysisModel() : base() { }
		/// <summary>
		/// The building's placement becomes the shared placement, which every item built later in
		/// this model takes through the IfcStructuralItem constructor.
		/// </summary>
		public IfcStructuralAnalysisModel(IfcSpatialElement building, string name, IfcAnalysisModelTypeEnum type) : base(building.Database, name)
		{
			mPredefinedType = type;
			mSharedPlacement = building.ObjectPlacement;
		}
		/// <summary>The items grouped in this model.</summary>
		public IEnumerable<IfcStructuralItem> Items { get { return mIsGroupedBy.SelectMany(x => x.RelatedObjects).OfType<IfcStructuralItem>(); } }
		/// <summary>
		/// Called from the IfcStructuralItem constructor, so it runs before a derived constructor
		/// body sets the item's representation.
		/// </summary>
		internal void addItem(IfcStructuralItem item)
		{
			// Only the model's first group relation receives items; one is created when the model
			// has none.
			if (mIsGroupedBy.Count == 0)
				new IfcRelAssignsToGroup(this);
			mIsGroupedBy[0].addRelated(item);
			if (item is IfcStructuralPointConnection point)
				mPoints.Add(point);
		}
		internal void addResultGroup(IfcStructuralLoadGroup group)
		{
			mLoadedBy.Add(group);
		}
		/// <summary>The point connection within tol of point, or a new one there with the condition.</summary>
		internal IfcStructuralPointConnection FindOrCreatePoint(Point3d point, IfcBoundaryNodeCondition condition, double tol)
		{
			// Returns the first point in insertion order whose distance is no more than tol, not
			// the nearest one; with earlier and later points at 0.02 and 0.01 and tol 0.05, the
			// earlier one is returned.
			IfcStructuralPointConnection found = mPoints.FirstOrDefault(x => x.Location.DistanceTo(point) <= tol);
			if (found != null)
				return found;
			// The new connection adds itself to mPoints through its base constructor, so later
			// searches find it. The condition is applied only to a new point; a found point keeps
			// its own condition.
			return new IfcStructuralPointConnection(this, "", new IfcVertexPoint(new IfcCartesianPoint(Database, point))) { AppliedCondition = condition };
		}
		/// <summary>As above; a new point connection gets the id.</summary>
		internal IfcStructuralPointConnection FindOrCreatePoint(Point3d point, IfcBoundaryNodeCondition condition, double tol, int id)
		{
			// A new point is detected by mPoints growing, so id is set only on a created point and
			// a reused point keeps its ID.
			int count = mPoints.Count;
			IfcStructuralPointConnection point0 = FindOrCreatePoint(point, condition, tol);
			if (mPoints.Count > count)
				point0.ID = id;
			return point0;
		}
		/// <summary>How an analysis model is read from, or detected in, a model.</summary>
		public class ConvertFromIfcOptions
		{
			/// <summary>
			/// Detection tolerances given at construction; only MappingMaterialsFilename can be set
			/// afterwards.
			/// </summary>
			internal DetectOptions mDetect;
			public string MappingMaterialsFilename { get; set; } = "";
			public ConvertFromIfcOptions(DetectOptions detect) { mDetect = detect; }
		}
		/// <summary>Tolerances, in metres, for finding nodes.</summary>
		public class DetectOptions
		{
			/// <summary>
			/// Scale factor given at construction, kept apart from the tolerance properties.
			/// </summary>
			internal double mScaleSI;
			public double NodeSeekTolerance { get; set; }
			public double FlexTolerance { get; set; }
			public double VerticalTolerance { get; set; }
			public double BraceNodeSeekTolerance { get; set; }
			public DetectOptions(double scaleSI) { mScaleSI = scaleSI; }
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Writes the type enum, "$", the load group links or "$" when there are none, "$", and
			// the shared placement link.
			return base.BuildStringSTEP(release) + ",." + mPredefinedType + ".,$," + (mLoadedBy.Count == 0 ? "$" : ParserSTEP.ListLinksToString(mLoadedBy)) + ",$," + ParserSTEP.ObjToLinkString(mSharedPlacement);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			Enum.TryParse(ParserSTEP.StripEnum(str, ref pos, len), true, out mPredefinedType);
			// Skips the field written as "$" so that the next field is the load group list.
			ParserSTEP.StripField(str, ref pos, len);
			// Each link is looked up in dictionary; a record that is not a load group becomes a
			// null entry.
			mLoadedBy = ParserSTEP.StripListLink(str, ref pos, len).ConvertAll(x => dictionary[x] as IfcStructuralLoadGroup);
			// Skips the second unwritten field before the placement link.
			ParserSTEP.StripField(str, ref pos, len);
			mSharedPlacement = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcObjectPlacement;
		}
	}

	/// <summary>A member or connection of an analysis model; its shape is a topology representation.</summary>
	public interface IfcStructuralActivityAssignmentSelect
	{
		int StepId { get; }
	}
	[Serializable]
	public abstract partial class IfcStructuralItem : IfcProduct, IfcStructuralActivityAssignmentSelect
	{
		/// <summary>A number of the item in the program that made it; not written.</summary>
		internal int mID = 0;
		/// <summary>
		/// Kept only in memory; FindOrCreatePoint and the member constructors set it.
		/// </summary>
		public int ID { get { return mID; } set { mID = value; } }
		/// <summary>
		/// Filled by IfcRelConnectsStructuralActivity.connect, once for each activity tied to this
		/// item.
		/// </summary>
		internal List<IfcRelConnectsStructuralActivity> mAssignedStructuralActivity = new List<IfcRelConnectsStructuralActivity>();
		protected IfcStructuralItem() : base() { }
		/// <summary>
		/// model must be non-null: it supplies the database and shared placement, and then
		/// registers the item.
		/// </summary>
		protected IfcStructuralItem(IfcStructuralAnalysisModel model) : base(model.Database, model.SharedPlacement) { model.addItem(this); }
		/// <summary>This item's analysis model.</summary>
		public IfcStructuralAnalysisModel AnalysisModel { get { return mHasAssignments.OfType<IfcRelAssignsToGroup>().Select(x => x.RelatingGroup).OfType<IfcStructuralAnalysisModel>().FirstOrDefault(); } }
	}
	[Serializable]
	public abstract partial class IfcStructuralConnection : IfcStructuralItem
	{
		/// <summary>
		/// Written as a link after the inherited product attributes.
		/// </summary>
		internal IfcBoundaryCondition mAppliedCondition = null;
		/// <summary>
		/// Filled by IfcRelConnectsStructuralMember.connect for each member meeting this
		/// connection.
		/// </summary>
		internal List<IfcRelConnectsStructuralMember> mConnectsStructuralMembers = new List<IfcRelConnectsStructuralMember>();
		public IfcBoundaryCondition AppliedCondition { get { return mAppliedCondition; } set { mAppliedCondition = value; } }
		public List<IfcRelConnectsStructuralMember> ConnectsStructuralMembers { get { return mConnectsStructuralMembers; } }
		protected IfcStructuralConnection() : base() { }
		protected IfcStructuralConnection(IfcStructuralAnalysisModel model) : base(model) { }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mAppliedCondition);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mAppliedCondition = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcBoundaryCondition;
		}
	}
	/// <summary>A node of the analysis model at a vertex.</summary>
	[Serializable]
	public partial class IfcStructuralPointConnection : IfcStructuralConnection
	{
		internal IfcStructuralPointConnection() : base() { }
		internal IfcAxis2Placement3D mConditionCoordinateSystem = null;
		public IfcAxis2Placement3D ConditionCoordinateSystem { get { return mConditionCoordinateSystem; } set { mConditionCoordinateSystem = value; } }
		/// <summary>
		/// Hides the base property on the same field: the getter gives null when the stored
		/// condition is not a node condition.
		/// </summary>
		public new IfcBoundaryNodeCondition AppliedCondition { get { return mAppliedCondition as IfcBoundaryNodeCondition; } set { mAppliedCondition = value; } }
		public Point3d Coordinates { get { return Location; } }
		public IfcStructuralPointConnection(IfcStructuralAnalysisModel model, string name, IfcVertexPoint point) : base(model)
		{
			Name = name;
			// The vertex is wrapped in a topology representation in the Reference subcontext, and
			// Vertex and Location read it back from there.
			Representation = new IfcProductDefinitionShape(new IfcTopologyRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Reference), point));
		}
		/// <summary>The vertex the connection stands at.</summary>
		public IfcVertexPoint Vertex { get { return Representation?.Representations.SelectMany(x => x.Items).OfType<IfcVertexPoint>().FirstOrDefault(); } }
		/// <summary>
		/// Needs a representation holding a vertex point, so it can only be read after the
		/// constructor has set one.
		/// </summary>
		public Point3d Location { get { return Vertex.VertexGeometry.Location; } }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mConditionCoordinateSystem);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// Read after the applied condition because BuildStringSTEP writes it after the base
			// fields.
			mConditionCoordinateSystem = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcAxis2Placement3D;
		}
	}
	[Serializable]
	public abstract partial class IfcStructuralMember : IfcStructuralItem
	{
		/// <summary>
		/// Entries are in the order the relations were made, so for curve members index 0 is the
		/// start and index 1 is the end.
		/// </summary>
		internal List<IfcRelConnectsStructuralMember> mConnectedBy = new List<IfcRelConnectsStructuralMember>();
		public List<IfcRelConnectsStructuralMember> ConnectedBy { get { return mConnectedBy; } }
		protected IfcStructuralMember() : base() { }
		protected IfcStructuralMember(IfcStructuralAnalysisModel model) : base(model) { }
		/// <summary>The material the member is associated with.</summary>
		public IfcMaterialDefinition MaterialSelect
		{
			// Gives the material of the first material association relation.
			get { return mHasAssociations.OfType<IfcRelAssociatesMaterial>().Select(x => x.RelatingMaterial).FirstOrDefault(); }
			// Each set makes a new IfcRelAssociatesMaterial for this member.
			set { new IfcRelAssociatesMaterial(value, this); }
		}
		/// <summary>The physical element this member stands for.</summary>
		public IfcProduct Element { get { return mHasAssignments.OfType<IfcRelAssignsToProduct>().Select(x => x.RelatingProduct).FirstOrDefault(); } }
	}
	/// <summary>A member along an edge between two point connections.</summary>
	[Serializable]
	public partial class IfcStructuralCurveMember : IfcStructuralMember
	{
		/// <summary>What holds at one end of the member: the condition of its connection to the point.</summary>
		public class ExtremityAttributes
		{
			public IfcBoundaryNodeCondition BoundaryCondition { get; set; }
			/// <summary>The end's offset from its point connection; not written.</summary>
			public Tuple<double, double, double> Eccentricity { get; set; }
			public ExtremityAttributes() { }
		}
		/// <summary>
		/// Default type when none is given or parsed.
		/// </summary>
		internal IfcStructuralCurveMemberTypeEnum mPredefinedType = IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;
		internal IfcDirection mAxis = null;
		public IfcStructuralCurveMemberTypeEnum PredefinedType { get { return mPredefinedType; } set { mPredefinedType = value; } }
		public IfcDirection Axis { get { return mAxis; } }
		internal IfcStructuralCurveMember() : base() { }
		/// <summary>Axis is the section's depth direction: the element's, or else world Z (world X for a vertical member).</summary>
		public IfcStructuralCurveMember(IfcStructuralAnalysisModel model, IfcElement element, IfcStructuralPointConnection start, ExtremityAttributes startAttributes, IfcStructuralPointConnection end, ExtremityAttributes endAttributes)
			: this(model, start, startAttributes, end, endAttributes, null, depthAxis(element, end.Location - start.Location, model.Database.Tolerance), 0)
		{
			// The element is assigned only after the chained constructors have built the member
			// and its end relations.
			if (element != null)
				new IfcRelAssignsToProduct(this, element);
		}
		/// <summary>
		/// Uses the element placement's Y axis, or world Z when there is no element, and switches
		/// to world X when that axis is almost parallel to the member.
		/// </summary>
		static Vector3d depthAxis(IfcElement element, Vector3d along, double tolerance)
		{
			Vector3d axis = element == null ? Vector3d.ZAxis : element.ObjectPlacement.getPlacement().YAxis;
			// The cross product length is the member length times the sine of the angle. For along
			// (0,0,3) and Z it is 0, giving X; for along (4,0,0) it is 4, so Z is kept.
			return Vector3d.CrossProduct(along, axis).Length < tolerance ? Vector3d.XAxis : axis;
		}
		/// <summary>A member between two point connections with its section's Z axis.</summary>
		public IfcStructuralCurveMember(IfcStructuralAnalysisModel model, IfcStructuralPointConnection start, IfcStructuralPointConnection end, IfcDirection axis, int id) : base(model)
		{
			// The ID is set here and never written to STEP.
			mID = id;
			mAxis = axis;
			// The edge runs from the start vertex to the end vertex, so both connections need
			// their representations set.
			Representation = new IfcProductDefinitionShape(new IfcTopologyRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Reference), new IfcEdge(start.Vertex, end.Vertex)));
			// Start is connected before end, which places it at mConnectedBy[0]; the next
			// constructor and Points depend on this order.
			new IfcRelConnectsStructuralMember(this, start, null);
			new IfcRelConnectsStructuralMember(this, end, null);
		}
		/// <summary>As above, with the conditions at its ends and its material profile.</summary>
		public IfcStructuralCurveMember(IfcStructuralAnalysisModel model, IfcStructuralPointConnection start, ExtremityAttributes startAttributes, IfcStructuralPointConnection end, ExtremityAttributes endAttributes, IfcMaterialProfile profile, Vector3d axis, int id)
			: this(model, start, end, new IfcDirection(model.Database, axis), id)
		{
			// Replaces the null conditions from the chained constructor; a missing attributes
			// object leaves the end's condition null.
			mConnectedBy[0].mAppliedCondition = startAttributes?.BoundaryCondition;
			mConnectedBy[1].mAppliedCondition = endAttributes?.BoundaryCondition;
			if (profile != null)
				MaterialSelect = profile;
		}
		/// <summary>The member's material and profile: its own material profile, else its element's type's.</summary>
		public void MaterialProfile(ref IfcMaterial material, ref IfcProfileDef profile)
		{
			// Uses the member's own material profile, or else the first profile in the material
			// profile set of its element's type.
			IfcMaterialProfile materialProfile = MaterialSelect as IfcMaterialProfile ?? ((Element as IfcObject)?.RelatingType?.MaterialSelect as IfcMaterialProfileSet)?.MaterialProfiles.FirstOrDefault();
			// When neither is found it returns at once, so the caller's material and profile keep
			// their incoming values.
			if (materialProfile == null)
				return;
			material = materialProfile.mMaterial;
			profile = materialProfile.Profile;
		}
		/// <summary>The point connections at its ends, start first.</summary>
		public List<IfcStructuralPointConnection> Points { get { return mConnectedBy.Select(x => x.RelatedStructuralConnection).OfType<IfcStructuralPointConnection>().ToList(); } }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Appends the member type and then the axis direction link.
			return base.BuildStringSTEP(release) + ",." + mPredefinedType + ".," + ParserSTEP.ObjToLinkString(mAxis);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			Enum.TryParse(ParserSTEP.StripEnum(str, ref pos, len), true, out mPredefinedType);
			// Read after the enum to match the write order.
			mAxis = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcDirection;
		}
	}
	/// <summary>A planar member of the analysis model.</summary>
	[Serializable]
	public partial class IfcStructuralSurfaceMember : IfcStructuralMember
	{
		internal IfcStructuralSurfaceMemberTypeEnum mPredefinedType = IfcStructuralSurfaceMemberTypeEnum.SHELL;
		/// <summary>
		/// NaN stands for no thickness and stays so when no layer is given.
		/// </summary>
		internal double mThickness = double.NaN;
		public double Thickness { get { return mThickness; } }
		internal IfcStructuralSurfaceMember() : base() { }
		/// <summary>A member over a face, with the thickness and material of its layer.</summary>
		public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel model, IfcObjectPlacement placement, IfcFace face, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayer layer, int id)
			: this(model, new IfcTopologyRepresentation(model.Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Reference), face), type, layer, id) { ObjectPlacement = placement ?? ObjectPlacement; }
		/// <summary>A member over a face set.</summary>
		public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel model, IfcTessellatedFaceSet faceSet, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayer layer, int id)
			: this(model, new IfcShapeRepresentation(model.Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Reference), faceSet, ShapeRepresentationType.Tessellation), type, layer, id) { }
		/// <summary>
		/// Shared by both public constructors; the face version then replaces ObjectPlacement only
		/// when its placement argument is non-null.
		/// </summary>
		IfcStructuralSurfaceMember(IfcStructuralAnalysisModel model, IfcShapeModel representation, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayer layer, int id) : base(model)
		{
			mID = id;
			mPredefinedType = type;
			Representation = new IfcProductDefinitionShape(representation);
			if (layer != null)
			{
				// Thickness comes from the layer; a material is associated only when the layer has
				// one.
				mThickness = layer.mLayerThickness;
				if (layer.mMaterial != null)
					MaterialSelect = layer.mMaterial;
			}
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The thickness is written through the optional double form, so NaN and real values
			// pass through the same call.
			return base.BuildStringSTEP(release) + ",." + mPredefinedType + ".," + ParserSTEP.DoubleOptionalToString(mThickness);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			Enum.TryParse(ParserSTEP.StripEnum(str, ref pos, len), true, out mPredefinedType);
			mThickness = ParserSTEP.StripDouble(str, ref pos, len);
		}
	}

	/// <summary>A member connected to a connection, with the condition that holds there.</summary>
	[Serializable]
	public partial class IfcRelConnectsStructuralMember : IfcRelationship
	{
		internal IfcStructuralMember mRelatingStructuralMember = null;
		internal IfcStructuralConnection mRelatedStructuralConnection = null;
		internal IfcBoundaryCondition mAppliedCondition = null;
		public IfcStructuralMember RelatingStructuralMember { get { return mRelatingStructuralMember; } }
		public IfcStructuralConnection RelatedStructuralConnection { get { return mRelatedStructuralConnection; } }
		public IfcBoundaryCondition AppliedCondition { get { return mAppliedCondition; } }
		internal IfcRelConnectsStructuralMember() : base() { }
		/// <summary>
		/// The condition is stored before connect, which fills both sides of the relation.
		/// </summary>
		public IfcRelConnectsStructuralMember(IfcStructuralMember member, IfcStructuralConnection connection, IfcBoundaryCondition condition) : base(member.Database)
		{
			mAppliedCondition = condition;
			connect(member, connection);
		}
		/// <summary>
		/// Each call adds this relation to both lists, so calling it twice for one relation adds it
		/// twice.
		/// </summary>
		void connect(IfcStructuralMember member, IfcStructuralConnection connection)
		{
			mRelatingStructuralMember = member;
			mRelatedStructuralConnection = connection;
			member.mConnectedBy.Add(this);
			connection.mConnectsStructuralMembers.Add(this);
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The last three attributes are always written as "$"; parseSTEP skips exactly three
			// fields to match.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mRelatingStructuralMember) + "," + ParserSTEP.ObjToLinkString(mRelatedStructuralConnection) + "," + ParserSTEP.ObjToLinkString(mAppliedCondition) + ",$,$,$";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The member link comes before the connection link, in the same order as
			// BuildStringSTEP.
			IfcStructuralMember member = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcStructuralMember;
			connect(member, dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcStructuralConnection);
			mAppliedCondition = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcBoundaryCondition;
				ParserSTEP.SkipFields(str, ref pos, len, 3);
		}
	}
	/// <summary>An activity acting on an item.</summary>
	[Serializable]
	public partial class IfcRelConnectsStructuralActivity : IfcRelationship
	{
		internal IfcStructuralItem mRelatingElement = null;
		internal IfcStructuralActivity mRelatedStructuralActivity = null;
		/// <summary>
		/// Exposes the item through the select interface, which offers only StepId.
		/// </summary>
		public IfcStructuralActivityAssignmentSelect RelatingElement { get { return mRelatingElement; } }
		internal IfcRelConnectsStructuralActivity() : base() { }
		public IfcRelConnectsStructuralActivity(IfcStructuralItem item, IfcStructuralActivity activity) : base(item.Database) { connect(item, activity); }
		/// <summary>
		/// The activity keeps one back reference, so a later connect replaces it while the item's
		/// list keeps growing.
		/// </summary>
		void connect(IfcStructuralItem item, IfcStructuralActivity activity)
		{
			mRelatingElement = item;
			mRelatedStructuralActivity = activity;
			item.mAssignedStructuralActivity.Add(this);
			activity.mAssignedToStructuralItem = this;
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mRelatingElement) + "," + ParserSTEP.ObjToLinkString(mRelatedStructuralActivity);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			IfcStructuralItem item = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcStructuralItem;
			connect(item, dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcStructuralActivity);
		}
	}

	/// <summary>The condition at a support or a member end.</summary>
	[Serializable]
	public abstract partial class IfcBoundaryCondition : BaseClassIfc
	{
		internal string mName = "";
		public string Name { get { return mName; } set { mName = value ?? ""; } }
		protected IfcBoundaryCondition() : base() { }
		protected IfcBoundaryCondition(DatabaseIfc db, string name) : base(db) { Name = name; }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Writes only the name; subclasses append their fields.
			return "," + ParserSTEP.StringOptional(mName);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			mName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}

	/// <summary>The condition at a node: for each freedom, rigid, free, or a spring stiffness.</summary>
	[Serializable]
	public partial class IfcBoundaryNodeCondition : IfcBoundaryCondition
	{
		public IfcTranslationalStiffnessSelect TranslationalStiffnessX { get; set; }
		public IfcTranslationalStiffnessSelect TranslationalStiffnessY { get; set; }
		public IfcTranslationalStiffnessSelect TranslationalStiffnessZ { get; set; }
		public IfcRotationalStiffnessSelect RotationalStiffnessX { get; set; }
		public IfcRotationalStiffnessSelect RotationalStiffnessY { get; set; }
		public IfcRotationalStiffnessSelect RotationalStiffnessZ { get; set; }
		internal IfcBoundaryNodeCondition() : base() { }
		public IfcBoundaryNodeCondition(DatabaseIfc db, string name, IfcTranslationalStiffnessSelect x, IfcTranslationalStiffnessSelect y, IfcTranslationalStiffnessSelect z, IfcRotationalStiffnessSelect xx, IfcRotationalStiffnessSelect yy, IfcRotationalStiffnessSelect zz) : base(db, name)
		{
			TranslationalStiffnessX = x;
			TranslationalStiffnessY = y;
			TranslationalStiffnessZ = z;
			RotationalStiffnessX = xx;
			RotationalStiffnessY = yy;
			RotationalStiffnessZ = zz;
		}
		/// <summary>
		/// Fixed order: translations X, Y, Z, then rotations X, Y, Z, which is also the write
		/// order.
		/// </summary>
		IfcStiffnessSelect[] stiffnesses { get { return new IfcStiffnessSelect[] { TranslationalStiffnessX, TranslationalStiffnessY, TranslationalStiffnessZ, RotationalStiffnessX, RotationalStiffnessY, RotationalStiffnessZ }; } }
		/// <summary>The six freedoms as text, the same for conditions that hold the same.</summary>
		internal string Key { get { return string.Join(",", stiffnesses.Select(x => x == null ? "$" : x.ValueString())); } }
		/// <summary>
		/// Key serves as the written field list, so a change to Key changes the file output too.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Key; }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The six fields are read in Key's order; each one is handed whole to
			// IfcStiffnessSelect.Parse.
			TranslationalStiffnessX = IfcStiffnessSelect.Parse<IfcTranslationalStiffnessSelect>(ParserSTEP.StripField(str, ref pos, len));
			TranslationalStiffnessY = IfcStiffnessSelect.Parse<IfcTranslationalStiffnessSelect>(ParserSTEP.StripField(str, ref pos, len));
			TranslationalStiffnessZ = IfcStiffnessSelect.Parse<IfcTranslationalStiffnessSelect>(ParserSTEP.StripField(str, ref pos, len));
			RotationalStiffnessX = IfcStiffnessSelect.Parse<IfcRotationalStiffnessSelect>(ParserSTEP.StripField(str, ref pos, len));
			RotationalStiffnessY = IfcStiffnessSelect.Parse<IfcRotationalStiffnessSelect>(ParserSTEP.StripField(str, ref pos, len));
			RotationalStiffnessZ = IfcStiffnessSelect.Parse<IfcRotationalStiffnessSelect>(ParserSTEP.StripField(str, ref pos, len));
		}
	}
	/// <summary>A freedom's stiffness: rigid (true), free (false), or a spring stiffness, written as IFCBOOLEAN or a stiffness measure.</summary>
	[Serializable]
	public abstract class IfcStiffnessSelect
	{
		internal bool mRigid = false;
		public bool Rigid { get { return mRigid; } }
		public IfcMeasureValue Stiffness { get; protected set; }
		/// <summary>
		/// A stiffness measure takes priority; without one, the boolean form records rigid or free.
		/// </summary>
		internal string ValueString() { return Stiffness == null ? "IFCBOOLEAN(" + ParserSTEP.BoolToString(mRigid) + ")" : Stiffness.ValueString(); }
		internal static T Parse<T>(string field) where T : IfcStiffnessSelect, new()
		{
			// "$" means unset, and the property becomes null.
			if (field == "$")
				return null;
			T t = new T();
			// A boolean field counts as rigid only when it contains ".T.".
			if (field.StartsWith("IFCBOOLEAN"))
				t.mRigid = field.Contains(".T.");
			else
				t.Stiffness = IfcValue.Parse(field) as IfcMeasureValue;
			return t;
		}
	}
	[Serializable]
	public class IfcTranslationalStiffnessSelect : IfcStiffnessSelect
	{
		public IfcTranslationalStiffnessSelect() { }
		public IfcTranslationalStiffnessSelect(bool rigid) { mRigid = rigid; }
		/// <summary>
		/// The number is wrapped as a linear stiffness measure, so it is written as that measure
		/// rather than as a boolean.
		/// </summary>
		public IfcTranslationalStiffnessSelect(double stiffness) { Stiffness = new IfcLinearStiffnessMeasure(stiffness); }
	}
	[Serializable]
	public class IfcRotationalStiffnessSelect : IfcStiffnessSelect
	{
		public IfcRotationalStiffnessSelect() { }
		public IfcRotationalStiffnessSelect(bool rigid) { mRigid = rigid; }
		/// <summary>
		/// The number is wrapped as a rotational stiffness measure.
		/// </summary>
		public IfcRotationalStiffnessSelect(double stiffness) { Stiffness = new IfcRotationalStiffnessMeasure(stiffness); }
	}

	/// <summary>Results of analysing a load group.</summary>
	[Serializable]
	public partial class IfcStructuralResultGroup : IfcGroup
	{
		internal IfcStructuralResultGroup() : base() { }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The three group attributes are always written as fixed text, and nothing is stored
			// for them.
			return base.BuildStringSTEP(release) + ",.NOTDEFINED.,$,.F.";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
				// Skips those three fields so that positions stay aligned; their values are
				// dropped.
				ParserSTEP.SkipFields(str, ref pos, len, 3);
		}
	}

	/// <summary>An edge between two vertices.</summary>
	[Serializable]
	public partial class IfcEdge : IfcRepresentationItem
	{
		internal IfcVertex mEdgeStart = null, mEdgeEnd = null;
		public IfcVertex EdgeStart { get { return mEdgeStart; } }
		public IfcVertex EdgeEnd { get { return mEdgeEnd; } }
		internal IfcEdge() : base() { }
		/// <summary>
		/// The database comes from start, so start must be non-null.
		/// </summary>
		public IfcEdge(IfcVertex start, IfcVertex end) : base(start.Database)
		{
			mEdgeStart = start;
			mEdgeEnd = end;
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return "," + ParserSTEP.ObjToLinkString(mEdgeStart) + "," + ParserSTEP.ObjToLinkString(mEdgeEnd);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			// The start vertex is read before the end, matching the write order.
			mEdgeStart = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcVertex;
			mEdgeEnd = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcVertex;
		}
	}
}

namespace ZenviNia.Ifc
{
	/// <summary>The topology of an analysis item: a vertex or an edge.</summary>
	[Serializable]
	public partial class IfcTopologyRepresentation : IfcShapeModel
	{
		internal IfcTopologyRepresentation() : base() { }
		public IfcTopologyRepresentation(IfcGeometricRepresentationContext context, IfcRepresentationItem item) : base(context)
		{
			// The identifier is copied from the context; an IfcEdge is marked "Edge", and any
			// other item is marked "Vertex".
			mRepresentationIdentifier = context.mContextIdentifier;
			mRepresentationType = item is IfcEdge ? "Edge" : "Vertex";
			mItems.Add(item);
		}
	}
}
