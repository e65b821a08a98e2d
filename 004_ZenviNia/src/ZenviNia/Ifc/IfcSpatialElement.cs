/*
 * Models the spatial places of an IFC model that elements go into, such as sites, building storeys
 * and zones. A spatial element holds smaller places through aggregation and elements through
 * containment relations, and its widened children lets the inherited Extract<T> walk both. Each
 * subclass appends its STEP attributes after its base's and reads them in the same order.
 * Attributes it does not keep are written as "$" or as a fixed value and skipped on parse. An
 * element can also find or create the structural analysis model that shares its placement.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	/// <summary>A place in the spatial structure: it aggregates smaller places and contains elements.</summary>
	[Serializable]
	public abstract partial class IfcSpatialElement : IfcProduct
	{
		internal string mLongName = "";
		/// <summary>
		/// Holds the containment relations; addContained reuses the first one.
		/// </summary>
		internal List<IfcRelContainedInSpatialStructure> mContainsElements = new List<IfcRelContainedInSpatialStructure>();
		public string LongName { get { return mLongName; } set { mLongName = value ?? ""; } }
		public List<IfcRelContainedInSpatialStructure> ContainsElements { get { return mContainsElements; } }
		protected IfcSpatialElement() : base() { }
		protected IfcSpatialElement(DatabaseIfc db, string name) : base(db) { Name = name; }
		/// <summary>
		/// Passes no placement and no representation to IfcProduct.
		/// </summary>
		protected IfcSpatialElement(IfcObjectDefinition host, string name) : base(host, null, null) { Name = name; }
		protected IfcSpatialElement(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
		/// <summary>The analysis model made for this element, or a new one.</summary>
		public IfcStructuralAnalysisModel CreateOrFindStructAnalysisModel()
		{
			// Finds the first analysis model in the database whose SharedPlacement equals this
			// element's ObjectPlacement. For a storey named "Level 1" without one, a LOADING_3D
			// model named "Level 1 Analysis" is created.
			return mDatabase.OfType<IfcStructuralAnalysisModel>().FirstOrDefault(x => x.SharedPlacement == ObjectPlacement) ?? new IfcStructuralAnalysisModel(this, Name + " Analysis", IfcAnalysisModelTypeEnum.LOADING_3D);
		}
		internal void addContained(IfcProduct product)
		{
			// The next line indexes [0], so the new relation must add itself to mContainsElements;
			// products added later join that same relation.
			if (mContainsElements.Count == 0)
				new IfcRelContainedInSpatialStructure(this);
			mContainsElements[0].addRelated(product);
		}
		/// <summary>
		/// Appends contained elements after aggregated parts, so Extract&lt;T&gt; also reaches
		/// elements inside each place.
		/// </summary>
		internal override IEnumerable<IfcObjectDefinition> children() { return base.children().Concat(mContainsElements.SelectMany(x => x.RelatedElements)); }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mLongName);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mLongName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}
	[Serializable]
	public abstract partial class IfcSpatialStructureElement : IfcSpatialElement
	{
		protected IfcSpatialStructureElement() : base() { }
		protected IfcSpatialStructureElement(DatabaseIfc db, string name) : base(db, name) { }
		protected IfcSpatialStructureElement(IfcObjectDefinition host, string name) : base(host, name) { }
		protected IfcSpatialStructureElement(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The composition type is written as ELEMENT every time and skipped on parse, so a
			// parsed value is not kept.
			return base.BuildStringSTEP(release) + ",.ELEMENT.";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			ParserSTEP.StripField(str, ref pos, len);
		}
	}
	[Serializable]
	public abstract partial class IfcFacility : IfcSpatialStructureElement
	{
		protected IfcFacility() : base() { }
		protected IfcFacility(DatabaseIfc db, string name) : base(db, name) { }
		protected IfcFacility(IfcSpatialStructureElement host, string name) : base(host, name) { }
		/// <summary>
		/// Name is set after the base constructor, which receives placement and representation but
		/// no name.
		/// </summary>
		protected IfcFacility(IfcFacility host, string name, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { Name = name; }
		protected IfcFacility(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
	}
	/// <summary>A site; buildings stand on it.</summary>
	[Serializable]
	public partial class IfcSite : IfcSpatialStructureElement
	{
		internal IfcSite() : base() { }
		public IfcSite(DatabaseIfc db, string name) : base(db, name) { }
		/// <summary>The first building on the site, or a new one of that name.</summary>
		internal IfcBuilding hwb(string name)
		{
			// Looks only at the site's direct aggregated children, not at deeper levels.
			IfcBuilding building = mIsDecomposedBy.SelectMany(x => x.RelatedObjects).OfType<IfcBuilding>().FirstOrDefault();
			return building ?? new IfcBuilding(this, name);
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The five trailing site attributes are written as unset and skipped together on
			// parse.
			return base.BuildStringSTEP(release) + ",$,$,$,$,$";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
				ParserSTEP.SkipFields(str, ref pos, len, 5);
		}
	}
	/// <summary>A storey of a building at an elevation.</summary>
	[Serializable]
	public partial class IfcBuildingStorey : IfcSpatialStructureElement
	{
		/// <summary>
		/// NaN when no elevation is given; written through DoubleOptionalToString.
		/// </summary>
		internal double mElevation = double.NaN;
		public double Elevation { get { return mElevation; } set { mElevation = value; } }
		internal IfcBuildingStorey() : base() { }
		public IfcBuildingStorey(IfcSpatialStructureElement host, string name, double elevation) : base(host, name) { mElevation = elevation; }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.DoubleOptionalToString(mElevation);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mElevation = ParserSTEP.StripDouble(str, ref pos, len);
		}
	}
	/// <summary>A zone of space that is not part of the building's structure.</summary>
	[Serializable]
	public partial class IfcSpatialZone : IfcSpatialElement
	{
		internal IfcSpatialZone() : base() { }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Its single own attribute is written as unset and skipped by parseSTEP.
			return base.BuildStringSTEP(release) + ",$";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			ParserSTEP.StripField(str, ref pos, len);
		}
	}
}
