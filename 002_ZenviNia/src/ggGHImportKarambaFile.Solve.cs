/*
 * Karamba import component. After checking that a supported Karamba is loaded, it reads the ISM
 * repository named on input 0 into a ggKarambaModel. It then sends the model's seven lists to
 * outputs 0 to 6, in the order points, elements, supports, loads, sections, materials, joints.
 */
using System;
using Grasshopper.Kernel;
using ZenviNia.Structure;

namespace ZenviNia
{
    public partial class ggGHImportKarambaFile
    {
        /// <summary>
        /// Reads the ISM repository at FilePath as Karamba points, elements, supports, loads,
        /// sections, materials and joints.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string log = "";
            if (ggKarambaDetect.CheckKaramba(ref log) == KarambaReference.None)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, log);
                return;
            }
            string filePath = "";
            // An unconnected input and an empty string both stop here with the same error.
            if (!DA.GetData(0, ref filePath) || string.IsNullOrEmpty(filePath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No file path");
                return;
            }
            ggKarambaModel model;
            try
            {
                model = ggKaramba.importKaramba(filePath);
            }
            catch (Exception e)
            {
                // A read failure becomes an error message naming the path, and no output is set.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot read " + filePath + ": " + e.Message);
                return;
            }
            DA.SetDataList(0, model.mPoints);
            DA.SetDataList(1, model.mElements);
            DA.SetDataList(2, model.mSupports);
            DA.SetDataList(3, model.mLoads);
            DA.SetDataList(4, model.mSections);
            DA.SetDataList(5, model.mMaterials);
            DA.SetDataList(6, model.mJoints);
        }
    }
}
