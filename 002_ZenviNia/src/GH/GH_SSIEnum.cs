using System;
using Grasshopper.Kernel.Types;

namespace ZenviNia.GH
{
    /// <summary>
    /// Goo holding one value of an enum; it is valid when the value is one the enum names.
    /// </summary>
    public class GH_SSIEnum<T> : GH_Goo<T> where T : struct
    {
        public GH_SSIEnum(T item) : base(item) { }
        public override bool IsValid { get { return Enum.IsDefined(typeof(T), Value); } }
        public override string TypeName { get { return typeof(T).Name; } }
        public override string TypeDescription { get { return typeof(T).Name + " value"; } }
        public override IGH_Goo Duplicate() { return (IGH_Goo)MemberwiseClone(); }
        public override string ToString() { return Value.ToString(); }
    }
}
