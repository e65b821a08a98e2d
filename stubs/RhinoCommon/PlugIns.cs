// Stand-in for Rhino's plug-in loader and registry: Rhino is a CAD host that is not available
// here. A plug-in assembly is loaded as Rhino would: its PlugIn class is made and loaded, its
// commands registered, and its id (the assembly's Guid) recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Rhino.Commands;
using Rhino.FileIO;

namespace Rhino.PlugIns
{
    public enum PlugInLoadTime { Disabled = 0, AtStartup = 1, WhenNeeded = 2, WhenNeededIgnoreDockingBars = 6, WhenNeededOrOptionsDialog = 10, WhenNeededOrTabbedDockBar = 18 }
    public enum LoadReturnCode { Success = 1, ErrorShowDialog = 0, ErrorNoDialog = -1 }

    public class PlugInInfo
    {
        internal PlugInInfo(Guid id, string name, string version, bool loaded) { Id = id; Name = name; Version = version; IsLoaded = loaded; }
        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public string Version { get; private set; }
        public bool IsLoaded { get; internal set; }
    }

    public abstract class PlugIn
    {
        static readonly List<PlugIn> mLoaded = new List<PlugIn>();
        static readonly Dictionary<Guid, PlugInInfo> mInfos = new Dictionary<Guid, PlugInInfo>();
        internal static readonly List<Command> Commands = new List<Command>();

        public Guid Id { get; private set; }
        public virtual PlugInLoadTime LoadTime { get { return PlugInLoadTime.WhenNeeded; } }
        protected virtual LoadReturnCode OnLoad(ref string errorMessage) { return LoadReturnCode.Success; }
        protected virtual void OnShutdown() { }
        public virtual object GetPlugInObject() { return null; }
        protected virtual bool ShouldCallWriteDocument(FileWriteOptions options) { return false; }
        protected virtual void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) { }
        protected virtual void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) { }

        /// <summary>Folders the host loads plug-ins from: its own.</summary>
        public static string[] GetInstalledPlugInFolders() { return new string[] { AppDomain.CurrentDomain.BaseDirectory }; }

        public static PlugInInfo GetPlugInInfo(Guid pluginId)
        {
            PlugInInfo info;
            return mInfos.TryGetValue(pluginId, out info) ? info : null;
        }

        /// <summary>Loads the plug-in in the assembly at path; a failed load prints its error message.</summary>
        public static LoadReturnCode LoadPlugIn(string path)
        {
            Rhino.UI.EtoPlatform.Init();
            Assembly assembly = Assembly.LoadFrom(path);
            Type type = assembly.GetTypes().First(t => typeof(PlugIn).IsAssignableFrom(t) && !t.IsAbstract);
            GuidAttribute guid = assembly.GetCustomAttribute<GuidAttribute>();
            PlugIn plugIn = (PlugIn)Activator.CreateInstance(type, true);
            plugIn.Id = guid == null ? type.GUID : new Guid(guid.Value);
            PlugInInfo info = new PlugInInfo(plugIn.Id, type.Name, assembly.GetName().Version.ToString(), false);
            mInfos[plugIn.Id] = info;
            string errorMessage = "";
            LoadReturnCode rc = plugIn.OnLoad(ref errorMessage);
            if (rc != LoadReturnCode.Success)
            {
                // Both error codes print the message to the console here; in Rhino,
                // ErrorShowDialog shows the load error in a dialog and ErrorNoDialog shows no
                // dialog.
                if (!string.IsNullOrEmpty(errorMessage))
                    RhinoApp.WriteLine(errorMessage);
                return rc;
            }
            info.IsLoaded = true;
            mLoaded.Add(plugIn);
            foreach (Type t in assembly.GetTypes().Where(t => typeof(Command).IsAssignableFrom(t) && !t.IsAbstract))
                Commands.Add((Command)Activator.CreateInstance(t, true));
            return rc;
        }

        internal static PlugIn Find(Guid id) { return mLoaded.FirstOrDefault(p => p.Id == id); }
        internal static IEnumerable<PlugIn> Loaded { get { return mLoaded; } }

        internal static void ShutdownAll()
        {
            foreach (PlugIn p in mLoaded)
            {
                p.OnShutdown();
                mInfos[p.Id].IsLoaded = false;
            }
            mLoaded.Clear();
            Commands.Clear();
        }

        internal bool CallShouldWrite(FileWriteOptions options) { return ShouldCallWriteDocument(options); }
        internal void CallWrite(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) { WriteDocument(doc, archive, options); }
        internal void CallRead(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) { ReadDocument(doc, archive, options); }
    }

    public abstract class FileImportPlugIn : PlugIn
    {
        protected abstract FileTypeList AddFileTypes(FileReadOptions options);
        protected abstract bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options);

        /// <summary>Reads the file when one of this plug-in's file types ends its name; null when none does.</summary>
        internal bool? Import(string filename, RhinoDoc doc)
        {
            FileReadOptions options = new FileReadOptions { ImportMode = true };
            FileTypeList types = AddFileTypes(options);
            for (int i = 0; i < types.Extensions.Count; i++)
            {
                if (filename.EndsWith(types.Extensions[i], StringComparison.OrdinalIgnoreCase))
                    return ReadFile(filename, i, doc, options);
            }
            return null;
        }
    }
}
