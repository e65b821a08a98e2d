// Members of IfcProject that no job reaches and that need a whole other subsystem (duplication, JSON or XML,
// the structural model, relocation): kept unchanged, outside the build (see README.md).
using ZenviNia.STEP;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Ifc
{
	public partial class IfcProject
	{
		internal IfcProject(DatabaseIfc m, IfcProject p, DuplicateOptions options) : base(m, p, options) { }
		/// <summary>Copies project into new database</summary>
		/// <param name="options">Options of how to construct the duplicate</param>
		/// <returns>Copied project</returns>
		/// <remarks>Composition data is automatically copied. Specification relationships are ignored, associations to resources exlcuded</remarks>
		public IfcProject DuplicateProject(DuplicateOptions options)
		{
			DatabaseIfc db = new DatabaseIfc(Database);
			db.OriginatingFileInformation = Database.OriginatingFileInformation;
			// The owner checks test the backing fields (mPerson, mPersonOrganization), so nothing
			// is duplicated when the source factory has no value stored.
			IfcPerson p = Database.Factory.mPerson;
			if (p != null)
				db.Factory.Person = db.Factory.Duplicate(Database.Factory.Person);
			if (Database.Factory.Organization != null)
				db.Factory.Organization = db.Factory.Duplicate(Database.Factory.Organization);
			if (Database.Factory.mPersonOrganization != null)
				db.Factory.pwx = db.Factory.Duplicate(Database.Factory.pwx);

			// String settings are copied only when the backing field is non-empty, so a null or
			// empty source value leaves the new factory's setting untouched.
			if (!string.IsNullOrEmpty(Database.Factory.mApplicationFullName))
				db.Factory.ApplicationFullName = Database.Factory.ApplicationFullName;
			if (!string.IsNullOrEmpty(Database.Factory.mApplicationVersion))
				db.Factory.ApplicationVersion = Database.Factory.ApplicationVersion;
			if (!string.IsNullOrEmpty(Database.Factory.mApplicationIdentifier))
				db.Factory.ApplicationIdentifier = Database.Factory.ApplicationIdentifier;
			IfcApplication ifcApplication = Database.Factory.mApplication;
			// The application is rebuilt rather than duplicated whole: only its developer goes
			// through Duplicate, while version, full name and identifier are passed across as
			// plain values.
			if (ifcApplication != null)
				db.Factory.Application = IfcApplication.Construct(db.Factory.Duplicate(ifcApplication.ApplicationDeveloper), ifcApplication.Version,
					ifcApplication.ApplicationFullName, ifcApplication.ApplicationIdentifier);
			db.Authorization = Database.Authorization;
			// The project is duplicated last, so the owner, application and authorization settings
			// are already on the new database's factory when Duplicate runs.
			return db.Factory.Duplicate(this, options);
		}
		/// <summary>
		/// Loads the material and profile mapping tables into the model, makes one structural
		/// material per material name (compared ignoring case), and returns a uniform scale about
		/// the origin by ScaleSI; with ScaleSI 0.001, a point at x = 5000 maps to x = 5.
		/// </summary>
		internal static Rhino.Geometry.Transform ApplyAnalysisMappings(DatabaseIfc project, ZenviNia.Structure.StructureAnalysisModel model, IfcStructuralAnalysisModel.ConvertFromIfcOptions options)
		{
			model.bve = ZenviNia.Structure.StructureAnalysisModel.bwt(options.MappingMaterialsFilename, false);
			model.bvf = ZenviNia.Structure.StructureAnalysisModel.bwt(options.MappingProfilesFilename, false);
			List<IfcMaterial> ifcMaterials = project.OfType<IfcMaterial>().ToList();
			for (int i = 0; i < ifcMaterials.Count; i++)
			{
				IfcMaterial im = ifcMaterials[i];
				// Materials whose mStructMaterial is already set are skipped, which is how names
				// matched by the inner loop avoid a second conversion.
				if (im != null && im.mStructMaterial == null)
				{
					string name = im.Name;
					ZenviNia.Structure.StructMaterial stm = im.fws(model);
					// The structural material takes the name translated through the material
					// mapping, while the grouping below still compares the untranslated name.
					stm.Name = model.bve.Translate(name);
					// Later materials with the same name share this structural material: "Steel"
					// at index 0 and "STEEL" at index 3 get one object, and index 3 is then
					// skipped by the check above. Two null names also compare equal.
					for (int j = i + 1; j < ifcMaterials.Count; j++)
					{
						if (string.Compare(name, ifcMaterials[j].Name, true) == 0)
							ifcMaterials[j].mStructMaterial = stm;
					}
				}
			}
			return Rhino.Geometry.Transform.Scale(Rhino.Geometry.Point3d.Origin, project.ScaleSI);
		}
		/// <summary>Overrides conversion method, extracting only specific results</summary>
		/// <param name="sm">Target analysis model</param>
		/// <param name="options">Specify specific results to extract</param>
		public void extractStructureAnalysis(ZenviNia.Structure.StructureAnalysisModel sm, IfcStructuralAnalysisModel.ConvertFromIfcOptions options)
		{
			// Mappings and the scale transform are set up first, and every declared type product
			// is handed to the model before storeys or the analysis model are processed.
			Rhino.Geometry.Transform t = ApplyAnalysisMappings(Database, sm, options);
			List<IfcTypeProduct> alltypes = DeclaredTypes().OfType<IfcTypeProduct>().ToList();
			foreach (IfcTypeProduct o in alltypes)
				o.__n67659e1d72f97ccb643adc44(sm);

			IfcBuilding ifcBuilding = UppermostBuilding();
			// The topmost building is preferred as the spatial root; without one, the project's
			// root element is used.
			IfcSpatialStructureElement sse = ifcBuilding == null ? RootElement() : ifcBuilding;
			IfcStructuralAnalysisModel sam = null;
			// The analysis model is looked for in three places: first from the spatial root; when
			// there is no spatial root, among the definitions the project declares; and if still
			// none is found, the first one anywhere in the database.
			if (sse != null)
				sam = sse.FindStructAnalysisModel(false);
			else
				sam = Declares.SelectMany(x => x.RelatedDefinitions).OfType<IfcStructuralAnalysisModel>().FirstOrDefault();
			if (sam == null)
				sam = Database.OfType<IfcStructuralAnalysisModel>().FirstOrDefault();

			if (sse != null)
			{
				// Storeys are sorted by elevation first, so the sequence numbers given below rise
				// with height.
				List<IfcBuildingStorey> stories = sse.Extract<IfcBuildingStorey>().OrderBy(x => x.Elevation).ToList();
				sse.EnableLocalCoordinates();
				if (ifcBuilding != null)
				{
					// When a building exists, the model returned by detectStructureAnalysis
					// replaces any model found above, even when it is null.
					sam = ifcBuilding.detectStructureAnalysis(sm, options);
				}
				// Numbering starts at the value bmo returns for 1 and goes up by one per storey.
				// Elevations are scaled to SI, so 3000 with ScaleSI 0.001 gives 3.
				int prSeqNr = sm.bva.byu.bmo(1);
				foreach (IfcBuildingStorey storey in stories)
					sm.bva.byu.Add(new ZenviNia.Structure.BuildingStory(prSeqNr++, storey.Name, storey.mElevation * storey.Database.ScaleSI));
			}
			// If no analysis model was found, only the type products and storeys reach sm.
			if (sam != null)
				sam.hxz(sm, t, options);
		}
		/// <summary>
		/// Sketch-view subcontexts are disposed, and empty ones have their database slot cleared. A
		/// subcontext that dsx matches with one already kept hands its child subcontexts and shape
		/// models over to that kept one and is then removed. Afterwards every entity is visited,
		/// and gsm runs over the top-level products.
		/// </summary>
		internal void CleanUpRepresentationContexts()
		{
			DatabaseIfc db = Database;
			// mGeneratedLayers is static state on IfcSlab and is emptied at the start of each
			// cleanup.
			IfcSlab.mGeneratedLayers.Clear();
			foreach (IfcRepresentationContext irc in RepresentationContexts.ToList())
			{
				if (irc is IfcGeometricRepresentationContext igrc)
				{
					List<IfcGeometricRepresentationSubContext> allowed = new List<IfcGeometricRepresentationSubContext>();
					// The subcontexts are copied before the loop, because reparenting below
					// changes HasSubContexts on the contexts involved.
					List<IfcGeometricRepresentationSubContext> memebers = igrc.HasSubContexts.ToList();
					foreach (IfcGeometricRepresentationSubContext grsc in memebers)
					{
						if (grsc.TargetView == IfcGeometricProjectionEnum.SKETCH_VIEW)
						{
							grsc.mParentContext = null;
							grsc.Dispose(true);
						}
						else if (grsc.HasSubContexts.Count == 0 && grsc.RepresentationsInContext.Count == 0)
							db[grsc.StepId] = null;
						else
						{
							bool ignore = false;
							foreach (IfcGeometricRepresentationSubContext prev in allowed)
							{
								// The first kept subcontext that dsx matches takes over this one's
								// children and shape models. The search stops there, and the
								// duplicate is removed from the database.
								if (prev.dsx(grsc))
								{
									foreach (IfcGeometricRepresentationSubContext ss in grsc.HasSubContexts.ToList())
										ss.ParentContext = prev;
									foreach (IfcShapeModel sm in grsc.RepresentationsInContext.ToList())
										sm.ContextOfItems = prev;
									ignore = true;
									db[grsc.StepId] = null;
									break;
								}
							}
							if (!ignore)
								allowed.Add(grsc);
						}
					}
					// The parent's list is rewritten only when something was dropped, and the kept
					// subcontexts stay in their original order.
					if (allowed.Count != memebers.Count)
					{
						igrc.mHasSubContexts.Clear();
						igrc.mHasSubContexts.AddRange(allowed);
					}
				}
			}
			// Every non-null entity is visited through a copied list, so the database can change
			// during the calls without breaking the loop.
			foreach (var entity in db.ToList())
			{
				if (entity != null)
					(entity as BaseClassIfc).__n1f773efd55f4a7c6092e8291();
			}
			// One processed set is shared by all the gsm calls on top-level products, so each call
			// sees what earlier ones recorded.
			HashSet<string> processed = new HashSet<string>();
			foreach (IfcProduct p in mIsDecomposedBy.SelectMany(x => x.RelatedObjects).OfType<IfcProduct>().ToList())
				p.gsm(processed, this);
		}
		/// <summary>
		/// Throws when the first geometric representation context already has a coordinate
		/// operation; otherwise returns without changing anything.
		/// </summary>
		internal void ValidateMapConversion(IfcMapConversion mc)
		{
			IfcGeometricRepresentationContext context = RepresentationContexts.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
			if (context != null && context.HasCoordinateOperation != null)
				throw new Exception(EmbeddedResourceLoader.GetResourceString(33369));
		}
		/// <summary>
		/// Sets each locally placed product's location to center and passes the offset on to its
		/// products through gta. For example, a location (10,5,0) with center (2,1,0) gives a
		/// translation of (8,4,0). Shifts are cached by placement StepId, so a shared placement is
		/// computed and moved only once.
		/// </summary>
		internal void RelocateProducts(Rhino.Geometry.Point3d center)
		{
			DatabaseIfc db = Database;
			double defaultTolerance = db.Tolerance;
			double angularTolerance = db.ToleranceAngleRadians;
			List<IfcProduct> products = db.Project.gcc();
			Dictionary<int, Rhino.Geometry.Transform> shifts = new Dictionary<int, Rhino.Geometry.Transform>();
			foreach (IfcProduct p in products)
			{
				if (p.ObjectPlacement is IfcLocalPlacement lp)
				{
					Rhino.Geometry.Transform shift = Rhino.Geometry.Transform.Identity;
					if (lp.PlacementRelTo != null)
						throw new NotImplementedException("Not implemented IfcLocalPlacement.PlacementRelTo" + ToString());
					if (lp.RelativePlacement is IfcAxis2Placement3D m2)
					{
						Rhino.Geometry.Transform t;
						if (shifts.TryGetValue(lp.StepId, out t))
							shift = t;
						else
						{
							shift = Rhino.Geometry.Transform.Translation(m2.Location.Location - center);
							m2.Location.pxj = center;
							shifts[lp.StepId] = shift;
						}
					}
					else throw new NotImplementedException("Not implemented " + ToString());
					// A product that already sits at center gets a zero translation, which is the
					// identity, so its products are left alone.
					if (!shift.IsIdentity)
					{ 
						foreach (IfcProduct p2 in p.gcc())
							p2.gta(shift, lp, defaultTolerance, angularTolerance, shifts);
					}
				}
			}
		}
	}
}
