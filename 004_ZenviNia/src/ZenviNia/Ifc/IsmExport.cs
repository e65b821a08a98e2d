using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Structural.Ism.Api_8_0;
using Rhino.Geometry;

namespace ZenviNia.Ifc
{
	// Writing an IFC model to an ISM model: what ImportIsmModel reads, mapped back. The ISM
	// model's lengths are millimetres; each ISM object is kept on the IFC instance it came from,
	// so that later objects can refer to it.
	public partial class IfcMaterial
	{
		internal IIsmMaterial mIsmMaterial = null;
		double? property(string name)
		{
			double value = propertyValue(name);
			return value == 0 ? (double?)null : value;
		}
		/// <summary>A concrete when the material's category says so, else a steel when it has an elastic modulus; others, as rebar grades, are not written.
		/// Pa and kg/m³ become the API's N/mm² and kg/mm³.</summary>
		internal void fwq(IIsmApi ism, IIsmModel mdl)
		{
			if (string.Compare(Category, "Concrete", true) == 0)
				mIsmMaterial = new IsmConcrete { Name = Name, SpecifiedElasticModulus = property("YoungModulus") / 1e6, PoissonsRatio = property("PoissonRatio"), ThermalExpansionCoefficient = property("ThermalExpansionCoefficient"), UnitMass = property("MassDensity") / 1e9 };
			else if (property("YoungModulus") == null)
				return;
			else
				mIsmMaterial = new IsmSteel { Name = Name, ElasticModulus = property("YoungModulus") / 1e6, PoissonsRatio = property("PoissonRatio"), ThermalExpansionCoefficient = property("ThermalExpansionCoefficient") };
			mdl.Add(mIsmMaterial);
		}
	}
	public partial class IfcProfileDef
	{
		internal IIsmSection mIsmSection = null;
	}
	public partial class IfcTypeProduct
	{
		/// <summary>The ISM section of the type's profile, written once for each profile; I-shapes, rectangles and circles only.</summary>
		internal void iqh(IIsmModel mdl, IIsmApi ism, double tolerance)
		{
			IfcProfileDef profile = (MaterialSelect as IfcMaterialProfileSet)?.MaterialProfiles.FirstOrDefault()?.Profile;
			if (profile == null || profile.mIsmSection != null)
				return;
			double toMm = Database.ScaleSI * 1000;
			IsmParametricSection section = new IsmParametricSection { Name = profile.Name, Depth = profile.Depth * toMm, Width = profile.Width * toMm };
			if (profile is IfcIShapeProfileDef ishape)
			{
				section.Shape = IsmSectionShape.IShape;
				section.FlangeThickness = ishape.mFlangeThickness * toMm;
				section.WebThickness = ishape.mWebThickness * toMm;
			}
			else if (profile is IfcCircleProfileDef)
				section.Shape = IsmSectionShape.Circle;
			else if (profile is IfcRectangleProfileDef)
				section.Shape = IsmSectionShape.Rectangle;
			else
				return;
			profile.mIsmSection = section;
			mdl.Add(section);
		}
	}
	public partial class IfcObjectDefinition
	{
		/// <summary>Writes this object and what it is made of; transform takes model coordinates to metres.</summary>
		internal virtual void gbw(IIsmApi ism, IIsmModel mdl, Transform transform, double tolerance)
		{
			foreach (IfcObjectDefinition o in children().ToList())
				o.gbw(ism, mdl, transform, tolerance);
		}
		internal static IsmPoint3D ismPoint(Point3d point, Transform transform)
		{
			point.Transform(transform);
			return new IsmPoint3D(point.X * 1000, point.Y * 1000, point.Z * 1000);
		}
		internal static IsmPoint3D ismVector(Vector3d v) { return new IsmPoint3D(v.X, v.Y, v.Z); }
		internal string ismId() { return Guid.ToString(); }
	}
	public partial class IfcBuilding
	{
		/// <summary>The building's contents, then the load groups of the analysis models.</summary>
		internal override void gbw(IIsmApi ism, IIsmModel mdl, Transform transform, double tolerance)
		{
			base.gbw(ism, mdl, transform, tolerance);
			foreach (IfcStructuralLoadGroup group in Database.OfType<IfcStructuralAnalysisModel>().SelectMany(x => x.LoadedBy).Distinct().ToList())
				group.ExportToIsmObjects(ism, mdl, transform);
		}
	}
	public partial class IfcBuildingStorey
	{
		internal IIsmStory mIsmStory = null;
		internal override void gbw(IIsmApi ism, IIsmModel mdl, Transform transform, double tolerance)
		{
			mIsmStory = new IsmStory { Id = ismId(), Name = Name, ReferenceElevation = double.IsNaN(mElevation) ? (double?)null : mElevation * Database.ScaleSI * 1000 };
			mdl.Add(mIsmStory);
			base.gbw(ism, mdl, transform, tolerance);
		}
	}
	public partial class IfcStructuralPointConnection
	{
		internal IsmNode mIsmNode = null;
		/// <summary>The ISM node at this connection, made when first asked for.</summary>
		internal IsmNode ismNode(Transform transform)
		{
			if (mIsmNode == null)
				mIsmNode = new IsmNode { Id = ismId(), Name = Name, Location = ismPoint(Location, transform) };
			return mIsmNode;
		}
	}
	public partial class IfcElement
	{
		internal IIsmObject mIsmMember = null;
	}
	public partial class IfcBuiltElement
	{
		/// <summary>A beam, column or member becomes a curve member, a slab or wall a surface member.</summary>
		internal override void gbw(IIsmApi ism, IIsmModel mdl, Transform transform, double tolerance)
		{
			IIsmStory story = (mContainedInStructure?.RelatingStructure as IfcBuildingStorey)?.mIsmStory;
			Plane plane = ObjectPlacement.getPlacement();
			Transform toWorld = ObjectPlacement.Transform();
			List<IfcRepresentationItem> items = Representation == null ? new List<IfcRepresentationItem>() : Representation.Representations.SelectMany(x => x.Items).ToList();
			IfcExtrudedAreaSolid body = items.OfType<IfcExtrudedAreaSolid>().FirstOrDefault();
			if (this is IfcBeam || this is IfcColumn || this is IfcMember)
			{
				IfcMaterialProfile materialProfile = (RelatingType?.MaterialSelect as IfcMaterialProfileSet)?.MaterialProfiles.FirstOrDefault();
				IfcPolyline axis = items.OfType<IfcPolyline>().FirstOrDefault();
				double length = axis == null ? body.mDepth : axis.Points[axis.Points.Count - 1].Location.Z;
				IfcStructuralCurveMember analysis = mReferencedBy.SelectMany(x => x.RelatedObjects).OfType<IfcStructuralCurveMember>().FirstOrDefault();
				IsmCurveMember member = new IsmCurveMember
				{
					Id = ismId(),
					ShortId = Tag,
					Use = this is IfcBeam ? IsmCurveMemberUse.Girder : this is IfcColumn ? IsmCurveMemberUse.Column : IsmCurveMemberUse.Brace,
					Section = materialProfile?.Profile?.mIsmSection,
					Material = materialProfile?.mMaterial?.mIsmMaterial,
					Location = new IsmLineSegment3D { StartPoint = ismPoint(plane.Origin, transform), EndPoint = ismPoint(plane.Origin + plane.ZAxis * length, transform) },
					Orientation = ismVector(plane.YAxis),
					PlacementPoint = placementPoint(body),
					Story = story,
					// Import leaves cable and tension-only members out of the analysis model.
					LoadResistance = analysis == null ? IsmLoadResistance.TensionOnly : IsmLoadResistance.TensionAndCompression,
				};
				if (analysis != null && analysis.Points.Count == 2)
				{
					member.FirstNode = analysis.Points[0].ismNode(transform);
					member.LastNode = analysis.Points[1].ismNode(transform);
				}
				mIsmMember = member;
				mdl.Add(member);
			}
			else if ((this is IfcSlab || this is IfcWall) && body != null)
			{
				IfcMaterialLayer layer = (RelatingType?.MaterialSelect as IfcMaterialLayerSet)?.mMaterialLayers.FirstOrDefault();
				List<Point3d> outline;
				Vector3d normal;
				if (this is IfcSlab)
				{
					outline = ((body.mSweptArea as IfcArbitraryClosedProfileDef)?.OuterCurve as IfcPolyline).Points.Select(x => x.Location).ToList();
					normal = plane.ZAxis;
				}
				else
				{
					double length = body.mSweptArea.Width;
					outline = new List<Point3d>() { Point3d.Origin, new Point3d(length, 0, 0), new Point3d(length, 0, body.mDepth), new Point3d(0, 0, body.mDepth), Point3d.Origin };
					normal = plane.YAxis;
				}
				IsmLineString3D boundary = new IsmLineString3D();
				foreach (Point3d p in outline)
				{
					Point3d world = p;
					world.Transform(toWorld);
					boundary.Points.Add(ismPoint(world, transform));
				}
				IsmSurfaceMember member = new IsmSurfaceMember
				{
					Id = ismId(),
					ShortId = Tag,
					Use = this is IfcSlab ? IsmSurfaceMemberUse.Floor : IsmSurfaceMemberUse.Wall,
					Story = story,
					Material = layer?.mMaterial?.mIsmMaterial,
					Thickness = layer == null ? (double?)null : layer.mLayerThickness * Database.ScaleSI * 1000,
					Location = new IsmSurfaceLocation { Surface = new IsmPlane3D { OriginPoint = ismPoint(plane.Origin, transform), NormalVector = ismVector(normal) } },
					Boundary = boundary,
				};
				mIsmMember = member;
				mdl.Add(member);
			}
		}
		/// <summary>Where the axis stands in the section, from how far the body's section is moved off it.</summary>
		static IsmPlacementPoint placementPoint(IfcExtrudedAreaSolid body)
		{
			if (body == null || body.mPosition == null || body.mSweptArea.Width <= 0 || body.mSweptArea.Depth <= 0)
				return IsmPlacementPoint.Centroid;
			Point3d offset = body.mPosition.Location.Location;
			int column = 1 - (int)Math.Round(2 * offset.X / body.mSweptArea.Width), row = 1 - (int)Math.Round(2 * offset.Y / body.mSweptArea.Depth);
			foreach (IsmPlacementPoint p in Enum.GetValues(typeof(IsmPlacementPoint)))
			{
				if ((int)IfcElement.extractCardinalPoint(p) == row * 3 + column + 1)
					return p;
			}
			return IsmPlacementPoint.Centroid;
		}
	}
	public partial class IfcStructuralAction
	{
		/// <summary>A point action becomes a point load at its node, a curve action a load per length along its member; others are not written.</summary>
		internal void exportAction(IIsmLoadCase loadCase)
		{
			IfcStructuralItem item = AssignedToStructuralItem?.mRelatingElement;
			if (mAppliedLoad is IfcStructuralLoadSingleForce force && item is IfcStructuralPointConnection point && point.mIsmNode != null)
				loadCase.Loads.Add(new IsmPointLoad { Node = point.mIsmNode, Force = ismVector(force.Force), Moment = ismVector(force.Moment * 1000) });
			else if (mAppliedLoad is IfcStructuralLoadLinearForce linear && (item as IfcStructuralMember)?.Element is IfcElement element && element.mIsmMember is IIsmCurveMember member)
				loadCase.Loads.Add(new IsmLinearLoad { Member = member, Force = ismVector(linear.LinearForce / 1000) });
		}
	}
}
