// Stand-in for Karamba3D, which is not available here: own code written from its callers.
// Loads: forces in kN, line loads in kN/m, area loads in kN/m², each in a named load case.
using System;
using System.Collections.Generic;
using Karamba.Geometry;

namespace Karamba.Loads
{
    public enum LoadOrientation { local, global, proj }

    public abstract class Load
    {
        protected Load(string lcName) { LcName = lcName; }
        /// <summary>Name of the load case.</summary>
        public string LcName { get; }
    }

    /// <summary>Self weight of the whole model: force is the acceleration as a multiple of g per axis.</summary>
    public class GravityLoad : Load
    {
        public GravityLoad(Vector3 force, string lcName) : base(lcName) { this.force = force; }
        public Vector3 force;
    }

    /// <summary>A force and a moment at a node, given by index into the assembly's point list.</summary>
    public class PointLoad : Load
    {
        public PointLoad(int node_ind, Vector3 force, Vector3 moment, string lcName, bool local) : base(lcName)
        {
            this.node_ind = node_ind; this.force = force; this.moment = moment; this.local = local;
        }
        public int node_ind;
        public Vector3 force, moment;
        public bool local;
        internal PointLoad atNode(int node)
        {
            PointLoad p = (PointLoad)MemberwiseClone();
            p.node_ind = node;
            return p;
        }
    }

    /// <summary>A load on the elements whose id is ElemId.</summary>
    public abstract class ElementLoad : Load
    {
        protected ElementLoad(string elemId, LoadOrientation orientation, string lcName) : base(lcName)
        {
            ElemId = elemId; LoadOrientation = orientation;
        }
        public string ElemId { get; }
        public LoadOrientation LoadOrientation { get; }
    }

    /// <summary>A constant line load over the whole element (kN/m).</summary>
    public class UniformlyDistLoad_OLD : ElementLoad
    {
        public UniformlyDistLoad_OLD(string elemId, Vector3 load, LoadOrientation orientation, string lcName)
            : base(elemId, orientation, lcName) { Load = load; }
        public Vector3 Load { get; }
    }

    /// <summary>An initial strain (axial, shear) and curvature of an element.</summary>
    public class StrainLoad : ElementLoad
    {
        public StrainLoad(string elemId, Vector3 strain, Vector3 curvature, string lcName)
            : base(elemId, LoadOrientation.local, lcName) { this.strain = strain; this.curvature = curvature; }
        public Vector3 strain, curvature;
    }

    /// <summary>
    /// An area load over a mesh, spread to the mesh vertices. flags[0]: loads holds one vector per
    /// face (otherwise loads[0] acts on every face); flags[1]: the vectors are per unit area
    /// (otherwise each is a total force spread over the faces by area). Local loads are in the
    /// face's frame: x along its first edge, z its normal; projected loads act on the area seen
    /// along the load direction.
    /// </summary>
    public class MeshUnitLoad
    {
        public MeshUnitLoad(IMesh mesh, LoadOrientation orientation, List<Vector3> loads, List<bool> flags)
        {
            this.mesh = mesh; this.orientation = orientation; this.loads = loads; this.flags = flags;
        }
        public IMesh mesh;
        public LoadOrientation orientation;
        public List<Vector3> loads;
        public List<bool> flags;
        /// <summary>One force per mesh vertex, set by calculateMeshVertexLoads.</summary>
        public List<Vector3> VertexLoads { get; private set; }

        public void calculateMeshVertexLoads()
        {
            bool perFace = flags.Count > 0 && flags[0], perArea = flags.Count < 2 || flags[1];
            var result = new List<Vector3>();
            foreach (Point3 p in mesh.Vertices)
                result.Add(new Vector3(0, 0, 0));
            double total = 0;
            foreach (Face3 f in mesh.Faces)
                total += Vector3.Cross(mesh.Vertices[f.B] - mesh.Vertices[f.A], mesh.Vertices[f.C] - mesh.Vertices[f.A]).Length / 2;
            for (int i = 0; i < mesh.Faces.Count; i++)
            {
                Face3 f = mesh.Faces[i];
                Point3 a = mesh.Vertices[f.A];
                Vector3 e1 = mesh.Vertices[f.B] - a, n = Vector3.Cross(e1, mesh.Vertices[f.C] - a);
                double area = n.Length / 2;
                n = n.Unit();
                Vector3 v = loads[perFace ? i : 0];
                if (orientation == LoadOrientation.local)
                {
                    Vector3 x = e1.Unit(), y = Vector3.Cross(n, x);
                    v = x * v.X + y * v.Y + n * v.Z;
                }
                else if (orientation == LoadOrientation.proj)
                    v = v * Math.Abs(Vector3.Dot(n, v.Unit()));
                Vector3 share = v * (perArea ? area / 3 : (total > 0 ? area / total / 3 : 0));
                result[f.A] += share; result[f.B] += share; result[f.C] += share;
            }
            VertexLoads = result;
        }
    }

    /// <summary>
    /// Where a mesh unit load acts in a model: only at nodes near one of points, and only at nodes
    /// of the shells whose ids are listed; an empty list sets no limit.
    /// </summary>
    public class ModelUnitLoads
    {
        public ModelUnitLoads(List<Point3> points, List<string> elemIds, MeshUnitLoad unitLoad)
        {
            this.points = points; this.elemIds = elemIds; this.unitLoad = unitLoad;
        }
        public List<Point3> points;
        public List<string> elemIds;
        public MeshUnitLoad unitLoad;
    }

    /// <summary>
    /// An area load in a load case. loads is the nominal load; the node forces a model gets are
    /// the vertex loads of the unit load set with SetModelUnitLoads.
    /// </summary>
    public class MeshLoad : Load
    {
        public MeshLoad(List<Vector3> loads, string lcName) : base(lcName) { this.loads = loads; }
        public List<Vector3> loads;
        public ModelUnitLoads unitLoads { get; private set; }
        public void SetModelUnitLoads(ModelUnitLoads unitLoads) { this.unitLoads = unitLoads; }
    }
}

namespace Karamba.Loads.Beam
{
    public abstract class DistributedLoad : ElementLoad
    {
        protected DistributedLoad(string elemId, LoadOrientation orientation, string lcName) : base(elemId, orientation, lcName) { }
    }

    /// <summary>
    /// A line load along an element: at each position (0 start, 1 end) the load is
    /// Direction·value (kN/m), linear in between.
    /// </summary>
    public class DistributedForce : DistributedLoad
    {
        public DistributedForce(string elemId, LoadOrientation orientation, Vector3 direction, List<double> positions, List<double> values, string lcName)
            : base(elemId, orientation, lcName)
        {
            Direction = direction; Positions = positions; Values = values;
        }
        public Vector3 Direction { get; }
        public List<double> Positions { get; }
        public List<double> Values { get; }
    }
}
