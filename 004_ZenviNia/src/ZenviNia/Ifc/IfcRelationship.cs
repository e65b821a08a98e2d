/*
 * IFC relationships that tie objects together: aggregation, spatial containment, typing, material
 * association, declaration, and assignment to groups or products. Constructors, addRelated helpers
 * and parseSTEP also write links back onto the entities involved (for example mDecomposes,
 * mContainedInStructure, mIsTypedBy, mHasAssignments), so a relationship can be followed from
 * either end whether it was made in code or read from STEP. BuildStringSTEP adds fields after the
 * base record in a fixed order, and parseSTEP calls the base first and then reads the same fields
 * in the same order from the shared position.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	[Serializable]
	public abstract partial class IfcRelationship : IfcRoot
	{
		protected IfcRelationship() : base() { }
		protected IfcRelationship(DatabaseIfc db) : base(db) { }
	}

	/// <summary>A whole and its parts.</summary>
	[Serializable]
	public partial class IfcRelAggregates : IfcRelationship
	{
		/// <summary>
		/// mRelatingObject is the whole, and mRelatedObjects holds its parts.
		/// </summary>
		internal IfcObjectDefinition mRelatingObject = null;
		internal List<IfcObjectDefinition> mRelatedObjects = new List<IfcObjectDefinition>();
		public IfcObjectDefinition RelatingObject { get { return mRelatingObject; } }
		public List<IfcObjectDefinition> RelatedObjects { get { return mRelatedObjects; } }
		internal IfcRelAggregates() : base() { }
		/// <summary>
		/// One call links both directions: the whole gets this relationship in mIsDecomposedBy, and
		/// the part gets it in mDecomposes.
		/// </summary>
		public IfcRelAggregates(IfcObjectDefinition relating, IfcObjectDefinition related) : base(relating.Database)
		{
			mRelatingObject = relating;
			relating.mIsDecomposedBy.Add(this);
			addRelated(related);
		}
		internal void addRelated(IfcObjectDefinition related)
		{
			mRelatedObjects.Add(related);
			// mDecomposes is a single link, so a part points back only to the last aggregation
			// that added it.
			related.mDecomposes = this;
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mRelatingObject) + "," + ParserSTEP.ListLinksToString(mRelatedObjects);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mRelatingObject = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcObjectDefinition;
			// The whole is registered before the parts are read, matching the order
			// BuildStringSTEP writes them. Every id must already be in the dictionary.
			mRelatingObject.mIsDecomposedBy.Add(this);
			foreach (int id in ParserSTEP.StripListLink(str, ref pos, len))
				addRelated(dictionary[id] as IfcObjectDefinition);
		}
	}

	/// <summary>The elements a spatial structure element contains.</summary>
	[Serializable]
	public partial class IfcRelContainedInSpatialStructure : IfcRelationship
	{
		internal List<IfcProduct> mRelatedElements = new List<IfcProduct>();
		internal IfcSpatialElement mRelatingStructure = null;
		public List<IfcProduct> RelatedElements { get { return mRelatedElements; } }
		public IfcSpatialElement RelatingStructure { get { return mRelatingStructure; } }
		internal IfcRelContainedInSpatialStructure() : base() { }
		public IfcRelContainedInSpatialStructure(IfcSpatialElement structure) : base(structure.Database)
		{
			mRelatingStructure = structure;
			// The structure records this relationship in mContainsElements, and elements join
			// later through addRelated.
			structure.mContainsElements.Add(this);
		}
		internal void addRelated(IfcProduct product)
		{
			mRelatedElements.Add(product);
			// mContainedInStructure is a single link, so an element points back only to the last
			// containment that added it.
			product.mContainedInStructure = this;
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ListLinksToString(mRelatedElements) + "," + ParserSTEP.ObjToLinkString(mRelatingStructure);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The element ids come first in the record and are held while the structure link that
			// follows is resolved and registered; only then is each element linked through
			// addRelated.
			List<int> related = ParserSTEP.StripListLink(str, ref pos, len);
			mRelatingStructure = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcSpatialElement;
			mRelatingStructure.mContainsElements.Add(this);
			foreach (int id in related)
				addRelated(dictionary[id] as IfcProduct);
		}
	}

	/// <summary>A type and the occurrences of it.</summary>
	[Serializable]
	public partial class IfcRelDefinesByType : IfcRelationship
	{
		internal List<IfcObject> mRelatedObjects = new List<IfcObject>();
		internal IfcTypeObject mRelatingType = null;
		public List<IfcObject> RelatedObjects { get { return mRelatedObjects; } }
		public IfcTypeObject RelatingType { get { return mRelatingType; } }
		internal IfcRelDefinesByType() : base() { }
		public IfcRelDefinesByType(IfcTypeObject type) : base(type.Database)
		{
			mRelatingType = type;
			// A type holds one mObjectTypeOf link, which is set to this relationship.
			type.mObjectTypeOf = this;
		}
		internal void addRelated(IfcObject o)
		{
			mRelatedObjects.Add(o);
			// Each occurrence's mIsTypedBy points back here, and a later typing relationship
			// replaces that link.
			o.mIsTypedBy = this;
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ListLinksToString(mRelatedObjects) + "," + ParserSTEP.ObjToLinkString(mRelatingType);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// As with containment, the occurrence ids are held until the type link written after
			// them has been read and registered.
			List<int> related = ParserSTEP.StripListLink(str, ref pos, len);
			mRelatingType = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcTypeObject;
			mRelatingType.mObjectTypeOf = this;
			foreach (int id in related)
				addRelated(dictionary[id] as IfcObject);
		}
	}

	[Serializable]
	public abstract partial class IfcRelAssociates : IfcRelationship
	{
		internal List<IfcObjectDefinition> mRelatedObjects = new List<IfcObjectDefinition>();
		public List<IfcObjectDefinition> RelatedObjects { get { return mRelatedObjects; } }
		protected IfcRelAssociates() : base() { }
		protected IfcRelAssociates(DatabaseIfc db) : base(db) { }
		/// <summary>
		/// The object's mHasAssociations is a list, so one object can be part of several
		/// associations at once.
		/// </summary>
		internal void addRelated(IfcObjectDefinition o)
		{
			mRelatedObjects.Add(o);
			o.mHasAssociations.Add(this);
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ListLinksToString(mRelatedObjects);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The base reads the related objects, and each one is linked back through addRelated;
			// subclasses read their relating entity after this.
			foreach (int id in ParserSTEP.StripListLink(str, ref pos, len))
				addRelated(dictionary[id] as IfcObjectDefinition);
		}
	}
	/// <summary>A material and the objects made of it.</summary>
	[Serializable]
	public partial class IfcRelAssociatesMaterial : IfcRelAssociates
	{
		internal IfcMaterialDefinition mRelatingMaterial = null;
		public IfcMaterialDefinition RelatingMaterial { get { return mRelatingMaterial; } }
		internal IfcRelAssociatesMaterial() : base() { }
		/// <summary>
		/// addRelated records the association on the related object; this constructor stores the
		/// material but adds nothing to it.
		/// </summary>
		public IfcRelAssociatesMaterial(IfcMaterialDefinition material, IfcObjectDefinition related) : base(material.Database)
		{
			mRelatingMaterial = material;
			addRelated(related);
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The material link is written after the related objects the base writes, and
			// parseSTEP reads it last in the same way.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mRelatingMaterial);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mRelatingMaterial = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcMaterialDefinition;
		}
	}

	/// <summary>The types a context declares.</summary>
	[Serializable]
	public partial class IfcRelDeclares : IfcRelationship
	{
		internal IfcContext mRelatingContext = null;
		internal List<IfcObjectDefinition> mRelatedDefinitions = new List<IfcObjectDefinition>();
		public List<IfcObjectDefinition> RelatedDefinitions { get { return mRelatedDefinitions; } }
		internal IfcRelDeclares() : base() { }
		public IfcRelDeclares(IfcContext context) : base(context.Database)
		{
			mRelatingContext = context;
			// The context records this relationship in mDeclares; definitions placed in
			// RelatedDefinitions get no link back here.
			context.mDeclares.Add(this);
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mRelatingContext) + "," + ParserSTEP.ListLinksToString(mRelatedDefinitions);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mRelatingContext = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcContext;
			mRelatingContext.mDeclares.Add(this);
			// ConvertAll builds a new list that replaces the field outright, so after parsing the
			// list holds only the ids from the record.
			mRelatedDefinitions = ParserSTEP.StripListLink(str, ref pos, len).ConvertAll(x => dictionary[x] as IfcObjectDefinition);
		}
	}

	/// <summary>Objects assigned to something: written as RelatedObjects, RelatedObjectsType, then what they are assigned to.</summary>
	[Serializable]
	public abstract partial class IfcRelAssigns : IfcRelationship
	{
		internal List<IfcObjectDefinition> mRelatedObjects = new List<IfcObjectDefinition>();
		public List<IfcObjectDefinition> RelatedObjects { get { return mRelatedObjects; } }
		protected IfcRelAssigns() : base() { }
		protected IfcRelAssigns(DatabaseIfc db) : base(db) { }
		internal void addRelated(IfcObjectDefinition o)
		{
			mRelatedObjects.Add(o);
			o.mHasAssignments.Add(this);
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The literal $ always writes RelatedObjectsType as unset. parseSTEP skips that field
			// with StripField so the relating entity that subclasses read next lines up.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ListLinksToString(mRelatedObjects) + ",$";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			foreach (int id in ParserSTEP.StripListLink(str, ref pos, len))
				addRelated(dictionary[id] as IfcObjectDefinition);
			ParserSTEP.StripField(str, ref pos, len);
		}
	}
	/// <summary>Objects that make up a group.</summary>
	[Serializable]
	public partial class IfcRelAssignsToGroup : IfcRelAssigns
	{
		internal IfcGroup mRelatingGroup = null;
		public IfcGroup RelatingGroup { get { return mRelatingGroup; } }
		internal IfcRelAssignsToGroup() : base() { }
		public IfcRelAssignsToGroup(IfcGroup group) : base(group.Database)
		{
			mRelatingGroup = group;
			// The group gets this relationship in mIsGroupedBy, both here and in parseSTEP.
			group.mIsGroupedBy.Add(this);
		}
		/// <summary>
		/// This constructor calls the group constructor first, so the group link exists before
		/// members are added; an empty list gives a relationship with no members.
		/// </summary>
		public IfcRelAssignsToGroup(List<IfcObjectDefinition> related, IfcGroup group) : this(group)
		{
			foreach (IfcObjectDefinition o in related)
				addRelated(o);
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mRelatingGroup);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mRelatingGroup = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcGroup;
			mRelatingGroup.mIsGroupedBy.Add(this);
		}
	}
	/// <summary>Objects that make up a group, each counted with a factor.</summary>
	[Serializable]
	public partial class IfcRelAssignsToGroupByFactor : IfcRelAssignsToGroup
	{
		/// <summary>
		/// The factor is 1 for the parameterless constructor until parseSTEP reads the value from
		/// the record.
		/// </summary>
		internal double mFactor = 1;
		public double Factor { get { return mFactor; } }
		internal IfcRelAssignsToGroupByFactor() : base() { }
		public IfcRelAssignsToGroupByFactor(List<IfcObjectDefinition> related, IfcGroup group, double factor) : base(related, group) { mFactor = factor; }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// A record ends with members, $, the group link and then the factor, for example
			// "(#5,#6),$,#9,0.5". Parsing goes through the base chain in that same order.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.DoubleToString(mFactor);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mFactor = ParserSTEP.StripDouble(str, ref pos, len);
		}
	}
	/// <summary>Objects assigned to a product, such as the analysis members of a physical element.</summary>
	[Serializable]
	public partial class IfcRelAssignsToProduct : IfcRelAssigns
	{
		internal IfcProduct mRelatingProduct = null;
		public IfcProduct RelatingProduct { get { return mRelatingProduct; } }
		internal IfcRelAssignsToProduct() : base() { }
		public IfcRelAssignsToProduct(IfcObjectDefinition related, IfcProduct product) : base(product.Database)
		{
			mRelatingProduct = product;
			// The product records this relationship in mReferencedBy, and the related object
			// records it in mHasAssignments through addRelated.
			product.mReferencedBy.Add(this);
			addRelated(related);
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mRelatingProduct);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mRelatingProduct = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcProduct;
			// The product gets this relationship in mReferencedBy here too, so parsed assignments
			// link back the same way as ones built in code.
			mRelatingProduct.mReferencedBy.Add(this);
		}
	}
}
