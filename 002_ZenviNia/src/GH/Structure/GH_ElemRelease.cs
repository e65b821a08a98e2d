/*
 * Wraps one element end release as Grasshopper data. A copy shares the same release object, and
 * this works because the release's six flags are readonly.
 */
using Grasshopper.Kernel.Types;
using ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Goo holding an element end release; a new one releases nothing.
    /// </summary>
    public class GH_ElemRelease : GH_Goo<StructElementRelease>
    {
        /// <summary>
        /// All six flags are false, so every freedom is fixed and the release prints as FFFFFF.
        /// </summary>
        public GH_ElemRelease() : base(new StructElementRelease(false, false, false, false, false, false)) { }
        public GH_ElemRelease(GH_ElemRelease release) : base(release.Value) { }
        public override bool IsValid { get { return Value != null; } }
        public override string TypeName { get { return "ElemRelease"; } }
        public override string TypeDescription { get { return "Element Release"; } }
        public override IGH_Goo Duplicate() { return new GH_ElemRelease(this); }
        /// <summary>
        /// A null release prints as an empty string instead of throwing.
        /// </summary>
        public override string ToString() { return Value == null ? "" : Value.ToString(); }
    }
}
