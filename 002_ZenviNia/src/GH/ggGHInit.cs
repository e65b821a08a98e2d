/*
 * Runs as Grasshopper loads the assembly. It gives the plugin's category a short name and symbol,
 * hooks document added and removed events to one shared handler, and then confirms that the
 * matching Rhino plugin is loaded. PriorityLoad's return value tells Grasshopper whether to
 * continue loading this assembly or abort it. It aborts if the Rhino plugin is absent or unloaded,
 * or if any step throws.
 */
using System;
using Grasshopper;
using Grasshopper.Kernel;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

namespace ZenviNia.GH
{
    public class ggGHInit : GH_AssemblyPriority
    {
        /// <summary>
        /// Set in the constructor, so it refers to the most recently created instance.
        /// </summary>
        public static ggGHInit Instance { get; private set; }
        public ggGHInit()
        {
            Instance = this;
        }
        internal bool mInsideRevit=false;
        internal bool isLoaded = false;
        internal ggGHEventHandler mEventHandler = new ggGHEventHandler();
        public override GH_LoadingInstruction PriorityLoad()
        {
            // isLoaded is set before any work is done, so every later call proceeds at once, even
            // if the first call aborted. This also keeps the event handlers from being attached
            // twice.
            if (isLoaded)
                return GH_LoadingInstruction.Proceed;
            isLoaded = true;
            try
            {
                GH_ComponentServer server = Instances.ComponentServer;
                server.AddCategoryShortName(ggGH.mGHCat, "SA");
                server.AddCategorySymbolName(ggGH.mGHCat, 'A');
                GH_DocumentServer documentServer = Instances.DocumentServer;
                // Events are hooked only when a document server exists, and loading still goes on
                // without it.
                if (documentServer != null)
                {
                    documentServer.DocumentAdded += new GH_DocumentServer.DocumentAddedEventHandler(mEventHandler.OnDocumentAdded);
                    documentServer.DocumentRemoved += new GH_DocumentServer.DocumentRemovedEventHandler(mEventHandler.OnDocumentRemoved);
                }
                Guid rhinoID = ggPluginBasic.mPlugInID;
                string[] sDirsLocal = Rhino.PlugIns.PlugIn.GetInstalledPlugInFolders();
                Rhino.PlugIns.PlugInInfo pluginInfo = Rhino.PlugIns.PlugIn.GetPlugInInfo(rhinoID);
                // A null info means Rhino has no plugin with this ID. Either that case or an
                // unloaded plugin aborts the load.
                if (pluginInfo == null || !pluginInfo.IsLoaded)
                {
                    // The log line and dialog appear only when Rhino has a UI. Headless runs abort
                    // silently.
                    if (Rhino.RhinoApp.IsRunningHeadless == false)
                    {
                        string loc = Path.GetDirectoryName(GetType().Assembly.Location);
                        string mess = "XX Rhino Plugin related to " + ggAssembly.mName + " not loaded, check load protection in Rhino plugin options or contact support@vendor.example";
                        ggBasic.printMessage(mess + " " + loc);
                        MessageBox.Show(mess);
                    }
                    return GH_LoadingInstruction.Abort;
                }
                return GH_LoadingInstruction.Proceed;
            }
            catch (Exception e)
            {
                // Any exception is shown in a dialog with its stack trace and then falls through
                // to Abort.
                MessageBox.Show("Error in establishing " + ggAssembly.mName + ", please contact Sam.  " + e.Message + " " + e.StackTrace);
            }
            return GH_LoadingInstruction.Abort;
        }
    }
}
