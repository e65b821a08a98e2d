using System;
using System.Collections.Concurrent;
using System.Linq;
using Rhino.Geometry;
using Bentley.Structural.Ism.Api_8_0;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	/// <summary>A cross section. Depth is its overall size along the profile's Y, Width along its X.</summary>
	[Serializable]
	public abstract partial class IfcProfileDef : BaseClassIfc
	{
		internal IfcProfileTypeEnum mProfileType = IfcProfileTypeEnum.AREA;
		internal string mProfileName = "";
		public string Name { get { return mProfileName; } set { mProfileName = value; } }
		public abstract double Depth { get; }
		public abstract double Width { get; }
		protected IfcProfileDef() : base() { }
		protected IfcProfileDef(DatabaseIfc db, string name) : base(db) { mProfileName = name; }

		/// <summary>The profile of an ISM section with its dimensions times scale (a circle's Depth is its diameter); null for a shape without one.</summary>
		internal static IfcProfileDef CreateFromISM(IIsmSection section, DatabaseIfc db, double scale)
		{
			switch (section.Shape)
			{
				case IsmSectionShape.IShape:
					return new IfcIShapeProfileDef(db, section.Name, section.Depth * scale, section.Width * scale, section.WebThickness * scale, section.FlangeThickness * scale, double.NaN);
				case IsmSectionShape.Rectangle:
					return new IfcRectangleProfileDef(db, section.Name, section.Depth * scale, section.Width * scale);
				case IsmSectionShape.Circle:
					return new IfcCircleProfileDef(db, section.Name, section.Depth * scale / 2);
				default:
					return null;
			}
		}

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + ",." + mProfileType + ".," + ParserSTEP.StringOptional(mProfileName); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mProfileType = (IfcProfileTypeEnum)Enum.Parse(typeof(IfcProfileTypeEnum), ParserSTEP.StripEnum(str, ref pos, len));
			mProfileName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}
	[Serializable]
	public abstract class IfcParameterizedProfileDef : IfcProfileDef
	{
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
		internal double mOverallWidth = 0, mOverallDepth = 0, mWebThickness = 0, mFlangeThickness = 0, mFilletRadius = double.NaN;
		internal double mFlangeEdgeRadius = double.NaN, mFlangeSlope = double.NaN;
		public override double Depth { get { return mOverallDepth; } }
		public override double Width { get { return mOverallWidth; } }
		internal IfcIShapeProfileDef() : base() { }
		public IfcIShapeProfileDef(DatabaseIfc db, string name, double depth, double width, double webThickness, double flangeThickness, double filletRadius) : base(db, name)
		{
			mOverallDepth = depth;
			mOverallWidth = width;
			mWebThickness = webThickness;
			mFlangeThickness = flangeThickness;
			mFilletRadius = filletRadius;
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
			mFilletRadius = ParserSTEP.StripDouble(str, ref pos, len);
			mFlangeEdgeRadius = ParserSTEP.StripDouble(str, ref pos, len);
			mFlangeSlope = ParserSTEP.StripDouble(str, ref pos, len);
		}
	}
	[Serializable]
	public class IfcRectangleProfileDef : IfcParameterizedProfileDef
	{
		internal double mXDim = 0, mYDim = 0;
		public override double Depth { get { return mYDim; } }
		public override double Width { get { return mXDim; } }
		internal IfcRectangleProfileDef() : base() { }
		public IfcRectangleProfileDef(DatabaseIfc db, string name, double depth, double width) : base(db, name)
		{
			mXDim = width;
			mYDim = depth;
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
		internal double mWallThickness = 0, mInnerFilletRadius = double.NaN, mOuterFilletRadius = double.NaN;
		internal IfcRectangleHollowProfileDef() : base() { }
		public IfcRectangleHollowProfileDef(DatabaseIfc db, string name, double depth, double width, double wallThickness, double outerFilletRadius, double innerFilletRadius) : base(db, name, depth, width)
		{
			mWallThickness = wallThickness;
			mOuterFilletRadius = outerFilletRadius;
			mInnerFilletRadius = innerFilletRadius;
		}

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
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
		internal double mRadius = 0;
		public override double Depth { get { return 2 * mRadius; } }
		public override double Width { get { return 2 * mRadius; } }
		internal IfcCircleProfileDef() : base() { }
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
		public IfcCircleHollowProfileDef(DatabaseIfc db, string name, double radius, double wallThickness) : base(db, name, radius) { mWallThickness = wallThickness; }

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.DoubleToString(mWallThickness); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mWallThickness = ParserSTEP.StripDouble(str, ref pos, len);
		}
	}
	/// <summary>The area inside a closed curve; Depth and Width come from the bounding box of a polyline (0 for other curves).</summary>
	[Serializable]
	public class IfcArbitraryClosedProfileDef : IfcProfileDef
	{
		internal IfcCurve mOuterCurve = null;
		public IfcCurve OuterCurve { get { return mOuterCurve; } set { mOuterCurve = value; } }
		public override double Depth { get { BoundingBox bb = box(); return bb.IsValid ? bb.Max.Y - bb.Min.Y : 0; } }
		public override double Width { get { BoundingBox bb = box(); return bb.IsValid ? bb.Max.X - bb.Min.X : 0; } }
		internal IfcArbitraryClosedProfileDef() : base() { }
		public IfcArbitraryClosedProfileDef(string name, IfcCurve outerCurve) : base(outerCurve.Database, name) { mOuterCurve = outerCurve; }
		private BoundingBox box() { return mOuterCurve is IfcPolyline polyline ? new BoundingBox(polyline.Points.Select(x => x.Location)) : BoundingBox.Empty; }

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mOuterCurve); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mOuterCurve = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcCurve;
		}
	}
}
