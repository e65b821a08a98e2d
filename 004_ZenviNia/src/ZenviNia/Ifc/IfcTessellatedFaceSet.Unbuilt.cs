// Members of IfcTessellatedFaceSet that no job reaches and that need a whole other subsystem (duplication, JSON or XML,
// the structural model, relocation): kept unchanged, outside the build (see README.md).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Xml;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Newtonsoft.Json.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    public partial class IfcTessellatedFaceSet
    {
      /// <summary>
      /// Optional per-face colour map; getMeshWorker uses it only when it holds more than one
      /// colour.
      /// </summary>
      internal IfcIndexedColourMap mHasColours = null;
      public IfcIndexedColourMap HasColours { get { return mHasColours; } set { mHasColours = value; } }
      /// <summary>
      /// Texture maps; they are written to JSON only when at least one is present.
      /// </summary>
      internal SET<IfcIndexedTextureMap> mHasTextures = new SET<IfcIndexedTextureMap>();
      public SET<IfcIndexedTextureMap> HasTextures { get { return mHasTextures; } }
      protected IfcTessellatedFaceSet(DatabaseIfc db, IfcTessellatedFaceSet s, DuplicateOptions options) : base(db, s, options)
      {
         // The point list is duplicated through db's factory; the as-cast yields null if the copy
         // is not an IfcCartesianPointList.
         Coordinates = db.Factory.Duplicate(s.Coordinates) as IfcCartesianPointList;
      }
      /// <summary>
      /// Coordinates are always written; HasColours and HasTextures are written only when present,
      /// with the textures as an array serialised with this set as host.
      /// </summary>
      protected override void setJSON(JObject obj, BaseClassIfc host, BaseClassIfc.SetJsonOptions options)
      {
         base.setJSON(obj, host, options);
         obj["Coordinates"] = Coordinates.getJson(this, options);
         if (mHasColours != null)
            obj["HasColours"] = mHasColours.getJson(this, options);
         if (mHasTextures.Count > 0)
         {
            JArray ja = new JArray(mHasTextures.Count);
            foreach (IfcIndexedTextureMap t in HasTextures)
               ja.Add(t.getJson(this, options));
            obj["HasTextures"] = ja;
         }
      }
      internal override void AppendToXml(XmlElement instanceNode, BaseClassIfc host, Dictionary<string, XmlElement> dictionary)
      {
         base.AppendToXml(instanceNode, host, dictionary);
         instanceNode.AppendChild(Coordinates.dth(instanceNode.OwnerDocument, "Coordinates", this, dictionary));
      }
      /// <summary>
      /// Equal geometry needs a tessellated face set on the other side, equal base geometry, and
      /// coordinates equal within precision; no index lists are compared here.
      /// </summary>
      internal override bool IsSameGeometry(BaseClassIfc bc, double precision)
      {
         if (!(bc is IfcTessellatedFaceSet t))
            return false;
         if (!base.IsSameGeometry(bc, precision))
            return false;
         return Coordinates.IsSameGeometry(t.Coordinates, precision);
      }
      /// <summary>
      /// Face sets with equal Cartesian point lists hash alike; any other coordinate type falls
      /// back to StepId.
      /// </summary>
      internal override int getHash()
      {
         IfcCartesianPointList cp = Coordinates as IfcCartesianPointList;
         if (cp != null)
            return cp.getHash();
         return StepId;
      }
      /// <summary>
      /// Bounds only the points the faces reference, so unused coordinates do not widen the box.
      /// IFC indices are 1-based, hence index - 1; for example, triangle (1,2,3) over five points
      /// uses points[0] to points[2]. If no index is collected, all points are used.
      /// </summary>
      public override BoundingBox GetBoundingBox(bool accurate, double tol)
      {
         List<Point3d> points = Coordinates.Points();
         HashSet<int> vertexIndices = new HashSet<int>();
         if (this is IfcTriangulatedFaceSet tfs)
         {
            foreach(Tuple<int, int, int> triangle in tfs.CoordIndex)
            {
               vertexIndices.Add(triangle.Item1);
               vertexIndices.Add(triangle.Item2);
               vertexIndices.Add(triangle.Item3);
            }
         }
         else if(this is IfcPolygonalFaceSet pfs)
         {
            foreach (IfcIndexedPolygonalFace face in pfs.Faces)
            {
               foreach (int indices in face.CoordIndex)
                  vertexIndices.Add(indices);
            }
         }
         BoundingBox bb = BoundingBox.Empty;
         if (vertexIndices.Count == 0)
         {
            foreach (Point3d p in points)
               bb.Union(p);
         }
         else
         {
            foreach (int index in vertexIndices)
               bb.Union(points[index - 1]);
         }
         return bb;
      }
      /// <summary>
      /// The planar box delegates to the coordinates, so it covers every point, referenced or not.
      /// </summary>
      public override BoundingBox GetBoundingBox(Plane plane, bool accurate, double tol) { return Coordinates.GetBoundingBox(plane, accurate, tol); }
      /// <summary>
      /// Vertices are added in list order, so mesh vertex i is IFC point i + 1; this lets face
      /// indices be used after subtracting one.
      /// </summary>
      protected void setVertices(Mesh m)
      {
         m.Vertices.AddVertices(Coordinates.Points());
      }
      internal override GeometryBase GenerateGeometry(IfcRepresentationItem.GeometryGenerateOptions a) { return GetBrep(a); }
      /// <summary>
      /// Converts a Rhino mesh into a triangulated set, or into a polygonal set if any face keeps
      /// four indices. It returns null below IFC4 or when no usable face remains. featureIds, if
      /// given, receives the StepIds of the created entities in creation order.
      /// </summary>
      internal static IfcTessellatedFaceSet FromMesh(DatabaseIfc db, Mesh m, IfcRepresentationItem.GeometryToIfcOptions options, List<int> featureIds)
      {
         ReleaseVersion release = db.Release;
         if (release < ReleaseVersion.IFC4)
            return null;
         bool tfs = options.TriangulateAllFaces;
         // Quads can stay four-sided only after IFC4 and when TriangulateAllFaces is off;
         // otherwise every quad is split.
         bool facedRepresentation = !tfs && release > ReleaseVersion.IFC4;
         double guiTolerance = db.Tolerance;
         List<Point3d> points = new List<Point3d>();
         List<List<int>> faces = new List<List<int>>();
         // The optimised path merges vertices that lie within DeviationTolerance of each other
         // through a NodeOctree, so indices maps each mesh vertex to a 0-based index into the
         // merged points.
         if (options.OptimizeMesh)
         {
            ZenviNia.Geometry.NodeOctree ntree = new ZenviNia.Geometry.NodeOctree(options.DeviationTolerance);
            ntree.apx = -1;
            List<int> indices = new List<int>();
            foreach (Point3d v in m.Vertices.ToPoint3dArray())
            {
               // When apz returns a node, its arm value becomes the vertex's index; otherwise v is
               // registered with apy under apx + 1 and appended to points.
               ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> tn = ntree.apz(v);
               if (tn != null)
                  indices.Add(tn.arm);
               else
               {
                  int cur = ntree.apx + 1;
                  ntree.apy(cur, v);
                  indices.Add(cur);
                  points.Add(v);
               }
            }
            foreach (MeshFace face in m.Faces)
            {
               int ia = indices[face.A];
               int ib = indices[face.B];
               int ic = indices[face.C];
               // After merging, faces with a repeated corner index are dropped as collapsed.
               if (ia != ib && ib != ic && ia != ic)
               {
                  // IFC face indices are 1-based, so every 0-based index is shifted by one.
                  List<int> listFace = new List<int> { ia + 1, ib + 1, ic + 1 };
                  if (face.IsQuad)
                  {
                     int id = indices[face.D];
                     if (id != ia && ib != id && ic != id)
                     {
                        Point3d a = points[ia], b = points[ib], c = points[ic], d = points[id];
                        // hack marks a quad to be split into two triangles; it is always set when
                        // the faced representation is off.
                        bool hack = false;
                        if (!facedRepresentation)
                           hack = true;
                        // With faced output and TriangulateNonPlanarQuads, the quad is split when
                        // d, remapped into the plane through a, b and c, has a Z below the
                        // database tolerance; a degenerate plane leaves the quad whole.
                        if (!hack && options.TriangulateNonPlanarQuads)
                        {
                           Plane p = new Plane(a, b, c);
                           if (p.IsValid)
                           {
                              if(p.RemapToPlaneSpace(d, out Point3d test) && test.Z < guiTolerance)
                                 hack = true;
                           }
                        }
                        if (hack)
                        {
                           // When a–c is shorter than b–d, the quad becomes a,b,d and b,c,d,
                           // sharing edge b–d. Otherwise c,d,a is added and listFace keeps a,b,c,
                           // so the two triangles share edge a–c.
                           if (a.DistanceTo(c) < b.DistanceTo(d))
                           {
                              faces.Add(new List<int> { ia + 1, ib + 1, id + 1 });
                              listFace = new List<int> { ib + 1, ic + 1, id + 1 };
                           }
                           else
                              faces.Add(new List<int> { ic + 1, id + 1, ia + 1 });
                        }
                        else
                           listFace.Add(id + 1);
                     }
                  }
                  faces.Add(listFace);
               }
            }
         }
         else
         {
            // Without optimisation every mesh vertex is kept, including unreferenced ones, and
            // face indices map straight through.
            points = m.Vertices.ToPoint3dArray().ToList();
            foreach (MeshFace face in m.Faces)
            {
               int ia = face.A, ib = face.B, ic = face.C;
               if (ia != ib && ib != ic && ia != ic)
               {
                  List<int> listFace = new List<int> { ia + 1, ib + 1, ic + 1 };
                  if (face.IsQuad)
                  {
                     int id = face.D;
                     // A quad whose fourth index repeats another corner is kept as triangle a,b,c.
                     if (id != ia && ib != id && ic != id)
                        listFace.Add(id + 1);
                  }
                  faces.Add(listFace);
               }
            }
         }
         if (faces.Count == 0)
         {
            // Error ==> could not even ifc4 tessellate
            return null;
         }
         IfcCartesianPointList3D cpl = new IfcCartesianPointList3D(db, points);
         if (featureIds != null)
            featureIds.Add(cpl.StepId);

         // A single face with more than three indices makes the whole result polygonal.
         if (faces.FirstOrDefault(x => x.Count > 3) != null)
         {
            List<IfcIndexedPolygonalFace> pf = faces.ConvertAll(x => new IfcIndexedPolygonalFace(db, x));
            IfcPolygonalFaceSet pfs = new IfcPolygonalFaceSet(cpl, pf);
            if (featureIds != null)
            {
               featureIds.AddRange(pf.Select(x => x.StepId));
               featureIds.Add(pfs.StepId);
            }
            return pfs;
         }
         // Reaching here means every face has exactly three indices.
         IEnumerable<Tuple<int, int, int>> triFaces = faces.Select(x => new Tuple<int, int, int>(x[0], x[1], x[2]));
         IfcTriangulatedFaceSet ifcMesh = new IfcTriangulatedFaceSet(cpl, triFaces);
         if(featureIds != null)
            featureIds.Add(ifcMesh.StepId);
         return ifcMesh;
      }
      /// <summary>
      /// Builds a Rhino mesh in one of two modes. In coloured mode every face gets its own
      /// vertices, so each can carry a flat colour from mColourIndex (1-based). In plain mode
      /// vertices are shared, and polygons with voids or more than four corners are projected to a
      /// plane and ear-clipped. Closed results get unified normals.
      /// </summary>
      protected override Mesh getMeshWorker(IfcRepresentationItem.GeometryGenerateOptions options)
      {
         Mesh m = new Mesh();
         bool hasValidColours = false;
         // A colour list with a single entry is treated as no per-face colouring.
         if (mHasColours != null && mHasColours.mColours.mColourList.Count > 1)
            hasValidColours = true;
         // Colouring is turned off for polygonal sets that have voids or any face with more than
         // four indices, which this mode cannot split.
         if (hasValidColours && this is IfcPolygonalFaceSet pfs)
         {
            if(pfs.Faces.OfType<IfcIndexedPolygonalFaceWithVoids>().FirstOrDefault() != null)
               hasValidColours = false;
            else if (pfs.Faces.Where(x => x.CoordIndex.Count > 4).FirstOrDefault() != null)
               hasValidColours = false;
         }
         if (hasValidColours)
         {
            List<Color> colours = mHasColours.Colours.getColours();
            List<Point3d> vertices = Coordinates.Points();

            if (this is IfcTriangulatedFaceSet ts)
            {
               // In an irregular network, triangles flagged -1 or -2 are skipped; mFlags and
               // mColourIndex are read at the same position as mCoordIndex.
               IfcTriangulatedIrregularNetwork trinet = this as IfcTriangulatedIrregularNetwork;
               if (trinet != null)
               {
                  for (int i = 0; i < ts.mCoordIndex.Count; i++)
                  {
                     int pType = trinet.mFlags[i];
                     if (pType != -2 && pType != -1)
                     {
                        Tuple<int, int, int> triangle = ts.mCoordIndex[i];
                        // Three fresh vertices per triangle keep the vertex-colour count equal to
                        // the vertex count, so the face colour is added three times.
                        int a = m.Vertices.Add(vertices[triangle.Item1 - 1]), b = m.Vertices.Add(vertices[triangle.Item2 - 1]), c = m.Vertices.Add(vertices[triangle.Item3 - 1]);
                        m.Faces.AddFace(a, b, c);
                        Color colour = colours[mHasColours.mColourIndex[i] - 1];
                        m.VertexColors.Add(colour);
                        m.VertexColors.Add(colour);
                        m.VertexColors.Add(colour);
                     }
                  }
               }
               else
               {
                  for (int i = 0; i < ts.mCoordIndex.Count; i++)
                  {
                     Tuple<int, int, int> triangle = ts.mCoordIndex[i];
                     int a = m.Vertices.Add(vertices[triangle.Item1 - 1]), b = m.Vertices.Add(vertices[triangle.Item2 - 1]), c = m.Vertices.Add(vertices[triangle.Item3 - 1]);
                     m.Faces.AddFace(a, b, c);
                     Color colour = colours[mHasColours.mColourIndex[i] - 1];
                     m.VertexColors.Add(colour);
                     m.VertexColors.Add(colour);
                     m.VertexColors.Add(colour);
                  }
               }
            }
            else if (this is IfcPolygonalFaceSet ps)
            {
               double guiTolerance = options.Tolerance;
               for (int i = 0; i < ps.mFaces.Count; i++)
               {
                  List<int> face = ps.mFaces[i].mCoordIndex;
                  // The first three vertices and their colours are added before the face shape is
                  // chosen; a fourth is added only for quads, which keeps vertices and colours in
                  // step.
                  int a = m.Vertices.Add(vertices[face[0] - 1]), b = m.Vertices.Add(vertices[face[1] - 1]), c = m.Vertices.Add(vertices[face[2] - 1]);
                  Color colour = colours[mHasColours.mColourIndex[i] - 1];
                  m.VertexColors.Add(colour);
                  m.VertexColors.Add(colour);
                  m.VertexColors.Add(colour);
                  if (face.Count == 3)
                     m.Faces.AddFace(a, b, c);
                  else if (face.Count == 4)
                  {
                     int d = m.Vertices.Add(vertices[face[3] - 1]);
                     m.VertexColors.Add(colour);
                     int i1 = face[0] - 1, i2 = face[1] - 1, i3 = face[2] - 1, i4 = face[3] - 1;
                     Point3d p1 = vertices[i1], p2 = vertices[i2], p3 = vertices[i3], p4 = vertices[i4];
                     // A quad with two adjacent corners closer than Tolerance becomes a triangle
                     // that skips the duplicate. For example, p1 near p2 gives a,c,d, and p1 near
                     // p4 gives a,b,c.
                     if (p1.DistanceTo(p2) < guiTolerance)
                        m.Faces.AddFace(a, c, d);
                     else if (p1.DistanceTo(p4) < guiTolerance)
                        m.Faces.AddFace(a, b, c);
                     else if (p2.DistanceTo(p3) < guiTolerance)
                        m.Faces.AddFace(a, c, d);
                     else if (p3.DistanceTo(p4) < guiTolerance)
                        m.Faces.AddFace(a, b, c);
                     else
                        m.Faces.AddFace(a, b, c, d);
                  }
               }
            }
         }
         else
         {
            // In plain mode the shared vertices keep IFC order, so face indices are used minus
            // one.
            setVertices(m);
            if (this is IfcTriangulatedFaceSet ts)
            {
               if (this is IfcTriangulatedIrregularNetwork trinet)
               {
                  for (int i = 0; i < ts.mCoordIndex.Count; i++)
                  {
                     int pType = trinet.mFlags[i];
                     if (pType != -2 && pType != -1)
                     {
                        Tuple<int, int, int> triangle = ts.mCoordIndex[i];
                        m.Faces.AddFace(triangle.Item1 - 1, triangle.Item2 - 1, triangle.Item3 - 1);
                     }
                  }
               }
               else
               {
                  foreach (Tuple<int, int, int> triangle in ts.mCoordIndex)
                     m.Faces.AddFace(triangle.Item1 - 1, triangle.Item2 - 1, triangle.Item3 - 1);
                  // A plain triangulated set with no triangles yields null.
                  if (m.Faces.Count == 0)
                     return null;
               }
               // An invalid mesh is rebuilt without triangles that have a repeated index or any
               // edge shorter than DeviationTolerance; null is returned if none remain.
               if (!m.IsValid)
               {
                  m.Faces.Clear();
                  double deviationTolerance = options.DeviationTolerance;
                  foreach (Tuple<int, int, int> triangle in ts.mCoordIndex)
                  {
                     if (triangle.Item1 != triangle.Item2 && triangle.Item2 != triangle.Item3 && triangle.Item1 != triangle.Item3)
                     {
                        Point3f a = m.Vertices[triangle.Item1 - 1], b = m.Vertices[triangle.Item2 - 1], c = m.Vertices[triangle.Item3 - 1];
                        if (a.DistanceTo(b) < deviationTolerance || b.DistanceTo(c) < deviationTolerance || c.DistanceTo(a) < deviationTolerance)
                           continue;
                        m.Faces.AddFace(triangle.Item1 - 1, triangle.Item2 - 1, triangle.Item3 - 1);
                     }
                  }
                  if (m.Faces.Count == 0)
                     return null;
               }
            }
            else if (this is IfcPolygonalFaceSet ps)
            {
               double deviationTolerance = options.DeviationTolerance;
               ZenviNia.Geometry.NodeOctree ns = null;
               List<Point3d> points = Coordinates.Points();
               // Triangles are added directly, and quads without voids get the same collapsed-edge
               // check as the coloured path but with DeviationTolerance. Any other face goes
               // through plane projection and ear clipping.
               foreach (IfcIndexedPolygonalFace f in ps.mFaces)
               {
                  List<int> indices = f.mCoordIndex;
                  IfcIndexedPolygonalFaceWithVoids fv = f as IfcIndexedPolygonalFaceWithVoids;
                  if (fv == null && indices.Count == 3)
                     m.Faces.AddFace(indices[0] - 1, indices[1] - 1, indices[2] - 1);
                  else if (fv == null && indices.Count == 4)// Look to split into two triangles
                  {
                     int ia = indices[0] -1, ib = indices[1] -1, ic = indices[2] -1, id = indices[3] -1;
                     Point3d a = points[ia], b = points[ib], c = points[ic], d = points[id];
                     if (a.DistanceTo(b) < deviationTolerance)
                        m.Faces.AddFace(ia, ic, id);
                     else if (a.DistanceTo(d) < deviationTolerance)
                        m.Faces.AddFace(ia, ib, ic);
                     else if (b.DistanceTo(c) < deviationTolerance)
                        m.Faces.AddFace(ia, ic, id);
                     else if (c.DistanceTo(d) < deviationTolerance)
                        m.Faces.AddFace(ia, ib, ic);
                     else
                        m.Faces.AddFace(ia, ib, ic, id);
                  }
                  else
                  {
                     if (ns == null)
                     {
                        ns = new ZenviNia.Geometry.NodeOctree(deviationTolerance);
                        int counter = 0;
                        foreach (Point3d p in points)
                           ns.apy(counter++, p);
                     }
                     List<Point3d> actualPts = new List<Point3d>();
                     foreach (int x in indices)
                        actualPts.Add(points[x - 1]);
                     // Repeating the first point closes the outline, so the polyline passed to
                     // plane fitting is a closed loop.
                     actualPts.Add(actualPts[0]);
                     Plane plane = PlaneFitting.CreateOptimallyOrientedPlane(new Polyline(actualPts), options.DeviationTolerance);

                     // A face whose best-fit plane is invalid contributes no triangles.
                     if (plane.IsValid)
                     {
                        List<FaceTriangulator.ProjectedVertex> xyz = new List<FaceTriangulator.ProjectedVertex>();
                        // The X span of the outer loop in plane space becomes the ray length used
                        // to bridge holes.
                        double minx = double.MaxValue, maxx = double.MinValue;
                        foreach (int x in indices)
                        {
                           Point3d p = points[x - 1];
                           plane.RemapToPlaneSpace(p, out Point3d pp);
                           if (pp.X < minx)
                              minx = pp.X;
                           if (pp.X > maxx)
                              maxx = pp.X;
                           // Each projected vertex keeps its 0-based mesh index, so the
                           // triangulator's output indexes mesh vertices directly.
                           xyz.Add(new FaceTriangulator.ProjectedVertex(x - 1, new Point2d(pp.X, pp.Y)));
                        }
                        FaceTriangulator triangulator = new FaceTriangulator();
                        if (fv != null)
                        {
                           List<FaceTriangulator.PolygonNode> outer = xyz.ConvertAll(x => new FaceTriangulator.PolygonNode(x));
                           FaceTriangulator.PolygonNode.LinkRing(outer);
                           List<FaceTriangulator.HoleContour> holes = new List<FaceTriangulator.HoleContour>();
                           foreach (List<int> indx in fv.InnerCoordIndices)
                           {
                              // Rotates each hole so it starts at its largest-X vertex while
                              // keeping cyclic order. Whenever a new maximum appears, the vertices
                              // gathered so far move to pps. For X values 1,5,3,7,2 the result is
                              // 7,2,1,5,3, with maxxt 7.
                              double maxxt = double.MinValue;
                              List<FaceTriangulator.ProjectedVertex> pp2 = new List<FaceTriangulator.ProjectedVertex>();
                              List<FaceTriangulator.ProjectedVertex> pps = new List<FaceTriangulator.ProjectedVertex>();
                              foreach (int x in indx)
                              {
                                 Point3d p = points[x - 1];
                                 plane.RemapToPlaneSpace(p, out Point3d pp3);
                                 if (pp3.X > maxxt)
                                 {
                                    maxxt = pp3.X;
                                    pps.AddRange(pp2);
                                    pp2.Clear();
                                 }
                                 pp2.Add(new FaceTriangulator.ProjectedVertex(x - 1, new Point2d(pp3.X, pp3.Y)));
                              }
                              pp2.AddRange(pps);
                              holes.Add(new FaceTriangulator.HoleContour(pp2, maxxt));
                           }
                           // Holes are merged from the largest MaxX down, each into the ring
                           // produced by the previous merge.
                           holes = holes.OrderByDescending(x => x.MaxX).ToList();
                           double deltax = maxx - minx;
                           foreach (FaceTriangulator.HoleContour hole in holes)
                              outer = hole.MergeInto(outer, deltax, deviationTolerance);
                           xyz.Clear();
                           xyz.AddRange(outer);
                        }
                        List<Tuple<int, int, int>> triangles = triangulator.Triangulate(xyz);
                        foreach (Tuple<int, int, int> triangle in triangles)
                           m.Faces.AddFace(triangle.Item1, triangle.Item2, triangle.Item3);
                     }
                  }
               }
            }
         }
         // Normals are unified only for valid meshes that are closed, or that come from a
         // triangulated set flagged Closed.
         if (m.IsValid && (m.IsClosed || (this is IfcTriangulatedFaceSet tfs && tfs.Closed)))
         {
            m.UnifyNormals();
         }
         return m;
      }
      /// <summary>
      /// Ear-clipping triangulator for a polygon projected to 2D. Holes must already be spliced
      /// into the outer ring through HoleContour bridges.
      /// </summary>
      internal class FaceTriangulator
      {
         internal FaceTriangulator() { }

         /// <summary>
         /// Each round it clips the first ear among the convex nodes, taken in descending angle
         /// order, and relinks the ear's neighbours. If no convex node or no ear is found, the
         /// triangles so far are returned. For example, a four-node square clips one ear, then adds
         /// the final triangle.
         /// </summary>
         internal List<Tuple<int, int, int>> Triangulate(List<ProjectedVertex> vertices)
         {
            List<PolygonNode> nodes = vertices.ConvertAll(x => new PolygonNode(x));
            PolygonNode.LinkRing(nodes);
            List<Tuple<int, int, int>> triangles = new List<Tuple<int, int, int>>();
            while (nodes.Count > 3)
            {
               // Convexity changes as neighbours are relinked, so both lists are rebuilt every
               // round.
               List<PolygonNode> convex = nodes.Where(x => x.IsConvex).OrderByDescending(x => x.Angle).ToList();
               if (convex.Count == 0)
                  return triangles;
               List<PolygonNode> reflex = nodes.Where(x => !x.IsConvex).ToList();
               bool clipped = false;
               foreach (PolygonNode node in convex)
               {
                  if (node.IsEar(reflex))
                  {
                     PolygonNode previous = node.Previous, next = node.Next;
                     triangles.Add(new Tuple<int, int, int>(previous.Index, node.Index, next.Index));
                     // Relinking recomputes the angle and convexity of both neighbours for the
                     // next round.
                     previous.Link(previous.Previous, next);
                     next.Link(previous, next.Next);
                     nodes.Remove(node);
                     clipped = true;
                     break;
                  }
               }
               if (!clipped)
                  return triangles;
            }
            // The last three remaining nodes form the final triangle.
            PolygonNode last = nodes[0];
            triangles.Add(new Tuple<int, int, int>(last.Previous.Index, last.Index, last.Next.Index));
            return triangles;
         }

         /// <summary>
         /// Pairs a 0-based mesh vertex index with its plane-space position; MergeInto uses index
         /// -1 for a temporary hit point.
         /// </summary>
         internal class ProjectedVertex
         {
            internal int Index;
            internal Point2d Position;
            internal ProjectedVertex(int index, Point2d position)
            {
               Index = index;
               Position = position;
            }
            public override string ToString()
            {
               return Index.ToString() + EmbeddedResourceLoader.GetResourceString(89040) + Position.ToString();
            }
            internal Point3d ToPoint3d()
            {
               return new Point3d(Position.X, Position.Y, 0);
            }
         }

         /// <summary>
         /// Node of a doubly linked ring that caches its turn angle, convexity and outgoing edge;
         /// Link sets all three.
         /// </summary>
         internal class PolygonNode : ProjectedVertex
         {
            double mAngle;
            PolygonNode mPrevious, mNext;
            bool mIsConvex;
            Line mEdge = Line.Unset;
            internal double Angle { get { return mAngle; } private set { mAngle = value; } }
            internal PolygonNode Previous { get { return mPrevious; } private set { mPrevious = value; } }
            internal PolygonNode Next { get { return mNext; } private set { mNext = value; } }
            internal bool IsConvex { get { return mIsConvex; } private set { mIsConvex = value; } }
            internal Line Edge { get { return mEdge; } private set { mEdge = value; } }

            internal PolygonNode(ProjectedVertex vertex) : base(vertex.Index, vertex.Position) { }

            /// <summary>
            /// A convex node is an ear when no reflex node lies inside or on the triangle
            /// previous–this–next. Nodes are matched by Index, so bridge copies that share a
            /// neighbour's index are not tested.
            /// </summary>
            internal bool IsEar(List<PolygonNode> reflexNodes)
            {
               Point2d previous = Previous.Position, current = Position, next = Next.Position;
               foreach (PolygonNode node in reflexNodes)
               {
                  int index = node.Index;
                  if (index != Previous.Index && index != Next.Index && isInTriangle(node.Position, previous, current, next))
                     return false;
               }
               return true;
            }
            internal bool ContainsPoint(Point2d point)
            {
               return isInTriangle(point, Previous.Position, Position, Next.Position);
            }
            /// <summary>
            /// Point-in-triangle test using the signs of three edge cross products. A zero product
            /// does not reject the point, so points lying on an edge line count as inside.
            /// </summary>
            private bool isInTriangle(Point2d point, Point2d a, Point2d b, Point2d c)
            {
               double d1 = (a.X - c.X) * (point.Y - c.Y) - (a.Y - c.Y) * (point.X - c.X);
               double d2 = (b.X - a.X) * (point.Y - a.Y) - (b.Y - a.Y) * (point.X - a.X);
               if ((d1 < 0) != (d2 < 0) && d1 != 0 && d2 != 0)
                  return false;
               double d3 = (c.X - b.X) * (point.Y - b.Y) - (c.Y - b.Y) * (point.X - b.X);
               if (d3 == 0)
                  return true;
               return (d3 < 0) == (d1 + d2 <= 0);
            }
            /// <summary>
            /// The angle is measured counter-clockwise about +Z from the incoming to the outgoing
            /// direction, and below π counts as convex. For example, (0,0) to (1,0) to (1,1) turns
            /// through π/2 and is convex, so rings must run counter-clockwise.
            /// </summary>
            internal void Link(PolygonNode previous, PolygonNode next)
            {
               Previous = previous;
               Next = next;
               Point2d p0 = previous.Position, p1 = Position, p2 = next.Position;
               Vector3d v1 = new Vector3d(p1.X - p0.X, p1.Y - p0.Y, 0);
               Vector3d v2 = new Vector3d(p2.X - p1.X, p2.Y - p1.Y, 0);
               Edge = new Line(p1.X, p1.Y, 0, p2.X, p2.Y, 0);
               v1.Unitize();
               v2.Unitize();
               Angle = Vector3d.VectorAngle(v1, v2, Vector3d.ZAxis);
               IsConvex = Angle < Math.PI;
            }
            /// <summary>
            /// Links every node to its list neighbours and wraps the last to the first, so list
            /// order sets the ring's orientation.
            /// </summary>
            internal static void LinkRing(List<PolygonNode> nodes)
            {
               PolygonNode previous = nodes.Last();
               PolygonNode current = nodes[0];
               for (int i = 1; i < nodes.Count; i++)
               {
                  PolygonNode next = nodes[i];
                  current.Link(previous, next);
                  previous = current;
                  current = next;
               }
               current.Link(previous, nodes[0]);
            }
         }

         /// <summary>
         /// Hole ring that starts at its largest-X vertex, with that X stored as MaxX for ordering.
         /// </summary>
         internal class HoleContour
         {
            double mMaxX;
            List<PolygonNode> mNodes = new List<PolygonNode>();
            internal double MaxX { get { return mMaxX; } private set { mMaxX = value; } }
            internal List<PolygonNode> Nodes { get { return mNodes; } private set { mNodes = value; } }

            internal HoleContour(List<ProjectedVertex> vertices, double maxX)
            {
               Nodes.AddRange(vertices.Select(x => new PolygonNode(x)));
               PolygonNode.LinkRing(Nodes);
               MaxX = maxX;
            }

            /// <summary>
            /// Casts a ray in +X from the hole's first vertex. Among outer edges with an end to the
            /// right of origin plus tolerance, and whose From Y is at or below the origin's Y and
            /// To Y at or above it, the nearest intersection gives the visible node.
            /// </summary>
            internal List<PolygonNode> MergeInto(List<PolygonNode> outer, double length, double tolerance)
            {
               PolygonNode start = Nodes[0];
               Point2d origin = start.Position;
               double xLimit = origin.X + tolerance;
               double y = origin.Y;
               Line ray = new Line(new Point3d(origin.X, origin.Y, 0), length * Vector3d.XAxis);
               double minParameter = double.MaxValue;
               PolygonNode visible = null;
               for (int i = 0; i < outer.Count; i++)
               {
                  PolygonNode node = outer[i];
                  Line edge = node.Edge;
                  if (edge.FromX >= xLimit || edge.ToX >= xLimit)
                  {
                     if (edge.FromY <= y && edge.ToY >= y && Intersection.LineLine(ray, edge, out double parameter, out double edgeParameter, tolerance, true) && parameter < minParameter)
                     {
                        visible = node;
                        minParameter = parameter;
                     }
                  }
               }
               Point3d hit = ray.PointAt(minParameter);
               Point3d visibleStart = visible.ToPoint3d();
               Point3d visibleEnd = visible.Next.ToPoint3d();
               // If the hit is not at the edge start, the edge end is used when the hit is near
               // it. Otherwise the code searches reflex outer nodes right of xLimit inside the
               // triangle visible–start–hit, and picks the one with the smallest angle measured
               // from its direction to +X.
               if (hit.DistanceTo(visibleStart) > tolerance)
               {
                  if (hit.DistanceTo(visibleEnd) < tolerance)
                     visible = visible.Next;
                  else
                  {
                     double minAngle = double.MaxValue;
                     PolygonNode triangle = new PolygonNode(start);
                     PolygonNode hitNode = new PolygonNode(new ProjectedVertex(-1, new Point2d(hit.X, hit.Y)));
                     triangle.Link(visible, hitNode);
                     foreach (PolygonNode candidate in outer.Where(x => !x.IsConvex && x.Position.X > xLimit))
                     {
                        Point2d position = candidate.Position;
                        if (triangle.ContainsPoint(position))
                        {
                           Vector3d direction = new Vector3d(position.X - origin.X, position.Y - origin.Y, 0);
                           direction.Unitize();
                           double angle = Vector3d.VectorAngle(direction, Vector3d.XAxis, Plane.WorldXY);
                           if (angle < minAngle)
                           {
                              minAngle = angle;
                              visible = candidate;
                           }
                        }
                     }
                  }
               }
               // Splices the hole in: outer nodes up to visible (matched by Index), then all hole
               // nodes, then copies of start and visible, then the rest of outer. For example,
               // outer o0..o3 with visible o1 and hole h0..h2 gives o0,o1,h0,h1,h2,h0',o1',o2,o3.
               List<PolygonNode> merged = new List<PolygonNode>();
               int index = 0;
               for (; index < outer.Count; index++)
               {
                  PolygonNode node = outer[index];
                  merged.Add(node);
                  if (node.Index == visible.Index)
                  {
                     // This closes the bridge from visible into the hole's start, and the start
                     // back to visible.
                     node.Link(node.Previous, start);
                     start.Link(node, start.Next);
                     break;
                  }
               }
               foreach (PolygonNode node in Nodes)
                  merged.Add(node);
               PolygonNode holeLast = Nodes.Last();
               // following is the outer node after visible, wrapping to the first node when
               // visible is last.
               PolygonNode following = outer[index + 1 < outer.Count ? index + 1 : 0];
               PolygonNode startCopy = new PolygonNode(start);
               PolygonNode bridgeCopy = new PolygonNode(outer[index]);
               merged.Add(startCopy);
               merged.Add(bridgeCopy);
               holeLast.Link(holeLast.Previous, startCopy);
               startCopy.Link(holeLast, bridgeCopy);
               bridgeCopy.Link(startCopy, following);
               following.Link(bridgeCopy, following.Next);
               for (index++; index < outer.Count; index++)
                  merged.Add(outer[index]);
               return merged;
            }
         }
      }
    }
}
