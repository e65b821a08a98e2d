/*
 * Profile definitions are the cross sections that swept solids extrude, and each can write its
 * STEP arguments and read them back. Every class appends its own fields after its base's in
 * BuildStringSTEP and reads them in the same order after its base in parseSTEP, all on one shared
 * cursor. Depth and Width give each shape's overall size along the profile's Y and X. The built
 * elements use them to shift a section to a cardinal point. CreateFromISM turns an ISM section
 * into the matching parameterized profile and scales every length it passes on.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Rhino.Geometry;
using Bentley.Structural.Ism.Api_8_0;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	/// <summary>A cross section. Depth is its overall size along the profile's Y, Width along its X.</summary>
	[Serializable]
	public partial class IfcProfileDef : BaseClassIfc
	{
		/// <summary>
		/// Defaults to AREA. parseSTEP replaces it and requires a valid name.
		/// </summary>
		internal IfcProfileTypeEnum mProfileType = IfcProfileTypeEnum.AREA;
		internal string mProfileName = "";
		internal List<IfcProfileProperties> mHasProperties = new List<IfcProfileProperties>();
		public string Name { get { return mProfileName; } set { mProfileName = value; } }
		public List<IfcProfileProperties> HasProperties { get { return mHasProperties; } }
		/// <summary>A profile known only by its name has no size.</summary>
		public virtual double Depth { get { return 0; } }
		/// <summary>
		/// The base returns 0 for both Depth and Width, so a cardinal point shift on such a profile
		/// is zero; the subclasses report their real sizes.
		/// </summary>
		public virtual double Width { get { return 0; } }
		internal IfcProfileDef() : base() { }
		public IfcProfileDef(DatabaseIfc db, string name) : base(db) { mProfileName = name; }

		/// <summary>The profile of an ISM section with its dimensions times scale (a circle's Depth is its diameter); null for a shape without one.</summary>
		internal static IfcProfileDef CreateFromISM(IIsmSection section, DatabaseIfc db, double scale)
		{
			switch (section.Shape)
			{
				case IsmSectionShape.IShape:
					// The width comes first, then the depth, then the web and flange thicknesses,
					// which is the order the constructor takes them.
					return new IfcIShapeProfileDef(db, section.Name, section.Width * scale, section.Depth * scale, section.WebThickness * scale, section.FlangeThickness * scale);
				case IsmSectionShape.Rectangle:
					return new IfcRectangleProfileDef(db, section.Name, section.Width * scale, section.Depth * scale);
				case IsmSectionShape.Circle:
					return new IfcCircleProfileDef(db, section.Name, section.Depth * scale / 2);
				default:
					return null;
			}
		}

		/// <summary>
		/// The profile type is written as a dotted enumeration name, followed by the profile name.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + ",." + mProfileType + ".," + ParserSTEP.StringOptional(mProfileName); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// Enum.Parse here is case-sensitive and throws on a name it does not know.
			mProfileType = (IfcProfileTypeEnum)Enum.Parse(typeof(IfcProfileTypeEnum), ParserSTEP.StripEnum(str, ref pos, len));
			mProfileName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}
	[Serializable]
	public abstract class IfcParameterizedProfileDef : IfcProfileDef
	{
		/// <summary>
		/// The profile's 2D position, written and read as an entity link. A link to an entity of
		/// another type reads back as null.
		/// </summary>
		internal IfcAxis2Placement2D mPosition = null;
		protected IfcParameterizedProfileDef() : base() { }
		protected IfcParameterizedProfileDef(DatabaseIfc db, string name) : base(db, name) { }

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mPosition); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mPosition = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcAxis2Placement2D;
		}
	}
	/// <summary>An I section; an unset (NaN) fillet radius is written "$".</summary>
	[Serializable]
	public class IfcIShapeProfileDef : IfcParameterizedProfileDef
	{
		/// <summary>
		/// Overall sizes and thicknesses are always written as numbers. The three values that
		/// default to NaN are optional.
		/// </summary>
		internal double mOverallWidth = 0, mOverallDepth = 0, mWebThickness = 0, mFlangeThickness = 0, mFilletRadius = double.NaN;
		internal double mFlangeEdgeRadius = double.NaN, mFlangeSlope = double.NaN;
		public override double Depth { get { return mOverallDepth; } }
		public override double Width { get { return mOverallWidth; } }
		internal IfcIShapeProfileDef() : base() { }
		public double OverallWidth { get { return mOverallWidth; } }
		public double OverallDepth { get { return mOverallDepth; } }
		public double WebThickness { get { return mWebThickness; } }
		public double FlangeThickness { get { return mFlangeThickness; } }
		public double FilletRadius { get { return mFilletRadius; } set { mFilletRadius = value; } }
		/// <summary>
		/// Width comes before depth, which matches the order of the STEP fields.
		/// </summary>
		public IfcIShapeProfileDef(DatabaseIfc db, string name, double width, double depth, double webThickness, double flangeThickness) : base(db, name)
		{
			mOverallDepth = depth;
			mOverallWidth = width;
			mWebThickness = webThickness;
			mFlangeThickness = flangeThickness;
		}

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.DoubleToString(mOverallWidth) + "," + ParserSTEP.DoubleToString(mOverallDepth) + "," +
				ParserSTEP.DoubleToString(mWebThickness) + "," + ParserSTEP.DoubleToString(mFlangeThickness) + "," + ParserSTEP.DoubleOptionalToString(mFilletRadius) + "," +
				ParserSTEP.DoubleOptionalToString(mFlangeEdgeRadius) + "," + ParserSTEP.DoubleOptionalToString(mFlangeSlope);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mOverallWidth = ParserSTEP.StripDouble(str, ref pos, len);
			mOverallDepth = ParserSTEP.StripDouble(str, ref pos, len);
			mWebThickness = ParserSTEP.StripDouble(str, ref pos, len);
			mFlangeThickness = ParserSTEP.StripDouble(str, ref pos, len);
			// The three optional values are read in the same order the builder writes them.
			mFilletRadius = ParserSTEP.StripDouble(str, ref pos, len);
			mFlangeEdgeRadius = ParserSTEP.StripDouble(str, ref pos, len);
			mFlangeSlope = ParserSTEP.StripDouble(str, ref pos, len);
		}
	}
	[Serializable]
	public class IfcRectangleProfileDef : IfcParameterizedProfileDef
	{
		/// <summary>
		/// XDim is the width and YDim the depth, which is what Width and Depth report.
		/// </summary>
		internal double mXDim = 0, mYDim = 0;
		public override double Depth { get { return mYDim; } }
		public override double Width { get { return mXDim; } }
		internal IfcRectangleProfileDef() : base() { }
		public double XDim { get { return mXDim; } }
		public double YDim { get { return mYDim; } }
		public IfcRectangleProfileDef(DatabaseIfc db, string name, double xDim, double yDim) : base(db, name)
		{
			mXDim = xDim;
			mYDim = yDim;
		}

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.DoubleToString(mXDim) + "," + ParserSTEP.DoubleToString(mYDim); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mXDim = ParserSTEP.StripDouble(str, ref pos, len);
			mYDim = ParserSTEP.StripDouble(str, ref pos, len);
		}
	}
	/// <summary>A hollow rectangle; unset (NaN) fillet radii are written "$".</summary>
	[Serializable]
	public class IfcRectangleHollowProfileDef : IfcRectangleProfileDef
	{
		/// <summary>
		/// The wall thickness comes on top of the outer XDim and YDim held by the base.
		/// </summary>
		internal double mWallThickness = 0, mInnerFilletRadius = double.NaN, mOuterFilletRadius = double.NaN;
		internal IfcRectangleHollowProfileDef() : base() { }
		public double WallThickness { get { return mWallThickness; } }
		public double OuterFilletRadius { get { return mOuterFilletRadius; } }
		public IfcRectangleHollowProfileDef(DatabaseIfc db, string name, double xDim, double yDim, double wallThickness) : base(db, name, xDim, yDim)
		{
			mWallThickness = wallThickness;
		}

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The wall thickness is written after the base's XDim and YDim and is required; the
			// two radii are optional.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.DoubleToString(mWallThickness) + "," + ParserSTEP.DoubleOptionalToString(mInnerFilletRadius) + "," + ParserSTEP.DoubleOptionalToString(mOuterFilletRadius);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mWallThickness = ParserSTEP.StripDouble(str, ref pos, len);
			mInnerFilletRadius = ParserSTEP.StripDouble(str, ref pos, len);
			mOuterFilletRadius = ParserSTEP.StripDouble(str, ref pos, len);
		}
	}
	[Serializable]
	public class IfcCircleProfileDef : IfcParameterizedProfileDef
	{
		/// <summary>
		/// Depth and Width are both twice the radius, so radius 0.15 gives 0.3.
		/// </summary>
		internal double mRadius = 0;
		public override double Depth { get { return 2 * mRadius; } }
		public override double Width { get { return 2 * mRadius; } }
		internal IfcCircleProfileDef() : base() { }
		public double Radius { get { return mRadius; } }
		public IfcCircleProfileDef(DatabaseIfc db, string name, double radius) : base(db, name) { mRadius = radius; }

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.DoubleToString(mRadius); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mRadius = ParserSTEP.StripDouble(str, ref pos, len);
		}
	}
	[Serializable]
	public class IfcCircleHollowProfileDef : IfcCircleProfileDef
	{
		internal double mWallThickness = 0;
		internal IfcCircleHollowProfileDef() : base() { }
		public double WallThickness { get { return mWallThickness; } }
		/// <summary>
		/// The wall thickness is stored alongside the base's radius and written after it.
		/// </summary>
		public IfcCircleHollowProfileDef(DatabaseIfc db, string name, double radius, double wallThickness) : base(db, name, radius) { mWallThickness = wallThickness; }

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.DoubleToString(mWallThickness); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mWallThickness = ParserSTEP.StripDouble(str, ref pos, len);
		}
	}
	/// <summary>The area inside a closed curve; Depth and Width come from the bounding box of a polyline (0 for other curves).</summary>
	/// <summary>A trapezium: bottom and top widths, height, and the top's offset from the bottom's left end.</summary>
	[Serializable]
	public class IfcTrapeziumProfileDef : IfcParameterizedProfileDef
	{
		internal double mBottomXDim = 0, mTopXDim = 0, mYDim = 0, mTopXOffset = 0;
		public override double Depth { get { return mYDim; } }
		/// <summary>
		/// The overall width spans from the leftmost to the rightmost X of the two edges. The
		/// bottom edge runs from 0 to BottomXDim and the top edge from TopXOffset to TopXOffset +
		/// TopXDim. For example, bottom 4, top 2 and offset -1 give max(4, 1) - min(0, -1) = 5.
		/// </summary>
		public override double Width { get { return Math.Max(mBottomXDim, mTopXOffset + mTopXDim) - Math.Min(0, mTopXOffset); } }
		internal IfcTrapeziumProfileDef() : base() { }
		public IfcTrapeziumProfileDef(DatabaseIfc db, string name, double bottomXDim, double topXDim, double yDim, double topXOffset) : base(db, name)
		{
			mBottomXDim = bottomXDim;
			mTopXDim = topXDim;
			mYDim = yDim;
			mTopXOffset = topXOffset;
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The order is bottom width, top width, height, then top offset, and parseSTEP reads
			// them the same way.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.DoubleToString(mBottomXDim) + "," + ParserSTEP.DoubleToString(mTopXDim) + "," + ParserSTEP.DoubleToString(mYDim) + "," + ParserSTEP.DoubleToString(mTopXOffset);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mBottomXDim = ParserSTEP.StripDouble(str, ref pos, len);
			mTopXDim = ParserSTEP.StripDouble(str, ref pos, len);
			mYDim = ParserSTEP.StripDouble(str, ref pos, len);
			mTopXOffset = ParserSTEP.StripDouble(str, ref pos, len);
		}
	}
	[Serializable]
	public class IfcArbitraryClosedProfileDef : IfcProfileDef
	{
		internal IfcCurve mOuterCurve = null;
		public IfcCurve OuterCurve { get { return mOuterCurve; } set { mOuterCurve = value; } }
		/// <summary>
		/// Depth and Width come from a bounding box over the polyline's points. An invalid box, as
		/// for a curve that is not a polyline, gives 0.
		/// </summary>
		public override double Depth { get { BoundingBox bb = box(); return bb.IsValid ? bb.Max.Y - bb.Min.Y : 0; } }
		public override double Width { get { BoundingBox bb = box(); return bb.IsValid ? bb.Max.X - bb.Min.X : 0; } }
		internal IfcArbitraryClosedProfileDef() : base() { }
		/// <summary>
		/// The database is taken from the curve, so the curve must not be null.
		/// </summary>
		public IfcArbitraryClosedProfileDef(string name, IfcCurve outerCurve) : base(outerCurve.Database, name) { mOuterCurve = outerCurve; }
		/// <summary>
		/// Points are used in the curve's own coordinates: (0,0), (4,0) and (4,2) give Width 4 and
		/// Depth 2.
		/// </summary>
		private BoundingBox box() { return mOuterCurve is IfcPolyline polyline ? new BoundingBox(polyline.Points.Select(x => x.Location)) : BoundingBox.Empty; }

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mOuterCurve); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The curve link is resolved among the entities already read, and an entity of another
			// type gives null.
			mOuterCurve = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcCurve;
		}
	}
}
