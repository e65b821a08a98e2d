// Stand-in for the Bentley ISM API 8.0, which is not available here: own code written from its callers.
// A repository is a JSON file of this stand-in's own format.
using System;
using System.Collections.Generic;

namespace Bentley.Structural.Ism.Api_8_0
{
	public enum IsmSectionShape { IShape, Rectangle, Circle }
	public enum IsmLoadCause { ismLUOther, ismLUPermanent, ismLULive, ismLUSnow, ismLUWind, ismLUPrestress, ismLUSupportSettlement, ismLUTemperatureRise, ismLUEarthquake }
	public enum IsmPlacementPoint { Centroid, TopLeft, TopCenter, TopRight, MiddleLeft, MiddleRight, BottomLeft, BottomCenter, BottomRight }
	public enum IsmCurveMemberUse { Girder, Column, Brace, Post, Joist, Other }
	public enum IsmLoadResistance { TensionAndCompression, CompressionOnly, TensionOnly, CableOnly }
	public enum IsmSurfaceMemberUse { Floor, Wall, Roof, Other }
	public enum IsmRebarSurface { Plain, Textured }

	/// <summary>A model: what a repository holds. Objects are built with the Ism* classes and given to Add.
	/// Nodes and rebar materials are not added: they are kept through the members and rebars using them.</summary>
	public interface IIsmModel
	{
		IList<IIsmStory> GetStories();
		IList<IIsmSteel> GetSteels();
		IList<IIsmConcrete> GetConcretes();
		IList<IIsmParametricSection> GetParametricSections();
		IList<IIsmTableSection> GetTableSections();
		IList<IIsmLoadCase> GetLoadCases();
		IList<IIsmCurveMember> GetCurveMembers();
		IList<IIsmSurfaceMember> GetSurfaceMembers();
		IEnumerable<IIsmSingleRebar> GetSingleRebars();
		IList<IIsmRebarCage> GetRebarCages();
		/// <summary>Adds a story, steel, concrete, section, load case, curve or surface member, single rebar or rebar cage.</summary>
		void Add(IIsmObject item);
		/// <summary>A new load case with that id, added to the model.</summary>
		IIsmLoadCase AddLoadCase(string id);
	}

	public interface IIsmObject { string Id { get; } }
	public interface IIsmStory : IIsmObject { string Name { get; } double? ReferenceElevation { get; } }
	public interface IIsmMaterial : IIsmObject { string Name { get; } }
	public interface IIsmSteel : IIsmMaterial { double? ElasticModulus { get; } double? PoissonsRatio { get; } double? ThermalExpansionCoefficient { get; } }
	public interface IIsmConcrete : IIsmMaterial { double? SpecifiedElasticModulus { get; } double? PoissonsRatio { get; } double? ThermalExpansionCoefficient { get; } double? UnitMass { get; } }
	/// <summary>For a Circle, Depth is the diameter.</summary>
	public interface IIsmSection : IIsmObject { string Name { get; } IsmSectionShape Shape { get; } double Depth { get; } double Width { get; } double FlangeThickness { get; } double WebThickness { get; } }
	public interface IIsmParametricSection : IIsmSection { }
	public interface IIsmTableSection : IIsmSection { string TableName { get; } }
	public interface IIsmLoadCase : IIsmObject { string Name { get; set; } IsmLoadCause LoadCause { get; set; } bool IncludesSelfWeightLoads { get; set; } IList<IIsmLoad> Loads { get; } }
	public interface IIsmLoad : IIsmObject { }
	/// <summary>A force and a moment at a node, in global directions.</summary>
	public interface IIsmPointLoad : IIsmLoad { IIsmNode Node { get; } IIsmPoint3D Force { get; } IIsmPoint3D Moment { get; } }
	/// <summary>A uniform force per length along a member, in global directions.</summary>
	public interface IIsmLinearLoad : IIsmLoad { IIsmCurveMember Member { get; } IIsmPoint3D Force { get; } }
	public interface IIsmPoint3D { double X { get; } double Y { get; } double Z { get; } }
	public interface IIsmNode : IIsmObject { string Name { get; } IIsmPoint3D Location { get; } }
	public interface IIsmCurve3D { IIsmPoint3D StartPoint { get; } IIsmPoint3D EndPoint { get; } }
	public interface IIsmLineSegment3D : IIsmCurve3D { }
	public interface IIsmLineString3D : IIsmCurve3D { IList<IIsmPoint3D> Points { get; } }
	public interface IIsmSurface3D { }
	public interface IIsmPlane3D : IIsmSurface3D { IIsmPoint3D OriginPoint { get; } IIsmPoint3D NormalVector { get; } }
	public interface IIsmSurfaceLocation { IIsmSurface3D Surface { get; } }
	public interface IIsmSpanningMember : IIsmObject { }
	public interface IIsmCurveMember : IIsmSpanningMember
	{
		string ShortId { get; }
		IIsmSection Section { get; }
		IIsmMaterial Material { get; }
		IIsmCurve3D Location { get; }
		IIsmPoint3D Orientation { get; }
		IsmPlacementPoint PlacementPoint { get; }
		IIsmStory Story { get; }
		IsmCurveMemberUse Use { get; }
		IsmLoadResistance LoadResistance { get; }
		IIsmNode FirstNode { get; }
		IIsmNode LastNode { get; }
	}
	public interface IIsmSurfaceMember : IIsmSpanningMember
	{
		string ShortId { get; }
		IsmSurfaceMemberUse? Use { get; }
		IIsmStory Story { get; }
		IList<IIsmSurfaceMemberOpening> Openings { get; }
		IList<IIsmRebar> Rebars { get; }
	}
	public interface IIsmSurfaceMemberRegion
	{
		IIsmMaterial Material { get; }
		double? Thickness { get; }
		IIsmSurfaceLocation Location { get; }
		IIsmCurve3D GetPlanarBoundary();
	}
	public interface IIsmSurfaceMemberOpening : IIsmObject { IIsmCurve3D Location { get; } }
	public interface IIsmRebarMaterial : IIsmObject { string ShortId { get; } string Name { get; } double? Diameter { get; } IsmRebarSurface Surface { get; } double? Area { get; } double? YieldStress { get; } }
	public interface IIsmRebar : IIsmObject { string ShortId { get; } IIsmRebarMaterial Material { get; } }
	public interface IIsmSingleRebar : IIsmRebar { IIsmCurve3D LayoutPath { get; } IList<IIsmSpanningMember> Members { get; } }
	public interface IIsmAreaSurfaceRebar : IIsmRebar { double? BarSpacing { get; } IIsmCurve3D LayoutBoundary { get; } IIsmPoint3D BarDirection { get; } }
	public interface IIsmConcentratedSurfaceRebar : IIsmRebar
	{
		IIsmPoint3D LayoutPoint { get; }
		IIsmPoint3D BarDirection { get; }
		IIsmPoint3D LayoutDirection { get; }
		double? BarSpacing { get; }
		double? BarLength { get; }
		int? BarCount { get; }
	}
	public interface IIsmRebarCage : IIsmObject { }

	internal sealed class IsmModel : IIsmModel
	{
		internal readonly List<IIsmStory> Stories = new List<IIsmStory>();
		internal readonly List<IIsmSteel> Steels = new List<IIsmSteel>();
		internal readonly List<IIsmConcrete> Concretes = new List<IIsmConcrete>();
		internal readonly List<IIsmParametricSection> ParametricSections = new List<IIsmParametricSection>();
		internal readonly List<IIsmTableSection> TableSections = new List<IIsmTableSection>();
		internal readonly List<IIsmLoadCase> LoadCases = new List<IIsmLoadCase>();
		internal readonly List<IIsmCurveMember> CurveMembers = new List<IIsmCurveMember>();
		internal readonly List<IIsmSurfaceMember> SurfaceMembers = new List<IIsmSurfaceMember>();
		internal readonly List<IIsmSingleRebar> SingleRebars = new List<IIsmSingleRebar>();
		internal readonly List<IIsmRebarCage> RebarCages = new List<IIsmRebarCage>();

		public IList<IIsmStory> GetStories() => Stories;
		public IList<IIsmSteel> GetSteels() => Steels;
		public IList<IIsmConcrete> GetConcretes() => Concretes;
		public IList<IIsmParametricSection> GetParametricSections() => ParametricSections;
		public IList<IIsmTableSection> GetTableSections() => TableSections;
		public IList<IIsmLoadCase> GetLoadCases() => LoadCases;
		public IList<IIsmCurveMember> GetCurveMembers() => CurveMembers;
		public IList<IIsmSurfaceMember> GetSurfaceMembers() => SurfaceMembers;
		public IEnumerable<IIsmSingleRebar> GetSingleRebars() => SingleRebars;
		public IList<IIsmRebarCage> GetRebarCages() => RebarCages;
		public IIsmLoadCase AddLoadCase(string id)
		{
			IsmLoadCase loadCase = new IsmLoadCase { Id = id };
			LoadCases.Add(loadCase);
			return loadCase;
		}

		public void Add(IIsmObject item)
		{
			switch (item)
			{
				case IIsmStory o: Stories.Add(o); break;
				case IIsmSteel o: Steels.Add(o); break;
				case IIsmConcrete o: Concretes.Add(o); break;
				case IIsmParametricSection o: ParametricSections.Add(o); break;
				case IIsmTableSection o: TableSections.Add(o); break;
				case IIsmLoadCase o: LoadCases.Add(o); break;
				case IIsmCurveMember o: CurveMembers.Add(o); break;
				case IIsmSurfaceMember o: SurfaceMembers.Add(o); break;
				case IIsmSingleRebar o: SingleRebars.Add(o); break;
				case IIsmRebarCage o: RebarCages.Add(o); break;
				default: throw new ArgumentException("An ISM model does not hold a " + item?.GetType().Name + " directly.", nameof(item));
			}
		}
	}

	// Concrete objects with settable properties, for building a model. A new object gets a new GUID as Id.
	public abstract class IsmObject : IIsmObject { public string Id { get; set; } = Guid.NewGuid().ToString(); }
	public class IsmStory : IsmObject, IIsmStory { public string Name { get; set; } public double? ReferenceElevation { get; set; } }
	public class IsmSteel : IsmObject, IIsmSteel
	{
		public string Name { get; set; }
		public double? ElasticModulus { get; set; }
		public double? PoissonsRatio { get; set; }
		public double? ThermalExpansionCoefficient { get; set; }
	}
	public class IsmConcrete : IsmObject, IIsmConcrete
	{
		public string Name { get; set; }
		public double? SpecifiedElasticModulus { get; set; }
		public double? PoissonsRatio { get; set; }
		public double? ThermalExpansionCoefficient { get; set; }
		public double? UnitMass { get; set; }
	}
	public abstract class IsmSection : IsmObject, IIsmSection
	{
		public string Name { get; set; }
		public IsmSectionShape Shape { get; set; }
		public double Depth { get; set; }
		public double Width { get; set; }
		public double FlangeThickness { get; set; }
		public double WebThickness { get; set; }
	}
	public class IsmParametricSection : IsmSection, IIsmParametricSection { }
	public class IsmTableSection : IsmSection, IIsmTableSection { public string TableName { get; set; } }
	public class IsmLoadCase : IsmObject, IIsmLoadCase
	{
		public string Name { get; set; }
		public IsmLoadCause LoadCause { get; set; }
		public bool IncludesSelfWeightLoads { get; set; }
		public IList<IIsmLoad> Loads { get; } = new List<IIsmLoad>();
	}
	public class IsmPointLoad : IsmObject, IIsmPointLoad { public IIsmNode Node { get; set; } public IIsmPoint3D Force { get; set; } public IIsmPoint3D Moment { get; set; } }
	public class IsmLinearLoad : IsmObject, IIsmLinearLoad { public IIsmCurveMember Member { get; set; } public IIsmPoint3D Force { get; set; } }
	public class IsmPoint3D : IIsmPoint3D
	{
		public IsmPoint3D(double x, double y, double z) { X = x; Y = y; Z = z; }
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }
	}
	public class IsmNode : IsmObject, IIsmNode { public string Name { get; set; } public IIsmPoint3D Location { get; set; } }
	public class IsmLineSegment3D : IIsmLineSegment3D { public IIsmPoint3D StartPoint { get; set; } public IIsmPoint3D EndPoint { get; set; } }
	public class IsmLineString3D : IIsmLineString3D
	{
		public IList<IIsmPoint3D> Points { get; } = new List<IIsmPoint3D>();
		public IIsmPoint3D StartPoint => Points[0];
		public IIsmPoint3D EndPoint => Points[Points.Count - 1];
	}
	public class IsmPlane3D : IIsmPlane3D { public IIsmPoint3D OriginPoint { get; set; } public IIsmPoint3D NormalVector { get; set; } }
	public class IsmSurfaceLocation : IIsmSurfaceLocation { public IIsmSurface3D Surface { get; set; } }
	public class IsmCurveMember : IsmObject, IIsmCurveMember
	{
		public string ShortId { get; set; }
		public IIsmSection Section { get; set; }
		public IIsmMaterial Material { get; set; }
		public IIsmCurve3D Location { get; set; }
		public IIsmPoint3D Orientation { get; set; }
		public IsmPlacementPoint PlacementPoint { get; set; }
		public IIsmStory Story { get; set; }
		public IsmCurveMemberUse Use { get; set; }
		public IsmLoadResistance LoadResistance { get; set; }
		public IIsmNode FirstNode { get; set; }
		public IIsmNode LastNode { get; set; }
	}
	public class IsmSurfaceMember : IsmObject, IIsmSurfaceMember, IIsmSurfaceMemberRegion
	{
		public string ShortId { get; set; }
		public IsmSurfaceMemberUse? Use { get; set; }
		public IIsmStory Story { get; set; }
		public IIsmMaterial Material { get; set; }
		public double? Thickness { get; set; }
		public IIsmSurfaceLocation Location { get; set; }
		/// <summary>The closed outline returned by GetPlanarBoundary.</summary>
		public IIsmCurve3D Boundary { get; set; }
		public IIsmCurve3D GetPlanarBoundary() => Boundary;
		public IList<IIsmSurfaceMemberOpening> Openings { get; } = new List<IIsmSurfaceMemberOpening>();
		public IList<IIsmRebar> Rebars { get; } = new List<IIsmRebar>();
	}
	public class IsmSurfaceMemberOpening : IsmObject, IIsmSurfaceMemberOpening { public IIsmCurve3D Location { get; set; } }
	public class IsmRebarMaterial : IsmObject, IIsmRebarMaterial
	{
		public string ShortId { get; set; }
		public string Name { get; set; }
		public double? Diameter { get; set; }
		public IsmRebarSurface Surface { get; set; }
		public double? Area { get; set; }
		public double? YieldStress { get; set; }
	}
	public abstract class IsmRebar : IsmObject, IIsmRebar { public string ShortId { get; set; } public IIsmRebarMaterial Material { get; set; } }
	public class IsmSingleRebar : IsmRebar, IIsmSingleRebar
	{
		public IIsmCurve3D LayoutPath { get; set; }
		public IList<IIsmSpanningMember> Members { get; } = new List<IIsmSpanningMember>();
	}
	public class IsmAreaSurfaceRebar : IsmRebar, IIsmAreaSurfaceRebar
	{
		public double? BarSpacing { get; set; }
		public IIsmCurve3D LayoutBoundary { get; set; }
		public IIsmPoint3D BarDirection { get; set; }
	}
	public class IsmConcentratedSurfaceRebar : IsmRebar, IIsmConcentratedSurfaceRebar
	{
		public IIsmPoint3D LayoutPoint { get; set; }
		public IIsmPoint3D BarDirection { get; set; }
		public IIsmPoint3D LayoutDirection { get; set; }
		public double? BarSpacing { get; set; }
		public double? BarLength { get; set; }
		public int? BarCount { get; set; }
	}
	public class IsmRebarCage : IsmObject, IIsmRebarCage { }
}
