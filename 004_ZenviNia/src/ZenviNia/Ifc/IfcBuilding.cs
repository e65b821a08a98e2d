/*
 * IfcBuilding adds a reference-height elevation, a terrain elevation and a postal address to its
 * base facility, and writes them to STEP after the base fields and reads them back in the same
 * order. ImportIsmModel turns an ISM structural model into IFC content under this building. It
 * first fills lookup tables for storeys, materials and profiles keyed by ISM id, then builds load
 * cases, then beams, columns and members with matching structural curve members, then slabs and
 * walls with their reinforcing bars, so each later stage depends on the tables filled before it.
 * FindOrCreateStorey finds a storey by name, case-insensitively, and keeps the last storey it
 * handled in a field so that repeated lookups of the same name return quickly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ZenviNia.STEP;
using Rhino.Geometry;
using Bentley.Structural.Ism.Api_8_0;
using ZenviNia.Structure;

namespace ZenviNia.Ifc
{
	[Serializable]
	public partial class IfcBuilding : IfcFacility
	{
		#region Attributes
		/// <summary>
		/// Both elevations start as NaN and stay NaN until a setter or parseSTEP assigns them.
		/// </summary>
		internal double mElevationOfRefHeight = double.NaN;
		internal double mElevationOfTerrain = double.NaN;
		/// <summary>
		/// Filled with a placeholder by initBuilding, by the address constructor, or by parseSTEP;
		/// the host-only constructors leave it null.
		/// </summary>
		internal IfcPostalAddress mBuildingAddress;

		public double ElevationOfRefHeight 
		{ 
			get { return mElevationOfRefHeight; }
			set {mElevationOfRefHeight = value; } 
		}

		public double ElevationOfTerrain
		{ 
			get { return mElevationOfTerrain; }
			set {mElevationOfTerrain = value; } 
		}
		
		public IfcPostalAddress BuildingAddress
		{
			get { return mBuildingAddress; }
			set { mBuildingAddress = value; }
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Leaves both elevations NaN and the address null, because initBuilding is not called.
		/// </summary>
		internal IfcBuilding() : base() { }
		/// <summary>
		/// Unlike the host constructor below, this one creates a placeholder postal address in db.
		/// </summary>
		public IfcBuilding(DatabaseIfc db, string name) : base(db, name)
		{
			initBuilding();
		}
		/// <summary>
		/// Takes the database from the address, so a null address throws NullReferenceException
		/// before the base constructor runs; no placeholder address is made here.
		/// </summary>
		public IfcBuilding(IfcPostalAddress address, string name) : base(address.Database, name)
		{
			BuildingAddress = address;
		}
		/// <summary>
		/// No initBuilding call here, so BuildingAddress stays null until something sets it.
		/// </summary>
		public IfcBuilding(IfcSpatialStructureElement host, string name) : base(host, name) { }
		public IfcBuilding(IfcFacility host, string name, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, name, placement, representation)
		{
			initBuilding();
		}
		/// <summary>
		/// Runs initBuilding after the base constructor has set Database, which the new address
		/// needs.
		/// </summary>
		internal IfcBuilding(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { initBuilding(); }
		#endregion

		/// <summary>
		/// Each call creates a new IfcPostalAddress in Database with placeholder town, country,
		/// postal code and one address line, and replaces any address already set.
		/// </summary>
		private void initBuilding()
		{
			BuildingAddress = new IfcPostalAddress(Database) { Town = "<Your Town>", Country = "<Your Country>", PostalCode = "<Your Postal Code>" };
			BuildingAddress.AddressLines.Add("<Your Business>");
		}
		/// <summary>
		/// A null obj is skipped; otherwise obj's AddAggregated is called with this building as its
		/// argument.
		/// </summary>
		private void add(IfcSpatialElement obj)
		{
			obj?.AddAggregated(this);
		}

		#region JSON
		#endregion
		#region STEP
		/// <summary>
		/// Appends reference height, terrain elevation and the address link, in that order after
		/// the base fields; parseSTEP reads them back in exactly this order.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.DoubleOptionalToString(mElevationOfRefHeight) + "," + ParserSTEP.DoubleOptionalToString(mElevationOfTerrain) + "," + ParserSTEP.ObjToLinkString(mBuildingAddress);
		}
		/// <summary>
		/// The base fields must be consumed first so that pos points at the reference height when
		/// the three building fields are read.
		/// </summary>
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mElevationOfRefHeight = ParserSTEP.StripDouble(str, ref pos, len);
			mElevationOfTerrain = ParserSTEP.StripDouble(str, ref pos, len);
			// An unset address is link 0, which the reader maps to null; every instance is made
			// before any is parsed, so the address may come after this building.
			mBuildingAddress = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcPostalAddress;
		}
		#endregion
		#region XML
		#endregion

		/// <summary>
		/// Lookup tables are filled in dependency order: storeys, then materials, then profiles,
		/// then members that refer to them by ISM id. structMembers is fixed to true, so the
		/// analysis model and its structural members are always built. Every run that finishes
		/// returns true; the .Value reads and the First call below throw instead of returning
		/// false.
		/// </summary>
		internal bool ImportIsmModel(IIsmModel ism, double scaleToM)
		{
			bool structMembers = true;
			DatabaseIfc m = Database;
			double tol = m.Tolerance;
			// Rebar geometry built further down is placed in this Row sub-context. The Outline
			// call's result is discarded.
			IfcGeometricRepresentationSubContext row = m.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Row);
			_ = m.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Outline);

			IList<IIsmStory> stories = ism.GetStories();
			// Keyed by ISM story id; if two stories share an id, the later one replaces the
			// earlier one in the table.
			Dictionary<string, IfcBuildingStorey> buildingStoreys = new Dictionary<string, IfcBuildingStorey>();
			foreach (IIsmStory ismStory in stories)
			{
				// A story id that is not a GUID gets a new GUID. A missing elevation is taken as
				// 0, and 3000 with scaleToM 0.001 gives 3.0.
				IfcBuildingStorey story = new IfcBuildingStorey(this, ismStory.Name, (ismStory.ReferenceElevation.HasValue ? ismStory.ReferenceElevation.Value : 0) * scaleToM) { Guid = Guid.TryParse(ismStory.Id, out Guid storyGuid) ? storyGuid : Guid.NewGuid() };
				buildingStoreys[ismStory.Id] = story;
			}
			IList<IIsmSteel> ismSteels = ism.GetSteels();
			// Steels and concretes share this table, so a concrete whose id matches a steel's id
			// replaces that steel here.
			Dictionary<string, IfcMaterial> dictionaryMaterials = new Dictionary<string, IfcMaterial>();
			// These four values are reset for each material, so a property that a material lacks
			// is 0. Steels never set density, so every steel gets 0.
			double elasticmodulus = 0, poissonRatio = 0, thermalCoefficient = 0, density = 0;
			foreach (IIsmSteel s in ismSteels)
			{
				IfcMaterial mat = new IfcMaterial(m, s.Name) { Category = "Steel" };
				elasticmodulus = poissonRatio = thermalCoefficient = density = 0;
				if (s.ElasticModulus.HasValue)
					elasticmodulus = s.ElasticModulus.Value / scaleToM / scaleToM;
				if (s.PoissonsRatio.HasValue)
					poissonRatio = s.PoissonsRatio.Value;
				if (s.ThermalExpansionCoefficient.HasValue)
					thermalCoefficient = s.ThermalExpansionCoefficient.Value;
				dictionaryMaterials[s.Id] = mat;
				// The API's N/mm² and kg/mm³ become Pa and kg/m³ through scaleToM.
				mat.SetMechanical(0, elasticmodulus, 0, poissonRatio, thermalCoefficient, density, new List<int>());
			}
			IList<IIsmConcrete> ismConcrete = ism.GetConcretes();
			foreach (IIsmConcrete c in ismConcrete)
			{
				IfcMaterial mat = new IfcMaterial(m, c.Name) { Category = "Concrete" };
				elasticmodulus = poissonRatio = thermalCoefficient = density = 0;
				if (c.SpecifiedElasticModulus.HasValue)
					elasticmodulus = c.SpecifiedElasticModulus.Value / scaleToM / scaleToM;
				if (c.PoissonsRatio.HasValue)
					poissonRatio = c.PoissonsRatio.Value;
				if (c.ThermalExpansionCoefficient.HasValue)
					thermalCoefficient = c.ThermalExpansionCoefficient.Value;
				if (c.UnitMass.HasValue)
					density = c.UnitMass.Value / scaleToM / scaleToM / scaleToM;
				dictionaryMaterials[c.Id] = mat;
				mat.SetMechanical(0, elasticmodulus, 0, poissonRatio, thermalCoefficient, density, new List<int>());
			}
			// Parametric and table sections share this table, so a table section with the same id
			// overwrites a parametric one. A section for which CreateFromISM returns null is left
			// out, and curve members that use it are skipped.
			Dictionary<string, IfcProfileDef> dictionaryProfileDef = new Dictionary<string, IfcProfileDef>();
			IList<IIsmParametricSection> ismParameteric = ism.GetParametricSections();
			foreach (IIsmParametricSection s in ismParameteric)
			{
				IfcProfileDef def = IfcProfileDef.CreateFromISM(s, m, scaleToM);
				if (def != null)
					dictionaryProfileDef[s.Id] = def;
			}
			IList<IIsmTableSection> ismtable = ism.GetTableSections();
			foreach (IIsmTableSection s in ismtable)
			{
				IfcProfileDef def = IfcProfileDef.CreateFromISM(s, m, scaleToM);
				if (def != null)
					dictionaryProfileDef[s.Id] = def;
			}

			IfcStructuralAnalysisModel analysisModel = null;
			if (structMembers)
			{
				analysisModel = new IfcStructuralAnalysisModel(this, "Import", IfcAnalysisModelTypeEnum.LOADING_3D);
				#region Loadcases
				IList<IIsmLoadCase> ismLoadCases = ism.GetLoadCases();
				foreach(IIsmLoadCase ismLoadCase in ismLoadCases)
				{
					// The action source is the one that exports back to the same load cause.
					IsmLoadCause cause = ismLoadCase.LoadCause;
					IfcStructuralLoadCase loadCase = new IfcStructuralLoadCase(analysisModel, ismLoadCase.Name);
					// First throws InvalidOperationException if no IfcActionSourceTypeEnum value
					// maps back to the cause.
					loadCase.ActionSource = cause == IsmLoadCause.ismLUOther ? IfcActionSourceTypeEnum.NOTDEFINED : ((IfcActionSourceTypeEnum[])Enum.GetValues(typeof(IfcActionSourceTypeEnum))).First(x => IfcStructuralLoadGroup.ToIsmLoadCause(x) == cause);
					// A downward unit vector along Z marks the load case as including self weight.
					if (ismLoadCase.IncludesSelfWeightLoads)
						loadCase.SelfWeightVector = new Vector3d(0, 0, -1);
				}
				#endregion
			}

			// Keyed by (material id, or "" when there is no material, and section id), so each
			// pair gives one type per category. A beam and a column with the same pair still get
			// separate types.
			Dictionary<Tuple<string, string>, IfcBeamType> dictionaryBeamType = new Dictionary<Tuple<string, string>, IfcBeamType>();
			Dictionary<Tuple<string, string>, IfcColumnType> dictionaryColumnType = new Dictionary<Tuple<string, string>, IfcColumnType>();
			Dictionary<Tuple<string, string>, IfcMemberType> dictionaryMemberType = new Dictionary<Tuple<string, string>, IfcMemberType>();
			// Keyed by curve-member id; Add throws ArgumentException on a duplicate id.
			Dictionary<string, IfcElement> dictionaryElement = new Dictionary<string, IfcElement>();
			// Shared across all curve members, so members that meet at the same ISM node id
			// connect to one point connection.
			Dictionary<string, IfcStructuralPointConnection> dictionaryPoint = new Dictionary<string, IfcStructuralPointConnection>();
			IList<IIsmCurveMember> ismCurveMembers = ism.GetCurveMembers();
			IList<IIsmSurfaceMember> ismSurfaceMembers = ism.GetSurfaceMembers();
			foreach (IIsmCurveMember bm in ismCurveMembers)
			{
				// A member with no section, or with a section that was not converted, is skipped
				// completely, so it gets neither a physical element nor a structural member.
				if (bm.Section != null && dictionaryProfileDef.ContainsKey(bm.Section.Id))
				{
					// Stays null when the member has no material or when its material id is not in
					// the table.
					IfcMaterial? material = null;
					if (bm.Material != null)
						dictionaryMaterials.TryGetValue(bm.Material.Id, out material);
					IfcProfileDef def = dictionaryProfileDef[bm.Section.Id];
					Tuple<string, string> tuple = new Tuple<string, string>(bm.Material == null ? "" : bm.Material.Id, bm.Section.Id);

					// For example, profile "P1" with material "M1" gives "P1-M1". The name is
					// fixed by the first member of each pair, because later members reuse the
					// cached type.
					string name = def.Name + (material == null ? "" : "-" + material.Name);
					IIsmCurve3D loc = bm.Location;
					IIsmPoint3D start = loc.StartPoint, end = loc.EndPoint;
					IIsmPoint3D iso = bm.Orientation;
					// Points are scaled to metres; the orientation vector below is a direction and
					// is not scaled.
					Line line = new Line(start.X * scaleToM, start.Y * scaleToM, start.Z * scaleToM, end.X * scaleToM, end.Y * scaleToM, end.Z * scaleToM);
					Vector3d rho = new Vector3d(iso.X, iso.Y, iso.Z);
					IfcCardinalPointReference cpr = IfcElement.extractCardinalPoint(bm.PlacementPoint);
					// Elements go under the building unless the member's story id matches an
					// imported storey.
					IfcProduct product = this;
					IIsmStory story = bm.Story;
					if (story != null && buildingStoreys.ContainsKey(story.Id))
						product = buildingStoreys[story.Id];
					IfcBuiltElement element = null;
					// Brace and Post both produce IfcMember with type BRACE. Any other use prints
					// a message and leaves element null.
					switch (bm.Use)
					{
						case IsmCurveMemberUse.Girder:
						{
							IfcBeamType? beamType = null;
							if (dictionaryBeamType.ContainsKey(tuple))
								beamType = dictionaryBeamType[tuple];
							else
							{
								beamType = new IfcBeamType(name, new IfcMaterialProfile(name, material, def), IfcBeamTypeEnum.BEAM);
								dictionaryBeamType[tuple] = beamType;
							}
							element = new IfcBeam(product, beamType, line, rho, cpr);
							break;
						}
						case IsmCurveMemberUse.Column:
						{
							IfcColumnType? columnType = null;
							if (dictionaryColumnType.ContainsKey(tuple))
								columnType = dictionaryColumnType[tuple];
							else
							{
								columnType = new IfcColumnType(name, new IfcMaterialProfile(name, material, def), IfcColumnTypeEnum.COLUMN);
								dictionaryColumnType[tuple] = columnType;
							}
							element = new IfcColumn(product, columnType, line, rho, cpr);
							break;
						}
						case IsmCurveMemberUse.Brace:
						case IsmCurveMemberUse.Post:
						{
							IfcMemberType? memberType = null;
							if (dictionaryMemberType.ContainsKey(tuple))
								memberType = dictionaryMemberType[tuple];
							else
							{
								memberType = new IfcMemberType(name, new IfcMaterialProfile(name, material, def), IfcMemberTypeEnum.BRACE);
								dictionaryMemberType[tuple] = memberType;
							}
							element = new IfcMember(product, memberType, line, rho, cpr);
							break;
						}
						default:
						{
							ggBasic.printMessage("enum not recognized");
							break;
						}
					}
					if (element != null)
					{
						dictionaryElement.Add(bm.Id, element);
						Guid gid = Guid.Empty;
						// Ids that do not parse as a GUID, or that parse to the empty GUID, leave
						// the element with the GUID it already has.
						if (Guid.TryParse(bm.Id,out gid) && gid != Guid.Empty)
							element.Guid = gid;
						element.Tag = bm.ShortId;
					}
					// This block runs for every member with a known section, whatever its Use, so
					// element can be null here.
					if (structMembers)
					{
						// Cable-only and tension-only members get no structural curve member.
						if (bm.LoadResistance != IsmLoadResistance.CableOnly && bm.LoadResistance != IsmLoadResistance.TensionOnly)
						{
							IIsmNode ismNode = bm.FirstNode;
							IfcStructuralPointConnection? spc = null, spcEnd = null;
							if (ismNode != null)
							{
								IIsmPoint3D ismp = ismNode.Location;
								// The first member to reach a node creates its point connection,
								// with coordinates scaled to metres, and later members reuse it.
								if (!dictionaryPoint.TryGetValue(ismNode.Id, out spc))
									dictionaryPoint[ismNode.Id] = spc = new IfcStructuralPointConnection(analysisModel, ismNode.Name, new IfcVertexPoint(new IfcCartesianPoint(m, ismp.X * scaleToM, ismp.Y * scaleToM, ismp.Z * scaleToM)));
							}
							// When there is no first node, a point connection is found or created
							// at the line's start, within the database tolerance.
							if (spc == null)
								spc = analysisModel.FindOrCreatePoint(line.From, null, tol);
							ismNode = bm.LastNode;
							if (ismNode != null)
							{
								IIsmPoint3D ismp = ismNode.Location;
								if (!dictionaryPoint.TryGetValue(ismNode.Id, out spcEnd))
									dictionaryPoint[ismNode.Id] = spcEnd = new IfcStructuralPointConnection(analysisModel, ismNode.Name, new IfcVertexPoint(new IfcCartesianPoint(m, ismp.X * scaleToM, ismp.Y * scaleToM, ismp.Z * scaleToM)));
							}
							if (spcEnd == null)
								spcEnd = analysisModel.FindOrCreatePoint(line.To, null, tol);
							// Both ends get default extremity attributes.
							IfcStructuralCurveMember.ExtremityAttributes end1 = new IfcStructuralCurveMember.ExtremityAttributes(), end2 = new IfcStructuralCurveMember.ExtremityAttributes();
							new IfcStructuralCurveMember(analysisModel, element, spc, end1, spcEnd, end2);
						}
					}
				}
			}
			Dictionary<string, IfcSlabType> dictionarySlabType = new Dictionary<string, IfcSlabType>();
			Dictionary<string, IfcWallType> dictionaryWallType = new Dictionary<string, IfcWallType>();
			Dictionary<string, IfcReinforcingBarType> dictionaryRebarType = new Dictionary<string, IfcReinforcingBarType>();
			foreach (IIsmSurfaceMember bm in ismSurfaceMembers)
			{
				IsmSurfaceMemberUse? sm = bm.Use;
				// The material of the surface member comes from the cast to
				// IIsmSurfaceMemberRegion.
				IfcMaterial material = dictionaryMaterials.ContainsKey(((IIsmSurfaceMemberRegion)bm).Material.Id) ? dictionaryMaterials[((IIsmSurfaceMemberRegion)bm).Material.Id] : null;
				// A material that is neither an imported steel nor concrete is kept by its name.
				if (material == null)
					material = dictionaryMaterials[((IIsmSurfaceMemberRegion)bm).Material.Id] = new IfcMaterial(m, ((IIsmSurfaceMemberRegion)bm).Material.Name);
				IfcBuiltElement element = null;
				// The planar boundary is converted and scaled to metres; a null result means no
				// floor and no wall for this member.
				Curve? outline = IfcCurve.extractCurve(((IIsmSurfaceMemberRegion)bm).GetPlanarBoundary(), scaleToM);
				IIsmSurface3D surface = ((IIsmSurfaceMemberRegion)bm).Location.Surface;
				IfcProduct product = this;
				IIsmStory story = bm.Story;
				if (story != null && buildingStoreys.ContainsKey(story.Id))
					product = buildingStoreys[story.Id];
				// Only planar surfaces produce elements. For any other surface, element stays
				// null, and its openings and rebars are not processed.
				if (surface is IIsmPlane3D ismPlane)
				{
					IIsmPoint3D origin = ismPlane.OriginPoint, normal = ismPlane.NormalVector;
					string thicknessMaterial;
					IfcSlabType? slabType;
					switch (sm)
					{
						case IsmSurfaceMemberUse.Floor:
						{
							// Types are keyed by material name and scaled thickness; for example,
							// material "C30" with thickness 200 and scaleToM 0.001 gives
							// "C30-0.2".
							thicknessMaterial = material.Name + "-" + (((IIsmSurfaceMemberRegion)bm).Thickness * scaleToM);
							slabType = null;
							if (!dictionarySlabType.TryGetValue(thicknessMaterial, out slabType))
							{
								slabType = new IfcSlabType(thicknessMaterial, new IfcMaterialLayerSet(new IfcMaterialLayer(material, ((IIsmSurfaceMemberRegion)bm).Thickness.Value * scaleToM, thicknessMaterial), thicknessMaterial), IfcSlabTypeEnum.FLOOR);
								dictionarySlabType[thicknessMaterial] = slabType;
							}
							if (outline != null)
							{
								IfcRepresentationItem.ConvertCurveOptions options = new IfcRepresentationItem.ConvertCurveOptions(product.Database);
								// The slab type is created and cached even when the outline is
								// null, but a slab is made only when an outline exists.
								element = new IfcSlab(product, slabType, outline, 0, false, null, options);
							}
							break;
						}
						case IsmSurfaceMemberUse.Wall:
						{
							thicknessMaterial = material.Name + "-" + (((IIsmSurfaceMemberRegion)bm).Thickness * scaleToM);
							IfcWallType? wallType = null;
							if (!dictionaryWallType.TryGetValue(thicknessMaterial, out wallType))
							{
								wallType = new IfcWallType(thicknessMaterial, new IfcMaterialLayerSet(new IfcMaterialLayer(material, ((IIsmSurfaceMemberRegion)bm).Thickness.Value * scaleToM, thicknessMaterial), thicknessMaterial), IfcWallTypeEnum.STANDARD);
								dictionaryWallType[thicknessMaterial] = wallType;
							}
							Polyline polyline = null;
							// A wall is made only when the outline converts to a polyline of
							// exactly five vertices.
							if (outline != null && outline.TryGetPolyline(out polyline) && polyline.Count == 5)
							{
								for (int i = 1; i < polyline.Count; i++)
								{
									Line line = new Line(polyline[i - 1], polyline[i]);
									// The first horizontal edge is the wall's axis.
									if (line.UnitTangent.IsPerpendicularTo(Vector3d.ZAxis))
									{
										IfcProduct host = product;
										// Height is the Z difference between vertex 2 and vertex
										// 0. The offset is minus half the scaled thickness; for
										// example, thickness 200 with scaleToM 0.001 gives -0.1.
										element = new IfcWall(host, wallType, line, polyline[2].Z - polyline[0].Z, -((IIsmSurfaceMemberRegion)bm).Thickness.Value * scaleToM / 2, true);
										break;
									}
								}
							}
							break;
						}
						default:
						{
							break;
						}
					}
				}
				if (element != null)
				{
					Guid gid = Guid.Empty;
					if (Guid.TryParse(bm.Id, out gid) && gid != Guid.Empty)
						element.Guid = gid;
					element.Tag = bm.ShortId;
					// World XY is moved by the element's placement, so that rebar placement points
					// can be expressed relative to the element.
					Plane crs = Plane.WorldXY;
					crs.Transform(element.PlacementTransform());
					IfcObjectPlacement placement = element.ObjectPlacement;
					IList<IIsmSurfaceMemberOpening> ismOpenings = bm.Openings;
					foreach (IIsmSurfaceMemberOpening bmo in ismOpenings)
					{
						_ = bmo.Location;
					}
					IList<IIsmRebar> rebars = bm.Rebars;
					foreach (IIsmRebar bmo in rebars)
					{
						IIsmRebarMaterial rMat = bmo.Material;
						IfcReinforcingBarType? rBarType = null;
						IfcReinforcingBar? rebar = null;
						// Rebar types are cached by material ShortId. Each new type also gets its
						// own IfcMaterial with a steel property set.
						if (!dictionaryRebarType.TryGetValue(rMat.ShortId, out rBarType))
						{
							// Uses the scaled diameter unless the name is "#" followed by an
							// integer, the bar size in eighths of an inch. For example, "#5"
							// gives 5/8 in, 0.015875 m.
							double radius = rMat.Diameter.Value * scaleToM;
							if (rMat.Name.StartsWith("#"))
							{
								int diamFraction = 0;
								if (int.TryParse(rMat.Name.Substring(1), out diamFraction))
									radius = diamFraction * 0.0254 / 8;
							}
							rBarType = new IfcReinforcingBarType(m, rMat.Name, IfcReinforcingBarTypeEnum.NOTDEFINED, radius);
							switch(rMat.Surface)
							{
								case IsmRebarSurface.Textured:
									rBarType.BarSurface = IfcReinforcingBarSurfaceEnum.TEXTURED;
									break;
								case IsmRebarSurface.Plain:
									rBarType.BarSurface = IfcReinforcingBarSurfaceEnum.PLAIN;
									break;
							}
							// Area and YieldStress are read with .Value, which throws if the ISM
							// value is null. Area and stress are converted from mm² and N/mm².
							rBarType.CrossSectionArea = rMat.Area.Value * scaleToM * scaleToM;
							IfcMaterial mat = new IfcMaterial(m, rMat.Name);
							Pset_MaterialSteel steel = new Pset_MaterialSteel(mat);
							steel.YieldStress = rMat.YieldStress.Value / scaleToM / scaleToM;
							dictionaryRebarType.Add(rMat.ShortId, rBarType);
							rBarType.MaterialSelect = mat;
						}
						if (bmo is IIsmSingleRebar)
						{
							IIsmSingleRebar sRebar = (IIsmSingleRebar)bmo;
							Curve? curve = IfcCurve.extractCurve(sRebar.LayoutPath, scaleToM);
							if (curve != null)
							{
								// Only the straight line between the curve's start and end points
								// is kept, so any bends in the layout path are lost.
								rebar = new IfcReinforcingBar(element, rBarType, new Line(curve.PointAtStart, curve.PointAtEnd));
							}
						}
						else if (bmo is IIsmAreaSurfaceRebar)
						{
							IIsmAreaSurfaceRebar aRebar = (IIsmAreaSurfaceRebar)bmo;
							// An area rebar without a spacing is skipped, and it produces no bar.
							if (aRebar.BarSpacing == null)
								continue;
							double spacingOffset = aRebar.BarSpacing.Value * scaleToM;
							Curve? curve = IfcCurve.extractCurve(aRebar.LayoutBoundary, scaleToM);
							if (curve != null)
							{
								Polyline poly = new Polyline();
								if(curve.TryGetPolyline(out poly))
								{
									// Repeating the first vertex closes the polyline before the
									// bounding box and the plane are computed from it.
									poly.Add(poly[0]);
									BoundingBox bb = poly.BoundingBox;
									Point3d center = bb.Center;
									Point3d start = Point3d.Unset, y = Point3d.Unset, z = Point3d.Unset;
									// If no valid plane fits the boundary, no bar is created for
									// this area rebar.
									Plane axis = PlaneFitting.computePlane(poly, tol);
									if (axis.IsValid)
									{
										IIsmPoint3D dir = aRebar.BarDirection;
										Vector3d v = new Vector3d(dir.X, dir.Y, dir.Z);
										v.Unitize();
										// u lies in the fitted plane and is perpendicular to the
										// bar direction v; sVec, the cross product of u and v,
										// completes the frame used for the remap.
										Vector3d u = Vector3d.CrossProduct(v, axis.Normal), sVec = Vector3d.CrossProduct(u, v);
										u.Unitize();
										sVec.Unitize();
										Transform remap = Transform.ChangeBasis(Plane.WorldXY, new Plane(bb.Center, sVec, u));

										// Steps from the box centre along minus u, one spacing at
										// a time, until a line in direction v no longer hits the
										// box; the step forward after the loop returns to the last
										// position inside.
										Point3d sPt = bb.Center - u * spacingOffset;
										Interval length = Interval.Unset;
										while (Rhino.Geometry.Intersect.Intersection.LineBox(new Line(sPt, sPt + v), bb, tol, out length))
											sPt -= u * spacingOffset;
										List<IfcPolyline> lines = new List<IfcPolyline>();
										sPt += u * spacingOffset;
										// Walks forward along u by the spacing. At each step the
										// boundary is cut by a plane through sPt spanned by v and
										// the fitted normal.
										while (Rhino.Geometry.Intersect.Intersection.LineBox(new Line(sPt, sPt + v), bb, tol, out length))
										{
											List<Point3d> pts = PlaneFitting.intersectPolyline(poly, new Plane(sPt, v, axis.ZAxis), tol);
											// Only cuts that cross the boundary in exactly two
											// points give a bar, and segments of 0.01 m or less
											// are dropped.
											if (pts.Count == 2)
											{
												Line l = new Line(pts[0], pts[1]);
												if (l.Length > 0.01)
												{
													// Bar lines are mapped into the frame at the box
													// centre, which matches the placement plane built
													// below.
													l.Transform(remap);
													lines.Add(new IfcPolyline(m, l));
												}
											}
											sPt += u * spacingOffset;
										}
										IfcGeometricCurveSet curveSet = new IfcGeometricCurveSet(lines);
										IfcShapeRepresentation rep = new IfcShapeRepresentation(row, curveSet, ShapeRepresentationType.GeometricCurveSet);
										// The placement plane's origin and axes are expressed in
										// the element's frame (crs), so the local placement sits
										// relative to the element's placement.
										crs.RemapToPlaneSpace(center, out start);
										crs.RemapToPlaneSpace(center + sVec, out y);
										crs.RemapToPlaneSpace(center + u, out z);
										Plane plane = new Plane(start, y, z);
										rebar = new IfcReinforcingBar(element, new IfcLocalPlacement(placement, new IfcAxis2Placement3D(m, plane)), new IfcProductDefinitionShape(rep));
										rebar.setRelatingType(rBarType);
									}
								}
							}
						}
						else if(bmo is IIsmConcentratedSurfaceRebar)
						{
							IIsmConcentratedSurfaceRebar cRebar = (IIsmConcentratedSurfaceRebar)bmo;
							IIsmPoint3D origin = cRebar.LayoutPoint, dir = cRebar.BarDirection, lDir = cRebar.LayoutDirection;
							Vector3d barDir = new Vector3d(dir.X, dir.Y, dir.Z), layoutDir = new Vector3d(lDir.X, lDir.Y, lDir.Z);
							barDir.Unitize();
							layoutDir.Unitize();
							Point3d pt = new Point3d(origin.X, origin.Y, origin.Z);
							Point3d start = Point3d.Unset, y = Point3d.Unset, z = Point3d.Unset;
							Vector3d remainder = Vector3d.CrossProduct(barDir, layoutDir), spacingVec = Vector3d.CrossProduct(remainder, barDir);
							// BarSpacing, BarLength and BarCount are read with .Value, which
							// throws if any of them is null.
							double dist = cRebar.BarSpacing.Value * scaleToM, length = cRebar.BarLength.Value * scaleToM;
							int count = cRebar.BarCount.Value;
							// Bars are centred on the layout point. For example, a count of 5
							// gives 2, and with a spacing of 150 and scaleToM 0.001 the first bar
							// starts 0.3 m back along layoutDir and half the bar length back along
							// barDir.
							double centreCount = (count - 1) / 2d;
							Point3d pt1 = new Point3d(origin.X * scaleToM, origin.Y * scaleToM, origin.Z * scaleToM) - barDir * length / 2 - centreCount * dist * layoutDir;
							List<IfcPolyline> lines = new List<IfcPolyline>();
							// Bar lines are mapped into the frame whose origin is the first bar's
							// start, with the spacing and cross directions as axes.
							Transform remap = Transform.ChangeBasis(Plane.WorldXY, new Plane(pt1, spacingVec, remainder));
							for (int i = 0; i < count; i++)
							{
								Point3d innerPt = pt1 + i * dist * layoutDir;
								Line l = new Line(innerPt, innerPt + barDir * length);
								l.Transform(remap);
								lines.Add(new IfcPolyline(m, l));
							}
							IfcGeometricCurveSet curveSet = new IfcGeometricCurveSet(lines);

							IfcShapeRepresentation rep = new IfcShapeRepresentation(row, curveSet, ShapeRepresentationType.GeometricCurveSet);
							crs.RemapToPlaneSpace(pt1, out start);
							crs.RemapToPlaneSpace(pt1 + spacingVec, out y);
							crs.RemapToPlaneSpace(pt1 + remainder, out z);
							Plane plane = new Plane(start, y, z);
							rebar = new IfcReinforcingBar(element, new IfcLocalPlacement(placement, new IfcAxis2Placement3D(m, plane)), new IfcProductDefinitionShape(rep));
							rebar.setRelatingType(rBarType);
						}
						else
							rebar = null;
						// A GUID that parses and is not empty replaces the bar's GUID, and the ISM
						// ShortId becomes the bar's name.
						if (rebar != null)
						{
							if (Guid.TryParse(bmo.Id, out gid) && gid != Guid.Empty)
								rebar.Guid = gid;
							rebar.Name = bmo.ShortId;
						}
					}
				}
			}
			IEnumerable<IIsmSingleRebar> singleRebars = ism.GetSingleRebars();
			IList<IIsmRebarCage> rebarCages = ism.GetRebarCages();
			foreach (IIsmSingleRebar sr in singleRebars)
			{
				foreach (IIsmSpanningMember member in sr.Members)
				{
					dictionaryElement.TryGetValue(member.Id, out var elm);
				}
			}
			foreach (IIsmRebarCage rc in rebarCages)
			{
			}
			return true;
		}

		/// <summary>
		/// Caches the storey that was last returned or last visited, so that repeated lookups by
		/// the same name avoid a full scan.
		/// </summary>
		IfcBuildingStorey lastStorey = null;
		/// <summary>
		/// The "IfcBuildingStorey_" prefix is removed and names are compared ignoring case; for
		/// example, "IfcBuildingStorey_Level 1" matches a storey named "LEVEL 1". The scan sets
		/// lastStorey to each storey it visits. When no storey matches, a new one is created under
		/// this building at elevation 0.
		/// </summary>
		internal IfcBuildingStorey FindOrCreateStorey(string name)
		{
			string shortName = name.Replace("IfcBuildingStorey_", "");
			if (lastStorey != null && string.Compare(shortName, lastStorey.Name, true) == 0)
				return lastStorey;
			List<IfcBuildingStorey> stories = Extract<IfcBuildingStorey>();
			for(int icounter = 0; icounter < stories.Count; icounter++)
			{
				lastStorey = stories[icounter];
				if (string.Compare(lastStorey.Name, shortName, true) == 0)
					return lastStorey;
			}
			lastStorey = new IfcBuildingStorey(this, shortName, 0);
			return lastStorey;
		}

	}
}
