/*
 * Defines material definitions and their property sets as STEP records, along with helpers that
 * store and read back a material's mechanical values. Every BuildStringSTEP writes the base
 * attributes and then its own fields in a fixed order. The matching parseSTEP reads those fields
 * back in the same order, so the two must change together. SetMechanical and SetSteel build
 * IfcMaterialProperties sets that point back at the material; the material keeps no list of them.
 * propertyValue and convert therefore find a material's values by searching the whole Database for
 * sets whose mMaterial is this material.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	[Serializable]
	public abstract class IfcMaterialDefinition : BaseClassIfc
	{
		protected IfcMaterialDefinition() : base() { }
		protected IfcMaterialDefinition(DatabaseIfc db) : base(db) { }
	}
	[Serializable]
	public partial class IfcMaterial : IfcMaterialDefinition
	{
		/// <summary>
		/// Fields start empty rather than null; parseSTEP overwrites all three in the order Name,
		/// Description, Category, which is the order BuildStringSTEP writes them.
		/// </summary>
		internal string mName = "", mDescription = "", mCategory = "";
		public string Name { get { return mName; } set { mName = value; } }
		public string Description { get { return mDescription; } set { mDescription = value; } }
		public string Category { get { return mCategory; } set { mCategory = value; } }
		internal IfcMaterial() : base() { }
		public IfcMaterial(DatabaseIfc db, string name) : base(db) { mName = name; }

		/// <summary>
		/// Adds the non-zero values as property sets of this material: YieldStress to
		/// Pset_MaterialSteel, the moduli, Poisson's ratio and thermal expansion to
		/// Pset_MaterialMechanical, the mass density to Pset_MaterialCommon. A set with no
		/// non-zero value is not made. The StepIds of the new instances are added to ids.
		/// </summary>
		internal void SetMechanical(double yieldStress, double elasticModulus, double shearModulus, double poissonRatio, double thermalExpansionCoefficient, double massDensity, List<int> ids)
		{
			// Each addProperties call builds its own set. For example, yieldStress 355,
			// massDensity 7850 and all other values 0 give a Pset_MaterialSteel with one property
			// and a Pset_MaterialCommon with one property, and ids gains four StepIds (two
			// properties, two sets).
			addProperties("Pset_MaterialSteel", ids, ("YieldStress", "IFCPRESSUREMEASURE", yieldStress));
			addProperties("Pset_MaterialMechanical", ids, ("YoungModulus", "IFCMODULUSOFELASTICITYMEASURE", elasticModulus), ("ShearModulus", "IFCMODULUSOFELASTICITYMEASURE", shearModulus),
				("PoissonRatio", "IFCPOSITIVERATIOMEASURE", poissonRatio), ("ThermalExpansionCoefficient", "IFCTHERMALEXPANSIONCOEFFICIENTMEASURE", thermalExpansionCoefficient));
			addProperties("Pset_MaterialCommon", ids, ("MassDensity", "IFCMASSDENSITYMEASURE", massDensity));
		}
		/// <summary>The mechanical values as SetMechanical sets them, with the steel's in Pset_MaterialSteel.</summary>
		internal void SetSteel(double yieldStressMechanical, double elasticModulus, double shearModulus, double poissonRatio, double thermalExpansionCoefficient, double massDensity,
			double yieldStress, double ultimateStress, double ultimateStrain, double hardeningModule, double proportionalStress, double plasticStrain, List<int> ids)
		{
			// addProperties always creates a new set, so when yieldStressMechanical is non-zero
			// the material ends up with two sets named Pset_MaterialSteel, each holding a
			// YieldStress; propertyValue returns whichever one its search meets first.
			SetMechanical(yieldStressMechanical, elasticModulus, shearModulus, poissonRatio, thermalExpansionCoefficient, massDensity, ids);
			addProperties("Pset_MaterialSteel", ids, ("YieldStress", "IFCPRESSUREMEASURE", yieldStress), ("UltimateStress", "IFCPRESSUREMEASURE", ultimateStress), ("UltimateStrain", "IFCPOSITIVERATIOMEASURE", ultimateStrain),
				("HardeningModule", "IFCMODULUSOFELASTICITYMEASURE", hardeningModule), ("ProportionalStress", "IFCPRESSUREMEASURE", proportionalStress), ("PlasticStrain", "IFCPOSITIVERATIOMEASURE", plasticStrain));
		}
		/// <summary>The value of a property of this material's property sets; 0 when it has none.</summary>
		internal double propertyValue(string name)
		{
			// The search runs across every property set in Database that links to this material
			// and returns the first property whose name matches exactly, so each call costs a full
			// scan.
			IfcPropertySingleValue p = Database.OfType<IfcMaterialProperties>().Where(x => x.mMaterial == this).SelectMany(x => x.mProperties).FirstOrDefault(x => x.mName == name);
			// A missing property and a non-measure value (NaN) both give 0, so a caller cannot
			// tell them apart from a stored 0; addProperties never stores 0 in any case.
			return p == null || double.IsNaN(p.Measure) ? 0 : p.Measure;
		}
		/// <summary>The structural values of this material.</summary>
		internal ZenviNia.Structure.StructMaterial convert()
		{
			// Each value comes from a separate database scan, and a value that is absent becomes 0
			// in the structural material.
			return new ZenviNia.Structure.StructMaterial() { Name = Name, E = propertyValue("YoungModulus"), G = propertyValue("ShearModulus"), ν = propertyValue("PoissonRatio"),
				ρ = propertyValue("MassDensity"), Fy = propertyValue("YieldStress"), α = propertyValue("ThermalExpansionCoefficient") };
		}
		/// <summary>
		/// Filters out zero values, creates the remaining properties, wraps them in a new set
		/// linked to this material, and records the property ids before the set's id.
		/// </summary>
		private void addProperties(string setName, List<int> ids, params (string name, string measureType, double value)[] values)
		{
			// Filtering before Select means no property instance is created for a zero value; NaN
			// passes the test, because NaN != 0 is true.
			List<IfcPropertySingleValue> properties = values.Where(x => x.value != 0).Select(x => new IfcPropertySingleValue(Database, x.name, x.measureType, x.value)).ToList();
			// Returning here means a set is never written with an empty property list.
			if (properties.Count == 0)
				return;
			// The set's only link to the material is its own mMaterial field.
			IfcMaterialProperties set = new IfcMaterialProperties(setName, this);
			set.mProperties.AddRange(properties);
			// Properties are added to ids before the set that references them.
			ids.AddRange(properties.Select(x => x.StepId));
			ids.Add(set.StepId);
		}

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Writes Name, Description and Category after the base attributes, in the same order
			// parseSTEP reads them.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mName) + "," + ParserSTEP.StringOptional(mDescription) + "," + ParserSTEP.StringOptional(mCategory);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mDescription = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mCategory = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}
	[Serializable]
	public abstract class IfcPropertyAbstraction : BaseClassIfc
	{
		protected IfcPropertyAbstraction() : base() { }
		protected IfcPropertyAbstraction(DatabaseIfc db) : base(db) { }
	}
	[Serializable]
	public abstract class IfcExtendedProperties : IfcPropertyAbstraction
	{
		internal string mName = "", mDescription = "";
		internal List<IfcPropertySingleValue> mProperties = new List<IfcPropertySingleValue>();
		/// <summary>The properties by name.</summary>
		public Dictionary<string, IfcProperty> Properties { get { return mProperties.ToDictionary(x => x.mName, x => (IfcProperty)x); } }
		protected IfcExtendedProperties() : base() { }
		protected IfcExtendedProperties(DatabaseIfc db, string name) : base(db) { mName = name; }
		/// <summary>Sets the named property's measure, adding the property when there is none.</summary>
		internal void setMeasure(string name, string measureType, double value)
		{
			// Only the first property with the name is updated.
			IfcPropertySingleValue property = mProperties.FirstOrDefault(x => x.mName == name);
			if (property == null)
				mProperties.Add(new IfcPropertySingleValue(Database, name, measureType, value));
			else
				property.mNominalValue = IfcValue.Measure(measureType, value);
		}

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Writes Name, then Description, then the list of property links, matching the read
			// order in parseSTEP.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mName) + "," + ParserSTEP.StringOptional(mDescription) + "," + ParserSTEP.ListLinksToString(mProperties);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mDescription = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			// Every linked id must already be a key in dictionary, otherwise the indexer throws a
			// KeyNotFoundException; a link to an instance of another type becomes null because of
			// the as cast.
			mProperties = ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary[x] as IfcPropertySingleValue).ToList();
		}
	}
	[Serializable]
	public class IfcMaterialProperties : IfcExtendedProperties
	{
		/// <summary>
		/// The link from a set back to its material, written as the last attribute of the record.
		/// </summary>
		internal IfcMaterialDefinition mMaterial = null;
		internal IfcMaterialProperties() : base() { }
		/// <summary>
		/// The set is created in the material's own Database, so the material must not be null.
		/// </summary>
		internal IfcMaterialProperties(string name, IfcMaterialDefinition material) : base(material.Database, name) { mMaterial = material; }

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mMaterial); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The referenced material must already be a key in dictionary, just as for the
			// property links.
			mMaterial = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcMaterialDefinition;
		}
	}
	/// <summary>The material properties named Pset_MaterialSteel, written as an IFCMATERIALPROPERTIES.</summary>
	[Serializable]
	public class Pset_MaterialSteel : IfcMaterialProperties
	{
		/// <summary>
		/// Uses the generic class name, so in a written file this set is an ordinary material
		/// properties record named Pset_MaterialSteel.
		/// </summary>
		public override string StepClassName { get { return "IFCMATERIALPROPERTIES"; } }
		/// <summary>NaN when unset; setting it updates the property or adds one.</summary>
		public double YieldStress
		{
			get
			{
				// Unlike IfcMaterial.propertyValue, which gives 0 here, this getter gives NaN for
				// a missing property.
				IfcPropertySingleValue property = mProperties.FirstOrDefault(x => x.mName == "YieldStress");
				return property == null ? double.NaN : property.Measure;
			}
			set { setMeasure("YieldStress", "IFCPRESSUREMEASURE", value); }
		}
		internal Pset_MaterialSteel() : base() { }
		public Pset_MaterialSteel(IfcMaterial material) : base("Pset_MaterialSteel", material) { }
	}
	/// <summary>A property of a property set.</summary>
	[Serializable]
	public abstract class IfcProperty : IfcPropertyAbstraction
	{
		internal string mName = "", mDescription = "";
		public string Name { get { return mName; } }
		protected IfcProperty() : base() { }
		protected IfcProperty(DatabaseIfc db, string name) : base(db) { mName = name; }
		/// <summary>
		/// Writes Name and then Description after the base attributes; parseSTEP reads them back in
		/// that order.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mName) + "," + ParserSTEP.StringOptional(mDescription); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mDescription = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}
	/// <summary>A named value; a measure's number is NaN when unset.</summary>
	[Serializable]
	public class IfcPropertySingleValue : IfcProperty
	{
		internal IfcValue mNominalValue = null;
		internal IfcNamedUnit mUnit = null;
		public IfcValue NominalValue { get { return mNominalValue; } set { mNominalValue = value; } }
		/// <summary>The value's number when it is a measure, else NaN.</summary>
		internal double Measure { get { return mNominalValue is IfcMeasureValue m ? m.mMeasure : double.NaN; } }
		internal IfcPropertySingleValue() : base() { }
		public IfcPropertySingleValue(DatabaseIfc db, string name, IfcValue value) : base(db, name) { mNominalValue = value; }
		public IfcPropertySingleValue(DatabaseIfc db, string name, string measureType, double value) : this(db, name, IfcValue.Measure(measureType, value)) { }

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Writes "$" when there is no nominal value; otherwise the value writes its own text,
			// followed by the unit link.
			return base.BuildStringSTEP(release) + "," + (mNominalValue == null ? "$" : mNominalValue.ValueString()) + "," + ParserSTEP.ObjToLinkString(mUnit);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The raw field text is parsed by IfcValue, so a measure's type is read from the field
			// itself.
			mNominalValue = IfcValue.Parse(ParserSTEP.StripField(str, ref pos, len));
			mUnit = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcNamedUnit;
		}
	}
	/// <summary>A profile of a material; Priority is null when unset.</summary>
	[Serializable]
	public class IfcMaterialProfile : IfcMaterialDefinition
	{
		internal string mName = "", mDescription = "", mCategory = "";
		internal IfcMaterial mMaterial = null;
		internal IfcProfileDef mProfile = null;
		/// <summary>
		/// Null means unset, which is written as "$".
		/// </summary>
		internal int? mPriority = null;
		public IfcProfileDef Profile { get { return mProfile; } set { mProfile = value; } }
		internal IfcMaterialProfile() : base() { }
		/// <summary>
		/// The database is taken from profile, so profile must not be null.
		/// </summary>
		public IfcMaterialProfile(string name, IfcMaterial material, IfcProfileDef profile) : base(profile.Database)
		{
			mName = name;
			mMaterial = material;
			mProfile = profile;
		}

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Category comes last in this record, whereas IfcMaterial writes it third, so the two
			// parsers cannot share an attribute order.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mName) + "," + ParserSTEP.StringOptional(mDescription) + "," + ParserSTEP.ObjToLinkString(mMaterial) + "," +
				ParserSTEP.ObjToLinkString(mProfile) + "," + (mPriority.HasValue ? ParserSTEP.IntToString(mPriority.Value) : "$") + "," + ParserSTEP.StringOptional(mCategory);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mDescription = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mMaterial = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcMaterial;
			mProfile = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcProfileDef;
			string priority = ParserSTEP.StripField(str, ref pos, len);
			// "$" gives null; any other text is parsed as an integer using
			// ParserSTEP.NumberFormat, and text that is not an integer makes int.Parse throw a
			// FormatException.
			mPriority = priority == "$" ? (int?)null : int.Parse(priority, ParserSTEP.NumberFormat);
			mCategory = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}
	[Serializable]
	public class IfcMaterialProfileSet : IfcMaterialDefinition
	{
		internal string mName = "", mDescription = "";
		/// <summary>
		/// Starts with the profile passed to the constructor; MaterialProfiles hands out this same
		/// list, so adding to it changes what is written.
		/// </summary>
		internal List<IfcMaterialProfile> mMaterialProfiles = new List<IfcMaterialProfile>();
		internal IfcProfileDef mCompositeProfile = null;
		public List<IfcMaterialProfile> MaterialProfiles { get { return mMaterialProfiles; } }
		internal IfcMaterialProfileSet() : base() { }
		public IfcMaterialProfileSet(string name, IfcMaterialProfile profile) : base(profile.Database)
		{
			mName = name;
			mMaterialProfiles.Add(profile);
		}

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Writes Name, Description, the profile links and then the composite profile link, in
			// parseSTEP's read order.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mName) + "," + ParserSTEP.StringOptional(mDescription) + "," +
				ParserSTEP.ListLinksToString(mMaterialProfiles) + "," + ParserSTEP.ObjToLinkString(mCompositeProfile);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mDescription = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mMaterialProfiles = ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary[x] as IfcMaterialProfile).ToList();
			// The composite profile link is resolved through dictionary like every other link.
			mCompositeProfile = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcProfileDef;
		}
	}
	/// <summary>A layer of a material; IsVentilated is always written unset, Priority is null when unset.</summary>
	[Serializable]
	public class IfcMaterialLayer : IfcMaterialDefinition
	{
		internal IfcMaterial mMaterial = null;
		internal double mLayerThickness = 0;
		internal string mName = "", mDescription = "", mCategory = "";
		internal int? mPriority = null;
		internal IfcMaterialLayer() : base() { }
		/// <summary>
		/// The layer is created in the material's Database, so material must not be null.
		/// </summary>
		public IfcMaterialLayer(IfcMaterial material, double thickness, string name) : base(material.Database)
		{
			mMaterial = material;
			mLayerThickness = thickness;
			mName = name;
		}

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The ",$," puts an unset value in the slot between the thickness and the name.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mMaterial) + "," + ParserSTEP.DoubleToString(mLayerThickness) + ",$," + ParserSTEP.StringOptional(mName) + "," +
				ParserSTEP.StringOptional(mDescription) + "," + ParserSTEP.StringOptional(mCategory) + "," + (mPriority.HasValue ? ParserSTEP.IntToString(mPriority.Value) : "$");
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mMaterial = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcMaterial;
			mLayerThickness = ParserSTEP.StripDouble(str, ref pos, len);
			// That slot is read and discarded, so a value read from a file is lost and written
			// back as "$".
			ParserSTEP.StripField(str, ref pos, len);
			mName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mDescription = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mCategory = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			string priority = ParserSTEP.StripField(str, ref pos, len);
			// Same rule as for the profile's priority: "$" gives null, and any other text must
			// parse as an integer.
			mPriority = priority == "$" ? (int?)null : int.Parse(priority, ParserSTEP.NumberFormat);
		}
	}
	[Serializable]
	public class IfcMaterialLayerSet : IfcMaterialDefinition
	{
		internal List<IfcMaterialLayer> mMaterialLayers = new List<IfcMaterialLayer>();
		internal string mLayerSetName = "", mDescription = "";
		/// <summary>
		/// Recomputed on every read; for example, layers of 0.2 and 0.05 give 0.25, and an empty
		/// list gives 0.
		/// </summary>
		public double TotalThickness { get { return mMaterialLayers.Sum(x => x.mLayerThickness); } }
		internal IfcMaterialLayerSet() : base() { }
		public IfcMaterialLayerSet(IfcMaterialLayer layer, string name) : base(layer.Database)
		{
			mMaterialLayers.Add(layer);
			mLayerSetName = name;
		}

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The layer list comes first here, before the name and description, unlike the other
			// records in this file.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ListLinksToString(mMaterialLayers) + "," + ParserSTEP.StringOptional(mLayerSetName) + "," + ParserSTEP.StringOptional(mDescription);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mMaterialLayers = ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary[x] as IfcMaterialLayer).ToList();
			mLayerSetName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mDescription = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}
}
