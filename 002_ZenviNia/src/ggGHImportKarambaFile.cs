/*
 * Grasshopper component for reading an ISM model from a file path and returning it as
 * Karamba-ready lists. The lists are points, elements, supports, loads, sections, materials and
 * joints. It registers one item input and seven list outputs. It uses the same Karamba subcategory
 * as the export component and keeps its viewport preview off.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using ZenviNia.Ifc;
using ZenviNia.GH;
using ZenviNia.Structure;
using System.Windows.Forms;

namespace ZenviNia
{
    public partial class ggGHImportKarambaFile : GH_Component
    {
        public ggGHImportKarambaFile() : base("ggISMToKaramba", "ggISMToKaramba",
              "Import ISM model into Karamba from file", ggGH.mGHCat, ggKarambaDetect.subcategoryImport)
        {
            Hidden = true;
        }
        public override GH_Exposure Exposure
        {
            get
            {
                // Secondary exposure puts it in the second group of the subcategory's toolbar
                // panel, after the primary export component.
                return GH_Exposure.secondary;
            }
        }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // Item access with no default value, so the component gets no path until this input is
            // supplied.
            pManager.AddTextParameter("FilePath", "P", "FilePath", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Points", GH_ParamAccess.list);
            pManager.AddGenericParameter("Elements", "E", "Elements", GH_ParamAccess.list);
            pManager.AddGenericParameter("Supports", "S", "Supports", GH_ParamAccess.list);
            pManager.AddGenericParameter("Loads", "L", "Loads", GH_ParamAccess.list);
            pManager.AddGenericParameter("Sections", "S", "Sections", GH_ParamAccess.list);
            pManager.AddGenericParameter("Materials", "M", "Materials", GH_ParamAccess.list);
            pManager.AddGenericParameter("Joints", "J", "Joints", GH_ParamAccess.list);
        }
        public override Guid ComponentGuid { get { return new Guid("{3973B1DD-05F7-4EE7-A481-FF6E181B9A4B}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.SSIAnt; } }
    }
}
