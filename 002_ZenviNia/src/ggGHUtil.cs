using System.Linq;
using ZenviNia.Ifc;

namespace ZenviNia
{
    /// <summary>
    /// The add-on's way to ISM repositories, and to the plug-in's current model.
    /// </summary>
    internal static class ggGHUtil
    {
        /// <summary>
        /// The structural analysis model of the ISM repository at the path, read into IFC; null when
        /// it has none.
        /// </summary>
        internal static IfcStructuralAnalysisModel FileToIFC(string filePath)
        {
            return IfcProject.LoadFromIsmRepository(filePath).Database.OfType<IfcStructuralAnalysisModel>().FirstOrDefault();
        }
        /// <summary>
        /// Writes the IFC project to the ISM repository at the path. Unless independent, the
        /// plug-in also takes the model as its current one.
        /// </summary>
        internal static bool BakeFromIFC(DatabaseIfc ifc, bool independent, string filePath, IfcStructuralAnalysisModel.ConvertFromIfcOptions options, ref string log)
        {
            if (!ifc.Project.ExportToIsmRepository(filePath))
            {
                log = "Nothing written to " + filePath;
                return false;
            }
            if (!independent && GGRhinoUtil.Instance != null)
                GGRhinoUtil.Instance.mDatabase = ifc;
            log = "Wrote " + filePath;
            return true;
        }
    }
}
