/*
 * Models boundary-representation topology. A face holds a set of bounds, each bound wraps one loop
 * plus an orientation flag, and a poly loop lists its corner points in order. These classes write
 * only their own attributes, each after a leading comma, with no text from base.BuildStringSTEP.
 * They parse by looking up each "#" link in the dictionary of instances already read. An id
 * missing from the dictionary throws KeyNotFoundException, and an entry of the wrong type becomes
 * null through "as".
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	/// <summary>A face bounded by loops.</summary>
	[Serializable]
	public partial class IfcFace : IfcRepresentationItem
	{
		internal SET<IfcFaceBound> mBounds = new SET<IfcFaceBound>();
		public SET<IfcFaceBound> Bounds { get { return mBounds; } }
		internal IfcFace() : base() { }
		/// <summary>
		/// The face joins the database of its first bound, so that bound must not be null.
		/// </summary>
		public IfcFace(IfcFaceBound bound) : base(bound.Database) { mBounds.Add(bound); }
		protected override string BuildStringSTEP(ReleaseVersion release) { return "," + ParserSTEP.ListLinksToString(mBounds); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			// Replaces the whole bound set with the linked instances, keeping the order in which
			// they were read.
			mBounds = new SET<IfcFaceBound>(ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary[x] as IfcFaceBound));
		}
	}
	/// <summary>A loop bounding a face, with whether it runs as the face's sense.</summary>
	[Serializable]
	public partial class IfcFaceBound : IfcRepresentationItem
	{
		internal IfcLoop mBound = null;
		/// <summary>
		/// Defaults to true, so a bound created with the parameterless constructor runs in the same
		/// sense as its face.
		/// </summary>
		internal bool mOrientation = true;
		public IfcLoop Bound { get { return mBound; } }
		internal IfcFaceBound() : base() { }
		public IfcFaceBound(IfcLoop bound, bool orientation) : base(bound.Database)
		{
			mBound = bound;
			mOrientation = orientation;
		}
		/// <summary>
		/// The loop is written as a link and the orientation as a STEP boolean, the same order in
		/// which parseSTEP reads them.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return "," + ParserSTEP.ObjToLinkString(mBound) + "," + ParserSTEP.BoolToString(mOrientation); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			mBound = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcLoop;
			mOrientation = ParserSTEP.StripBool(str, ref pos, len);
		}
	}
	[Serializable]
	public partial class IfcFaceOuterBound : IfcFaceBound
	{
		internal IfcFaceOuterBound() : base() { }
		/// <summary>
		/// An outer bound adds no attributes of its own, so it writes and parses exactly as an
		/// IfcFaceBound.
		/// </summary>
		public IfcFaceOuterBound(IfcLoop bound, bool orientation) : base(bound, orientation) { }
	}
	[Serializable]
	public abstract partial class IfcLoop : IfcRepresentationItem
	{
		protected IfcLoop() : base() { }
		protected IfcLoop(DatabaseIfc db) : base(db) { }
	}
	/// <summary>A loop through points.</summary>
	[Serializable]
	public partial class IfcPolyLoop : IfcLoop
	{
		internal List<IfcCartesianPoint> mPolygon = new List<IfcCartesianPoint>();
		public List<IfcCartesianPoint> Polygon { get { return mPolygon; } }
		internal IfcPolyLoop() : base() { }
		/// <summary>
		/// The loop takes the database of the first point, so an empty list throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public IfcPolyLoop(List<IfcCartesianPoint> polygon) : base(polygon[0].Database) { mPolygon.AddRange(polygon); }
		protected override string BuildStringSTEP(ReleaseVersion release) { return "," + ParserSTEP.ListLinksToString(mPolygon); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			// The points are kept in file order, which is the order the loop runs around the face.
			mPolygon = ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary[x] as IfcCartesianPoint).ToList();
		}
	}
}
