/*
 * Grasshopper component that takes a Karamba model and offers export of it to an ISM model or an
 * IFC file, reporting through a Log text output. It registers four inputs and one output. It also
 * adds two context-menu entries, each of which forwards to an ExportToIFC overload with the IFC
 * release to write. mKarambaModel holds a model as generic geometric goo.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZenviNia.Ifc;
using System.Windows.Forms;
using ZenviNia.GH;
using ZenviNia.Structure;

namespace ZenviNia
{
    /// <summary>
    /// Karamba GH component to export Karamba 
    /// </summary>
    public partial class ggGHExportKaramba : ggGHSolveBase
    {
        public ggGHExportKaramba() : base( "ggKarambaToISM", "ggKarambaISM",
              "Export Karamba model to ISM",
               ggGH.mGHCat, ggKarambaDetect.subcategory)
       {
        // Hidden turns off the viewport preview only; Exposure still places the component in the
        // primary toolbar group.
        Hidden = true;
       }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Enabled defaults to false and Independent to true, so an unwired component starts
            // switched off; FilePath defaults to an empty string.
            pManager.AddBooleanParameter("Enabled", "E", "Enabled", GH_ParamAccess.item, false);
            pManager.AddGenericParameter("Model", "M", "Karamaba Model", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Independent", "I", "Model independent from other ZenviNia components", GH_ParamAccess.item, true);
            pManager.AddTextParameter("FilePath", "P", "Path to save file", GH_ParamAccess.item, "");
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Log", "L", "Log", GH_ParamAccess.item);
        }
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Export to IFC4", ExportToIFC4);
            Menu_AppendItem(menu, "Export to IFC2x3", ExportToIFC);
        }
        /// <summary>
        /// The two menu handlers differ only in the release they pass: IFC4 here, IFC2x3 on the
        /// next line.
        /// </summary>
        private void ExportToIFC4(Object sender, EventArgs e) { ExportToIFC(ReleaseVersion.IFC4); }
        private void ExportToIFC(Object sender, EventArgs e) { ExportToIFC(ReleaseVersion.IFC2x3); }
        public override Guid ComponentGuid { get { return new Guid( "{96CA6D61-1D78-42A4-B08E-E1787D029B25}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.SSIAnt; } }

        /// <summary>
        /// Starts null; typed as generic geometric goo, so no Karamba type is needed to declare it.
        /// </summary>
        internal IGH_GeometricGoo mKarambaModel = null;
    }
}
