// Stand-in for the Bentley ISM API 8.0, which is not available here: own code written from its callers.
// A repository is a JSON file of this stand-in's own format.
//
// Layout. Values are SI (m, N, kg); directions (orientation, normal, bar and layout directions) are
// unscaled. Ids are GUID strings, references are ids, enums are names, optional values may be null or left out.
// { "format": "ism-standin-1", "description": "...", "application": "...",
//   "stories": [{"id","name","referenceElevation"}],
//   "steels": [{"id","name","elasticModulus","poissonsRatio","thermalExpansionCoefficient"}],
//   "concretes": [{"id","name","specifiedElasticModulus","poissonsRatio","thermalExpansionCoefficient","unitMass"}],
//   "parametricSections", "tableSections": [{"id","name","shape","depth","width","flangeThickness","webThickness"}]
//                                          (table sections add "tableName"; a circle's depth is its diameter),
//   "loadCases": [{"id","name","loadCause","includesSelfWeightLoads","loads":[LOAD]}],
//   "nodes": [{"id","name","location":[x,y,z]}],
//   "curveMembers": [{"id","shortId","use","loadResistance","placementPoint","section","material","story",
//                     "firstNode","lastNode","location":CURVE,"orientation":[x,y,z]}],
//   "surfaceMembers": [{"id","shortId","use","story","material","thickness",
//                       "surface":{"origin":[x,y,z],"normal":[x,y,z]},"boundary":CURVE,
//                       "openings":[{"id","location":CURVE}],"rebars":[REBAR]}],
//   "rebarMaterials": [{"id","shortId","name","diameter","surface","area","yieldStress"}],
//   "singleRebars": [REBAR], "rebarCages": [{"id"}] }
// CURVE = {"points":[[x,y,z],...]}: two points make a line segment, more a line string.
// REBAR = {"kind":"single"|"area"|"concentrated","id","shortId","material", and by kind
//   single: "layoutPath":CURVE,"members":[member ids]; area: "barSpacing","layoutBoundary":CURVE,"barDirection";
//   concentrated: "layoutPoint","barDirection","layoutDirection","barSpacing","barLength","barCount"}.
// A missing "kind" means single.
// LOAD = {"kind":"point","id","node","force":[x,y,z],"moment":[x,y,z]} (N, N m)
//      | {"kind":"linear","id","member","force":[x,y,z]} (N/m).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Bentley.Structural.Ism.Api_8_0
{
	internal static class Repository
	{
		const string Format = "ism-standin-1";

		public static IIsmModel Read(string path, Units units)
		{
			if (!File.Exists(path))
				throw new FileNotFoundException("ISM repository not found: " + path, path);
			JObject root;
			try { root = JObject.Parse(File.ReadAllText(path)); }
			catch (JsonException e) { throw new InvalidDataException(path + " is not an ISM repository: " + e.Message, e); }
			if ((string)root["format"] != Format)
				throw new InvalidDataException(path + " is not an ISM repository: \"format\" is not \"" + Format + "\".");
			return new Reader(units).Read(root);
		}

		public static void Write(string path, IIsmModel model, string description, string application, Units units)
		{
			File.WriteAllText(path, new Writer(units).Write(model, description, application).ToString(Formatting.Indented));
		}

		sealed class Reader
		{
			readonly Units u;
			readonly Dictionary<string, IIsmObject> byId = new Dictionary<string, IIsmObject>();
			public Reader(Units units) { u = units; }

			public IIsmModel Read(JObject root)
			{
				IsmModel model = new IsmModel();
				foreach (JObject o in List(root, "stories"))
					model.Add(Keep(new IsmStory { Id = (string)o["id"], Name = (string)o["name"], ReferenceElevation = Q(o["referenceElevation"], 1) }));
				foreach (JObject o in List(root, "steels"))
					model.Add(Keep(new IsmSteel
					{
						Id = (string)o["id"], Name = (string)o["name"], ElasticModulus = Q(o["elasticModulus"], -2, 1),
						PoissonsRatio = Q(o["poissonsRatio"], 0), ThermalExpansionCoefficient = Q(o["thermalExpansionCoefficient"], 0)
					}));
				foreach (JObject o in List(root, "concretes"))
					model.Add(Keep(new IsmConcrete
					{
						Id = (string)o["id"], Name = (string)o["name"], SpecifiedElasticModulus = Q(o["specifiedElasticModulus"], -2, 1),
						PoissonsRatio = Q(o["poissonsRatio"], 0), ThermalExpansionCoefficient = Q(o["thermalExpansionCoefficient"], 0),
						UnitMass = Q(o["unitMass"], -3, 0, 1)
					}));
				foreach (JObject o in List(root, "parametricSections"))
					model.Add(Keep(Section(o, new IsmParametricSection())));
				foreach (JObject o in List(root, "tableSections"))
					model.Add(Keep(Section(o, new IsmTableSection { TableName = (string)o["tableName"] })));
				foreach (JObject o in List(root, "nodes"))
					Keep(new IsmNode { Id = (string)o["id"], Name = (string)o["name"], Location = P(o["location"], 1) });
				foreach (JObject o in List(root, "rebarMaterials"))
					Keep(new IsmRebarMaterial
					{
						Id = (string)o["id"], ShortId = (string)o["shortId"], Name = (string)o["name"], Diameter = Q(o["diameter"], 1),
						Surface = E<IsmRebarSurface>(o["surface"]) ?? default, Area = Q(o["area"], 2), YieldStress = Q(o["yieldStress"], -2, 1)
					});
				foreach (JObject o in List(root, "curveMembers"))
					model.Add(Keep(new IsmCurveMember
					{
						Id = (string)o["id"], ShortId = (string)o["shortId"], Use = E<IsmCurveMemberUse>(o["use"]) ?? default,
						LoadResistance = E<IsmLoadResistance>(o["loadResistance"]) ?? default,
						PlacementPoint = E<IsmPlacementPoint>(o["placementPoint"]) ?? default,
						Section = Ref<IIsmSection>(o["section"]), Material = Ref<IIsmMaterial>(o["material"]), Story = Ref<IIsmStory>(o["story"]),
						FirstNode = Ref<IIsmNode>(o["firstNode"]), LastNode = Ref<IIsmNode>(o["lastNode"]),
						Location = C(o["location"]), Orientation = P(o["orientation"], 0)
					}));
				List<JObject> surfaces = List(root, "surfaceMembers").ToList();
				foreach (JObject o in surfaces)
					model.Add(Keep(new IsmSurfaceMember
					{
						Id = (string)o["id"], ShortId = (string)o["shortId"], Use = E<IsmSurfaceMemberUse>(o["use"]),
						Story = Ref<IIsmStory>(o["story"]), Material = Ref<IIsmMaterial>(o["material"]), Thickness = Q(o["thickness"], 1),
						Location = new IsmSurfaceLocation { Surface = o["surface"] is JObject s ? new IsmPlane3D { OriginPoint = P(s["origin"], 1), NormalVector = P(s["normal"], 0) } : null },
						Boundary = C(o["boundary"])
					}));
				// Rebars come after all members, since a single rebar may name any member.
				foreach (JObject o in surfaces)
				{
					IsmSurfaceMember member = (IsmSurfaceMember)byId[(string)o["id"]];
					foreach (JObject p in List(o, "openings"))
						member.Openings.Add(new IsmSurfaceMemberOpening { Id = (string)p["id"], Location = C(p["location"]) });
					foreach (JObject r in List(o, "rebars"))
						member.Rebars.Add(Rebar(r));
				}
				// Load cases come after the members and nodes their loads name.
				foreach (JObject o in List(root, "loadCases"))
				{
					IsmLoadCase loadCase = new IsmLoadCase
					{
						Id = (string)o["id"], Name = (string)o["name"], LoadCause = E<IsmLoadCause>(o["loadCause"]) ?? default,
						IncludesSelfWeightLoads = (bool?)o["includesSelfWeightLoads"] ?? false
					};
					foreach (JObject l in List(o, "loads"))
					{
						if ((string)l["kind"] == "linear")
							loadCase.Loads.Add(new IsmLinearLoad { Id = (string)l["id"], Member = Ref<IIsmCurveMember>(l["member"]), Force = P(l["force"], -1, 1) });
						else
							loadCase.Loads.Add(new IsmPointLoad { Id = (string)l["id"], Node = Ref<IIsmNode>(l["node"]), Force = P(l["force"], 0, 1), Moment = P(l["moment"], 1, 1) });
					}
					model.Add(loadCase);
				}
				foreach (JObject o in List(root, "singleRebars"))
					model.Add(Rebar(o));
				foreach (JObject o in List(root, "rebarCages"))
					model.Add(new IsmRebarCage { Id = (string)o["id"] });
				return model;
			}

			T Section<T>(JObject o, T s) where T : IsmSection
			{
				s.Id = (string)o["id"];
				s.Name = (string)o["name"];
				s.Shape = E<IsmSectionShape>(o["shape"]) ?? default;
				s.Depth = Q(o["depth"], 1) ?? 0;
				s.Width = Q(o["width"], 1) ?? 0;
				s.FlangeThickness = Q(o["flangeThickness"], 1) ?? 0;
				s.WebThickness = Q(o["webThickness"], 1) ?? 0;
				return s;
			}

			IsmRebar Rebar(JObject o)
			{
				IsmRebar r;
				switch ((string)o["kind"] ?? "single")
				{
					case "single":
						IsmSingleRebar single = new IsmSingleRebar { LayoutPath = C(o["layoutPath"]) };
						foreach (JToken id in o["members"] ?? new JArray())
							single.Members.Add(Ref<IIsmSpanningMember>(id));
						r = single;
						break;
					case "area":
						r = new IsmAreaSurfaceRebar { BarSpacing = Q(o["barSpacing"], 1), LayoutBoundary = C(o["layoutBoundary"]), BarDirection = P(o["barDirection"], 0) };
						break;
					case "concentrated":
						r = new IsmConcentratedSurfaceRebar
						{
							LayoutPoint = P(o["layoutPoint"], 1), BarDirection = P(o["barDirection"], 0), LayoutDirection = P(o["layoutDirection"], 0),
							BarSpacing = Q(o["barSpacing"], 1), BarLength = Q(o["barLength"], 1), BarCount = (int?)o["barCount"]
						};
						break;
					default:
						throw new InvalidDataException("Unknown rebar kind \"" + o["kind"] + "\".");
				}
				r.Id = (string)o["id"];
				r.ShortId = (string)o["shortId"];
				r.Material = Ref<IIsmRebarMaterial>(o["material"]);
				return r;
			}

			T Keep<T>(T o) where T : IIsmObject { byId[o.Id] = o; return o; }

			T Ref<T>(JToken id) where T : class
			{
				if (IsNull(id))
					return null;
				return byId.TryGetValue((string)id, out IIsmObject o) && o is T t ? t : throw new InvalidDataException("No " + typeof(T).Name.Substring(1) + " with id " + id + ".");
			}

			static IEnumerable<JObject> List(JObject o, string key) => o[key]?.Children<JObject>() ?? Enumerable.Empty<JObject>();
			static bool IsNull(JToken t) => t == null || t.Type == JTokenType.Null;
			static T? E<T>(JToken t) where T : struct => IsNull(t) ? (T?)null : (T)Enum.Parse(typeof(T), (string)t, true);
			/// <summary>A quantity length^l force^f mass^m from SI to API units.</summary>
			double? Q(JToken t, int l, int f = 0, int m = 0) => IsNull(t) ? (double?)null : u.ToApi((double)t, l, f, m);
			IsmPoint3D P(JToken t, int l, int f = 0) => IsNull(t) ? null : new IsmPoint3D(u.ToApi((double)t[0], l, f), u.ToApi((double)t[1], l, f), u.ToApi((double)t[2], l, f));
			IIsmCurve3D C(JToken t)
			{
				if (IsNull(t))
					return null;
				List<IsmPoint3D> points = t["points"].Select(p => P(p, 1)).ToList();
				if (points.Count == 2)
					return new IsmLineSegment3D { StartPoint = points[0], EndPoint = points[1] };
				IsmLineString3D line = new IsmLineString3D();
				points.ForEach(line.Points.Add);
				return line;
			}
		}

		sealed class Writer
		{
			readonly Units u;
			public Writer(Units units) { u = units; }

			public JObject Write(IIsmModel model, string description, string application)
			{
				// Nodes and rebar materials are written from the members, loads and rebars that use them.
				List<IIsmRebar> rebars = model.GetSurfaceMembers().SelectMany(s => s.Rebars).Concat(model.GetSingleRebars()).ToList();
				IEnumerable<IIsmNode> nodes = Distinct(model.GetCurveMembers().SelectMany(m => new[] { m.FirstNode, m.LastNode })
					.Concat(model.GetLoadCases().SelectMany(c => c.Loads).OfType<IIsmPointLoad>().Select(l => l.Node)));
				IEnumerable<IIsmRebarMaterial> rebarMaterials = Distinct(rebars.Select(r => r.Material));
				return new JObject
				{
					["format"] = Format,
					["description"] = description,
					["application"] = application,
					["stories"] = Array(model.GetStories(), s => new JObject { ["id"] = s.Id, ["name"] = s.Name, ["referenceElevation"] = Q(s.ReferenceElevation, 1) }),
					["steels"] = Array(model.GetSteels(), s => new JObject
					{
						["id"] = s.Id, ["name"] = s.Name, ["elasticModulus"] = Q(s.ElasticModulus, -2, 1),
						["poissonsRatio"] = s.PoissonsRatio, ["thermalExpansionCoefficient"] = s.ThermalExpansionCoefficient
					}),
					["concretes"] = Array(model.GetConcretes(), c => new JObject
					{
						["id"] = c.Id, ["name"] = c.Name, ["specifiedElasticModulus"] = Q(c.SpecifiedElasticModulus, -2, 1),
						["poissonsRatio"] = c.PoissonsRatio, ["thermalExpansionCoefficient"] = c.ThermalExpansionCoefficient, ["unitMass"] = Q(c.UnitMass, -3, 0, 1)
					}),
					["parametricSections"] = Array(model.GetParametricSections(), Section),
					["tableSections"] = Array(model.GetTableSections(), s => { JObject o = Section(s); o["tableName"] = s.TableName; return o; }),
					["loadCases"] = Array(model.GetLoadCases(), c => new JObject
					{
						["id"] = c.Id, ["name"] = c.Name, ["loadCause"] = c.LoadCause.ToString(), ["includesSelfWeightLoads"] = c.IncludesSelfWeightLoads,
						["loads"] = Array(c.Loads, l => l is IIsmLinearLoad ll
							? new JObject { ["kind"] = "linear", ["id"] = l.Id, ["member"] = ll.Member?.Id, ["force"] = P(ll.Force, -1, 1) }
							: new JObject { ["kind"] = "point", ["id"] = l.Id, ["node"] = ((IIsmPointLoad)l).Node?.Id, ["force"] = P(((IIsmPointLoad)l).Force, 0, 1), ["moment"] = P(((IIsmPointLoad)l).Moment, 1, 1) })
					}),
					["nodes"] = Array(nodes, n => new JObject { ["id"] = n.Id, ["name"] = n.Name, ["location"] = P(n.Location, 1) }),
					["curveMembers"] = Array(model.GetCurveMembers(), m => new JObject
					{
						["id"] = m.Id, ["shortId"] = m.ShortId, ["use"] = m.Use.ToString(), ["loadResistance"] = m.LoadResistance.ToString(),
						["placementPoint"] = m.PlacementPoint.ToString(), ["section"] = m.Section?.Id, ["material"] = m.Material?.Id, ["story"] = m.Story?.Id,
						["firstNode"] = m.FirstNode?.Id, ["lastNode"] = m.LastNode?.Id, ["location"] = C(m.Location), ["orientation"] = P(m.Orientation, 0)
					}),
					["surfaceMembers"] = Array(model.GetSurfaceMembers(), m =>
					{
						IIsmSurfaceMemberRegion region = (IIsmSurfaceMemberRegion)m;
						IIsmPlane3D plane = (IIsmPlane3D)region.Location?.Surface;
						return new JObject
						{
							["id"] = m.Id, ["shortId"] = m.ShortId, ["use"] = m.Use?.ToString(), ["story"] = m.Story?.Id,
							["material"] = region.Material?.Id, ["thickness"] = Q(region.Thickness, 1),
							["surface"] = plane == null ? null : new JObject { ["origin"] = P(plane.OriginPoint, 1), ["normal"] = P(plane.NormalVector, 0) },
							["boundary"] = C(region.GetPlanarBoundary()),
							["openings"] = Array(m.Openings, o => new JObject { ["id"] = o.Id, ["location"] = C(o.Location) }),
							["rebars"] = Array(m.Rebars, Rebar)
						};
					}),
					["rebarMaterials"] = Array(rebarMaterials, r => new JObject
					{
						["id"] = r.Id, ["shortId"] = r.ShortId, ["name"] = r.Name, ["diameter"] = Q(r.Diameter, 1),
						["surface"] = r.Surface.ToString(), ["area"] = Q(r.Area, 2), ["yieldStress"] = Q(r.YieldStress, -2, 1)
					}),
					["singleRebars"] = Array(model.GetSingleRebars(), Rebar),
					["rebarCages"] = Array(model.GetRebarCages(), c => new JObject { ["id"] = c.Id }),
				};
			}

			JObject Section(IIsmSection s) => new JObject
			{
				["id"] = s.Id, ["name"] = s.Name, ["shape"] = s.Shape.ToString(), ["depth"] = Q(s.Depth, 1), ["width"] = Q(s.Width, 1),
				["flangeThickness"] = Q(s.FlangeThickness, 1), ["webThickness"] = Q(s.WebThickness, 1)
			};

			JObject Rebar(IIsmRebar r)
			{
				JObject o = new JObject { ["id"] = r.Id, ["shortId"] = r.ShortId, ["material"] = r.Material?.Id };
				switch (r)
				{
					case IIsmSingleRebar s:
						o["kind"] = "single";
						o["layoutPath"] = C(s.LayoutPath);
						o["members"] = new JArray(s.Members.Select(m => m.Id));
						break;
					case IIsmAreaSurfaceRebar a:
						o["kind"] = "area";
						o["barSpacing"] = Q(a.BarSpacing, 1);
						o["layoutBoundary"] = C(a.LayoutBoundary);
						o["barDirection"] = P(a.BarDirection, 0);
						break;
					case IIsmConcentratedSurfaceRebar c:
						o["kind"] = "concentrated";
						o["layoutPoint"] = P(c.LayoutPoint, 1);
						o["barDirection"] = P(c.BarDirection, 0);
						o["layoutDirection"] = P(c.LayoutDirection, 0);
						o["barSpacing"] = Q(c.BarSpacing, 1);
						o["barLength"] = Q(c.BarLength, 1);
						o["barCount"] = c.BarCount;
						break;
					default:
						throw new NotSupportedException("Rebar of type " + r.GetType().Name + " cannot be written.");
				}
				return o;
			}

			static IEnumerable<T> Distinct<T>(IEnumerable<T> items) where T : class, IIsmObject => items.Where(i => i != null).GroupBy(i => i.Id).Select(g => g.First());
			static JArray Array<T>(IEnumerable<T> items, Func<T, JObject> write) => new JArray(items.Select(write));
			/// <summary>A quantity length^l force^f mass^m from API units to SI.</summary>
			JToken Q(double? v, int l, int f = 0, int m = 0) => v.HasValue ? new JValue(u.ToSi(v.Value, l, f, m)) : null;
			JToken P(IIsmPoint3D p, int l, int f = 0) => p == null ? null : new JArray(u.ToSi(p.X, l, f), u.ToSi(p.Y, l, f), u.ToSi(p.Z, l, f));
			JToken C(IIsmCurve3D c) => c == null ? null : new JObject
			{
				["points"] = new JArray((c is IIsmLineString3D s ? s.Points : new[] { c.StartPoint, c.EndPoint }).Select(p => P(p, 1)))
			};
		}
	}
}
