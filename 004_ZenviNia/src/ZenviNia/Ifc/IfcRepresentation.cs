/*
 * Builds the geometry representations of IFC products and round-trips them through STEP text:
 * contexts, subcontexts, shape representations and the product shape that lists them. Each class's
 * BuildStringSTEP appends its own attributes after its base's, and its parseSTEP reads them back
 * in that same order after calling the base, so the two methods must change together. Two links
 * are kept in both directions. A subcontext sits in its parent's HasSubContexts, and a shape model
 * sits in its context's RepresentationsInContext. Property setters keep these links when objects
 * are built in code, and parseSTEP restores them when a file is read. A product shape collects
 * shape models, and each model holds the representation items.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	[Serializable]
	public abstract class IfcRepresentationContext : BaseClassIfc
	{
		/// <summary>
		/// Both default to empty strings rather than null, but the public setters pass any value
		/// through, null included.
		/// </summary>
		internal string mContextIdentifier = "", mContextType = "";
		/// <summary>
		/// IfcShapeModel's ContextOfItems setter and parseSTEP keep this list in step with each
		/// model's context; the getter hands out the live list, so editing it directly bypasses
		/// that pairing.
		/// </summary>
		internal List<IfcShapeModel> mRepresentationsInContext = new List<IfcShapeModel>();
		public string ContextIdentifier { get { return mContextIdentifier; } set { mContextIdentifier = value; } }
		public string ContextType { get { return mContextType; } set { mContextType = value; } }
		/// <summary>The representations whose ContextOfItems is this context.</summary>
		public List<IfcShapeModel> RepresentationsInContext { get { return mRepresentationsInContext; } }
		protected IfcRepresentationContext() : base() { }
		protected IfcRepresentationContext(DatabaseIfc db) : base(db) { }

		/// <summary>
		/// Appends identifier then type after the base fields; parseSTEP below must read them in
		/// exactly this order.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mContextIdentifier) + "," + ParserSTEP.StringOptional(mContextType); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// StripString advances pos past each field, so the two reads must stay in the order
			// BuildStringSTEP writes them.
			mContextIdentifier = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mContextType = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}
	/// <summary>A context of geometry; a subcontext writes the four attributes it takes from its parent as derived ("*").</summary>
	[Serializable]
	public class IfcGeometricRepresentationContext : IfcRepresentationContext
	{
		/// <summary>
		/// Three by default; the Model constructor overwrites it with its dimension argument.
		/// </summary>
		internal int mCoordinateSpaceDimension = 3;
		/// <summary>
		/// NaN until a precision is given, and it is written through DoubleOptionalToString.
		/// </summary>
		internal double mPrecision = double.NaN;
		internal IfcAxis2Placement3D mWorldCoordinateSystem = null;
		internal IfcDirection mTrueNorth = null;
		/// <summary>
		/// Filled by each subcontext's ParentContext setter; adding to this list directly leaves
		/// that subcontext's ParentContext unchanged.
		/// </summary>
		internal List<IfcGeometricRepresentationSubContext> mHasSubContexts = new List<IfcGeometricRepresentationSubContext>();
		public int CoordinateSpaceDimension { get { return mCoordinateSpaceDimension; } set { mCoordinateSpaceDimension = value; } }
		public IfcAxis2Placement3D WorldCoordinateSystem { get { return mWorldCoordinateSystem; } set { mWorldCoordinateSystem = value; } }
		public IfcDirection TrueNorth { get { return mTrueNorth; } set { mTrueNorth = value; } }
		/// <summary>The subcontexts whose ParentContext is this context.</summary>
		public List<IfcGeometricRepresentationSubContext> HasSubContexts { get { return mHasSubContexts; } }
		internal IfcGeometricRepresentationContext() : base() { }
		protected IfcGeometricRepresentationContext(DatabaseIfc db) : base(db) { }
		/// <summary>The "Model" context, placed at the world origin.</summary>
		public IfcGeometricRepresentationContext(DatabaseIfc db, int dimension, double precision) : base(db)
		{
			// Identifier and type are both "Model", and the world coordinate system is built from
			// Plane.WorldXY: the origin with the standard X, Y and Z axes.
			mContextIdentifier = "Model";
			mContextType = "Model";
			mCoordinateSpaceDimension = dimension;
			mPrecision = precision;
			mWorldCoordinateSystem = new IfcAxis2Placement3D(db, Plane.WorldXY);
		}

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Tested on the runtime type because the subcontext's BuildStringSTEP calls this one;
			// its own parent, scale and view fields then follow the four markers.
			if (this is IfcGeometricRepresentationSubContext)
				return base.BuildStringSTEP(release) + ",*,*,*,*";
			return base.BuildStringSTEP(release) + "," + ParserSTEP.IntToString(mCoordinateSpaceDimension) + "," + ParserSTEP.DoubleOptionalToString(mPrecision) + "," +
				ParserSTEP.ObjToLinkString(mWorldCoordinateSystem) + "," + ParserSTEP.ObjToLinkString(mTrueNorth);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// Reads dimension, precision, coordinate system and true north in the write order;
			// links are resolved through dictionary, and the as-casts give null for an entry of
			// another type.
			mCoordinateSpaceDimension = ParserSTEP.StripInt(str, ref pos, len);
			mPrecision = ParserSTEP.StripDouble(str, ref pos, len);
			mWorldCoordinateSystem = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcAxis2Placement3D;
			mTrueNorth = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcDirection;
		}
	}
	[Serializable]
	public class IfcGeometricRepresentationSubContext : IfcGeometricRepresentationContext
	{
		/// <summary>
		/// The member name becomes the identifier text, so Axis gives "Axis".
		/// </summary>
		public enum SubContextIdentifier { Axis, Body, Box, FootPrint, Outline, Reference, Row }

		internal IfcGeometricRepresentationContext mParentContext = null;
		internal double mTargetScale = double.NaN;
		/// <summary>
		/// MODEL_VIEW unless the constructor or a parsed file sets another view.
		/// </summary>
		internal IfcGeometricProjectionEnum mTargetView = IfcGeometricProjectionEnum.MODEL_VIEW;
		internal string mUserDefinedTargetView = "";
		/// <summary>Setting it moves this subcontext to the new parent's HasSubContexts.</summary>
		public IfcGeometricRepresentationContext ParentContext
		{
			get { return mParentContext; }
			set
			{
				// Leaving the old parent first keeps each subcontext in at most one
				// HasSubContexts; assigning the same parent again removes the entry and re-adds
				// it, so only one entry remains, and null just detaches.
				if (mParentContext != null)
					mParentContext.mHasSubContexts.Remove(this);
				mParentContext = value;
				if (value != null)
					value.mHasSubContexts.Add(this);
			}
		}
		public IfcGeometricProjectionEnum TargetView { get { return mTargetView; } set { mTargetView = value; } }
		internal IfcGeometricRepresentationSubContext() : base() { }
		/// <summary>Identified by the name of id, in the parent's context type; GRAPH_VIEW for Axis, else MODEL_VIEW.</summary>
		public IfcGeometricRepresentationSubContext(IfcGeometricRepresentationContext parent, SubContextIdentifier id) : base(parent.Database)
		{
			mContextIdentifier = id.ToString();
			// The parent's type is copied once; a later change to the parent's ContextType does
			// not reach this subcontext.
			mContextType = parent.mContextType;
			mTargetView = id == SubContextIdentifier.Axis ? IfcGeometricProjectionEnum.GRAPH_VIEW : IfcGeometricProjectionEnum.MODEL_VIEW;
			// Assigned through the property last, so the parent's HasSubContexts gains this
			// subcontext.
			ParentContext = parent;
		}

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// After the base's four "*" markers come the parent link, the scale, the view as an
			// enumeration such as .MODEL_VIEW., and the user-defined view.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mParentContext) + "," + ParserSTEP.DoubleOptionalToString(mTargetScale) + ",." + mTargetView + ".," +
				ParserSTEP.StringOptional(mUserDefinedTargetView);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// Uses the setter rather than the field, so reading a file also rebuilds the parent's
			// HasSubContexts.
			ParentContext = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcGeometricRepresentationContext;
			mTargetScale = ParserSTEP.StripDouble(str, ref pos, len);
			// Enum.Parse throws ArgumentException when the text names no member of
			// IfcGeometricProjectionEnum.
			mTargetView = (IfcGeometricProjectionEnum)Enum.Parse(typeof(IfcGeometricProjectionEnum), ParserSTEP.StripEnum(str, ref pos, len));
			mUserDefinedTargetView = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}
	[Serializable]
	public abstract class IfcRepresentation : BaseClassIfc
	{
		/// <summary>
		/// parseSTEP sets this field directly; IfcShapeModel's ContextOfItems setter is the path
		/// that also updates the context's list.
		/// </summary>
		internal IfcRepresentationContext mContextOfItems = null;
		internal string mRepresentationIdentifier = "", mRepresentationType = "";
		/// <summary>
		/// Holds the items in file order; parseSTEP replaces the whole list rather than adding to
		/// it.
		/// </summary>
		internal List<IfcRepresentationItem> mItems = new List<IfcRepresentationItem>();
		public string RepresentationIdentifier { get { return mRepresentationIdentifier; } set { mRepresentationIdentifier = value; } }
		public string RepresentationType { get { return mRepresentationType; } set { mRepresentationType = value; } }
		public List<IfcRepresentationItem> Items { get { return mItems; } }
		protected IfcRepresentation() : base() { }
		protected IfcRepresentation(DatabaseIfc db) : base(db) { }

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Writes the context link, identifier, type and item links, in the order parseSTEP
			// reads them.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mContextOfItems) + "," + ParserSTEP.StringOptional(mRepresentationIdentifier) + "," +
				ParserSTEP.StringOptional(mRepresentationType) + "," + ParserSTEP.ListLinksToString(mItems);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mContextOfItems = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcRepresentationContext;
			mRepresentationIdentifier = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mRepresentationType = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			// Each link is looked up in dictionary and cast; an entry of another type becomes a
			// null element in the list.
			mItems = ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary[x] as IfcRepresentationItem).ToList();
		}
	}
	[Serializable]
	public abstract class IfcShapeModel : IfcRepresentation
	{
		/// <summary>Setting it moves this representation to the new context's RepresentationsInContext.</summary>
		public IfcRepresentationContext ContextOfItems
		{
			get { return mContextOfItems; }
			set
			{
				// Leaves the old context's list before joining the new one, so a model appears in
				// at most one RepresentationsInContext.
				if (mContextOfItems != null)
					mContextOfItems.mRepresentationsInContext.Remove(this);
				mContextOfItems = value;
				if (value != null)
					value.mRepresentationsInContext.Add(this);
			}
		}
		protected IfcShapeModel() : base() { }
		/// <summary>
		/// The database comes from context, and assigning through the property registers this model
		/// in the context's list.
		/// </summary>
		protected IfcShapeModel(IfcRepresentationContext context) : base(context.Database) { ContextOfItems = context; }

		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The base assigned mContextOfItems directly, so the back-link is added here; without
			// this step a parsed context would list no representations.
			if (mContextOfItems != null)
				mContextOfItems.mRepresentationsInContext.Add(this);
		}
	}
	[Serializable]
	public class IfcShapeRepresentation : IfcShapeModel
	{
		internal IfcShapeRepresentation() : base() { }
		/// <summary>Identified as its context; an item without a database joins the context's.</summary>
		public IfcShapeRepresentation(IfcGeometricRepresentationContext context, IfcRepresentationItem item, ShapeRepresentationType type) : base(context)
		{
			// An item not yet in a database is appended to the context's database, so the item and
			// the representation share one database.
			if (item.Database == null)
				context.Database.appendObject(item);
			// The identifier is taken from the context: a subcontext made with Body gives "Body".
			// The type is the member name of type.
			mRepresentationIdentifier = context.mContextIdentifier;
			mRepresentationType = type.ToString();
			mItems.Add(item);
		}
	}
	[Serializable]
	public class IfcProductDefinitionShape : BaseClassIfc
	{
		internal string mName = "", mDescription = "";
		internal List<IfcShapeModel> mRepresentations = new List<IfcShapeModel>();
		public List<IfcShapeModel> Representations { get { return mRepresentations; } }
		internal IfcProductDefinitionShape() : base() { }
		/// <summary>
		/// The shape lives in the database of the representation it starts with.
		/// </summary>
		public IfcProductDefinitionShape(IfcShapeModel rep) : base(rep.Database) { mRepresentations.Add(rep); }
		/// <summary>
		/// Takes its database from reps[0], so reps must hold at least one representation.
		/// </summary>
		public IfcProductDefinitionShape(List<IfcShapeRepresentation> reps) : base(reps[0].Database) { mRepresentations.AddRange(reps); }
		/// <summary>The items of type T of its representations.</summary>
		public List<T> Extract<T>() where T : IfcRepresentationItem { return mRepresentations.SelectMany(x => x.Items).OfType<T>().ToList(); }

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Writes name, description, then the representations as a list of links.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mName) + "," + ParserSTEP.StringOptional(mDescription) + "," + ParserSTEP.ListLinksToString(mRepresentations);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mDescription = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			// Replaces the list; links to entries that are not IfcShapeModel become null elements.
			mRepresentations = ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary[x] as IfcShapeModel).ToList();
		}
	}
}
