// Stand-in for Rhino's geometry types: Rhino is a CAD host that is not available here.
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public class Mesh : Rhino.Runtime.UserStrings
    {
        public MeshVertexList Vertices { get; } = new MeshVertexList();
        public MeshFaceList Faces { get; } = new MeshFaceList();
        /// <summary>Adds other's vertices and faces, renumbering its faces after this mesh's vertices.</summary>
        public void Append(Mesh other)
        {
            int n = Vertices.Count;
            Vertices.AddRange(other.Vertices);
            foreach (MeshFace f in other.Faces)
                Faces.AddFace(f.A + n, f.B + n, f.C + n, f.D + n);
        }
        public bool Transform(Transform xform)
        {
            for (int i = 0; i < Vertices.Count; i++)
                Vertices[i] = xform.Apply(Vertices[i]);
            return true;
        }
    }

    public class MeshVertexList : List<Point3d>
    {
        /// <summary>Returns the new vertex's index.</summary>
        public int Add(double x, double y, double z)
        {
            Add(new Point3d(x, y, z));
            return Count - 1;
        }
    }

    /// <summary>Vertex indices; a triangle has D equal to C.</summary>
    public struct MeshFace
    {
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public int A { get; }
        public int B { get; }
        public int C { get; }
        public int D { get; }
    }

    public class MeshFaceList : List<MeshFace>
    {
        /// <summary>Returns the new face's index.</summary>
        public int AddFace(int a, int b, int c) => AddFace(a, b, c, c);
        public int AddFace(int a, int b, int c, int d)
        {
            Add(new MeshFace(a, b, c, d));
            return Count - 1;
        }
    }

    /// <summary>Meshing settings; the stand-in has none.</summary>
    public class MeshingParameters
    {
        public static MeshingParameters Default => new MeshingParameters();
    }
}

namespace Rhino.Runtime
{
    /// <summary>Text values by key that an object carries.</summary>
    public abstract class UserStrings
    {
        readonly Dictionary<string, string> mUserStrings = new Dictionary<string, string>();
        public bool SetUserString(string key, string value)
        {
            mUserStrings[key] = value;
            return true;
        }
        public string GetUserString(string key)
        {
            string value;
            return mUserStrings.TryGetValue(key, out value) ? value : null;
        }
    }
}
