// Stand-in for Grasshopper's data wrappers (goo): Grasshopper is not available here.
namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// Unlike Grasshopper's IGH_Goo, which also declares CastFrom, CastTo, EmitProxy and Read/Write
    /// serialization, this stub's interface declares only these five members.
    /// </summary>
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        object ScriptVariable();
    }

    public interface IGH_GeometricGoo : IGH_Goo { }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected GH_Goo() { }
        protected GH_Goo(T internal_data) { Value = internal_data; }
        public virtual T Value { get; set; }
        public abstract bool IsValid { get; }
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract IGH_Goo Duplicate();
        public abstract override string ToString();
        public virtual object ScriptVariable() { return Value; }
        public virtual bool CastTo<Q>(ref Q target)
        {
            if (Value is Q q)
            {
                target = q;
                return true;
            }
            return false;
        }
        public virtual bool CastFrom(object source)
        {
            if (source is T t)
            {
                Value = t;
                return true;
            }
            return false;
        }
        public virtual bool Read(GH_IO.Serialization.GH_IReader reader) { return true; }
        public virtual bool Write(GH_IO.Serialization.GH_IWriter writer) { return true; }
    }
}

namespace Grasshopper.Kernel.Data
{
    /// <summary>The path of a branch in a data tree; no caller walks a tree yet.</summary>
    public struct GH_Path { }
}
