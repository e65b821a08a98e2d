// Members of IfcBuilding that no job reaches and that need a whole other subsystem (duplication, JSON or XML,
// the structural model, relocation): kept unchanged, outside the build (see README.md).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml;
using ZenviNia.STEP;
using Rhino.Geometry;
using Bentley.Structural.Ism.Api_8_0;
using ZenviNia.Structure;

namespace ZenviNia.Ifc
{
	public partial class IfcBuilding
	{
		/// <summary>
		/// Copies the elevations as they are, including NaN for an unset one. The address is copied
		/// only when set, through the target database's factory with the same options.
		/// </summary>
		internal IfcBuilding(DatabaseIfc m, IfcBuilding s, DuplicateOptions options) : base(m, s, options)
		{
			mElevationOfRefHeight = s.mElevationOfRefHeight;
			mElevationOfTerrain = s.mElevationOfTerrain;
			if (s.mBuildingAddress != null)
				BuildingAddress = m.Factory.Duplicate(s.BuildingAddress, options) as IfcPostalAddress;
		}
		/// <summary>
		/// The base's fields are read first; the address object is parsed into this building's
		/// database.
		/// </summary>
		internal override void PopulateFromJson(Newtonsoft.Json.Linq.JObject obj)
		{
			base.PopulateFromJson(obj);
			mElevationOfRefHeight = extractDouble(obj["ElevationOfRefHeight"]);
			mElevationOfTerrain = extractDouble(obj["ElevationOfTerrain"]);
			if (obj["BuildingAddress"] is Newtonsoft.Json.Linq.JObject jba)
				BuildingAddress = Database.ParseJsonObject<IfcPostalAddress>(jba);
		}
		protected override void setJSON(Newtonsoft.Json.Linq.JObject obj, BaseClassIfc host, SetJsonOptions options)
		{
			base.setJSON(obj, host, options);
			// NaN marks an unset elevation, so only set elevations get a JSON key.
			if (!double.IsNaN(mElevationOfRefHeight))
				obj["ElevationOfRefHeight"] = ElevationOfRefHeight;
			if (!double.IsNaN(mElevationOfTerrain))
				obj["ElevationOfTerrain"] = ElevationOfTerrain;
			if (mBuildingAddress != null)
				obj["BuildingAddress"] = BuildingAddress.getJson(this, options);
		}
		internal override void parseXML(XmlElement xml)
		{
			base.parseXML(xml);
			if (xml.HasAttribute("ElevationOfRefHeight"))
				ElevationOfRefHeight = double.Parse(xml.Attributes["ElevationOfRefHeight"].Value);
			if (xml.HasAttribute("ElevationOfTerrain"))
				ElevationOfTerrain = double.Parse(xml.Attributes["ElevationOfTerrain"].Value);
			// Each child named BuildingAddress replaces the address, so the last one wins.
			foreach (XmlNode n in xml.ChildNodes)
			{
				if( string.Compare(n.Name, "BuildingAddress") == 0)
					BuildingAddress = Database.produce<IfcPostalAddress>(n as XmlElement);
			}
		}
		internal override void WriteXmlAttributes(XmlElement xml, BaseClassIfc host, Dictionary<string, XmlElement> processed)
		{
			base.WriteXmlAttributes(xml, host, processed);
			// As with JSON, NaN elevations are left out, and the address is written as a child
			// element.
			if (!double.IsNaN(mElevationOfRefHeight))
				xml.SetAttribute("ElevationOfRefHeight", mElevationOfRefHeight.ToString());
			if (!double.IsNaN(mElevationOfTerrain))
				xml.SetAttribute("ElevationOfTerrain", mElevationOfTerrain.ToString());
			if (mBuildingAddress != null)
				xml.AppendChild(BuildingAddress.GetXML(xml.OwnerDocument, "BuildingAddress", this, processed));
		}
		internal override IfcSpatialElement? CreateBuildingForParent(IfcSpatialElement spatialElement)
		{
			// A site or a building parent gets a new building with this one's Name under it; any
			// other spatial element gets null.
			switch (spatialElement)
			{
				case IfcSite b:
					return new IfcBuilding(b,Name);
				case IfcBuilding sb:
					return new IfcBuilding(sb, Name);
				default:
					return null;
			}
		}
		/// <summary>
		/// Builds or updates the building's structural analysis model from its products, loads and
		/// restraint planes, then returns it.
		/// </summary>
		public IfcStructuralAnalysisModel detectStructureAnalysis(StructureAnalysisModel? sm, IfcStructuralAnalysisModel.ConvertFromIfcOptions options)
		{
			double flexTol = Database?.Tolerance ?? 1e-05;
			// An existing analysis model is reused; otherwise one is made that shares the
			// building's placement.
			IfcStructuralAnalysisModel analysisModel = FindStructAnalysisModel(true);
			if (analysisModel == null)
			{
				analysisModel = CreateOrFindStructAnalysisModel();
				analysisModel.SharedPlacement = ObjectPlacement;
			}
			IfcObjectPlacement? placement = analysisModel.SharedPlacement;
			// This is the reverse change of basis to IfcObjectPlacement.Transform, built from the
			// model's shared placement. Without a placement, coordinates pass through unchanged.
			Transform transform = placement == null ? Transform.Identity : Transform.ChangeBasis(Plane.WorldXY, placement.getPlacement());
			IfcStructuralAnalysisModel.StructureDetector gcs = new IfcStructuralAnalysisModel.StructureDetector(this, options.mDetect);
			// Refinement runs only for a positive FlexTolerance.
			if(options.mDetect.FlexTolerance > 0)
				analysisModel.refineFinished(options.mDetect.FlexTolerance, options.mDetect.OpeningThresholdTolerance, gcs.mOpenings, flexTol);
			IfcStructuralAnalysisModel.ProjectionCollector results = new IfcStructuralAnalysisModel.ProjectionCollector();

			IfcObjectDefinition.ConnectionContext cat = new IfcObjectDefinition.ConnectionContext(this, analysisModel, options.mDetect, results);
			// Combines the horizontal and vertical tolerances: node 0.03 and vertical 0.04 give
			// 0.05.
			double spanningTol = Math.Sqrt(Math.Pow(options.mDetect.NodeSeekTolerance, 2) + Math.Pow(options.mDetect.VerticalTolerance, 2));
			// Grids always contribute to sm, untransformed. Other elements contribute only when
			// members are not restricted to analysis ones and results reports them as structural.
			foreach (IfcProduct product in Extract<IfcProduct>())
			{
				if (product is IfcGrid)
					((IfcGrid)product).extractStructureAnalysis(sm, Transform.Identity);
				else if (!options.AnalysisMembersOnly && product is IfcElement e)
				{
					if (results.hasStructuralElement(product, options))
						results.handleElementAsSurface(e, cat, spanningTol, transform);
				}
			}
			// Loads are handled after every product.
			results.handleLoads(analysisModel, cat, transform);
			// One support serves all restraint planes: translations are rigid and rotations are
			// free.
			IfcBoundaryNodeCondition support = new IfcBoundaryNodeCondition(analysisModel.Database, "Support", 
				new IfcTranslationalStiffnessSelect(true), new IfcTranslationalStiffnessSelect(true), new IfcTranslationalStiffnessSelect(true), 
				new IfcRotationalStiffnessSelect(false), new IfcRotationalStiffnessSelect(false), new IfcRotationalStiffnessSelect(false));
			support.TranslationalStiffnessX.Fixed = support.TranslationalStiffnessY.Fixed = support.TranslationalStiffnessZ.Fixed = true;
			foreach (IfcStructuralAnalysisModel.ProjectionPlaneCurve restraint in options.mDetect.RestraintPlanes)
			{
				double vertTol = options.mDetect.VerticalTolerance;
				// Takes the points whose Z lies within the vertical tolerance of the plane; for
				// example, OriginZ 3.0 with tolerance 0.01 searches 2.99 to 3.01. The encompasses
				// test then filters these points.
				List<ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation>> nodes = cat.gcs.PointTree.Search(restraint.PlaneLocation.OriginZ - vertTol, restraint.PlaneLocation.OriginZ + vertTol);
				List<int> indices = new List<int>();
				foreach (ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> node in nodes)
				{
					IfcStructuralPointConnection spc = new IfcStructuralPointConnection();
					Point3d pt = node.Item.Location;
					if (restraint.encompasses(pt))
					{
						// Each kept point finds or becomes a node carrying the support, and is
						// added to the model's points.
						spc = analysisModel.findCreateNode(node.Item.Location, support, options.mDetect.VerticalTolerance, 1, cat.gcs, indices);
						analysisModel.mPoints.Add(spc);
					}
				}
			}
			return analysisModel;
		}
	}
}
