// Stand-in for Grasshopper's component model: Grasshopper is not available here. A component
// is solved once with the data put on its inputs; item inputs take the first value, list
// inputs all of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public enum GH_Exposure { hidden = -1, primary = 2, secondary = 4, tertiary = 8, quarternary = 16 }
    public enum GH_ParamAccess { item, list, tree }
    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }

    public interface IGH_Param
    {
        string Name { get; }
        string NickName { get; }
        string Description { get; }
        GH_ParamAccess Access { get; }
        /// <summary>
        /// This stub keeps a flat list, while Grasshopper's VolatileData is a data tree
        /// (IGH_Structure) organised by paths.
        /// </summary>
        List<object> VolatileData { get; }
        /// <summary>
        /// This stub takes only the data, while Grasshopper's AddVolatileData also takes a path and
        /// an index within it.
        /// </summary>
        void AddVolatileData(object data);
    }

    public class GH_Param : IGH_Param
    {
        internal GH_Param(string name, string nickName, string description, GH_ParamAccess access, object defaultValue)
        {
            Name = name; NickName = nickName; Description = description; Access = access; Default = defaultValue;
        }
        public string Name { get; private set; }
        public string NickName { get; private set; }
        public string Description { get; private set; }
        public GH_ParamAccess Access { get; private set; }
        public List<object> VolatileData { get; } = new List<object>();
        internal object Default;
        public void AddVolatileData(object data) { VolatileData.Add(data); }
    }

    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
    }

    public abstract class GH_Component
    {
        public abstract class GH_ParamManager
        {
            internal readonly List<IGH_Param> mParams;
            internal GH_ParamManager(List<IGH_Param> list) { mParams = list; }
            int Add(string name, string nickname, string description, GH_ParamAccess access, object defaultValue)
            {
                mParams.Add(new GH_Param(name, nickname, description, access, defaultValue));
                return mParams.Count - 1;
            }
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add(name, nickname, description, access, null); }
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string defaultValue) { return Add(name, nickname, description, access, defaultValue); }
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add(name, nickname, description, access, null); }
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool defaultValue) { return Add(name, nickname, description, access, defaultValue); }
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add(name, nickname, description, access, null); }
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add(name, nickname, description, access, null); }
        }
        public class GH_InputParamManager : GH_ParamManager { internal GH_InputParamManager(List<IGH_Param> list) : base(list) { } }
        public class GH_OutputParamManager : GH_ParamManager { internal GH_OutputParamManager(List<IGH_Param> list) : base(list) { } }

        readonly Dictionary<GH_RuntimeMessageLevel, List<string>> mMessages = new Dictionary<GH_RuntimeMessageLevel, List<string>>();

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
            RegisterInputParams(new GH_InputParamManager(Params.Input));
            RegisterOutputParams(new GH_OutputParamManager(Params.Output));
        }

        public string Name { get; private set; }
        public string NickName { get; private set; }
        public string Description { get; private set; }
        public string Category { get; private set; }
        public string SubCategory { get; private set; }
        public bool Hidden { get; set; }
        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        protected virtual System.Drawing.Bitmap Icon { get { return null; } }
        public System.Drawing.Bitmap Icon_24x24 { get { return Icon; } }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            if (!mMessages.ContainsKey(level))
                mMessages[level] = new List<string>();
            mMessages[level].Add(text);
        }
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
        {
            List<string> list;
            return mMessages.TryGetValue(level, out list) ? list : new List<string>();
        }

        /// <summary>Solves the component once: messages and outputs are cleared, then SolveInstance runs.</summary>
        public void ComputeData()
        {
            mMessages.Clear();
            foreach (IGH_Param p in Params.Output)
                p.VolatileData.Clear();
            // This stub calls SolveInstance exactly once with one data access object. Grasshopper
            // instead calls it once per iteration, matching item inputs against lists and trees.
            SolveInstance(new GH_DataAccess(this));
        }

        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }
        public static void Menu_AppendSeparator(ToolStrip menu) { menu.Items.Add(new ToolStripSeparator()); }
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, null, click);
            menu.Items.Add(item);
            return item;
        }

        class GH_DataAccess : IGH_DataAccess
        {
            readonly GH_Component mOwner;
            internal GH_DataAccess(GH_Component owner) { mOwner = owner; }

            static bool Convert<T>(object value, out T result)
            {
                result = default(T);
                if (value is IGH_Goo goo && !(value is T))
                    value = goo.ScriptVariable();
                if (value is T t)
                {
                    result = t;
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                {
                    try
                    {
                        result = (T)System.Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                        return true;
                    }
                    catch (Exception) { }
                }
                return false;
            }
            IEnumerable<object> Values(int index)
            {
                GH_Param p = (GH_Param)mOwner.Params.Input[index];
                if (p.VolatileData.Count == 0 && p.Default != null)
                    return new object[] { p.Default };
                return p.VolatileData;
            }
            public bool GetData<T>(int index, ref T destination)
            {
                object first = Values(index).FirstOrDefault();
                T value;
                if (first == null || !Convert(first, out value))
                    return false;
                destination = value;
                return true;
            }
            public bool GetDataList<T>(int index, List<T> list)
            {
                bool any = false;
                foreach (object o in Values(index))
                {
                    T value;
                    if (Convert(o, out value))
                    {
                        list.Add(value);
                        any = true;
                    }
                }
                return any;
            }
            public bool SetData(int index, object data)
            {
                mOwner.Params.Output[index].VolatileData.Clear();
                mOwner.Params.Output[index].AddVolatileData(data);
                return true;
            }
            public bool SetDataList(int index, IEnumerable data)
            {
                mOwner.Params.Output[index].VolatileData.Clear();
                foreach (object o in data)
                    mOwner.Params.Output[index].AddVolatileData(o);
                return true;
            }
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>A parameter that takes any data.</summary>
    public class Param_GenericObject { }
}
