using System;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Licensing;
using ZenviNia.Forms;

namespace ZenviNia
{
    /// <summary>
    /// The plug-in's working half: settings, EULA, licence, the current model and the document
    /// event watcher. The plug-in makes one when it loads; commands reach it through Instance.
    /// </summary>
    internal class GGRhinoUtil
    {
        internal static GGRhinoUtil Instance { get; private set; }
        internal ggPluginAssembly mPlugIn;
        internal bool mEventWatcher = false;
        internal GGRhinoUtil(ggPluginAssembly plugIn)
        {
            mPlugIn = plugIn;
            Instance = this;
        }
        /// <summary>
        /// Reads the settings, asks once for the EULA (only a user can accept it, so a headless
        /// Rhino without an earlier answer fails the load), asks the licence status and turns the
        /// event watcher on. An unlicensed plug-in still loads.
        /// </summary>
        internal LoadReturnCode init(ref string errorMessage)
        {
            INIReader settings = INIReader.Instance();
            settings.read();
            if (settings.asString("EulaAccepted", "") != "true")
            {
                bool accepted = !RhinoApp.IsRunningHeadless && new EulaForm().ShowModal();
                if (!accepted)
                {
                    errorMessage = ggPluginAssembly.mName + " not loaded: the EULA was not accepted";
                    return LoadReturnCode.ErrorShowDialog;
                }
                settings.setString("EulaAccepted", "true");
                settings.save();
            }
            string message = "";
            if (LicenseManager.checkStatus(ref message) != LicenseStatus.Licensed)
                RhinoApp.WriteLine(ggPluginAssembly.mName + " is not licensed: " + message + ". Run " + ggPluginAssembly.mLicRequest + " to request a licence.");
            docChanges(true);
            return LoadReturnCode.Success;
        }
        internal void unload()
        {
            docChanges(false);
        }
        internal Result requestLicense()
        {
            string message = "";
            if (LicenseManager.requestLicense(ref message) == LicenseStatus.Licensed)
                return Result.Success;
            RhinoApp.WriteLine("Licence request failed: " + message);
            return Result.Failure;
        }
        internal int updateLicense()
        {
            string message = "";
            if (LicenseManager.updateLicense(ref message) == LicenseStatus.Licensed)
                return (int)Result.Success;
            RhinoApp.WriteLine("Licence update failed: " + message);
            return (int)Result.Failure;
        }
        internal void SaveAppSettings()
        {
            INIReader settings = INIReader.Instance();
            settings.save();
            RhinoApp.WriteLine("Settings saved to " + settings.mPath);
        }
        internal bool openModel(RhinoDoc doc, string filename, bool clipboard, bool interactive)
        {
            RhinoApp.WriteLine("No " + ggPluginAssembly.mStrModelType + " model loaded");
            return false;
        }
        internal int extractNodes(RhinoDoc doc)
        {
            RhinoApp.WriteLine("No model loaded");
            return (int)Result.Failure;
        }
        internal int getSummary()
        {
            RhinoApp.WriteLine("Nothing selected");
            return (int)Result.Nothing;
        }
        internal bool ConvertToIFC()
        {
            RhinoApp.WriteLine("No " + ggPluginAssembly.mStrModelType + " model loaded");
            return false;
        }
        internal bool convertFromIFC()
        {
            RhinoApp.WriteLine("No IFC model loaded");
            return false;
        }
        internal void disableEventWatcher()
        {
            docChanges(false);
            RhinoApp.WriteLine(ggPluginAssembly.mName + " event watcher disabled");
        }
        internal void docChanges(bool enable)
        {
            mEventWatcher = enable;
        }
        internal string AddFileType(ref string description)
        {
            description = ggPluginAssembly.fileDesc;
            return ggPluginAssembly.mExt;
        }
        /// <summary>
        /// The current model as text for the document; empty while there is none.
        /// </summary>
        internal string writeDoc()
        {
            return "";
        }
        internal void ReadDocument(string model)
        {
            RhinoApp.WriteLine("No model read from the document");
        }
        /// <summary>
        /// The object other plug-ins and scripts reach: this helper.
        /// </summary>
        internal static object GetPlugInObjectInterface(ref Guid id)
        {
            return Instance;
        }
    }
}
