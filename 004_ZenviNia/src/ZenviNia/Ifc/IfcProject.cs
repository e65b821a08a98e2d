using ZenviNia.STEP;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Ifc
{
	/// <summary>IfcProject class implementation of IFC entity <B>IfcProject</B></summary>
	[Serializable]
	public partial class IfcProject : IfcContext
	{
		/// <summary>
		/// A null or empty value is stored as "Unknown Project".
		/// </summary>
		internal string ProjectName { get { return Name; } set { Name = string.IsNullOrEmpty(value) ? "Unknown Project" : value; } }
		internal IfcProject() : base() { }
		/// <summary>Constructor of IfcProject</summary>
		/// <param name="building">Building to be aggregated into project overriding default property extend spatial element</param>
		/// <param name="name">Sets value for Name</param>
		public IfcProject(IfcBuilding building, string name) : this(building.Database, name) { new IfcRelAggregates(this, building); }
		/// <summary>Constructor of IfcProject</summary>
		/// <param name="site">Site to be aggregated into project overriding default property extend spatial element</param>
		/// <param name="name">Sets value for Name</param>
		public IfcProject(IfcSite site, string name) : this(site.Database, name) { new IfcRelAggregates(this, site); }
		/// <summary>Constructor of IfcProject</summary>
		/// <param name="building">Building to be aggregated into project overriding default property extend spatial element</param>
		/// <param name="name">Sets value for Name</param>
		/// <param name="units">Overrides default length units</param>
		public IfcProject(IfcBuilding building, string name, IfcUnitAssignment units) : this(name, units) { new IfcRelAggregates(this, building); }
		/// <summary>Constructor of IfcProject</summary>
		/// <param name="building">Building to be aggregated into project overriding default property extend spatial element</param>
		/// <param name="name">Sets value for Name</param>
		/// <param name="length">Overrides default length units</param>
		public IfcProject(IfcBuilding building, string name, IfcUnitAssignment.Length length) : this(building.Database, name, length) { new IfcRelAggregates(this, building); }
		/// <summary>Constructor of IfcProject</summary>
		/// <param name="facility">Building to be aggregated into project overriding default property extend spatial element</param>
		/// <param name="name">Sets value for Name</param>
		/// <param name="units">Overrides default length units</param>
		public IfcProject(IfcFacility facility, string name, IfcUnitAssignment units) : this(name, units) { new IfcRelAggregates(this, facility); }
		/// <summary>Constructor of IfcProject</summary>
		/// <param name="facility">Building to be aggregated into project overriding default property extend spatial element</param>
		/// <param name="name">Sets value for Name</param>
		/// <param name="length">Overrides default length units</param>
		public IfcProject(IfcFacility facility, string name, IfcUnitAssignment.Length length) : this(facility.Database, name, length) { new IfcRelAggregates(this, facility); }
		/// <summary>Constructor of IfcProject</summary>
		/// <param name="site">Site to be aggregated into project overriding default property extend spatial element</param>
		/// <param name="name">Sets value for Name</param>
		/// <param name="units">Overrides default length units</param>
		public IfcProject(IfcSite site, string name, IfcUnitAssignment units) : this(name, units) { new IfcRelAggregates(this, site); }
		/// <summary>Constructor of IfcProject</summary>
		/// <param name="site">Site to be aggregated into project overriding default property extend spatial element</param>
		/// <param name="name">Sets value for Name</param>
		/// <param name="length">Overrides default length units</param>
		public IfcProject(IfcSite site, string name, IfcUnitAssignment.Length length) : this(site.Database, name, length) { new IfcRelAggregates(this, site); }
		/// <summary>Constructor of IfcProject</summary>
		/// <param name="zone">Spatial zone to be aggregated into project overriding default property extend spatial element</param>
		/// <param name="name">Sets value for Name</param>
		/// <param name="units">Overrides default length units</param>
		public IfcProject(IfcSpatialZone zone, string name, IfcUnitAssignment units) : this(name, units) { new IfcRelAggregates(this, zone); }
		/// <summary>Constructor of IfcProject</summary>
		/// <param name="zone">Spatial zone to be aggregated into project overriding default property extend spatial element</param>
		/// <param name="name">Sets value for Name</param>
		/// <param name="length">Overrides default length units</param>
		public IfcProject(IfcSpatialZone zone, string name, IfcUnitAssignment.Length length) : this(zone.Database, name, length) { new IfcRelAggregates(this, zone); }
		/// <summary>Constructor of IfcProject</summary>
		/// <param name="db">DatabaseIfc</param>
		/// <param name="name">Sets value for Name</param>
		public IfcProject(DatabaseIfc db, string name) : base(db, name)
		{
			// Each constructor path has its own fallback name when Name is left empty.
			if (string.IsNullOrEmpty(Name))
				Name = "Surface Project";
		}
		internal IfcProject(DatabaseIfc m, string name, IfcUnitAssignment.Length length) : base(m, name, length)
		{
			if (string.IsNullOrEmpty(Name))
				Name = "Steel Project";
		}
		private IfcProject(string name, IfcUnitAssignment units) : base(name, units)
		{
			if (string.IsNullOrEmpty(Name))
				Name = "Project";
		}

		/// <summary>Retrieves uppermost spatial element of spatial structure, i.e. building or site</summary>
		/// <remarks>Similar to Uppermost site or Uppermost building</remarks>
		/// <returns>Null if no decomposition</returns>
		public IfcSpatialStructureElement RootElement()
		{
			// Only the first aggregation and its first object are looked at. This assumes that
			// aggregation holds at least one object, and it yields null when that object is not a
			// spatial structure element.
			if (mIsDecomposedBy.Count > 0)
				return mIsDecomposedBy.First().RelatedObjects.First() as IfcSpatialStructureElement;
			return null;
		}
		internal IfcSite FirstDecomposedSite()
		{ return mIsDecomposedBy.SelectMany(u => u.RelatedObjects).OfType<IfcSite>().FirstOrDefault(); }
		/// <summary>Retrieves first site in decomposition</summary>
		/// <returns>Null if no site in direct decomposition</returns>
		public IfcSite UppermostSite()
		{
			return FirstDecomposedSite();
		}
		/// <summary>Retrieves uppermost building in decomposition</summary>
		/// <returns>Uppermost building, otherwise Null if no buildings in decomposition</returns>
		public IfcBuilding UppermostBuilding()
		{
			// A building aggregated directly under the project takes precedence. Otherwise only
			// the first site is searched, and only one level down.
			IfcBuilding b = mIsDecomposedBy.SelectMany(u => u.RelatedObjects).OfType<IfcBuilding>().FirstOrDefault();
			if (b != null)
				return b;
			else
			{
				IfcSite site = UppermostSite();
				if (site != null)
					return site.IsDecomposedBy.SelectMany(u => u.RelatedObjects).OfType<IfcBuilding>().FirstOrDefault();
			}
			return null;
		}
		internal static IfcProject LoadFromIsmRepository(string instancePath)
		{
			Bentley.Structural.Ism.Api_8_0.IIsmApi ism = Bentley.Structural.Ism.Api_8_0.IsmEntryPoint.GetIsmApi();
			ism.SetApiUnits(Bentley.Structural.Ism.Api_8_0.IsmLengthUnit.Millimeter, Bentley.Structural.Ism.Api_8_0.IsmForceUnit.Newton, Bentley.Structural.Ism.Api_8_0.IsmMassUnit.Kilogram, Bentley.Structural.Ism.Api_8_0.IsmAngleUnit.Degree, Bentley.Structural.Ism.Api_8_0.IsmTemperatureUnit.Kelvin);
			ism.SetApplicationName("dalvoTra");
			Bentley.Structural.Ism.Api_8_0.IIsmModel mdl = ism.ReadRepository(instancePath, null, null, null);
			IfcBuilding b = new IfcBuilding(new DatabaseIfc(true, ModelView.Ifc4NotAssigned), "Generated Building");
			// An empty name lets the length-unit constructor fall back to "Steel Project". A fresh
			// database is used on every load.
			IfcProject project = new IfcProject(b, "", IfcUnitAssignment.Length.Metre);
			b.ImportIsmModel(mdl, 0.001);
			return project;
		}

		internal IfcBuilding GetOrCreateBuilding(string name)
		{
			// A null or empty name becomes "Unknown Building".
			if (string.IsNullOrEmpty(name))
				name = "Unknown Building";
			// With no decomposition, a new building is created and aggregated into the project.
			if (mIsDecomposedBy == null || mIsDecomposedBy.Count == 0)
			{
				IfcBuilding ib = new IfcBuilding(Database, name);
				new IfcRelAggregates(this, ib);
				return ib;
			}
			// Only the first object of the first aggregation is inspected.
			BaseClassIfc bc = mIsDecomposedBy.First().mRelatedObjects.First();
			IfcBuilding b = bc as IfcBuilding;
			if (b != null)
				return b;
			// Anything that is not a building here must be a site. Any other type throws
			// InvalidCastException.
			IfcSite site = (IfcSite)bc;
			return site.hwb(name);
		}
	}
}
