/*
 * Holds structural loads and the activities that put them on analysis items, and writes and reads
 * both as STEP records. Building an activity adds it to its load case through the case's first
 * group relation, and links it to its item through an IfcRelConnectsStructuralActivity. At each
 * class level, BuildStringSTEP appends its own attributes after the base's text, and parseSTEP
 * strips them in the same order, so the two methods must change together. A load keeps its values
 * in one flat array with NaN for unset, and exposes them as Rhino vectors.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	/// <summary>A load acting on an item of the analysis model, grouped in its load case.</summary>
	[Serializable]
	public abstract partial class IfcStructuralActivity : IfcProduct
	{
		/// <summary>
		/// The load applied; written as a link after the inherited product attributes.
		/// </summary>
		internal IfcStructuralLoad mAppliedLoad = null;
		internal IfcGlobalOrLocalEnum mGlobalOrLocal = IfcGlobalOrLocalEnum.GLOBAL_COORDS;
		/// <summary>
		/// Back reference set by IfcRelConnectsStructuralActivity.connect when the activity is tied
		/// to its item.
		/// </summary>
		internal IfcRelConnectsStructuralActivity mAssignedToStructuralItem = null;
		public IfcStructuralLoad AppliedLoad { get { return mAppliedLoad; } }
		public IfcGlobalOrLocalEnum GlobalOrLocal { get { return mGlobalOrLocal; } }
		public IfcRelConnectsStructuralActivity AssignedToStructuralItem { get { return mAssignedToStructuralItem; } }
		protected IfcStructuralActivity() : base() { }
		/// <summary>
		/// item and loadCase must be non-null: the database comes from item, and the load case's
		/// group relations are read straight away.
		/// </summary>
		protected IfcStructuralActivity(IfcStructuralLoadGroup loadCase, IfcStructuralItem item, IfcStructuralLoad load, bool global) : base(item.Database)
		{
			mAppliedLoad = load;
			mGlobalOrLocal = global ? IfcGlobalOrLocalEnum.GLOBAL_COORDS : IfcGlobalOrLocalEnum.LOCAL_COORDS;
			// Only the first group relation of the load case gets the activity; one is created
			// when the case has none, and the next line reads it at index 0.
			if (loadCase.mIsGroupedBy.Count == 0)
				new IfcRelAssignsToGroup(loadCase);
			loadCase.mIsGroupedBy[0].addRelated(this);
			// The relation constructor sets mAssignedToStructuralItem and adds itself to the
			// item's activity list.
			new IfcRelConnectsStructuralActivity(item, this);
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Appends the load link and then the coordinate flag between dots, for example
			// ".LOCAL_COORDS." after the link.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mAppliedLoad) + ",." + mGlobalOrLocal + ".";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The linked record must already be in dictionary, because the indexer throws for an
			// absent key; a record of another type gives null through the as cast.
			mAppliedLoad = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcStructuralLoad;
			// Case is ignored. On an unknown name TryParse sets the field to the enum's zero
			// value, not to the initializer's default.
			Enum.TryParse(ParserSTEP.StripEnum(str, ref pos, len), true, out mGlobalOrLocal);
		}
	}
	[Serializable]
	public abstract partial class IfcStructuralAction : IfcStructuralActivity
	{
		/// <summary>
		/// Written as a STEP boolean after the activity fields; new actions start as false.
		/// </summary>
		internal bool mDestabilizingLoad = false;
		protected IfcStructuralAction() : base() { }
		protected IfcStructuralAction(IfcStructuralLoadGroup loadCase, IfcStructuralItem item, IfcStructuralLoad load, bool global) : base(loadCase, item, load, global) { }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + "," + ParserSTEP.BoolToString(mDestabilizingLoad);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mDestabilizingLoad = ParserSTEP.StripBool(str, ref pos, len);
		}
	}
	/// <summary>A load at a point connection.</summary>
	[Serializable]
	public partial class IfcStructuralPointAction : IfcStructuralAction
	{
		internal IfcStructuralPointAction() : base() { }
		/// <summary>
		/// Point actions take only a single force or a single displacement; the load case must be
		/// an IfcStructuralLoadCase, not any load group.
		/// </summary>
		public IfcStructuralPointAction(IfcStructuralLoadCase loadCase, IfcStructuralPointConnection point, IfcStructuralLoadSingleForce load, bool global) : base(loadCase, point, load, global) { }
		public IfcStructuralPointAction(IfcStructuralLoadCase loadCase, IfcStructuralPointConnection point, IfcStructuralLoadSingleDisplacement load, bool global) : base(loadCase, point, load, global) { }
	}
	/// <summary>A load along a curve member.</summary>
	[Serializable]
	public partial class IfcStructuralCurveAction : IfcStructuralAction
	{
		/// <summary>
		/// Default used when projected is false, and kept by the parameterless constructor until
		/// parseSTEP sets it.
		/// </summary>
		internal IfcProjectedOrTrueLengthEnum mProjectedOrTrue = IfcProjectedOrTrueLengthEnum.TRUE_LENGTH;
		internal IfcStructuralCurveActivityTypeEnum mPredefinedType = IfcStructuralCurveActivityTypeEnum.CONST;
		internal IfcStructuralCurveAction() : base() { }
		public IfcStructuralCurveAction(IfcStructuralLoadCase loadCase, IfcStructuralCurveMember member, IfcStructuralLoadStatic load, bool global, bool projected, IfcStructuralCurveActivityTypeEnum type) : base(loadCase, member, load, global)
		{
			// true stores PROJECTED_LENGTH and false stores TRUE_LENGTH.
			mProjectedOrTrue = projected ? IfcProjectedOrTrueLengthEnum.PROJECTED_LENGTH : IfcProjectedOrTrueLengthEnum.TRUE_LENGTH;
			mPredefinedType = type;
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Adds two enum fields, for example ".TRUE_LENGTH." then ".CONST.", each after a
			// comma.
			return base.BuildStringSTEP(release) + ",." + mProjectedOrTrue + ".,." + mPredefinedType + ".";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			Enum.TryParse(ParserSTEP.StripEnum(str, ref pos, len), true, out mProjectedOrTrue);
			Enum.TryParse(ParserSTEP.StripEnum(str, ref pos, len), true, out mPredefinedType);
		}
	}
	/// <summary>A constant load along a curve member.</summary>
	[Serializable]
	public partial class IfcStructuralLinearAction : IfcStructuralCurveAction
	{
		internal IfcStructuralLinearAction() : base() { }
		/// <summary>
		/// A linear action is always of type CONST, and its load must be a linear force.
		/// </summary>
		public IfcStructuralLinearAction(IfcStructuralLoadCase loadCase, IfcStructuralCurveMember member, IfcStructuralLoadLinearForce load, bool global, bool projected) : base(loadCase, member, load, global, projected, IfcStructuralCurveActivityTypeEnum.CONST) { }
	}
	/// <summary>A load over a surface member.</summary>
	[Serializable]
	public partial class IfcStructuralSurfaceAction : IfcStructuralAction
	{
		internal IfcProjectedOrTrueLengthEnum mProjectedOrTrue = IfcProjectedOrTrueLengthEnum.TRUE_LENGTH;
		internal IfcStructuralSurfaceActivityTypeEnum mPredefinedType = IfcStructuralSurfaceActivityTypeEnum.CONST;
		internal IfcStructuralSurfaceAction() : base() { }
		/// <summary>
		/// Protected, so only subclasses such as the planar action build it; mPredefinedType stays
		/// CONST.
		/// </summary>
		protected IfcStructuralSurfaceAction(IfcStructuralLoadCase loadCase, IfcStructuralSurfaceMember member, IfcStructuralLoadStatic load, bool global, bool projected) : base(loadCase, member, load, global)
		{
			mProjectedOrTrue = projected ? IfcProjectedOrTrueLengthEnum.PROJECTED_LENGTH : IfcProjectedOrTrueLengthEnum.TRUE_LENGTH;
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return base.BuildStringSTEP(release) + ",." + mProjectedOrTrue + ".,." + mPredefinedType + ".";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			Enum.TryParse(ParserSTEP.StripEnum(str, ref pos, len), true, out mProjectedOrTrue);
			Enum.TryParse(ParserSTEP.StripEnum(str, ref pos, len), true, out mPredefinedType);
		}
	}
	/// <summary>A constant load over a surface member.</summary>
	[Serializable]
	public partial class IfcStructuralPlanarAction : IfcStructuralSurfaceAction
	{
		internal IfcStructuralPlanarAction() : base() { }
		public IfcStructuralPlanarAction(IfcStructuralLoadCase loadCase, IfcStructuralSurfaceMember member, IfcStructuralLoadPlanarForce load, bool global, bool projected) : base(loadCase, member, load, global, projected) { }
	}

	/// <summary>A load's values: forces, moments or displacements, each unset ("$") or a number.</summary>
	[Serializable]
	public abstract partial class IfcStructuralLoad : BaseClassIfc
	{
		internal string mName = "";
		/// <summary>
		/// Length is fixed by the subclass constructor: 6 for single force, single displacement and
		/// linear force, 3 for planar force.
		/// </summary>
		internal double[] mValues;
		public string Name { get { return mName; } set { mName = value ?? ""; } }
		/// <summary>
		/// Every value starts as NaN, meaning unset.
		/// </summary>
		protected IfcStructuralLoad(int count) : base() { mValues = Enumerable.Repeat(double.NaN, count).ToArray(); }
		protected IfcStructuralLoad(DatabaseIfc db, int count) : base(db) { mValues = Enumerable.Repeat(double.NaN, count).ToArray(); }
		/// <summary>
		/// Reads three values starting at first; for example, with values NaN, 5, NaN, vector(0)
		/// gives (0, 5, 0).
		/// </summary>
		internal Vector3d vector(int first) { return new Vector3d(value(first), value(first + 1), value(first + 2)); }
		/// <summary>
		/// Unset NaN reads as 0, so a reader cannot tell an unset value from a zero.
		/// </summary>
		internal double value(int i) { return double.IsNaN(mValues[i]) ? 0 : mValues[i]; }
		/// <summary>
		/// All three components are written, so zeros replace NaN and then count as set; first + 2
		/// must lie inside the array.
		/// </summary>
		internal void setVector(int first, Vector3d v)
		{
			mValues[first] = v.X;
			mValues[first + 1] = v.Y;
			mValues[first + 2] = v.Z;
		}
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Writes the name, then every value in array order.
			return "," + ParserSTEP.StringOptional(mName) + string.Concat(mValues.Select(x => "," + ParserSTEP.DoubleOptionalToString(x)));
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			mName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			// Reads exactly as many doubles as the array length, so parsing relies on the instance
			// having been built with the right count.
			for (int i = 0; i < mValues.Length; i++)
				mValues[i] = ParserSTEP.StripDouble(str, ref pos, len);
		}
	}
	[Serializable]
	public abstract partial class IfcStructuralLoadStatic : IfcStructuralLoad
	{
		protected IfcStructuralLoadStatic(int count) : base(count) { }
		protected IfcStructuralLoadStatic(DatabaseIfc db, int count) : base(db, count) { }
	}
	/// <summary>A force and a moment at a point.</summary>
	[Serializable]
	public partial class IfcStructuralLoadSingleForce : IfcStructuralLoadStatic
	{
		internal IfcStructuralLoadSingleForce() : base(6) { }
		public IfcStructuralLoadSingleForce(DatabaseIfc db) : base(db, 6) { }
		/// <summary>
		/// Force uses slots 0 to 2 and Moment uses slots 3 to 5; the single-axis getters read the
		/// same slots, with unset values as 0.
		/// </summary>
		public Vector3d Force { get { return vector(0); } set { setVector(0, value); } }
		public Vector3d Moment { get { return vector(3); } set { setVector(3, value); } }
		public double ForceX { get { return value(0); } }
		public double ForceY { get { return value(1); } }
		public double ForceZ { get { return value(2); } }
		public double MomentX { get { return value(3); } }
		public double MomentY { get { return value(4); } }
		public double MomentZ { get { return value(5); } }
	}
	/// <summary>A displacement and a rotation at a point.</summary>
	[Serializable]
	public partial class IfcStructuralLoadSingleDisplacement : IfcStructuralLoadStatic
	{
		internal IfcStructuralLoadSingleDisplacement() : base(6) { }
		public IfcStructuralLoadSingleDisplacement(DatabaseIfc db) : base(db, 6) { }
		public Vector3d Displacement { get { return vector(0); } set { setVector(0, value); } }
		public Vector3d Rotation { get { return vector(3); } set { setVector(3, value); } }
	}
	/// <summary>A force and a moment per length.</summary>
	[Serializable]
	public partial class IfcStructuralLoadLinearForce : IfcStructuralLoadStatic
	{
		internal IfcStructuralLoadLinearForce() : base(6) { }
		public IfcStructuralLoadLinearForce(DatabaseIfc db) : base(db, 6) { }
		public Vector3d LinearForce { get { return vector(0); } set { setVector(0, value); } }
		public Vector3d LinearMoment { get { return vector(3); } set { setVector(3, value); } }
	}
	/// <summary>A force per area.</summary>
	[Serializable]
	public partial class IfcStructuralLoadPlanarForce : IfcStructuralLoadStatic
	{
		internal IfcStructuralLoadPlanarForce() : base(3) { }
		public IfcStructuralLoadPlanarForce(DatabaseIfc db) : base(db, 3) { }
		/// <summary>
		/// Only three slots, so PlanarForce is the whole array.
		/// </summary>
		public Vector3d PlanarForce { get { return vector(0); } set { setVector(0, value); } }
	}
}
