/*
 * Holds the identity and object layers of the IFC model. It includes the base-64 GlobalId codec,
 * named roots, object definitions with aggregation and typing, contexts that declare types, and
 * the typed classes for beams, columns, members, slabs and walls. Classes with STEP attributes
 * write them after their base's in BuildStringSTEP and read them back in the same order in
 * parseSTEP. Attributes they do not keep are written as "$" and skipped on parse. Relationship
 * objects tie instances together: an existing aggregation, typing relation, declaration or
 * containment is reused, and a new one is created only when none exists. A context registers
 * itself on its database, and type objects created later with that database are declared by
 * db.Context when it is set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	/// <summary>The 22-character GlobalId of IFC: a Guid's 128 bits in 64 characters.</summary>
	public static class ParserIfc
	{
		/// <summary>
		/// Sixty-four digit symbols, where the index is the digit's value: '0' is 0, 'A' is 10, 'a'
		/// is 36, '_' is 62 and '$' is 63.
		/// </summary>
		const string mChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
		static byte[] bigEndian(Guid guid)
		{
			// ToByteArray stores the Guid's first three fields little-endian, so swapping them
			// gives the bytes in the order of the Guid's hexadecimal text; the last eight bytes
			// are already in that order.
			byte[] b = guid.ToByteArray();
			return new byte[] { b[3], b[2], b[1], b[0], b[5], b[4], b[7], b[6], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15] };
		}
		public static string EncodeGuid(Guid guid)
		{
			byte[] b = bigEndian(guid);
			// BigInteger reads its array as little-endian two's complement, so the big-endian
			// bytes are reversed and a zero byte is appended to keep the number positive even when
			// the top bit is set.
			System.Numerics.BigInteger n = new System.Numerics.BigInteger(Enumerable.Reverse(b).Concat(new byte[] { 0 }).ToArray());
			// Twenty-two digits of 6 bits hold 132 bits, so the first digit carries only the top 2
			// of the 128 bits and ranges from '0' to '3'.
			char[] s = new char[22];
			// Fills from the right, least significant digit first. For n = 65, s[21] is '1' (65 %
			// 64), then n becomes 1, s[20] is '1', and every remaining digit is '0'.
			for (int i = 21; i >= 0; i--)
			{
				s[i] = mChars[(int)(n % 64)];
				n /= 64;
			}
			return new string(s);
		}
		/// <summary>A logical ".T." or ".F."; ".U." and "$" as UNKNOWN.</summary>
		public static IfcLogicalEnum StripLogical(string s, ref int pos, int len)
		{
			string field = ParserSTEP.StripField(s, ref pos, len);
			// Any field other than exactly .T. or .F. yields UNKNOWN.
			return field == ".T." ? IfcLogicalEnum.TRUE : field == ".F." ? IfcLogicalEnum.FALSE : IfcLogicalEnum.UNKNOWN;
		}
		public static Guid DecodeGlobalID(string globalId)
		{
			// A string of the wrong length gives Guid.Empty instead of throwing.
			if (string.IsNullOrEmpty(globalId) || globalId.Length != 22)
				return Guid.Empty;
			System.Numerics.BigInteger n = 0;
			foreach (char c in globalId)
				n = n * 64 + mChars.IndexOf(c);
			// ToByteArray is little-endian, only as long as the value needs, and adds a zero byte
			// when the top bit of the last byte is set. Copying at most 16 bytes in reverse gives
			// big-endian order, drops that sign byte, and leaves leading zeros for small values.
			byte[] le = n.ToByteArray();
			byte[] b = new byte[16];
			for (int i = 0; i < 16 && i < le.Length; i++)
				b[15 - i] = le[i];
			// Applies the same swap as bigEndian, which is its own inverse, to rebuild the Guid
			// from text-order bytes.
			return new Guid(new byte[] { b[3], b[2], b[1], b[0], b[5], b[4], b[7], b[6], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15] });
		}
	}

	/// <summary>An instance with identity: GlobalId, Name and Description.</summary>
	[Serializable]
	public abstract partial class IfcRoot : BaseClassIfc
	{
		/// <summary>
		/// Stored as the 22-character text; the Guid property converts on every get and set.
		/// </summary>
		internal string mGlobalId = "";
		internal string mName = "";
		internal string mDescription = "";
		public string GlobalId { get { return mGlobalId; } set { mGlobalId = value; } }
		/// <summary>
		/// Decodes on each get, so a GlobalId of the wrong length reads as Guid.Empty.
		/// </summary>
		public Guid Guid { get { return ParserIfc.DecodeGlobalID(mGlobalId); } set { mGlobalId = ParserIfc.EncodeGuid(value); } }
		/// <summary>
		/// Null is stored as the empty string here and in Description.
		/// </summary>
		public string Name { get { return mName; } set { mName = value ?? ""; } }
		public string Description { get { return mDescription; } set { mDescription = value ?? ""; } }
		protected IfcRoot() : base() { }
		/// <summary>
		/// Only this constructor assigns a fresh Guid; the parameterless one leaves GlobalId empty
		/// for parseSTEP to fill.
		/// </summary>
		protected IfcRoot(DatabaseIfc db) : base(db) { Guid = Guid.NewGuid(); }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Opens the attribute list itself without calling the base: the quoted GlobalId, "$"
			// for the owner history, then name and description.
			return ",'" + mGlobalId + "',$," + ParserSTEP.StringOptional(mName) + "," + ParserSTEP.StringOptional(mDescription);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			// GlobalId is taken without Decode, unlike name and description.
			mGlobalId = ParserSTEP.StripString(str, ref pos, len);
			// Skips the owner history field, which BuildStringSTEP writes as "$".
			ParserSTEP.StripField(str, ref pos, len);
			mName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mDescription = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}

	[Serializable]
	public abstract partial class IfcObjectDefinition : IfcRoot
	{
		internal List<IfcRelAggregates> mIsDecomposedBy = new List<IfcRelAggregates>();
		/// <summary>
		/// A part has a single whole, while a whole may hold several aggregations in
		/// mIsDecomposedBy.
		/// </summary>
		internal IfcRelAggregates mDecomposes = null;
		internal List<IfcRelAssigns> mHasAssignments = new List<IfcRelAssigns>();
		internal List<IfcRelAssociates> mHasAssociations = new List<IfcRelAssociates>();
		public List<IfcRelAggregates> IsDecomposedBy { get { return mIsDecomposedBy; } }
		public IfcRelAggregates Decomposes { get { return mDecomposes; } }
		protected IfcObjectDefinition() : base() { }
		protected IfcObjectDefinition(DatabaseIfc db) : base(db) { }
		/// <summary>Makes this part of the given whole, through the whole's first aggregation.</summary>
		internal void AddAggregated(IfcObjectDefinition whole)
		{
			// A whole with no aggregation gets a new IfcRelAggregates from whole to this part;
			// otherwise the part joins the first one, so parts added here share one relation.
			IfcRelAggregates rel = whole.mIsDecomposedBy.FirstOrDefault();
			if (rel == null)
				new IfcRelAggregates(whole, this);
			else
				rel.addRelated(this);
		}
		/// <summary>Every T below this one, through aggregation and spatial containment.</summary>
		public List<T> Extract<T>() where T : IfcObjectDefinition
		{
			List<T> result = new List<T>();
			// Depth first, with each child added before its own descendants: for a project
			// aggregating a site that aggregates a building, asking for IfcSpatialElement gives
			// site, then building.
			foreach (IfcObjectDefinition o in children())
			{
				if (o is T t)
					result.Add(t);
				result.AddRange(o.Extract<T>());
			}
			return result;
		}
		/// <summary>
		/// Returns aggregated parts only; IfcSpatialElement overrides it to add contained elements,
		/// which Extract then walks too.
		/// </summary>
		internal virtual IEnumerable<IfcObjectDefinition> children() { return mIsDecomposedBy.SelectMany(x => x.RelatedObjects); }
	}

	[Serializable]
	public abstract partial class IfcObject : IfcObjectDefinition
	{
		internal string mObjectType = "";
		/// <summary>
		/// The typing relation this object is in, if any; RelatingType reads through it.
		/// </summary>
		internal IfcRelDefinesByType mIsTypedBy = null;
		public string ObjectType { get { return mObjectType; } set { mObjectType = value ?? ""; } }
		public IfcTypeObject RelatingType { get { return mIsTypedBy == null ? null : mIsTypedBy.RelatingType; } }
		protected IfcObject() : base() { }
		protected IfcObject(DatabaseIfc db) : base(db) { }
		public void setRelatingType(IfcTypeObject type)
		{
			// Leaves the current type's relation first, so the object is in one typing relation at
			// a time.
			if (mIsTypedBy != null)
				mIsTypedBy.mRelatedObjects.Remove(this);
			mIsTypedBy = null;
			// A null type leaves the object untyped.
			if (type == null)
				return;
			// Each type has one IfcRelDefinesByType, created on first use and shared by every
			// object typed through this method afterwards.
			if (type.mObjectTypeOf == null)
				new IfcRelDefinesByType(type);
			type.mObjectTypeOf.addRelated(this);
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mObjectType);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mObjectType = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}

	/// <summary>The project or a library: its units, representation contexts and declared types.</summary>
	[Serializable]
	public abstract partial class IfcContext : IfcObjectDefinition
	{
		/// <summary>
		/// This mObjectType is separate from IfcObject's, because IfcContext derives from
		/// IfcObjectDefinition.
		/// </summary>
		internal string mObjectType = "", mLongName = "", mPhase = "";
		internal List<IfcRepresentationContext> mRepresentationContexts = new List<IfcRepresentationContext>();
		internal IfcUnitAssignment mUnitsInContext = null;
		internal List<IfcRelDeclares> mDeclares = new List<IfcRelDeclares>();
		public List<IfcRepresentationContext> RepresentationContexts { get { return mRepresentationContexts; } }
		public IfcUnitAssignment UnitsInContext { get { return mUnitsInContext; } set { mUnitsInContext = value; } }
		public List<IfcRelDeclares> Declares { get { return mDeclares; } }
		public string LongName { get { return mLongName; } set { mLongName = value ?? ""; } }
		protected IfcContext() : base() { }
		protected IfcContext(DatabaseIfc db, string name) : base(db)
		{
			Name = name;
			// Registers this as the database's context; IfcTypeObject's constructor declares new
			// types in db.Context.
			db.mContext = this;
			// Links the factory's geometric context only if it already exists; a context made
			// later is not added here.
			if (db.Factory.mGeometricContext != null)
				mRepresentationContexts.Add(db.Factory.mGeometricContext);
		}
		protected IfcContext(DatabaseIfc db, string name, IfcUnitAssignment.Length length) : this(db, name)
		{
			// Runs after this(db, name), so the context is already registered on db when the unit
			// assignment is built.
			mUnitsInContext = new IfcUnitAssignment(db, length);
		}
		protected IfcContext(string name, IfcUnitAssignment units) : this(units.Database, name)
		{
			mUnitsInContext = units;
		}
		/// <summary>The types this context declares.</summary>
		public IEnumerable<IfcObjectDefinition> DeclaredTypes() { return mDeclares.SelectMany(x => x.RelatedDefinitions).OfType<IfcTypeObject>(); }
		/// <summary>This context declares the definition, once.</summary>
		public void AddDeclared(IfcObjectDefinition definition)
		{
			// The next line indexes mDeclares[0], so the IfcRelDeclares created here must add
			// itself to mDeclares.
			if (mDeclares.Count == 0)
				new IfcRelDeclares(this);
			// The Contains check makes repeated calls with the same definition change nothing.
			if (!mDeclares[0].mRelatedDefinitions.Contains(definition))
				mDeclares[0].mRelatedDefinitions.Add(definition);
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mObjectType) + "," + ParserSTEP.StringOptional(mLongName) + "," + ParserSTEP.StringOptional(mPhase) + "," +
				(mRepresentationContexts.Count == 0 ? "$" : ParserSTEP.ListLinksToString(mRepresentationContexts)) + "," + ParserSTEP.ObjToLinkString(mUnitsInContext);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mObjectType = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mLongName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mPhase = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			// Each link is resolved through ConvertAll, and the result replaces the list.
			mRepresentationContexts = ParserSTEP.StripListLink(str, ref pos, len).ConvertAll(x => dictionary[x] as IfcRepresentationContext);
			mUnitsInContext = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcUnitAssignment;
			// A parsed context also registers itself on its database, as the constructors do.
			mDatabase.mContext = this;
		}
	}

	/// <summary>A type shared by occurrences; the project declares it.</summary>
	[Serializable]
	public abstract partial class IfcTypeObject : IfcObjectDefinition
	{
		internal string mApplicableOccurrence = "";
		/// <summary>
		/// The single typing relation for this type, created on demand by
		/// IfcObject.setRelatingType.
		/// </summary>
		internal IfcRelDefinesByType mObjectTypeOf = null;
		protected IfcTypeObject() : base() { }
		protected IfcTypeObject(DatabaseIfc db, string name) : base(db)
		{
			Name = name;
			// Declared only when the database already has a context, so a type made before its
			// project stays undeclared.
			db.Context?.AddDeclared(this);
		}
		/// <summary>
		/// Returns a new empty list rather than null when no object uses this type.
		/// </summary>
		public IEnumerable<IfcObject> ObjectTypeOf { get { return mObjectTypeOf == null ? new List<IfcObject>() : mObjectTypeOf.RelatedObjects; } }
		/// <summary>The material the type is associated with.</summary>
		public IfcMaterialDefinition MaterialSelect
		{
			get { return mHasAssociations.OfType<IfcRelAssociatesMaterial>().Select(x => x.RelatingMaterial).FirstOrDefault(); }
			set
			{
				// ToList copies the matches because mHasAssociations changes inside the loop; each
				// relation drops this type, and this type drops the relation.
				foreach (IfcRelAssociatesMaterial rel in mHasAssociations.OfType<IfcRelAssociatesMaterial>().ToList())
				{
					rel.mRelatedObjects.Remove(this);
					mHasAssociations.Remove(rel);
				}
				// Null clears the material; any other value gets a fresh association.
				if (value != null)
					new IfcRelAssociatesMaterial(value, this);
			}
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Writes ApplicableOccurrence, then "$" for the property sets, which are not kept;
			// parseSTEP skips that field.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mApplicableOccurrence) + ",$";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mApplicableOccurrence = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			ParserSTEP.StripField(str, ref pos, len);
		}
	}
	[Serializable]
	public abstract partial class IfcTypeProduct : IfcTypeObject
	{
		internal string mTag = "";
		protected IfcTypeProduct() : base() { }
		protected IfcTypeProduct(DatabaseIfc db, string name) : base(db, name) { }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Representation maps are not kept: they are written as "$" and skipped on parse,
			// followed by the tag.
			return base.BuildStringSTEP(release) + ",$," + ParserSTEP.StringOptional(mTag);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			ParserSTEP.StripField(str, ref pos, len);
			mTag = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}
	/// <summary>A product type; the generic argument is its predefined type enumeration.</summary>
	[Serializable]
	public abstract partial class IfcElementType : IfcTypeProduct
	{
		internal string mElementType = "";
		protected IfcElementType() : base() { }
		protected IfcElementType(DatabaseIfc db, string name) : base(db, name) { }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// ElementType is the last attribute before a subclass's predefined type.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mElementType);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mElementType = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}
	[Serializable]
	public abstract partial class IfcBuiltElementType : IfcElementType
	{
		protected IfcBuiltElementType() : base() { }
		/// <summary>
		/// Runs after the IfcTypeObject constructor has declared the type, then associates the
		/// material through the MaterialSelect setter.
		/// </summary>
		protected IfcBuiltElementType(IfcMaterialDefinition material, string name) : base(material.Database, name) { MaterialSelect = material; }
		/// <summary>
		/// Null when there is no material or it is of another kind, such as a layer set.
		/// </summary>
		public IfcMaterialProfileSet getMaterialProfileSet() { return MaterialSelect as IfcMaterialProfileSet; }
	}
	/// <summary>A built element type with a predefined type of enumeration T.</summary>
	[Serializable]
	public abstract class IfcBuiltElementType<T> : IfcBuiltElementType where T : struct
	{
		internal T mPredefinedType;
		public T PredefinedType { get { return mPredefinedType; } set { mPredefinedType = value; } }
		protected IfcBuiltElementType() : base() { }
		protected IfcBuiltElementType(IfcMaterialDefinition material, string name, T type) : base(material, name) { mPredefinedType = type; }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Written as an enumeration, so a member named X becomes .X.
			return base.BuildStringSTEP(release) + ",." + mPredefinedType + ".";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// Matching ignores case; when the text names no member, TryParse sets mPredefinedType
			// to default(T).
			Enum.TryParse(ParserSTEP.StripEnum(str, ref pos, len), true, out mPredefinedType);
		}
	}
	/// <summary>Types of curve members: their material is a profile set made of one material profile.</summary>
	[Serializable]
	public class IfcBeamType : IfcBuiltElementType<IfcBeamTypeEnum>
	{
		internal IfcBeamType() : base() { }
		/// <summary>
		/// Each beam, column or member type builds its own profile set, named after the type,
		/// around the single profile.
		/// </summary>
		public IfcBeamType(string name, IfcMaterialProfile profile, IfcBeamTypeEnum type) : base(new IfcMaterialProfileSet(name, profile), name, type) { }
	}
	[Serializable]
	public class IfcColumnType : IfcBuiltElementType<IfcColumnTypeEnum>
	{
		internal IfcColumnType() : base() { }
		public IfcColumnType(string name, IfcMaterialProfile profile, IfcColumnTypeEnum type) : base(new IfcMaterialProfileSet(name, profile), name, type) { }
	}
	[Serializable]
	public class IfcMemberType : IfcBuiltElementType<IfcMemberTypeEnum>
	{
		internal IfcMemberType() : base() { }
		public IfcMemberType(string name, IfcMaterialProfile profile, IfcMemberTypeEnum type) : base(new IfcMaterialProfileSet(name, profile), name, type) { }
	}
	/// <summary>Types of planar members: their material is a layer set.</summary>
	[Serializable]
	public class IfcSlabType : IfcBuiltElementType<IfcSlabTypeEnum>
	{
		internal IfcSlabType() : base() { }
		/// <summary>
		/// The layer set is used as given, so slab and wall types may share one.
		/// </summary>
		public IfcSlabType(string name, IfcMaterialLayerSet layerSet, IfcSlabTypeEnum type) : base(layerSet, name, type) { }
	}
	[Serializable]
	public class IfcWallType : IfcBuiltElementType<IfcWallTypeEnum>
	{
		internal IfcWallType() : base() { }
		public IfcWallType(string name, IfcMaterialLayerSet layerSet, IfcWallTypeEnum type) : base(layerSet, name, type) { }
	}

	/// <summary>A group of objects assigned to it; systems and load groups are groups.</summary>
	[Serializable]
	public partial class IfcGroup : IfcObject
	{
		internal List<IfcRelAssignsToGroup> mIsGroupedBy = new List<IfcRelAssignsToGroup>();
		public List<IfcRelAssignsToGroup> IsGroupedBy { get { return mIsGroupedBy; } }
		internal IfcGroup() : base() { }
		public IfcGroup(DatabaseIfc db, string name) : base(db) { Name = name; }
	}
	[Serializable]
	public abstract partial class IfcSystem : IfcGroup
	{
		protected IfcSystem() : base() { }
		protected IfcSystem(DatabaseIfc db, string name) : base(db, name) { }
	}
}
