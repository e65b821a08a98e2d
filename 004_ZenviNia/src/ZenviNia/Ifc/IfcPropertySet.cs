/*
 * Property sets, the relationship that attaches a set to objects, and profile properties, each
 * written to STEP by adding its own fields after the base fields and read back in the same order
 * from the shared position. A set reaches objects through one IfcRelDefinesByProperties, which is
 * found or created when needed. Profile properties add themselves to their profile's
 * mHasProperties both when constructed and when parsed. Pset_ProfileMechanical is written under
 * the IFCPROFILEPROPERTIES class name and only offers setters for named measures.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	/// <summary>A set of properties that objects are defined by.</summary>
	[Serializable]
	public partial class IfcPropertySet : IfcRoot
	{
		internal List<IfcProperty> mHasProperties = new List<IfcProperty>();
		public List<IfcProperty> HasProperties { get { return mHasProperties; } }
		internal IfcPropertySet() : base() { }
		/// <summary>
		/// The set takes the database of the first property, so the list must not be empty:
		/// properties[0] throws on an empty list.
		/// </summary>
		public IfcPropertySet(string name, List<IfcProperty> properties) : base(properties[0].Database)
		{
			Name = name;
			mHasProperties.AddRange(properties);
		}
		/// <summary>The object becomes defined by this set.</summary>
		public void RelateObjectDefinition(IfcObjectDefinition definition)
		{
			// Reuses the first relationship that already points at this set, so repeated calls
			// grow one relationship instead of adding new ones; the lookup scans every
			// IfcRelDefinesByProperties in the database. Adding the same definition twice lists it
			// twice.
			IfcRelDefinesByProperties rel = Database.OfType<IfcRelDefinesByProperties>().FirstOrDefault(x => x.mRelatingPropertyDefinition == this) ?? new IfcRelDefinesByProperties(this);
			rel.mRelatedObjects.Add(definition);
		}
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ListLinksToString(mHasProperties); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// Every id must be in the dictionary or the indexer throws; an entity of another type
			// becomes a null entry because of the as cast.
			mHasProperties = ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary[x] as IfcProperty).ToList();
		}
	}
	/// <summary>Objects and the property set that defines them.</summary>
	[Serializable]
	public partial class IfcRelDefinesByProperties : IfcRelationship
	{
		internal List<IfcObjectDefinition> mRelatedObjects = new List<IfcObjectDefinition>();
		internal IfcPropertySet mRelatingPropertyDefinition = null;
		internal IfcRelDefinesByProperties() : base() { }
		public IfcRelDefinesByProperties(IfcPropertySet set) : base(set.Database) { mRelatingPropertyDefinition = set; }
		/// <summary>
		/// The record holds the related objects and then the set, and parseSTEP reads them back in
		/// that same order.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ListLinksToString(mRelatedObjects) + "," + ParserSTEP.ObjToLinkString(mRelatingPropertyDefinition); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mRelatedObjects = ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary[x] as IfcObjectDefinition).ToList();
			mRelatingPropertyDefinition = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcPropertySet;
		}
	}
	/// <summary>Properties of a profile.</summary>
	[Serializable]
	public partial class IfcProfileProperties : IfcExtendedProperties
	{
		internal IfcProfileDef mProfileDefinition = null;
		internal IfcProfileProperties() : base() { }
		public IfcProfileProperties(string name, IfcProfileDef profile) : base(profile.Database, name)
		{
			mProfileDefinition = profile;
			// Both this constructor and parseSTEP add the object to the profile's mHasProperties,
			// so the profile lists it however it was created.
			profile.mHasProperties.Add(this);
		}
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mProfileDefinition); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mProfileDefinition = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcProfileDef;
			// The null check covers a link that resolved to something other than an IfcProfileDef.
			mProfileDefinition?.mHasProperties.Add(this);
		}
	}
	/// <summary>The mechanical properties of a profile, written as IFCPROFILEPROPERTIES named Pset_ProfileMechanical.</summary>
	[Serializable]
	public partial class Pset_ProfileMechanical : IfcProfileProperties
	{
		/// <summary>
		/// This makes the subclass write as a plain IFCPROFILEPROPERTIES record, so files only ever
		/// contain that class.
		/// </summary>
		public override string StepClassName { get { return "IFCPROFILEPROPERTIES"; } }
		internal Pset_ProfileMechanical() : base() { }
		public Pset_ProfileMechanical(IfcProfileDef profile) : base("Pset_ProfileMechanical", profile) { }
		/// <summary>
		/// Each setter stores a named measure through setMeasure with the STEP measure type given;
		/// there are no getters to read the values back.
		/// </summary>
		public double CrossSectionArea { set { setMeasure("CrossSectionArea", "IFCAREAMEASURE", value); } }
		public double ShearAreaY { set { setMeasure("ShearAreaY", "IFCAREAMEASURE", value); } }
		public double ShearAreaZ { set { setMeasure("ShearAreaZ", "IFCAREAMEASURE", value); } }
		public double MomentOfInertiaY { set { setMeasure("MomentOfInertiaY", "IFCMOMENTOFINERTIAMEASURE", value); } }
		public double MomentOfInertiaZ { set { setMeasure("MomentOfInertiaZ", "IFCMOMENTOFINERTIAMEASURE", value); } }
		/// <summary>
		/// The torsional constant uses the moment of inertia measure type, just like the two
		/// moments above.
		/// </summary>
		public double TorsionalConstantX { set { setMeasure("TorsionalConstantX", "IFCMOMENTOFINERTIAMEASURE", value); } }
	}
}
