/*
 * Defines tessellated geometry that reads and writes itself as STEP instance text: a list of 3D
 * points, and a set of triangles that index into such a list. Each class first lets the base class
 * handle its attributes. When writing, it appends its own attributes after base.BuildStringSTEP.
 * When parsing, it reads its own fields after base.parseSTEP has moved pos past the base fields,
 * so the field order in writing and parsing must stay the same. The output depends on the release:
 * for IFC4X3 a point list adds a trailing "$", and a triangle set leaves out Closed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Ifc;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	public enum IfcLogicalEnum { TRUE, FALSE, UNKNOWN }
	/// <summary>The select of what a boolean result may take as an operand.</summary>
	public interface IfcBooleanOperand { }

	[Serializable]
	public abstract class IfcTessellatedItem : IfcGeometricRepresentationItem
	{
		protected IfcTessellatedItem() : base() { }
		protected IfcTessellatedItem(DatabaseIfc db) : base(db) { }
	}
	[Serializable]
	public abstract class IfcCartesianPointList : IfcGeometricRepresentationItem
	{
		protected IfcCartesianPointList() : base() { }
		protected IfcCartesianPointList(DatabaseIfc db) : base(db) { }
	}
	/// <summary>Points written in one instance, as "((x,y,z),(x,y,z))".</summary>
	[Serializable]
	public class IfcCartesianPointList3D : IfcCartesianPointList
	{
		internal List<Point3d> mCoordList = new List<Point3d>();
		public List<Point3d> CoordList { get { return mCoordList; } }
		internal IfcCartesianPointList3D() : base() { }
		public IfcCartesianPointList3D(DatabaseIfc db, IEnumerable<Point3d> points) : base(db) { mCoordList.AddRange(points); }

		/// <summary>IFC4X3 adds the optional TagList, left unset.</summary>
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Each point is written as one DoublesToString group of X, Y and Z, and the groups are
			// joined by commas inside one outer pair of brackets.
			return base.BuildStringSTEP(release) + ",(" + string.Join(",", mCoordList.Select(x => DoublesToString(new double[] { x.X, x.Y, x.Z }))) + ")" + (release == ReleaseVersion.IFC4X3 ? ",$" : "");
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			string field = ParserSTEP.StripField(str, ref pos, len);
			// Substring removes the outer brackets of the list field, so SplitLineFields receives
			// only the bracketed groups, one per point.
			mCoordList = ParserSTEP.SplitLineFields(field.Substring(1, field.Length - 2)).ConvertAll(x =>
			{
				int p = 0;
				double[] c = StripDoubles(x, ref p, x.Length);
				// If an entry has only two values, Z is set to 0, so 2D coordinates are read as
				// points on the XY plane.
				return new Point3d(c[0], c[1], c.Length > 2 ? c[2] : 0);
			});
		}
	}
	/// <summary>Triangles given by 1-based indices into the coordinates, as "((1,2,3),(2,3,4))".</summary>
	[Serializable]
	public class IfcTriangulatedFaceSet : IfcTessellatedFaceSet
	{
		/// <summary>
		/// Indices are stored and written exactly as given, with no shift from 1-based to 0-based
		/// and no bounds check against the coordinate list.
		/// </summary>
		internal List<Tuple<int, int, int>> mCoordIndex = new List<Tuple<int, int, int>>();
		public List<Tuple<int, int, int>> CoordIndex { get { return mCoordIndex; } }
		internal IfcTriangulatedFaceSet() : base() { }
		public IfcTriangulatedFaceSet(IfcCartesianPointList3D coordinates, IEnumerable<Tuple<int, int, int>> coordIndex) : base(coordinates) { mCoordIndex.AddRange(coordIndex); }

		/// <summary>Normals and PnIndex stay unset; before IFC4X3 Closed comes here, after Normals.</summary>
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// The first "$" stands for Normals. Before IFC4X3, Closed comes next and is written as
			// "$" when mClosed is UNKNOWN. Then come the triangles, and a final "$" for PnIndex.
			// For IFC4 with one triangle and Closed unknown, the base text is followed by
			// ",$,$,((1,2,3)),$".
			return base.BuildStringSTEP(release) + ",$" + (release != ReleaseVersion.IFC4X3 ? "," + (mClosed == IfcLogicalEnum.UNKNOWN ? "$" : ParserSTEP.BoolToString(Closed)) : "") +
				",(" + string.Join(",", mCoordIndex.Select(x => "(" + x.Item1 + "," + x.Item2 + "," + x.Item3 + ")")) + "),$";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// Skips the Normals field, which is always written as "$" above.
			ParserSTEP.StripField(str, ref pos, len);
			if (release != ReleaseVersion.IFC4X3)
				mClosed = ParserIfc.StripLogical(str, ref pos, len);
			string field = ParserSTEP.StripField(str, ref pos, len);
			mCoordIndex = ParserSTEP.SplitLineFields(field.Substring(1, field.Length - 2)).ConvertAll(x =>
			{
				// The brackets of each triangle group are removed, and its values are parsed as
				// integers with ParserSTEP.NumberFormat. Only the first three values go into the
				// tuple.
				List<int> i = ParserSTEP.SplitLineFields(x.Substring(1, x.Length - 2)).ConvertAll(y => int.Parse(y, ParserSTEP.NumberFormat));
				return new Tuple<int, int, int>(i[0], i[1], i[2]);
			});
		}
	}
}
