using System;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Licensing;
using ZenviNia.Forms;
using ZenviNia.Ifc;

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
        /// <summary>
        /// The current model; null while none is loaded.
        /// </summary>
        internal DatabaseIfc mDatabase = null;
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
        /// <summary>
        /// Asks for an ISM repository and for the IFC file to write, and converts the one into the
        /// other.
        /// </summary>
        internal bool ConvertToIFC()
        {
            bool interactive = !RhinoApp.InScriptedCommand;
            string ismFile = askFileName(false, ggPluginAssembly.mStrModelType + " repository to convert", ggPluginAssembly.dlgFileDesc, interactive);
            if (string.IsNullOrEmpty(ismFile))
                return false;
            string ifcFile = askFileName(true, "IFC file to write", mIfcFilter, interactive);
            if (string.IsNullOrEmpty(ifcFile))
                return false;
            try
            {
                IfcProject project = IfcProject.LoadFromIsmRepository(ismFile);
                project.Database.WriteFile(ifcFile);
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine("Cannot convert " + ismFile + ": " + e.Message);
                return false;
            }
            RhinoApp.WriteLine("Wrote " + ifcFile);
            return true;
        }
        internal static string mIfcFilter = "IFC (*.ifc)|*.ifc";
        /// <summary>
        /// A file name: a Windows Forms dialog when interactive, a prompt on the command line when
        /// scripted. Empty, with a message, when cancelled.
        /// </summary>
        internal static string askFileName(bool save, string prompt, string filter, bool interactive)
        {
            string fileName = "";
            if (interactive)
            {
                System.Windows.Forms.FileDialog dialog = save ? (System.Windows.Forms.FileDialog)new System.Windows.Forms.SaveFileDialog() : new System.Windows.Forms.OpenFileDialog();
                dialog.Title = prompt;
                dialog.Filter = filter;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    fileName = dialog.FileName;
            }
            else
                Rhino.Input.RhinoGet.GetString(prompt, false, ref fileName);
            if (string.IsNullOrEmpty(fileName))
                RhinoApp.WriteLine(prompt + ": cancelled");
            return fileName;
        }
        /// <summary>
        /// Asks for an IFC file and writes it as an ISM repository: to the file that the prompt
        /// names when scripted, through the export's own save dialog when interactive.
        /// </summary>
        internal bool convertFromIFC()
        {
            bool interactive = !RhinoApp.InScriptedCommand;
            string ifcFile = askFileName(false, "IFC file to convert", mIfcFilter, interactive);
            if (string.IsNullOrEmpty(ifcFile))
                return false;
            try
            {
                IfcProject project = DatabaseIfc.ReadFile(ifcFile).Project;
                if (project == null)
                {
                    RhinoApp.WriteLine(ifcFile + " holds no IFC project");
                    return false;
                }
                string ismFile = interactive ? "" : askFileName(true, ggPluginAssembly.mStrModelType + " repository to write", ggPluginAssembly.dlgFileDesc, false);
                if (!interactive && string.IsNullOrEmpty(ismFile))
                    return false;
                if (!project.ExportToIsmRepository(ismFile))
                {
                    RhinoApp.WriteLine("Nothing written from " + ifcFile);
                    return false;
                }
                RhinoApp.WriteLine("Wrote " + (interactive ? "the " + ggPluginAssembly.mStrModelType + " repository" : ismFile));
                return true;
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine("Cannot convert " + ifcFile + ": " + e.Message);
                return false;
            }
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
        /// The current model as STEP text for the document; empty while there is none.
        /// </summary>
        internal string writeDoc()
        {
            return mDatabase == null ? "" : mDatabase.ToSTEP(ggPluginAssembly.mName);
        }
        /// <summary>
        /// The model stored in the document, as STEP text, becomes the current model.
        /// </summary>
        internal void ReadDocument(string model)
        {
            mDatabase = DatabaseIfc.ParseString(model);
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
