/*
 * Karamba export component. Each solve first checks that a supported Karamba is loaded. It then
 * keeps any model arriving on input 1 in mKarambaModel, so the model survives solves where that
 * input is empty or Enabled is off. The write to the ISM repository happens only when Enabled is
 * true, and ExportToIFC writes the same stored model as an IFC file.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using ZenviNia.Ifc;

namespace ZenviNia
{
    public partial class ggGHExportKaramba
    {
        /// <summary>
        /// Keeps the model received; once Enabled, writes it to the ISM repository at FilePath and
        /// gives the log.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string log = "";
            if (ggKarambaDetect.CheckKaramba(ref log) == KarambaReference.None)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, log);
                return;
            }
            IGH_GeometricGoo model = null;
            // The model is stored before the Enabled check, so a model received while disabled is
            // still available to ExportToIFC.
            if (DA.GetData(1, ref model))
                mKarambaModel = model;
            bool enabled = false;
            DA.GetData(0, ref enabled);
            if (!enabled)
                return;
            // Independent stays true when input 2 gives nothing.
            bool independent = true;
            DA.GetData(2, ref independent);
            string filePath = "";
            DA.GetData(3, ref filePath);
            if (mKarambaModel == null || string.IsNullOrEmpty(filePath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, mKarambaModel == null ? "No Karamba model" : "No file path");
                return;
            }
            try
            {
                ggKaramba.exportFromKaramba(mKarambaModel, filePath, independent, null, "", ref log);
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
                return;
            }
            // The log is output only after a write that did not throw.
            DA.SetData(0, log);
        }
        /// <summary>
        /// Writes the last model received as an IFC file of the release, at a path asked for.
        /// </summary>
        private void ExportToIFC(ReleaseVersion release)
        {
            if (mKarambaModel == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No Karamba model received");
                return;
            }
            string fileName = GGRhinoUtil.askFileName(true, "IFC file to write", GGRhinoUtil.mIfcFilter, !RhinoApp.IsRunningHeadless);
            // Only IFC4 sets the flag; any other release leaves it false. An empty or null file
            // name writes nothing.
            if (!string.IsNullOrEmpty(fileName))
                ggKaramba.exportKaramba(mKarambaModel, new ExportOptions() { IFC4 = release == ReleaseVersion.IFC4 }).WriteFile(fileName);
        }
    }
}
