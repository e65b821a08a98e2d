/*
 * Geometry and placement entities of an IFC model, each written and read as one STEP record. Every
 * class's BuildStringSTEP appends its attributes after its base's, and its parseSTEP reads them
 * back in the same order through the shared pos, so a new attribute must go at the same place in
 * both. Links are written as ids and read through the dictionary that DatabaseIfc.ParseString
 * fills with every instance before any attributes are parsed. Local placements chain to a world
 * frame through getPlacement, and ISM curves are turned into Rhino curves.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Bentley.Structural.Ism.Api_8_0;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	/// <summary>
	/// Base of every representation item. Constructors taking a database append the item and give
	/// it the next StepId; those without one are for parsing.
	/// </summary>
	[Serializable]
	public abstract class IfcRepresentationItem : BaseClassIfc
	{
		/// <summary>What a curve conversion needs: the database the new items go to.</summary>
		public class ConvertCurveOptions
		{
			/// <summary>
			/// The database where curves made during a conversion are appended.
			/// </summary>
			internal DatabaseIfc mDatabase = null;
			public DatabaseIfc Database { get { return mDatabase; } }
			public ConvertCurveOptions(DatabaseIfc db) { mDatabase = db; }
		}
		protected IfcRepresentationItem() : base() { }
		protected IfcRepresentationItem(DatabaseIfc db) : base(db) { }
	}
	[Serializable]
	public abstract class IfcGeometricRepresentationItem : IfcRepresentationItem
	{
		protected IfcGeometricRepresentationItem() : base() { }
		protected IfcGeometricRepresentationItem(DatabaseIfc db) : base(db) { }

		/// <summary>A list of reals "(1.,2.,3.)", as coordinates and direction ratios are written.</summary>
		protected static string DoublesToString(double[] values) { return "(" + string.Join(",", values.Select(x => ParserSTEP.DoubleToString(x))) + ")"; }
		/// <summary>
		/// Reads the next field, strips its outer parentheses and parses each number, so
		/// "(1.,2.,3.)" gives 1, 2 and 3. The field must be a parenthesized list.
		/// </summary>
		protected static double[] StripDoubles(string str, ref int pos, int len)
		{
			string field = ParserSTEP.StripField(str, ref pos, len);
			return ParserSTEP.SplitLineFields(field.Substring(1, field.Length - 2)).Select(x => ParserSTEP.ParseDouble(x)).ToArray();
		}
	}
	/// <summary>A point of two or three coordinates.</summary>
	[Serializable]
	public class IfcCartesianPoint : IfcGeometricRepresentationItem
	{
		/// <summary>
		/// Holds three zeros until set; parsing keeps as many numbers as the file holds, two or
		/// three.
		/// </summary>
		internal double[] mCoordinates = new double[3];
		/// <summary>A two-dimensional point has Z 0 and stays two-dimensional when set.</summary>
		public Point3d Location
		{
			get { return new Point3d(mCoordinates[0], mCoordinates[1], mCoordinates.Length > 2 ? mCoordinates[2] : 0); }
			// The setter keeps the dimension: setting (1,2,5) on a 2D point stores (1,2).
			set { mCoordinates = mCoordinates.Length == 2 ? new double[] { value.X, value.Y } : new double[] { value.X, value.Y, value.Z }; }
		}
		internal IfcCartesianPoint() : base() { }
		public IfcCartesianPoint(DatabaseIfc db, double x, double y, double z) : base(db) { mCoordinates = new double[] { x, y, z }; }
		public IfcCartesianPoint(DatabaseIfc db, double x, double y) : base(db) { mCoordinates = new double[] { x, y }; }
		public IfcCartesianPoint(DatabaseIfc db, Point3d pt) : this(db, pt.X, pt.Y, pt.Z) { }

		/// <summary>
		/// The base adds nothing, and StringSTEP drops the leading comma. So a point with id 5 at
		/// (1,2,3) is written as #5=IFCCARTESIANPOINT((1.,2.,3.));
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + DoublesToString(mCoordinates); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mCoordinates = StripDoubles(str, ref pos, len);
		}
	}
	[Serializable]
	public class IfcDirection : IfcGeometricRepresentationItem
	{
		/// <summary>
		/// Ratios are stored as given, not unitized.
		/// </summary>
		internal double[] mDirectionRatios = new double[3];
		public Vector3d Vector
		{
			get { return new Vector3d(mDirectionRatios[0], mDirectionRatios[1], mDirectionRatios.Length > 2 ? mDirectionRatios[2] : 0); }
			// Unlike a point, a direction always becomes three-dimensional when set.
			set { mDirectionRatios = new double[] { value.X, value.Y, value.Z }; }
		}
		internal IfcDirection() : base() { }
		public IfcDirection(DatabaseIfc db, double x, double y, double z) : base(db) { mDirectionRatios = new double[] { x, y, z }; }
		public IfcDirection(DatabaseIfc db, Vector3d v) : this(db, v.X, v.Y, v.Z) { }

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + DoublesToString(mDirectionRatios); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mDirectionRatios = StripDoubles(str, ref pos, len);
		}
	}
	[Serializable]
	public abstract class IfcVertex : IfcRepresentationItem
	{
		protected IfcVertex() : base() { }
		protected IfcVertex(DatabaseIfc db) : base(db) { }
	}
	[Serializable]
	public class IfcVertexPoint : IfcVertex
	{
		/// <summary>
		/// The vertex's point, linked by id in STEP.
		/// </summary>
		internal IfcCartesianPoint mVertexGeometry = null;
		public IfcCartesianPoint VertexGeometry { get { return mVertexGeometry; } set { mVertexGeometry = value; } }
		internal IfcVertexPoint() : base() { }
		/// <summary>
		/// Joins the point's database after the point, so the link points backward.
		/// </summary>
		public IfcVertexPoint(IfcCartesianPoint point) : base(point.Database) { mVertexGeometry = point; }

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mVertexGeometry); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The id resolves to the instance made in ParseString's first pass. The as cast gives
			// null when that instance is not a point, and an id that ParseString skipped throws
			// from the dictionary indexer.
			mVertexGeometry = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcCartesianPoint;
		}
	}
	[Serializable]
	public abstract class IfcCurve : IfcGeometricRepresentationItem
	{
		protected IfcCurve() : base() { }
		protected IfcCurve(DatabaseIfc db) : base(db) { }

		/// <summary>An ISM curve as a Rhino curve with every coordinate times scale: a polyline for a line string, else the line between its ends; null for null.</summary>
		internal static Curve extractCurve(IIsmCurve3D curve, double scale)
		{
			if (curve == null)
				return null;
			// Scales every coordinate: with scale 0.001, an ISM point at (2000,0,500) becomes
			// (2,0,0.5).
			Func<IIsmPoint3D, Point3d> point = p => new Point3d(p.X * scale, p.Y * scale, p.Z * scale);
			// A line string keeps every vertex, so three ISM points give a two-segment polyline.
			if (curve is IIsmLineString3D lineString)
				return new PolylineCurve(lineString.Points.Select(point));
			// Any other kind of curve loses whatever lies between its ends.
			return new LineCurve(new Line(point(curve.StartPoint), point(curve.EndPoint)));
		}
	}
	[Serializable]
	public abstract class IfcBoundedCurve : IfcCurve
	{
		protected IfcBoundedCurve() : base() { }
		protected IfcBoundedCurve(DatabaseIfc db) : base(db) { }
	}
	[Serializable]
	public class IfcPolyline : IfcBoundedCurve
	{
		internal List<IfcCartesianPoint> mPoints = new List<IfcCartesianPoint>();
		public List<IfcCartesianPoint> Points { get { return mPoints; } }
		internal IfcPolyline() : base() { }
		/// <summary>
		/// A line becomes a two-point polyline running from From to To.
		/// </summary>
		public IfcPolyline(DatabaseIfc db, Line line) : this(db, new Point3d[] { line.From, line.To }) { }
		/// <summary>
		/// The base constructor appends the polyline before its points are made. So a polyline with
		/// id 10 and two points gets points 11 and 12 and links forward, which ParseString allows.
		/// </summary>
		public IfcPolyline(DatabaseIfc db, IEnumerable<Point3d> points) : base(db) { mPoints.AddRange(points.Select(x => new IfcCartesianPoint(db, x))); }

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ListLinksToString(mPoints); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// Entries that are not points become null.
			mPoints = ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary[x] as IfcCartesianPoint).ToList();
		}
	}
	[Serializable]
	public class IfcGeometricCurveSet : IfcGeometricRepresentationItem
	{
		internal List<IfcGeometricRepresentationItem> mElements = new List<IfcGeometricRepresentationItem>();
		public List<IfcGeometricRepresentationItem> Elements { get { return mElements; } }
		internal IfcGeometricCurveSet() : base() { }
		/// <summary>Joins the database of its first curve; with no curves it stays without one until a representation takes it.</summary>
		public IfcGeometricCurveSet(List<IfcPolyline> curves) : base()
		{
			// Made without a database, the set is appended after its curves, so its id is larger
			// than theirs.
			mElements.AddRange(curves);
			if (curves.Count > 0)
				curves[0].Database.appendObject(this);
		}

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ListLinksToString(mElements); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// Parsing accepts any geometric item, not only polylines.
			mElements = ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary[x] as IfcGeometricRepresentationItem).ToList();
		}
	}
	[Serializable]
	public abstract class IfcPlacement : IfcGeometricRepresentationItem
	{
		internal IfcCartesianPoint mLocation = null;
		public IfcCartesianPoint Location { get { return mLocation; } set { mLocation = value; } }
		protected IfcPlacement() : base() { }
		/// <summary>
		/// The placement joins its location's database; the location must not be null.
		/// </summary>
		protected IfcPlacement(IfcCartesianPoint location) : base(location.Database) { mLocation = location; }

		/// <summary>
		/// The location is written first, before any subclass attribute.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mLocation); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mLocation = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcCartesianPoint;
		}
	}
	[Serializable]
	public class IfcAxis2Placement3D : IfcPlacement
	{
		internal IfcDirection mAxis = null, mRefDirection = null;
		/// <summary>The frame; an unset Axis is world Z and an unset RefDirection world X, made square to the axis.</summary>
		public Plane Plane
		{
			get
			{
				// Trace with Axis unset and RefDirection (1,0,1): y = Z×(1,0,1) = (0,1,0), then x
				// = y×Z = (1,0,0), so the tilt out of the plane is dropped.
				Vector3d z = mAxis == null ? Vector3d.ZAxis : mAxis.Vector, x = mRefDirection == null ? Vector3d.XAxis : mRefDirection.Vector;
				Vector3d y = Vector3d.CrossProduct(z, x);
				return new Plane(mLocation.Location, Vector3d.CrossProduct(y, z), y);
			}
		}
		/// <summary>
		/// Used for parsing; the fields stay null until parseSTEP sets them.
		/// </summary>
		internal IfcAxis2Placement3D() : base() { }
		/// <summary>Axis and RefDirection stay unset when they are world Z and X.</summary>
		public IfcAxis2Placement3D(DatabaseIfc db, Plane plane) : base(new IfcCartesianPoint(db, plane.Origin))
		{
			// Because of the 1e-9 test on the difference of the axes, the world XY plane writes
			// only the location, with both direction links unset.
			if ((plane.ZAxis - Vector3d.ZAxis).Length > 1e-9)
				mAxis = new IfcDirection(db, plane.ZAxis);
			// RefDirection is stored as the plane's X axis, which is already square to its Z axis.
			if ((plane.XAxis - Vector3d.XAxis).Length > 1e-9)
				mRefDirection = new IfcDirection(db, plane.XAxis);
		}

		/// <summary>
		/// The attribute order is Location, Axis, RefDirection, and parseSTEP reads the same three.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mAxis) + "," + ParserSTEP.ObjToLinkString(mRefDirection); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mAxis = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcDirection;
			mRefDirection = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcDirection;
		}
	}
	[Serializable]
	public class IfcAxis2Placement2D : IfcPlacement
	{
		/// <summary>
		/// Set only by parsing; the constructor leaves the reference direction unset.
		/// </summary>
		internal IfcDirection mRefDirection = null;
		internal IfcAxis2Placement2D() : base() { }
		/// <summary>
		/// The location is a two-coordinate point.
		/// </summary>
		public IfcAxis2Placement2D(DatabaseIfc db, double x, double y) : base(new IfcCartesianPoint(db, x, y)) { }

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mRefDirection); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mRefDirection = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcDirection;
		}
	}
	[Serializable]
	public abstract class IfcObjectPlacement : BaseClassIfc
	{
		protected IfcObjectPlacement() : base() { }
		protected IfcObjectPlacement(DatabaseIfc db) : base(db) { }
		/// <summary>The placement's frame in world coordinates.</summary>
		public abstract Plane getPlacement();
		/// <summary>Maps coordinates local to the placement to world coordinates.</summary>
		public Transform Transform() { return Rhino.Geometry.Transform.ChangeBasis(getPlacement(), Plane.WorldXY); }
	}
	[Serializable]
	public class IfcLocalPlacement : IfcObjectPlacement
	{
		internal IfcObjectPlacement mPlacementRelTo = null;
		/// <summary>
		/// The frame relative to the parent, or to the world when there is no parent.
		/// </summary>
		internal IfcAxis2Placement3D mRelativePlacement = null;
		public IfcObjectPlacement PlacementRelTo { get { return mPlacementRelTo; } set { mPlacementRelTo = value; } }
		public IfcAxis2Placement3D RelativePlacement { get { return mRelativePlacement; } set { mRelativePlacement = value; } }
		internal IfcLocalPlacement() : base() { }
		/// <summary>
		/// Takes the database of the parent placement, or of the relative placement when there is
		/// no parent.
		/// </summary>
		public IfcLocalPlacement(IfcObjectPlacement placementRelTo, IfcAxis2Placement3D relativePlacement) : base(placementRelTo == null ? relativePlacement.Database : placementRelTo.Database)
		{
			mPlacementRelTo = placementRelTo;
			mRelativePlacement = relativePlacement;
		}
		public override Plane getPlacement()
		{
			// The relative frame is moved by the parent's Transform, which calls the parent's
			// getPlacement in turn, so nested local placements are composed up the chain. With the
			// parent at (10,0,0) and a relative origin of (0,5,0), the result is at (10,5,0).
			Plane plane = mRelativePlacement.Plane;
			if (mPlacementRelTo != null)
				plane.Transform(mPlacementRelTo.Transform());
			return plane;
		}

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mPlacementRelTo) + "," + ParserSTEP.ObjToLinkString(mRelativePlacement); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The order is PlacementRelTo then RelativePlacement, as BuildStringSTEP writes them.
			mPlacementRelTo = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcObjectPlacement;
			mRelativePlacement = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcAxis2Placement3D;
		}
	}
	[Serializable]
	public abstract class IfcSolidModel : IfcGeometricRepresentationItem
	{
		protected IfcSolidModel() : base() { }
		protected IfcSolidModel(DatabaseIfc db) : base(db) { }
	}
	[Serializable]
	public abstract class IfcSweptAreaSolid : IfcSolidModel
	{
		/// <summary>
		/// The profile that is swept and the frame it is placed in.
		/// </summary>
		internal IfcProfileDef mSweptArea = null;
		internal IfcAxis2Placement3D mPosition = null;
		protected IfcSweptAreaSolid() : base() { }
		/// <summary>
		/// The solid joins the profile's database; the profile must not be null.
		/// </summary>
		protected IfcSweptAreaSolid(IfcProfileDef sweptArea, IfcAxis2Placement3D position) : base(sweptArea.Database)
		{
			mSweptArea = sweptArea;
			mPosition = position;
		}

		/// <summary>
		/// SweptArea then Position; subclasses add their attributes after these.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mSweptArea) + "," + ParserSTEP.ObjToLinkString(mPosition); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			// Base attributes are read first, so pos is already past them when the profile link is
			// read.
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mSweptArea = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcProfileDef;
			mPosition = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcAxis2Placement3D;
		}
	}
	[Serializable]
	public partial class IfcExtrudedAreaSolid : IfcSweptAreaSolid
	{
		internal IfcDirection mExtrudedDirection = null;
		/// <summary>
		/// Depth is a plain real, written after the direction link.
		/// </summary>
		internal double mDepth = 0;
		internal IfcExtrudedAreaSolid() : base() { }
		public IfcExtrudedAreaSolid(IfcProfileDef profile, IfcAxis2Placement3D position, IfcDirection direction, double depth) : base(profile, position)
		{
			// The direction is not unitized here.
			mExtrudedDirection = direction;
			mDepth = depth;
		}

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mExtrudedDirection) + "," + ParserSTEP.DoubleToString(mDepth); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mExtrudedDirection = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcDirection;
			// The depth is read last, after the direction link, matching BuildStringSTEP.
			mDepth = ParserSTEP.StripDouble(str, ref pos, len);
		}
	}
}
