// Stand-in for Rhino's document objects, tables and views: Rhino is a CAD host that is not
// available here.
using System;

namespace Rhino.DocObjects
{
    public class RhinoObject
    {
        public Guid Id { get; internal set; }
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable { }
}

namespace Rhino.Display
{
    public class RhinoView
    {
        public void Redraw() { }
    }
}
