// Stand-in for Karamba3D, which is not available here: own code written from its callers.
// The FE back end as far as the callers reach it: the triangles of each shell over the model's nodes.
using System.Collections.Generic;
using System.Linq;

namespace feb
{
    public class Node
    {
        internal Node(int ind, Karamba.Geometry.Point3 pos) { mInd = ind; mPos = pos; }
        readonly int mInd;
        readonly Karamba.Geometry.Point3 mPos;
        /// <summary>Index of the model node.</summary>
        public int ind() => mInd;
        public double x() => mPos.X;
        public double y() => mPos.Y;
        public double z() => mPos.Z;
    }

    public class TriMembrane3D
    {
        internal TriMembrane3D(Node a, Node b, Node c) { mNodes = new[] { a, b, c }; }
        readonly Node[] mNodes;
        public Node node(int i) => mNodes[i];
    }

    public class ShellMesh
    {
        internal ShellMesh(List<TriMembrane3D> elems) { mElems = elems; }
        readonly List<TriMembrane3D> mElems;
        public int numberOfElems() => mElems.Count;
        public TriMembrane3D elem(int i) => mElems[i];
    }

    public class Model
    {
        /// <param name="triangles">Per shell fe_id, its triangles as three model node indices.</param>
        internal Model(List<Karamba.Nodes.Node> nodes, Dictionary<int, List<int[]>> triangles)
        {
            List<Node> feNodes = nodes.Select(n => new Node(n.ind, n.pos)).ToList();
            foreach (var kv in triangles)
                mShells[kv.Key] = new ShellMesh(kv.Value.Select(t => new TriMembrane3D(feNodes[t[0]], feNodes[t[1]], feNodes[t[2]])).ToList());
        }
        readonly Dictionary<int, ShellMesh> mShells = new Dictionary<int, ShellMesh>();
        /// <summary>The triangles of the shell with this fe_id.</summary>
        public ShellMesh triMesh(int fe_id) => mShells[fe_id];
    }
}
