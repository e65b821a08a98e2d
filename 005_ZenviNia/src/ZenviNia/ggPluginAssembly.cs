/*
 * Registers Rhino commands and an import plug-in for ISM model files (*.ism.dgn). Most commands
 * and overrides hand their work to GGRhinoUtil through the static GGRhinoUtil.Instance. At Rhino
 * startup OnLoad builds a GGRhinoUtil from this plug-in, and OnShutdown calls unload on the
 * instance. Most command names are the shared strCmdPref prefix plus a suffix. The plug-in also
 * keeps a string of its own data inside each saved .3dm. WriteDocument writes a 1.0 chunk version
 * and then one string, and ReadDocument reads them back in that order.
 */
using Rhino;
using System;

using Rhino.PlugIns;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.FileIO;
using Rhino.Commands;
using Forms = Eto.Forms;
using Rhino.Geometry.Intersect;

namespace ZenviNia
{
    public class SSIRequestLicense : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("35BB786C-DD21-47DB-BF88-B8DCBE8E9918" ); } }
        /// <summary>
        /// Resolves to mLicRequest, "ggISM" + "ZZLicenseRequest" = "ggISMZZLicenseRequest".
        /// </summary>
        public override string EnglishName { get { return ggPluginAssembly.mLicRequest; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return GGRhinoUtil.Instance.requestLicense();
        }
    }
    public class SSIUpdateLicense : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("44008098-93A7-488E-9CDC-25489EDCC17D"); } }
        /// <summary>
        /// With strCmdPref "ggISM" the command name is "ggISMZZLicenseUpdate".
        /// </summary>
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "ZZLicenseUpdate"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Whatever updateLicense returns is cast straight to Rhino's Result.
            return (Result)GGRhinoUtil.Instance.updateLicense();
        }
    }
    public class ssiVerCommand : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("438531DE-5492-4F16-91CE-2140F6B50A33"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "Version"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            System.Reflection.Assembly ThisAssemb = System.Reflection.Assembly.GetExecutingAssembly();
            // Writes the assembly name, the word " Version " and the version to the command line,
            // ending with a newline.
            RhinoApp.Write(ThisAssemb.GetName()?.ToString() + " Version " + ThisAssemb.GetName().Version.ToString() + "\n");
            return Result.Success;
        }
    }
    public class ggSaveSettingsCommand : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("{63DBAC93-D4E5-4125-99CB-72DF1AF53D84}"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "SaveSettings"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GGRhinoUtil.Instance.SaveAppSettings();
            return Result.Success;
        }
    }
    [Rhino.Commands.CommandStyle(Style.ScriptRunner)]
    public class GGInterpret : Rhino.Commands.Command
    {
        /// <summary>
        /// A literal name, so this command alone does not follow the strCmdPref naming.
        /// </summary>
        public override string EnglishName { get { return "ggImportISM"; } }
        public override Guid Id { get { return new Guid("{965D656D-540B-434A-ABE4-AAFCEFE02EB9}"); } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The Input option toggles between Clipboard (true) and File (false); the loop keeps
            // prompting while options are clicked and stops on any other result. Enter goes on to
            // the import, and cancel ends the command.
            Rhino.Input.Custom.GetOption gos = new Rhino.Input.Custom.GetOption();
            Rhino.Input.Custom.OptionToggle clipboard = new Rhino.Input.Custom.OptionToggle(true, "Clipboard", "File");
            gos.AddOptionToggle("Input", ref clipboard);
            Rhino.Input.GetResult gr = gos.Get();
            while (gr == Rhino.Input.GetResult.Option)
            {
                gr = gos.Get();
            }
            if (gr == Rhino.Input.GetResult.Cancel)
                return Result.Cancel;
            // An empty filename is passed, the toggle chooses clipboard or file, and interactivity
            // follows the run mode. A false return becomes Result.Failure.
            if (!GGRhinoUtil.Instance.openModel(doc, "", clipboard.CurrentValue, mode == RunMode.Interactive))
                return Result.Failure;
            return Result.Success;
        }
    }
    public class exportCoords : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("406D94B4-9A38-4448-AA6D-FB0EE04DF4B7"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "ExportPoints"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return (Result)GGRhinoUtil.Instance.extractNodes(doc);
        }
    }
    public class getSelectionSumm : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("CA9D94C0-5123-4B9D-A58C-BA1C07704F17"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "GetSelectSummary"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return (Result)GGRhinoUtil.Instance.getSummary();
        }
    }
    public class ggConvertToIFC : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("8E62481A-3DA7-4168-9B9A-C71F4C59606A"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "ConvertToIFC"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!GGRhinoUtil.Instance.ConvertToIFC())
                return Result.Failure;
            return Result.Success;
        }
    }
    public class ggConvertFromIFC : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("E8E8D5EF-5250-4991-8002-DE3CE0BEE236"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "ConvertFromIFC"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!GGRhinoUtil.Instance.convertFromIFC())
                return Result.Failure;
            return Result.Success;
        }
    }
    public class disableEventWatcher : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("708D6DE5-81FD-41D9-8B48-0F65791F4AD4"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "DisableEventWatcher"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GGRhinoUtil.Instance.disableEventWatcher();
            return Result.Success;
        }
    }
    /// <summary>
    /// Import plug-in whose static fields are shared by the commands above for names, tags and file
    /// descriptions.
    /// </summary>
    public class ggPluginAssembly : Rhino.PlugIns.FileImportPlugIn
    {
        /// <summary>
        /// Prefix joined to most command names, e.g. "ggISM" + "Version" gives "ggISMVersion".
        /// </summary>
        internal static string strCmdPref = "ggISM";
        public static Guid mPlugInID = new Guid("0409033F-DA62-4A64-9EEC-B6ED8F6F5B9A");
        internal static string mName = "ggMCM";
        internal static string fileDesc = "ISM (*.ism.dgn)";
        internal static string dlgFileDesc = "ISM  (*.ism.dgn)|*.ism.dgn";
        internal static string abrev = "ISM";
        internal static string mExt = ".ism.dgn";
        internal static string mStrModelTypeAbrev = "ISM";
        internal static string mStrModelType = "ISM";
        /// <summary>
        /// Evaluates to "ggISM".
        /// </summary>
        internal static string mSSITAG = "gg" + abrev;
        internal static string mLicRequest = strCmdPref + "ZZLicenseRequest";
        /// <summary>
        /// Read once, when the class is first used, from the executing assembly's version.
        /// </summary>
        internal static string mVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        internal static bool mInit = true;

        /// <summary>
        /// Loading at startup makes OnLoad run when Rhino starts, so the commands do not wait for a
        /// first use.
        /// </summary>
        public override Rhino.PlugIns.PlugInLoadTime LoadTime => PlugInLoadTime.AtStartup;
        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            // init's return code is passed straight back to Rhino. An exception is reported
            // through errorMessage and ends in ErrorShowDialog.
            try
            {
                GGRhinoUtil rslt = new GGRhinoUtil(this);
                return rslt.init(ref errorMessage);
            }
            catch (Exception e) { errorMessage = "Exception " + mName + " " +  e.Message; }
            return LoadReturnCode.ErrorShowDialog;
        }
        protected override void OnShutdown()
        {
            // Releases whatever GGRhinoUtil holds when Rhino shuts down.
            GGRhinoUtil.Instance.unload();
        }
        protected override FileTypeList AddFileTypes(FileReadOptions options)
        {
            FileTypeList filelist = new FileTypeList();
            // These locals hide the static fileDesc field. AddFileType fills the description
            // through ref and returns the type string, and exactly one entry is registered.
            string fileType = "";
            string fileDesc = "";
            fileType = GGRhinoUtil.Instance.AddFileType(ref fileDesc);
            filelist.AddFileType(fileType, fileDesc);
            return filelist;
        }
        protected override bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options)
        {
            // The filename from Rhino is used with true and false in the two slots where
            // GGInterpret passes the clipboard toggle and the interactive flag.
            return GGRhinoUtil.Instance.openModel(doc, filename, true, false);
        }
        protected override bool ShouldCallWriteDocument(FileWriteOptions options)
        {
            // No plug-in data is written for file versions 2 and 3 or for selected-only saves. For
            // example, a full save with FileVersion 7 returns true.
            if(options.FileVersion == 2 || options.FileVersion == 3)
                return false;
            if (options.WriteSelectedObjectsOnly)
                return false;
            return true;
        }
        protected override void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
        {
            // A null or empty string writes nothing at all, not even the chunk version.
            string strData = GGRhinoUtil.Instance.writeDoc();
            if (!string.IsNullOrEmpty(strData))
            {
                archive.Write3dmChunkVersion(1, 0);
                archive.WriteString(strData);
            }
        }
        protected override void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
        {
            int majorVersion = 0;
            int minorVersion = 0;
            try
            {
                // The order must match WriteDocument: version first, then the string. The version
                // numbers are read but not checked.
                archive.Read3dmChunkVersion(out majorVersion, out minorVersion);
                string model = archive.ReadString();
                if (!string.IsNullOrEmpty(model))
                    GGRhinoUtil.Instance.ReadDocument(model);
            }
            catch (Exception) { }
        }
        public override object GetPlugInObject()
        {
            // Guid.Empty goes in by ref, and whatever object GetPlugInObjectInterface returns is
            // exposed as this plug-in's object.
            Guid id = Guid.Empty;
            return GGRhinoUtil.GetPlugInObjectInterface(ref id);
        }
    }
}
