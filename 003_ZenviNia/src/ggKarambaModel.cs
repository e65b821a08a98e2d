using System.Collections.Generic;
using Rhino.Geometry;
using Karamba.GHopper.CrossSections;
using Karamba.GHopper.Elements;
using Karamba.GHopper.Joints;
using Karamba.GHopper.Loads;
using Karamba.GHopper.Materials;
using Karamba.GHopper.Supports;

namespace ZenviNia.Structure
{
    /// <summary>
    /// The parts of a Karamba model read from IFC, as Grasshopper data: nodes, elements, supports,
    /// loads, cross sections, materials and joints.
    /// </summary>
    public class ggKarambaModel
    {
        internal List<Point3d> mPoints = new List<Point3d>();
        internal List<GH_Element> mElements = new List<GH_Element>();
        internal List<GH_Support> mSupports = new List<GH_Support>();
        internal List<GH_Load> mLoads = new List<GH_Load>();
        internal List<GH_CrossSection> mSections = new List<GH_CrossSection>();
        internal List<GH_FemMaterial> mMaterials = new List<GH_FemMaterial>();
        internal List<GH_Joint> mJoints = new List<GH_Joint>();
    }
}
