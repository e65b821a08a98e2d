/*
 * Builds triangle and quad meshes for the non-spatial products under a spatial element. Each
 * product's extruded area solids are meshed in their own position, merged, and moved by the
 * product's placement. The caller's transform is then applied and the product's GlobalId is
 * attached to the mesh. IfcMeshing supplies the section outline and an ear-cutting triangulation
 * for the caps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace ZenviNia.Ifc
{
	// Meshes of the products for drawing in a document: each body that is an extruded area
	// solid becomes a closed mesh of its section's outline, its two caps and its sides.
	public partial class IfcSpatialElement
	{
		/// <summary>
		/// User-string key under which each mesh stores its product's GlobalId.
		/// </summary>
		internal const string mGlobalIdKey = "GlobalId";
		/// <summary>One mesh for each product below this one that has a body, carrying the product's GlobalId as a user string.</summary>
		internal List<Mesh> gsx(Transform xform, MeshingParameters mp)
		{
			List<Mesh> meshes = new List<Mesh>();
			// Spatial elements are skipped, and products without extruded bodies yield no mesh, so
			// the list can be shorter than the product count.
			foreach (IfcProduct product in Extract<IfcProduct>().Where(x => !(x is IfcSpatialElement)))
			{
				Mesh mesh = product.bodyMesh();
				if (mesh == null)
					continue;
				// Applied after bodyMesh has already moved the mesh by the product's own
				// placement.
				mesh.Transform(xform);
				mesh.SetUserString(mGlobalIdKey, product.GlobalId);
				meshes.Add(mesh);
			}
			return meshes;
		}
	}
	public partial class IfcProduct
	{
		/// <summary>The product's extruded bodies in world coordinates; null when it has none.</summary>
		internal Mesh bodyMesh()
		{
			// Only IfcExtrudedAreaSolid items from any representation are used; all other item
			// types are ignored.
			List<IfcExtrudedAreaSolid> solids = Representation == null ? new List<IfcExtrudedAreaSolid>() : Representation.Representations.SelectMany(x => x.Items).OfType<IfcExtrudedAreaSolid>().ToList();
			if (solids.Count == 0)
				return null;
			Mesh mesh = new Mesh();
			foreach (IfcExtrudedAreaSolid solid in solids)
				mesh.Append(solid.mesh());
			// One placement is applied to all the merged solids, after each solid has been moved
			// by its own mPosition.
			mesh.Transform(PlacementTransform());
			return mesh;
		}
	}
	public partial class IfcExtrudedAreaSolid
	{
		internal Mesh mesh()
		{
			List<Point3d> outline = IfcMeshing.outline(mSweptArea);
			// With no direction the solid is extruded along Z; for example, a depth of 3 then
			// gives the offset (0,0,3).
			Vector3d direction = (mExtrudedDirection == null ? Vector3d.ZAxis : mExtrudedDirection.Vector) * mDepth;
			Mesh mesh = new Mesh();
			// Vertices 0..n-1 form the bottom outline and n..2n-1 the top outline, so a top vertex
			// is its bottom index plus n.
			int n = outline.Count;
			foreach (Point3d p in outline)
				mesh.Vertices.Add(p);
			foreach (Point3d p in outline)
				mesh.Vertices.Add(p + direction);
			foreach (int[] t in IfcMeshing.triangulate(outline))
			{
				// The bottom cap's winding is reversed so it faces opposite the top cap, which
				// keeps the outline's counter-clockwise order.
				mesh.Faces.AddFace(t[0], t[2], t[1]);
				mesh.Faces.AddFace(n + t[0], n + t[1], n + t[2]);
			}
			for (int i = 0; i < n; i++)
				mesh.Faces.AddFace(i, (i + 1) % n, n + (i + 1) % n, n + i);
			if (mPosition != null)
				mesh.Transform(Transform.ChangeBasis(mPosition.Plane, Plane.WorldXY));
			return mesh;
		}
	}
	internal static class IfcMeshing
	{
		/// <summary>A profile's outline in its plane, counter-clockwise, without its closing point.</summary>
		internal static List<Point3d> outline(IfcProfileDef profile)
		{
			List<Point3d> points = new List<Point3d>();
			// Half the width and depth; the circle case uses w as its radius.
			double w = profile.Width / 2, d = profile.Depth / 2;
			if (profile is IfcIShapeProfileDef i)
			{
				double tw = i.mWebThickness / 2, tf = i.mFlangeThickness;
				// Twelve corners of an I-section, counter-clockwise, starting at the bottom-left
				// of the bottom flange, stored as x,y pairs.
				double[] xy = { -w, -d, w, -d, w, -d + tf, tw, -d + tf, tw, d - tf, w, d - tf, w, d, -w, d, -w, d - tf, -tw, d - tf, -tw, -d + tf, -w, -d + tf };
				for (int k = 0; k < xy.Length; k += 2)
					points.Add(new Point3d(xy[k], xy[k + 1], 0));
			}
			else if (profile is IfcCircleProfileDef)
			{
				// Sixteen points at 22.5° steps.
				for (int k = 0; k < 16; k++)
					points.Add(new Point3d(w * Math.Cos(k * Math.PI / 8), w * Math.Sin(k * Math.PI / 8), 0));
			}
			else if (profile is IfcArbitraryClosedProfileDef a && a.OuterCurve is IfcPolyline polyline)
			{
				points.AddRange(polyline.Points.Select(x => new Point3d(x.Location.X, x.Location.Y, 0)));
				// Drops a closing point that repeats the first one, since outline returns polygons
				// without that point.
				if (points.Count > 1 && points[0].DistanceTo(points[points.Count - 1]) < 1e-9)
					points.RemoveAt(points.Count - 1);
				// Shoelace sum equal to twice the signed area; for example,
				// (0,0),(1,0),(1,1),(0,1) gives 2, and a clockwise order gives a negative value
				// and is reversed.
				double area = 0;
				for (int k = 0; k < points.Count; k++)
					area += points[k].X * points[(k + 1) % points.Count].Y - points[(k + 1) % points.Count].X * points[k].Y;
				if (area < 0)
					points.Reverse();
			}
			else
				points.AddRange(new Point3d[] { new Point3d(-w, -d, 0), new Point3d(w, -d, 0), new Point3d(w, d, 0), new Point3d(-w, d, 0) });
			// Only parameterized profiles are shifted, and only by their location; their
			// position's rotation is not applied.
			IfcAxis2Placement2D position = (profile as IfcParameterizedProfileDef)?.mPosition;
			if (position != null)
			{
				Vector3d shift = position.Location.Location - Point3d.Origin;
				points = points.Select(x => x + shift).ToList();
			}
			return points;
		}
		/// <summary>Triangles, as indices, covering a simple counter-clockwise polygon: ears are cut off one at a time.</summary>
		internal static List<int[]> triangulate(List<Point3d> polygon)
		{
			// Indices of the vertices not yet cut off.
			List<int> left = Enumerable.Range(0, polygon.Count).ToList();
			List<int[]> triangles = new List<int[]>();
			while (left.Count > 3)
			{
				int count = left.Count, ear = -1;
				for (int k = 0; k < count && ear < 0; k++)
				{
					Point3d a = polygon[left[(k + count - 1) % count]], b = polygon[left[k]], c = polygon[left[(k + 1) % count]];
					// Skips reflex or collinear vertices, which cannot be ears.
					if (cross(a, b, c) <= 0)
						continue;
					bool inside = false;
					foreach (int j in left)
					{
						Point3d p = polygon[j];
						// Points are compared by value, so copies of a, b or c are ignored; points
						// on a triangle edge count as inside.
						if (p != a && p != b && p != c && cross(a, b, p) >= 0 && cross(b, c, p) >= 0 && cross(c, a, p) >= 0)
							inside = true;
					}
					if (!inside)
						ear = k;
				}
				// When no ear is found, vertex 0 is cut anyway, so each pass removes one index and
				// the loop ends.
				if (ear < 0)
					ear = 0;
				triangles.Add(new int[] { left[(ear + count - 1) % count], left[ear], left[(ear + 1) % count] });
				left.RemoveAt(ear);
			}
			// Fewer than three points give no triangles.
			if (left.Count == 3)
				triangles.Add(left.ToArray());
			return triangles;
		}
		/// <summary>
		/// The z component of (b−a)×(c−a): positive when c lies to the left of the line a→b.
		/// </summary>
		static double cross(Point3d a, Point3d b, Point3d c) { return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X); }
	}
}
