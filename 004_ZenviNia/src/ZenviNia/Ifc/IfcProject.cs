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
			IfcProject project = new IfcProject(b, "", IfcUnitAssignment.Length.Meter);
			b.ImportIsmModel(mdl, 0.001);
			return project;
		}
		internal bool ExportToIsmRepository(string fileName)
		{
			// Keep the tolerance as it was on entry. The context loop below replaces
			// Database.Tolerance with the first geometric context's precision, but the export
			// calls still receive this original value.
			double defaultTolerance = Database.Tolerance;
			Bentley.Structural.Ism.Api_8_0.IIsmApi ism = Bentley.Structural.Ism.Api_8_0.IsmEntryPoint.GetIsmApi();
			const string progName = "dalvoTra";
			ism.SetApplicationName(progName);
			ism.SetApiUnits(Bentley.Structural.Ism.Api_8_0.IsmLengthUnit.Millimeter, Bentley.Structural.Ism.Api_8_0.IsmForceUnit.Newton, Bentley.Structural.Ism.Api_8_0.IsmMassUnit.Kilogram, Bentley.Structural.Ism.Api_8_0.IsmAngleUnit.Degree, Bentley.Structural.Ism.Api_8_0.IsmTemperatureUnit.Kelvin);
			ism.SetUserUnits(Bentley.Structural.Ism.Api_8_0.IsmUserUnits.IsmUnitsDecimalMillimeterToModel);
			Bentley.Structural.Ism.Api_8_0.IIsmModel mdl = ism.CreateModel();

			foreach (IfcMaterial m in Database.OfType<IfcMaterial>())
				m.fwq(ism, mdl);

			foreach (IfcTypeProduct itp in DeclaredTypes().OfType<IfcTypeProduct>())
				itp.iqh(mdl, ism, defaultTolerance);

			if (mRepresentationContexts.Count > 0)
			{
				// Only the first geometric context counts. If there is none, Database.Tolerance
				// keeps its previous value.
				foreach (IfcGeometricRepresentationContext context in mRepresentationContexts.OfType<IfcGeometricRepresentationContext>())
				{
					if (context != null)
					{
						Database.Tolerance = context.mPrecision;
						break;
					}
				}
			}
			double millimetreToModel = Database.ScaleSI;
			// Example: a factor of 0.001 maps a coordinate of 2500 to 2.5, scaling about the
			// origin.
			Rhino.Geometry.Transform transformMtoModel = Rhino.Geometry.Transform.Scale(Rhino.Geometry.Point3d.Origin, millimetreToModel);
			List<IfcObjectDefinition> included = mIsDecomposedBy.SelectMany(x => x.RelatedObjects).ToList();
			// With nothing aggregated, this returns before any dialog or file deletion, and the
			// model built so far is dropped.
			if (included.Count == 0)
				return false;
			foreach (IfcObjectDefinition ps in included)
				ps.gbw(ism, mdl, transformMtoModel, defaultTolerance);
			// An empty file name opens a save dialog, which needs a thread able to show Windows
			// Forms dialogs. Cancelling returns false without touching the disk.
			if (string.IsNullOrEmpty(fileName))
			{
				System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
				saveFileDialog.Filter = "Extracted Structural Model (*.ism)|*.ism";
				if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return false;
				fileName = saveFileDialog.FileName;
			}
			// The old file is deleted before the repository is written, so if CreateRepository
			// then fails, no file remains at that path.
			if (System.IO.File.Exists(fileName))
				System.IO.File.Delete(fileName);
			ism.CreateRepository(fileName, mdl, EmbeddedResourceLoader.GetResourceString(33391));
			return true;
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
		internal List<Rhino.Geometry.Mesh> MeshProducts(Rhino.Geometry.Transform xform, Rhino.Geometry.MeshingParameters mp)
		{
			List<Rhino.Geometry.Mesh> meshes = new List<Rhino.Geometry.Mesh>();
			// An empty decomposition, or a first object that is neither a site nor a building,
			// gives an empty list.
			if (mIsDecomposedBy.Count == 0)
				return meshes;
			IfcObjectDefinition p = mIsDecomposedBy.First().mRelatedObjects.First();
			if (p is IfcSite site)
				return site.gsx(xform, mp);
			if (p is IfcBuilding b)
				return b.gsx(xform, mp);
			return meshes;
		}
	}
}
