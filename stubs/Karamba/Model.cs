// Stand-in for Karamba3D, which is not available here: own code written from its callers.
// Nodes, supports and the model with its assembly from builder elements, sections, materials,
// joints, supports and loads (the job of Karamba's Assemble component).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Karamba.CrossSections;
using Karamba.Elements;
using Karamba.Geometry;
using Karamba.GHopper.Models;
using Karamba.Joints;
using Karamba.Loads;
using Karamba.Materials;
using Karamba.Nodes;
using Karamba.Supports;
using Point3d = Rhino.Geometry.Point3d;

namespace Karamba.Nodes
{
    public class Node
    {
        public Node(int ind, Point3 pos) { this.ind = ind; this.pos = pos; }
        /// <summary>Index in the model's node list.</summary>
        public int ind;
        /// <summary>Position (m).</summary>
        public Point3 pos;
    }
}

namespace Karamba.Supports
{
    /// <summary>
    /// A support at a node, given by index into the assembly's point list. Condition holds six
    /// flags (Tx, Ty, Tz, Rx, Ry, Rz; true fixed) in the support plane; _displacement the six
    /// prescribed displacements (m, rad), zero unless set.
    /// </summary>
    public class Support
    {
        public Support(int node_ind, List<bool> conditions, Plane3 plane)
        {
            this.node_ind = node_ind; Condition = conditions; mPlane = plane;
        }
        public int node_ind;
        public List<bool> Condition { get; }
        public double[] _displacement = new double[6];
        readonly Plane3 mPlane;
        public Plane3 plane() => mPlane;
        internal Support atNode(int node)
        {
            Support s = (Support)MemberwiseClone();
            s.node_ind = node;
            return s;
        }
    }
}

namespace Karamba.Models
{
    public class Model
    {
        public List<Node> nodes { get; } = new List<Node>();
        public List<ModelElement> elems { get; } = new List<ModelElement>();
        public List<FemMaterial> materials { get; } = new List<FemMaterial>();
        public List<CroSec> crosecs { get; } = new List<CroSec>();
        public List<Support> supports { get; } = new List<Support>();
        /// <summary>Point loads at model nodes, including the node forces of mesh loads.</summary>
        public List<PointLoad> ploads { get; } = new List<PointLoad>();
        /// <summary>Gravity per load case; several gravity loads in one case are added up.</summary>
        public Dictionary<string, GravityLoad> gravities { get; } = new Dictionary<string, GravityLoad>();
        /// <summary>The FE back end: the shells' triangles over the model's nodes.</summary>
        public feb.Model febmodel { get; private set; }

        /// <summary>
        /// Builds a model. Nodes are the points, with points closer than tolerance merged into the
        /// first; shell mesh vertices become nodes too, merged the same way with existing nodes.
        /// Beams refer to points by index; a beam without bending stiffness becomes a truss, one
        /// with a spring section a spring. Each element gets the first section of its kind (shell
        /// or not) that lists its id, or a default section; a section without material gets the
        /// default steel (the section is changed). Beams and trusses get the first joint listing
        /// their id. Supports and point loads refer to points by index; element loads go to the
        /// beams, trusses and springs with their element id; gravity is kept per load case; mesh
        /// loads become point loads at the nodes at their mesh vertices. Any list may be null.
        /// </summary>
        public static GH_Model Assemble(List<Point3d> points, List<BuilderElement> elements, List<Support> supports, List<Load> loads, List<CroSec> crossSections, List<FemMaterial> materials, List<Joint> joints, double tolerance)
        {
            var model = new Model();
            crossSections = crossSections ?? new List<CroSec>();
            joints = joints ?? new List<Joint>();
            var pointNode = new List<int>();
            foreach (Point3d p in points ?? new List<Point3d>())
                pointNode.Add(model.nodeAt(new Point3(p.X, p.Y, p.Z), tolerance));

            FemMaterial steel = null;
            CroSec beamDefault = null, shellDefault = null;
            var triangles = new Dictionary<int, List<int[]>>();
            foreach (BuilderElement b in elements ?? new List<BuilderElement>())
            {
                int ind = model.elems.Count;
                bool isShell = b is BuilderShell;
                CroSec cs = crossSections.FirstOrDefault(c => c.ElemIds.Contains(b.id) && (c is CroSec_Shell) == isShell);
                if (cs == null && isShell)
                    cs = shellDefault = shellDefault ?? new CroSec_Shell("", "default shell", "", Color.Empty, new List<CroSec_Shell_ElemData> { new CroSec_Shell_ElemData(1, 0, null) });
                else if (cs == null)
                    cs = beamDefault = beamDefault ?? new CroSec_Circle("", "default beam", "", Color.Empty, null, 10, 0.5);
                if (cs.material == null && !(cs is CroSec_Spring))
                {
                    cs.material = steel = steel ?? FemMaterial.DefaultSteel();
                    if (cs is CroSec_Shell sh)
                        foreach (CroSec_Shell_ElemData layer in sh.layers.Where(l => l.material == null))
                            layer.material = steel;
                }
                ModelElement e;
                if (b is BuilderShell shell)
                {
                    var ids = new List<int>();
                    foreach (Point3 v in shell.mesh.Vertices)
                        ids.Add(model.nodeAt(v, tolerance));
                    triangles[ind] = shell.mesh.Faces.Select(f => new[] { ids[f.A], ids[f.B], ids[f.C] }).ToList();
                    e = new ModelShell(b.id, ind, ids.Distinct().ToList(), cs);
                }
                else
                {
                    var beam = (BuilderBeam)b;
                    var ids = beam.node_inds.Select(i => pointNode[i]).ToList();
                    ModelTruss t = null;
                    if (cs is CroSec_Spring)
                        e = new ModelSpring(b.id, ind, ids, cs);
                    else
                        e = t = beam.bending_stiff ? new ModelBeam(b.id, ind, ids, cs) : new ModelTruss(b.id, ind, ids, cs);
                    if (t != null)
                        t.joint = joints.FirstOrDefault(j => j.ElemIds.Contains(b.id));
                }
                model.elems.Add(e);
            }
            model.febmodel = new feb.Model(model.nodes, triangles);

            foreach (CroSec c in crossSections.Concat(new[] { beamDefault, shellDefault }).Where(c => c != null))
            {
                model.crosecs.Add(c);
                if (c.material != null && !model.materials.Contains(c.material))
                    model.materials.Add(c.material);
            }
            foreach (FemMaterial m in materials ?? new List<FemMaterial>())
                if (!model.materials.Contains(m))
                    model.materials.Add(m);

            foreach (Support s in supports ?? new List<Support>())
                model.supports.Add(s.atNode(pointNode[s.node_ind]));

            foreach (Load l in loads ?? new List<Load>())
            {
                if (l is GravityLoad g)
                {
                    GravityLoad old;
                    model.gravities[g.LcName] = model.gravities.TryGetValue(g.LcName, out old) ? new GravityLoad(old.force + g.force, g.LcName) : g;
                }
                else if (l is PointLoad p)
                    model.ploads.Add(p.atNode(pointNode[p.node_ind]));
                else if (l is ElementLoad el)
                {
                    foreach (ModelElement e in model.elems.Where(x => !(x is ModelShell) && x.id == el.ElemId))
                        e.Elem_loads.Add(el);
                }
                else if (l is MeshLoad ml && ml.unitLoads != null)
                    model.addMeshLoad(ml, tolerance);
            }
            return new GH_Model(model);
        }

        /// <summary>Index of the node within tolerance of p; a new node when there is none.</summary>
        int nodeAt(Point3 p, double tolerance)
        {
            foreach (Node n in nodes)
                if (n.pos.DistanceTo(p) <= tolerance)
                    return n.ind;
            nodes.Add(new Node(nodes.Count, p));
            return nodes.Count - 1;
        }

        void addMeshLoad(MeshLoad ml, double tolerance)
        {
            ModelUnitLoads ul = ml.unitLoads;
            MeshUnitLoad unit = ul.unitLoad;
            if (unit.VertexLoads == null)
                unit.calculateMeshVertexLoads();
            var allowed = new HashSet<int>(elems.Where(e => e is ModelShell && ul.elemIds.Contains(e.id)).SelectMany(e => e.node_inds));
            var forces = new Dictionary<int, Vector3>();
            for (int i = 0; i < unit.mesh.Vertices.Count; i++)
            {
                Point3 v = unit.mesh.Vertices[i];
                Node n = nodes.FirstOrDefault(x => x.pos.DistanceTo(v) <= tolerance);
                if (n == null)
                    continue;
                if (ul.points.Count > 0 && !ul.points.Any(q => q.DistanceTo(v) <= tolerance))
                    continue;
                if (ul.elemIds.Count > 0 && !allowed.Contains(n.ind))
                    continue;
                Vector3 f;
                forces[n.ind] = (forces.TryGetValue(n.ind, out f) ? f : new Vector3(0, 0, 0)) + unit.VertexLoads[i];
            }
            foreach (var kv in forces)
                ploads.Add(new PointLoad(kv.Key, kv.Value, new Vector3(0, 0, 0), ml.LcName, false));
        }
    }
}
