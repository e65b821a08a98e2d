using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.PlugIns;
using Licensing;
using ZenviNia.Forms;
using ZenviNia.Ifc;
using ZenviNia.STEP;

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
        /// <summary>
        /// Reads an ISM repository as the current model and draws its products into the document:
        /// the named file, else the path on the clipboard, else one asked for. Change tracking is
        /// paused while drawing.
        /// </summary>
        internal bool openModel(RhinoDoc doc, string filename, bool clipboard, bool interactive)
        {
            string path = filename;
            if (string.IsNullOrEmpty(path))
            {
                if (clipboard)
                    path = System.Windows.Forms.Clipboard.GetText().Trim().Trim('"');
                else
                    path = askFileName(false, ggPluginAssembly.mStrModelType + " repository to import", ggPluginAssembly.dlgFileDesc, interactive);
            }
            if (string.IsNullOrEmpty(path))
            {
                RhinoApp.WriteLine("No " + ggPluginAssembly.mStrModelType + " repository given");
                return false;
            }
            IfcProject project;
            try
            {
                project = IfcProject.LoadFromIsmRepository(path);
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine("Cannot read " + path + ": " + e.Message);
                return false;
            }
            mDatabase = project.Database;
            bool watching = mEventWatcher;
            docChanges(false);
            List<Rhino.Geometry.Mesh> meshes = project.MeshProducts(Rhino.Geometry.Transform.Scale(Rhino.Geometry.Point3d.Origin, mDatabase.ScaleSI), Rhino.Geometry.MeshingParameters.Default);
            foreach (Rhino.Geometry.Mesh mesh in meshes)
            {
                ObjectAttributes attributes = new ObjectAttributes();
                attributes.SetUserString(IfcSpatialElement.mGlobalIdKey, mesh.GetUserString(IfcSpatialElement.mGlobalIdKey));
                doc.Objects.AddMesh(mesh, attributes);
            }
            docChanges(watching);
            doc.Views.Redraw();
            RhinoApp.WriteLine("Read " + path + ": " + meshes.Count + " objects drawn");
            return true;
        }
        /// <summary>
        /// Writes the current model's structural point connections, one line each: name, x, y, z.
        /// </summary>
        internal int extractNodes(RhinoDoc doc)
        {
            if (mDatabase == null)
            {
                RhinoApp.WriteLine("No model loaded");
                return (int)Result.Failure;
            }
            string fileName = askFileName(true, "Text file for the nodes", "Text (*.txt)|*.txt", !RhinoApp.InScriptedCommand);
            if (string.IsNullOrEmpty(fileName))
                return (int)Result.Cancel;
            List<string> lines = new List<string>();
            foreach (IfcStructuralPointConnection point in mDatabase.OfType<IfcStructuralPointConnection>())
                lines.Add(string.Join(",", point.Name, ParserSTEP.DoubleToString(point.Location.X), ParserSTEP.DoubleToString(point.Location.Y), ParserSTEP.DoubleToString(point.Location.Z)));
            System.IO.File.WriteAllLines(fileName, lines);
            RhinoApp.WriteLine(lines.Count + " nodes written to " + fileName);
            return (int)Result.Success;
        }
        /// <summary>
        /// Counts the selected objects by the IFC class of the product each stands for.
        /// </summary>
        internal int getSummary()
        {
            List<RhinoObject> selected = RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(false, false).ToList();
            if (selected.Count == 0)
            {
                RhinoApp.WriteLine("Nothing selected");
                return (int)Result.Nothing;
            }
            int others = 0;
            SortedDictionary<string, int> counts = new SortedDictionary<string, int>();
            foreach (RhinoObject obj in selected)
            {
                IfcRoot product = findProduct(obj);
                if (product == null)
                    others++;
                else
                    counts[product.GetType().Name] = (counts.ContainsKey(product.GetType().Name) ? counts[product.GetType().Name] : 0) + 1;
            }
            foreach (KeyValuePair<string, int> pair in counts)
                RhinoApp.WriteLine(pair.Key + ": " + pair.Value);
            if (others > 0)
                RhinoApp.WriteLine("Other objects: " + others);
            return (int)Result.Success;
        }
        /// <summary>
        /// The product of the current model that a drawn object stands for, or null.
        /// </summary>
        internal IfcRoot findProduct(RhinoObject obj)
        {
            string globalId = obj.Attributes.GetUserString(IfcSpatialElement.mGlobalIdKey);
            if (mDatabase == null || string.IsNullOrEmpty(globalId))
                return null;
            return mDatabase.OfType<IfcRoot>().FirstOrDefault(x => x.GlobalId == globalId);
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
        /// <summary>
        /// While enabled, deleting a drawn object removes its product from the current model.
        /// </summary>
        internal void docChanges(bool enable)
        {
            RhinoDoc.DeleteRhinoObject -= onDeleteObject;
            if (enable)
                RhinoDoc.DeleteRhinoObject += onDeleteObject;
            mEventWatcher = enable;
        }
        private void onDeleteObject(object sender, RhinoObjectEventArgs e)
        {
            IfcRoot product = findProduct(e.TheObject);
            if (product != null)
                product.Dispose(true);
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
