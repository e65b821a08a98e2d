// Stand-in for Karamba3D, which is not available here: own code written from its callers.
// Builder elements (what a model is assembled from), model elements (what an assembled model
// holds) and joints.
using System;
using System.Collections.Generic;
using Karamba.CrossSections;
using Karamba.Geometry;
using Karamba.Joints;
using Karamba.Loads;

namespace Karamba.Elements
{
    public abstract class BuilderElement
    {
        /// <summary>Identifier that sections, joints and element loads refer to.</summary>
        public string id = "";
    }

    /// <summary>A two-node beam between two node indices of the assembly's point list.</summary>
    public class BuilderBeam : BuilderElement
    {
        public BuilderBeam(int node0, int node1) { node_inds = new List<int> { node0, node1 }; }
        public List<int> node_inds;
        /// <summary>False makes a truss: axial stiffness only.</summary>
        public bool bending_stiff = true;
    }

    /// <summary>A shell over a triangle mesh; its vertices become model nodes.</summary>
    public class BuilderShell : BuilderElement
    {
        public BuilderShell(IMesh mesh) { this.mesh = mesh; }
        public IMesh mesh;
    }

    public abstract class ModelElement
    {
        internal ModelElement(string id, int ind, List<int> node_inds, CroSec crosec)
        {
            this.id = id; this.ind = ind; fe_id = ind; this.node_inds = node_inds; this.crosec = crosec;
        }
        public string id;
        /// <summary>Index in the model's element list.</summary>
        public int ind;
        /// <summary>Index of the element in the FE back end (febmodel); equal to ind here.</summary>
        public int fe_id;
        /// <summary>Indices of the element's nodes in the model's node list.</summary>
        public List<int> node_inds;
        public CroSec crosec;
        public bool IsActive = true;
        /// <summary>Offset of the element axis from its nodes, in local and in global coordinates.</summary>
        public Vector3 ecce_loc, ecce_glo;
        public List<ElementLoad> Elem_loads { get; } = new List<ElementLoad>();

        /// <summary>
        /// The point one unit from the element's first node along its local Z axis: the global Z
        /// axis made perpendicular to the element axis, or the global X axis for a vertical element.
        /// </summary>
        public virtual Point3 referencePointOnZAxis(Models.Model model)
        {
            Point3 start = model.nodes[node_inds[0]].pos;
            Vector3 x = (model.nodes[node_inds[node_inds.Count - 1]].pos - start).Unit();
            Vector3 z = Vector3.ZAxis - x * Vector3.Dot(Vector3.ZAxis, x);
            if (z.Length < 1e-8)
                z = Vector3.XAxis - x * Vector3.Dot(Vector3.XAxis, x);
            return start + z.Unit();
        }
    }

    /// <summary>A member with axial stiffness only; a joint can release its ends.</summary>
    public class ModelTruss : ModelElement
    {
        internal ModelTruss(string id, int ind, List<int> node_inds, CroSec crosec) : base(id, ind, node_inds, crosec) { }
        public Joint joint;
    }

    public class ModelBeam : ModelTruss
    {
        internal ModelBeam(string id, int ind, List<int> node_inds, CroSec crosec) : base(id, ind, node_inds, crosec) { }
    }

    /// <summary>A two-node spring; its section is a CroSec_Spring.</summary>
    public class ModelSpring : ModelElement
    {
        internal ModelSpring(string id, int ind, List<int> node_inds, CroSec crosec) : base(id, ind, node_inds, crosec) { }
    }

    /// <summary>A shell; its triangles are febmodel.triMesh(fe_id).</summary>
    public class ModelShell : ModelElement
    {
        internal ModelShell(string id, int ind, List<int> node_inds, CroSec crosec) : base(id, ind, node_inds, crosec) { }

        /// <summary>Local Z of a shell is the normal of its first triangle, taken at that triangle's first node.</summary>
        public override Point3 referencePointOnZAxis(Models.Model model)
        {
            feb.TriMembrane3D t = model.febmodel.triMesh(fe_id).elem(0);
            Point3 a = model.nodes[t.node(0).ind()].pos, b = model.nodes[t.node(1).ind()].pos, c = model.nodes[t.node(2).ind()].pos;
            return a + Vector3.Cross(b - a, c - a).Unit();
        }
    }
}

namespace Karamba.Joints
{
    /// <summary>
    /// End releases of beams. Twelve values, six per end in the order Tx, Ty, Tz, Rx, Ry, Rz:
    /// null is rigid, a number is a spring stiffness, 0 is free.
    /// </summary>
    public class Joint
    {
        public Joint(double?[] c) { this.c = c; }
        readonly double?[] c;
        public string name = "";
        /// <summary>Ids of the elements the joint applies to.</summary>
        public List<string> ElemIds { get; } = new List<string>();
        public void AddElemId(string id) { ElemIds.Add(id); }
        /// <summary>The six values of end i (0 start, 1 end).</summary>
        public List<double?> c_condition(int i) => new List<double?>(new ArraySegment<double?>(c, 6 * i, 6));
    }
}
