// Stand-in for Rhino's document objects, tables and views: Rhino is a CAD host that is not
// available here. Objects are kept in memory with their attributes and selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    /// <summary>What an object carries besides its geometry: its user strings.</summary>
    public class ObjectAttributes : Rhino.Runtime.UserStrings { }

    public class RhinoObject
    {
        internal RhinoObject(Guid id, Mesh geometry, ObjectAttributes attributes) { Id = id; Geometry = geometry; Attributes = attributes; }
        public Guid Id { get; }
        public Mesh Geometry { get; }
        public ObjectAttributes Attributes { get; }
        internal bool Selected;
    }

    public class RhinoObjectEventArgs : EventArgs
    {
        internal RhinoObjectEventArgs(RhinoObject obj) { TheObject = obj; }
        public RhinoObject TheObject { get; }
        public Guid ObjectId { get { return TheObject.Id; } }
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly RhinoDoc mDoc;
        readonly List<RhinoObject> mObjects = new List<RhinoObject>();
        internal ObjectTable(RhinoDoc doc) { mDoc = doc; }
        public int Count { get { return mObjects.Count; } }
        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes)
        {
            RhinoObject obj = new RhinoObject(Guid.NewGuid(), mesh, attributes ?? new ObjectAttributes());
            mObjects.Add(obj);
            return obj.Id;
        }
        public RhinoObject FindId(Guid id) { return mObjects.FirstOrDefault(x => x.Id == id); }
        /// <summary>Deletes the object; those watching the document hear of it first.</summary>
        public bool Delete(Guid objectId, bool quiet)
        {
            RhinoObject obj = FindId(objectId);
            if (obj == null)
                return false;
            RhinoDoc.OnDeleteRhinoObject(mDoc, obj);
            return mObjects.Remove(obj);
        }
        public bool Select(Guid objectId)
        {
            RhinoObject obj = FindId(objectId);
            if (obj != null)
                obj.Selected = true;
            return obj != null;
        }
        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) { return mObjects.Where(x => x.Selected).ToList(); }
        public IEnumerator<RhinoObject> GetEnumerator() { return mObjects.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ViewTable
    {
        /// <summary>Nothing is shown here, so there is nothing to draw again.</summary>
        public void Redraw() { }
    }
}

namespace Rhino.Display
{
    public class RhinoView { }
}
