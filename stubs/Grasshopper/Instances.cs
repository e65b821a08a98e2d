// Stand-in for Grasshopper's component and document servers: Grasshopper is not available here.
// Loading an add-on runs its GH_AssemblyPriority classes and reads its GH_AssemblyInfo, as
// Grasshopper would; a component is then made by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;

namespace Grasshopper
{
    public static class Instances
    {
        public static GH_ComponentServer ComponentServer { get; } = new GH_ComponentServer();
        public static GH_DocumentServer DocumentServer { get; } = new GH_DocumentServer();
    }
}

namespace Grasshopper.Kernel
{
    public enum GH_LoadingInstruction { Proceed, Abort }

    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name { get { return ""; } }
        public virtual string Version { get { return ""; } }
        public virtual string AssemblyVersion { get { return ""; } }
        public virtual string AuthorName { get { return ""; } }
        public virtual string AuthorContact { get { return ""; } }
    }

    public class GH_ComponentServer
    {
        readonly Dictionary<string, string> mShortNames = new Dictionary<string, string>();
        readonly Dictionary<string, char> mSymbols = new Dictionary<string, char>();
        readonly List<Type> mComponents = new List<Type>();

        public void AddCategoryShortName(string category, string shortName) { mShortNames[category] = shortName; }
        public void AddCategorySymbolName(string category, char symbol) { mSymbols[category] = symbol; }
        public string GetCategoryShortName(string category)
        {
            string s;
            return mShortNames.TryGetValue(category, out s) ? s : null;
        }

        /// <summary>
        /// Loads an add-on: its priority classes run first and any Abort stops the load; then its
        /// components are registered. Returns the add-on's info, or null when the load was aborted.
        /// </summary>
        public GH_AssemblyInfo LoadAssembly(Assembly assembly)
        {
            foreach (Type t in assembly.GetTypes().Where(t => typeof(GH_AssemblyPriority).IsAssignableFrom(t) && !t.IsAbstract))
            {
                GH_AssemblyPriority priority = (GH_AssemblyPriority)Activator.CreateInstance(t);
                if (priority.PriorityLoad() == GH_LoadingInstruction.Abort)
                    return null;
            }
            mComponents.AddRange(assembly.GetTypes().Where(t => typeof(GH_Component).IsAssignableFrom(t) && !t.IsAbstract));
            Type info = assembly.GetTypes().First(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t) && !t.IsAbstract);
            return (GH_AssemblyInfo)Activator.CreateInstance(info);
        }

        /// <summary>Makes a loaded component by its name or nickname.</summary>
        public GH_Component EmitComponent(string name)
        {
            foreach (Type t in mComponents)
            {
                GH_Component c = (GH_Component)Activator.CreateInstance(t);
                if (c.Name == name || c.NickName == name)
                    return c;
            }
            return null;
        }
    }

    public class GH_Document { }

    public class GH_DocumentServer
    {
        public delegate void DocumentAddedEventHandler(GH_DocumentServer sender, GH_Document doc);
        public delegate void DocumentRemovedEventHandler(GH_DocumentServer sender, GH_Document doc);
        public event DocumentAddedEventHandler DocumentAdded;
        public event DocumentRemovedEventHandler DocumentRemoved;

        public void AddDocument(GH_Document doc) { DocumentAdded?.Invoke(this, doc); }
        public void RemoveDocument(GH_Document doc) { DocumentRemoved?.Invoke(this, doc); }
    }
}
