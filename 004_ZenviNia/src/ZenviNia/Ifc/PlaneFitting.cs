using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace ZenviNia.Ifc
{
	/// <summary>The plane of a polyline, and where a plane cuts a polyline.</summary>
	internal static class PlaneFitting
	{
		/// <summary>
		/// The plane through the polyline's points: its normal by Newell's method, its origin at
		/// their centre, its X axis along the first segment. Invalid when the points lie on a line
		/// or stray from the plane by more than tol.
		/// </summary>
		internal static Plane computePlane(Polyline poly, double tol)
		{
			Vector3d normal = Vector3d.Zero;
			Point3d centre = Point3d.Origin;
			for (int i = 0; i < poly.Count; i++)
			{
				Point3d a = poly[i], b = poly[(i + 1) % poly.Count];
				normal += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
				centre += new Vector3d(a.X, a.Y, a.Z) / poly.Count;
			}
			Vector3d x = Vector3d.Zero;
			for (int i = 1; i < poly.Count && x.Length <= tol; i++)
				x = poly[i] - poly[0];
			if (!normal.Unitize() || x.Length <= tol)
				return new Plane(centre, Vector3d.Zero, Vector3d.Zero);
			Plane plane = new Plane(centre, x, Vector3d.CrossProduct(normal, x));
			foreach (Point3d p in poly)
			{
				Point3d local;
				plane.RemapToPlaneSpace(p, out local);
				if (Math.Abs(local.Z) > tol)
					return new Plane(centre, Vector3d.Zero, Vector3d.Zero);
			}
			return plane;
		}
		/// <summary>The points, in order along the polyline, where its segments cross the plane; a point repeated within tol is kept once.</summary>
		internal static List<Point3d> intersectPolyline(Polyline poly, Plane plane, double tol)
		{
			List<Point3d> points = new List<Point3d>();
			for (int i = 1; i < poly.Count; i++)
			{
				Point3d a, b;
				plane.RemapToPlaneSpace(poly[i - 1], out a);
				plane.RemapToPlaneSpace(poly[i], out b);
				Point3d hit;
				if (Math.Abs(a.Z) <= tol)
					hit = poly[i - 1];
				else if (a.Z * b.Z < 0)
					hit = poly[i - 1] + (poly[i] - poly[i - 1]) * (a.Z / (a.Z - b.Z));
				else
					continue;
				if (points.Count == 0 || (hit.DistanceTo(points[points.Count - 1]) > tol && hit.DistanceTo(points[0]) > tol))
					points.Add(hit);
			}
			return points;
		}
	}
}
