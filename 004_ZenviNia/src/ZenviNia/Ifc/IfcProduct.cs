/*
 * Products that carry a placement and a shape representation, the built elements, reinforcing bars
 * and bar types derived from them, and how each is written to and read from STEP. A constructor
 * that takes a host places the product under the host's placement and links it to the host, either
 * as contained in a spatial element or as aggregated into it. Beams, columns, members and bars
 * build a frame with memberPlane, and placementAt turns it into a placement relative to the host;
 * slabs and walls build their own frames. Geometry is then drawn in that local frame. Every
 * BuildStringSTEP appends to its base's output and every parseSTEP reads after its base, so the
 * field order of the two must stay matched.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	/// <summary>An object with a placement and a shape; it is contained in, or aggregated into, its host.</summary>
	[Serializable]
	public abstract partial class IfcProduct : IfcObject
	{
		/// <summary>
		/// This may be null; PlacementTransform then returns the identity, which treats the product
		/// as standing at the world origin.
		/// </summary>
		internal IfcObjectPlacement mObjectPlacement = null;
		internal IfcProductDefinitionShape mRepresentation = null;
		/// <summary>
		/// The spatial containment relationship that lists this product, if any. DisposeWorker
		/// takes the product out of it.
		/// </summary>
		internal IfcRelContainedInSpatialStructure mContainedInStructure = null;
		/// <summary>
		/// Assignment relationships that reference this product. DisposeWorker detaches each one
		/// from its related objects and disposes it.
		/// </summary>
		internal List<IfcRelAssignsToProduct> mReferencedBy = new List<IfcRelAssignsToProduct>();
		public IfcObjectPlacement ObjectPlacement { get { return mObjectPlacement; } set { mObjectPlacement = value; } }
		public IfcProductDefinitionShape Representation { get { return mRepresentation; } set { mRepresentation = value; } }
		protected IfcProduct() : base() { }
		protected IfcProduct(DatabaseIfc db) : this(db, null) { }
		/// <summary>Without a placement, the product stands at the world origin.</summary>
		protected IfcProduct(DatabaseIfc db, IfcObjectPlacement placement) : base(db) { mObjectPlacement = placement ?? new IfcLocalPlacement(null, new IfcAxis2Placement3D(db, Plane.WorldXY)); }
		protected IfcProduct(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host.Database)
		{
			// A missing placement gets a world-aligned frame relative to the host's placement, so
			// the product sits at the host's origin. A host that is not a product gives a null
			// relative placement.
			mObjectPlacement = placement ?? new IfcLocalPlacement((host as IfcProduct)?.ObjectPlacement, new IfcAxis2Placement3D(host.Database, Plane.WorldXY));
			mRepresentation = representation;
			// A spatial host contains an ordinary product. A spatial element under a spatial
			// element, and any product under a non-spatial host, is aggregated instead.
			if (host is IfcSpatialElement spatial && !(this is IfcSpatialElement))
				spatial.addContained(this);
			else
				AddAggregated(host);
		}
		/// <summary>Also leaves the relationships it is in; one left with nothing related goes too.</summary>
		protected override bool DisposeWorker(bool children)
		{
			// Remove returns true only if this product was listed. Only then, and only when the
			// list has become empty, is the relationship disposed, so a relationship still shared
			// with other objects survives.
			if (mContainedInStructure != null && mContainedInStructure.mRelatedElements.Remove(this) && mContainedInStructure.mRelatedElements.Count == 0)
				mContainedInStructure.Dispose(false);
			// The same rule applies to the aggregation relationship in mDecomposes.
			if (mDecomposes != null && mDecomposes.mRelatedObjects.Remove(this) && mDecomposes.mRelatedObjects.Count == 0)
				mDecomposes.Dispose(false);
			// The same rule applies to the typing relationship in mIsTypedBy.
			if (mIsTypedBy != null && mIsTypedBy.mRelatedObjects.Remove(this) && mIsTypedBy.mRelatedObjects.Count == 0)
				mIsTypedBy.Dispose(false);
			// Each referencing assignment is removed from every related object's assignment list
			// before it is disposed. This way no object keeps a link to a disposed relationship.
			foreach (IfcRelAssignsToProduct rel in mReferencedBy)
			{
				foreach (IfcObjectDefinition o in rel.RelatedObjects)
					o.mHasAssignments.Remove(rel);
				rel.Dispose(false);
			}
			// Base cleanup runs last, after every relationship has been detached.
			return base.DisposeWorker(children);
		}
		/// <summary>The analysis member stands for this product.</summary>
		public void AddMember(IfcStructuralMember member) { new IfcRelAssignsToProduct(member, this); }
		/// <summary>Maps the product's local coordinates to world coordinates.</summary>
		public Transform PlacementTransform() { return mObjectPlacement == null ? Transform.Identity : mObjectPlacement.Transform(); }
		/// <summary>A placement under the host's placement whose frame in world coordinates is plane.</summary>
		internal static IfcLocalPlacement placementAt(IfcObjectDefinition host, Plane plane)
		{
			// A host that is not a product has no placement. The plane is then used unchanged, in
			// world coordinates, with no relative placement.
			IfcObjectPlacement relTo = (host as IfcProduct)?.ObjectPlacement;
			Plane local = plane;
			if (relTo != null)
				local.Transform(Transform.ChangeBasis(Plane.WorldXY, relTo.getPlacement()));
			return new IfcLocalPlacement(relTo, new IfcAxis2Placement3D(host.Database, local));
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Placement and representation are written as entity links, in the order parseSTEP
			// reads them back.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mObjectPlacement) + "," + ParserSTEP.ObjToLinkString(mRepresentation);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The link number is looked up among the entities already read. The as cast yields
			// null when the entity there has another type.
			mObjectPlacement = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcObjectPlacement;
			mRepresentation = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcProductDefinitionShape;
		}
	}

	[Serializable]
	public abstract partial class IfcElement : IfcProduct
	{
		internal string mTag = "";
		/// <summary>
		/// A null tag is stored as an empty string, so this setter never leaves mTag null.
		/// </summary>
		public string Tag { get { return mTag; } set { mTag = value ?? ""; } }
		protected IfcElement() : base() { }
		protected IfcElement(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
		/// <summary>Where an ISM member's section stands against its axis.</summary>
		internal static IfcCardinalPointReference extractCardinalPoint(Bentley.Structural.Ism.Api_8_0.IsmPlacementPoint point)
		{
			// Each ISM placement point maps to the cardinal point in the same position. Any other
			// value, including the centre, falls back to MID.
			switch (point)
			{
				case Bentley.Structural.Ism.Api_8_0.IsmPlacementPoint.TopLeft: return IfcCardinalPointReference.TOPLEFT;
				case Bentley.Structural.Ism.Api_8_0.IsmPlacementPoint.TopCenter: return IfcCardinalPointReference.TOPMID;
				case Bentley.Structural.Ism.Api_8_0.IsmPlacementPoint.TopRight: return IfcCardinalPointReference.TOPRIGHT;
				case Bentley.Structural.Ism.Api_8_0.IsmPlacementPoint.MiddleLeft: return IfcCardinalPointReference.MIDLEFT;
				case Bentley.Structural.Ism.Api_8_0.IsmPlacementPoint.MiddleRight: return IfcCardinalPointReference.MIDRIGHT;
				case Bentley.Structural.Ism.Api_8_0.IsmPlacementPoint.BottomLeft: return IfcCardinalPointReference.BOTLEFT;
				case Bentley.Structural.Ism.Api_8_0.IsmPlacementPoint.BottomCenter: return IfcCardinalPointReference.BOTMID;
				case Bentley.Structural.Ism.Api_8_0.IsmPlacementPoint.BottomRight: return IfcCardinalPointReference.BOTRIGHT;
				default: return IfcCardinalPointReference.MID;
			}
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mTag);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mTag = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}

	/// <summary>A built element; a curve member's shape is its axis and its type's profile extruded along it.</summary>
	[Serializable]
	public abstract partial class IfcBuiltElement : IfcElement
	{
		protected IfcBuiltElement() : base() { }
		protected IfcBuiltElement(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
		/// <summary>
		/// The base call builds the placement first: memberPlane gives a frame at the axis start
		/// with Z along the axis, and placementAt makes it relative to the host. Everything below
		/// is drawn in that local frame.
		/// </summary>
		protected IfcBuiltElement(IfcObjectDefinition host, IfcBuiltElementType type, Line axis, Vector3d orientation, IfcCardinalPointReference cardinalPoint)
			: base(host, placementAt(host, memberPlane(axis, orientation)), null)
		{
			DatabaseIfc db = host.Database;
			double length = axis.Length;
			// Only the first profile of the type's profile set is used. A type whose material is
			// not a profile set gets only the axis representation and no body.
			IfcProfileDef profile = (type.MaterialSelect as IfcMaterialProfileSet)?.MaterialProfiles[0].Profile;
			List<IfcShapeRepresentation> reps = new List<IfcShapeRepresentation>();
			// The axis runs from the local origin up local Z for the axis length. For example, a 6
			// long member gets a line from (0,0,0) to (0,0,6), whatever its direction in the
			// world.
			reps.Add(new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), new IfcPolyline(db, new Line(Point3d.Origin, new Point3d(0, 0, length))), ShapeRepresentationType.Curve3D));
			if (profile != null)
			{
				// The section is moved so that the axis passes through its cardinal point.
				int cp = (int)cardinalPoint;
				double x = 0, y = 0;
				// The section is shifted by (x, y), which puts its point at (-x, -y) on the axis.
				// For example, cp 1 with Width 0.2 and Depth 0.4 gives x 0.1 and y 0.2, cp 3 gives
				// x -0.1 and y 0.2, and cp 5 gives no shift. Values outside 1 to 9 leave the
				// section centred.
				if (cp >= 1 && cp <= 9)
				{
					x = (1 - (cp - 1) % 3) * profile.Width / 2;
					y = (1 - (cp - 1) / 3) * profile.Depth / 2;
				}
				// The profile is swept along local Z, which is the member's axis, for the full
				// axis length, starting at the shifted origin.
				IfcExtrudedAreaSolid solid = new IfcExtrudedAreaSolid(profile, new IfcAxis2Placement3D(db, new Plane(new Point3d(x, y, 0), Vector3d.XAxis, Vector3d.YAxis)), new IfcDirection(db, 0, 0, 1), length);
				reps.Add(new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Body), solid, ShapeRepresentationType.SweptSolid));
			}
			Representation = new IfcProductDefinitionShape(reps);
			// The type link is set after the representation is in place; the same type supplied
			// the profile above.
			setRelatingType(type);
		}
		/// <summary>The member's frame: Z along the axis, Y toward the orientation (the section's depth), X across.</summary>
		internal static Plane memberPlane(Line axis, Vector3d orientation)
		{
			// The axis direction becomes local Z.
			Vector3d z = axis.Direction;
			z.Unitize();
			Vector3d y = orientation;
			// If the orientation is zero, so it cannot be unitized, or lies along the axis within
			// 1e-6, it falls back to world X. It falls back to world Y instead when the axis
			// itself is close to X, with |z.X| of 0.9 or more.
			if (!y.Unitize() || Vector3d.CrossProduct(z, y).Length < 1e-6)
				y = Math.Abs(z.X) < 0.9 ? Vector3d.XAxis : Vector3d.YAxis;
			// X = Y × Z and then Y = Z × X make the axes mutually perpendicular, so an orientation
			// not square to the axis is corrected. For example, an axis along world X with
			// orientation (1,0,1) gives X toward world Y and Y toward world Z.
			Vector3d x = Vector3d.CrossProduct(y, z);
			y = Vector3d.CrossProduct(z, x);
			return new Plane(axis.From, x, y);
		}
	}
	/// <summary>A built element with a predefined type of enumeration T, written "$" when unset.</summary>
	[Serializable]
	public abstract class IfcBuiltElement<T> : IfcBuiltElement where T : struct
	{
		/// <summary>
		/// Null means unset and is written "$". A value that fails to parse on read leaves it null.
		/// </summary>
		internal T? mPredefinedType = null;
		public T? PredefinedType { get { return mPredefinedType; } set { mPredefinedType = value; } }
		protected IfcBuiltElement() : base() { }
		protected IfcBuiltElement(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
		protected IfcBuiltElement(IfcObjectDefinition host, IfcBuiltElementType type, Line axis, Vector3d orientation, IfcCardinalPointReference cardinalPoint) : base(host, type, axis, orientation, cardinalPoint) { }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The enumeration name is written between dots, so a value named X gives ",.X.".
			return base.BuildStringSTEP(release) + (mPredefinedType == null ? ",$" : ",." + mPredefinedType + ".");
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			T t;
			// Parsing ignores case. A text that is no name of T makes TryParse fail, and the field
			// keeps its current value.
			if (Enum.TryParse(ParserSTEP.StripEnum(str, ref pos, len), true, out t))
				mPredefinedType = t;
		}
	}
	[Serializable]
	public partial class IfcBeam : IfcBuiltElement<IfcBeamTypeEnum>
	{
		internal IfcBeam() : base() { }
		public IfcBeam(IfcObjectDefinition host, IfcBeamType type, Line axis, Vector3d orientation, IfcCardinalPointReference cardinalPoint) : base(host, type, axis, orientation, cardinalPoint) { }
	}
	/// <summary>A beam whose shape is its type's profile along its axis.</summary>
	[Serializable]
	public partial class IfcBeamStandardCase : IfcBeam
	{
		/// <summary>
		/// Under IFC4 the base class name is used; every other release writes the plain IFCBEAM
		/// name.
		/// </summary>
		public override string StepClassName { get { return mDatabase.mRelease == ReleaseVersion.IFC4 ? base.StepClassName : "IFCBEAM"; } }
		internal IfcBeamStandardCase() : base() { }
		public IfcBeamStandardCase(IfcObjectDefinition host, IfcBeamType type, Line axis, Vector3d orientation, IfcCardinalPointReference cardinalPoint) : base(host, type, axis, orientation, cardinalPoint) { }
	}
	[Serializable]
	public partial class IfcColumn : IfcBuiltElement<IfcColumnTypeEnum>
	{
		internal IfcColumn() : base() { }
		public IfcColumn(IfcObjectDefinition host, IfcColumnType type, Line axis, Vector3d orientation, IfcCardinalPointReference cardinalPoint) : base(host, type, axis, orientation, cardinalPoint) { }
	}
	/// <summary>A column whose shape is its type's profile along its axis.</summary>
	[Serializable]
	public partial class IfcColumnStandardCase : IfcColumn
	{
		/// <summary>
		/// Under IFC4 the base class name is used; every other release writes the plain IFCCOLUMN
		/// name.
		/// </summary>
		public override string StepClassName { get { return mDatabase.mRelease == ReleaseVersion.IFC4 ? base.StepClassName : "IFCCOLUMN"; } }
		internal IfcColumnStandardCase() : base() { }
		public IfcColumnStandardCase(IfcObjectDefinition host, IfcColumnType type, Line axis, Vector3d orientation, IfcCardinalPointReference cardinalPoint) : base(host, type, axis, orientation, cardinalPoint) { }
	}
	[Serializable]
	public partial class IfcMember : IfcBuiltElement<IfcMemberTypeEnum>
	{
		internal IfcMember() : base() { }
		public IfcMember(IfcObjectDefinition host, IfcMemberType type, Line axis, Vector3d orientation, IfcCardinalPointReference cardinalPoint) : base(host, type, axis, orientation, cardinalPoint) { }
	}

	/// <summary>A slab: its boundary, in its own plane, extruded by its type's layer thickness.</summary>
	[Serializable]
	public partial class IfcSlab : IfcBuiltElement<IfcSlabTypeEnum>
	{
		internal IfcSlab() : base() { }
		/// <summary>The boundary must be a closed polyline; offset moves the extrusion along the plane's normal and downward extrudes against it.</summary>
		public IfcSlab(IfcObjectDefinition host, IfcSlabType type, Curve boundary, double offset, bool downward, IfcObjectPlacement placement, IfcRepresentationItem.ConvertCurveOptions options)
			: base(host, placement ?? placementAt(host, boundaryPlane(boundary, options.Database.Tolerance)), null)
		{
			DatabaseIfc db = options.Database;
			Polyline polyline;
			boundary.TryGetPolyline(out polyline);
			// The placement's plane is used to express the boundary in local coordinates, whether
			// the placement was passed in or built from the boundary.
			Plane plane = ObjectPlacement.getPlacement();
			List<Point3d> local = new List<Point3d>();
			foreach (Point3d p in polyline)
			{
				Point3d l;
				// Each point is remapped into the plane's coordinates and its local Z is dropped,
				// which flattens the boundary onto the plane. For example, a point 0.01 off the
				// plane keeps only its X and Y.
				plane.RemapToPlaneSpace(p, out l);
				local.Add(new Point3d(l.X, l.Y, 0));
			}
			IfcArbitraryClosedProfileDef profile = new IfcArbitraryClosedProfileDef(type.Name, new IfcPolyline(db, local));
			// The slab thickness is the total thickness of the type's material layers, so the type
			// must carry a layer set.
			double thickness = (type.MaterialSelect as IfcMaterialLayerSet).TotalThickness;
			// The solid starts offset along local Z and runs for the thickness, upward or, with
			// downward set, downward. For example, offset 0.1 and thickness 0.2 downward spans
			// local Z from 0.1 to -0.1.
			IfcExtrudedAreaSolid solid = new IfcExtrudedAreaSolid(profile, new IfcAxis2Placement3D(db, new Plane(new Point3d(0, 0, offset), Vector3d.XAxis, Vector3d.YAxis)), new IfcDirection(db, 0, 0, downward ? -1 : 1), thickness);
			Representation = new IfcProductDefinitionShape(new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Body), solid, ShapeRepresentationType.SweptSolid));
			setRelatingType(type);
		}
		/// <summary>The boundary's plane with its normal upward, its origin at the first point.</summary>
		static Plane boundaryPlane(Curve boundary, double tolerance)
		{
			Polyline polyline;
			boundary.TryGetPolyline(out polyline);
			Plane plane = PlaneFitting.computePlane(polyline, tolerance);
			// A fitted normal that points down by more than the tolerance is flipped. Swapping X
			// and Y reverses Z, because Z is X × Y.
			if (plane.ZAxis.Z < -tolerance)
				plane = new Plane(plane.Origin, plane.YAxis, plane.XAxis);
			// The origin moves to the first boundary point, and the fitted axes are kept.
			return new Plane(polyline[0], plane.XAxis, plane.YAxis);
		}
	}

	/// <summary>A wall: a rectangle of its length and thickness, across its axis line, extruded upward by its height.</summary>
	[Serializable]
	public partial class IfcWall : IfcBuiltElement<IfcWallTypeEnum>
	{
		internal IfcWall() : base() { }
		/// <summary>offset places the thickness from the axis line; axis also writes the axis line.</summary>
		public IfcWall(IfcObjectDefinition host, IfcWallType type, Line axisLine, double height, double offset, bool axis)
			: base(host, placementAt(host, new Plane(axisLine.From, axisLine.Direction, Vector3d.CrossProduct(Vector3d.ZAxis, axisLine.Direction))), null)
		{
			DatabaseIfc db = host.Database;
			// The thickness is the total of the type's material layers, so the type must carry a
			// layer set.
			double length = axisLine.Length, thickness = (type.MaterialSelect as IfcMaterialLayerSet).TotalThickness;
			List<IfcShapeRepresentation> reps = new List<IfcShapeRepresentation>();
			if (axis)
				reps.Add(new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), new IfcPolyline(db, new Line(Point3d.Origin, new Point3d(length, 0, 0))), ShapeRepresentationType.Curve2D));
			IfcRectangleProfileDef profile = new IfcRectangleProfileDef(db, type.Name, length, thickness);
			// A rectangle profile is centred on its position, so it is moved by half the length
			// along X and by offset plus half the thickness along Y. For example, length 5,
			// thickness 0.3 and offset 0 span X 0 to 5 and Y 0 to 0.3, on the left of the line;
			// offset -0.15 centres it on the line.
			IfcExtrudedAreaSolid solid = new IfcExtrudedAreaSolid(profile, new IfcAxis2Placement3D(db, new Plane(new Point3d(length / 2, offset + thickness / 2, 0), Vector3d.XAxis, Vector3d.YAxis)), new IfcDirection(db, 0, 0, 1), height);
			reps.Add(new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Body), solid, ShapeRepresentationType.SweptSolid));
			Representation = new IfcProductDefinitionShape(reps);
			setRelatingType(type);
		}
	}

	/// <summary>A reinforcing bar in its host element.</summary>
	[Serializable]
	public partial class IfcReinforcingBar : IfcElement
	{
		internal IfcReinforcingBar() : base() { }
		public IfcReinforcingBar(IfcElement host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
		/// <summary>A straight bar along line, drawn as its axis.</summary>
		public IfcReinforcingBar(IfcElement host, IfcReinforcingBarType type, Line line)
			: base(host, placementAt(host, IfcBuiltElement.memberPlane(line, Vector3d.ZAxis)), null)
		{
			DatabaseIfc db = host.Database;
			// Only an axis representation is made, from the local origin along local Z for the
			// bar's length.
			Representation = new IfcProductDefinitionShape(new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), new IfcPolyline(db, new Line(Point3d.Origin, new Point3d(0, 0, line.Length))), ShapeRepresentationType.Curve3D));
			setRelatingType(type);
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Six trailing fields are written as constants: all are unset except a NOTDEFINED
			// enumeration in the fifth. parseSTEP skips the same six.
			return base.BuildStringSTEP(release) + ",$,$,$,$,.NOTDEFINED.,$";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
				ParserSTEP.SkipFields(str, ref pos, len, 6);
		}
	}
	/// <summary>A type of reinforcing bar: its nominal diameter, area and surface.</summary>
	[Serializable]
	public partial class IfcReinforcingBarType : IfcElementType
	{
		internal IfcReinforcingBarTypeEnum mPredefinedType = IfcReinforcingBarTypeEnum.NOTDEFINED;
		/// <summary>
		/// NaN marks a value that was not given; each is written through DoubleOptionalToString.
		/// </summary>
		internal double mNominalDiameter = double.NaN, mCrossSectionArea = double.NaN, mBarLength = double.NaN;
		internal IfcReinforcingBarSurfaceEnum? mBarSurface = null;
		public double NominalDiameter { get { return mNominalDiameter; } set { mNominalDiameter = value; } }
		public double CrossSectionArea { get { return mCrossSectionArea; } set { mCrossSectionArea = value; } }
		public IfcReinforcingBarSurfaceEnum? BarSurface { get { return mBarSurface; } set { mBarSurface = value; } }
		internal IfcReinforcingBarType() : base() { }
		public IfcReinforcingBarType(DatabaseIfc db, string name, IfcReinforcingBarTypeEnum type, double nominalDiameter) : base(db, name)
		{
			mPredefinedType = type;
			mNominalDiameter = nominalDiameter;
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The fields go: predefined type, diameter, area, bar length and surface, then two
			// that are always unset. parseSTEP reads them in this order and discards the last two.
			return base.BuildStringSTEP(release) + ",." + mPredefinedType + ".," + ParserSTEP.DoubleOptionalToString(mNominalDiameter) + "," + ParserSTEP.DoubleOptionalToString(mCrossSectionArea) + "," +
				ParserSTEP.DoubleOptionalToString(mBarLength) + "," + (mBarSurface == null ? "$" : "." + mBarSurface + ".") + ",$,$";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// When parsing fails, TryParse stores the enumeration's zero value in the field.
			Enum.TryParse(ParserSTEP.StripEnum(str, ref pos, len), true, out mPredefinedType);
			mNominalDiameter = ParserSTEP.StripDouble(str, ref pos, len);
			mCrossSectionArea = ParserSTEP.StripDouble(str, ref pos, len);
			mBarLength = ParserSTEP.StripDouble(str, ref pos, len);
			IfcReinforcingBarSurfaceEnum surface;
			// A surface text that does not parse leaves mBarSurface unchanged, which is null for a
			// freshly parsed type.
			if (Enum.TryParse(ParserSTEP.StripEnum(str, ref pos, len), true, out surface))
				mBarSurface = surface;
			ParserSTEP.StripField(str, ref pos, len);
			ParserSTEP.StripField(str, ref pos, len);
		}
	}
}
