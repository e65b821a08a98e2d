/*
 * Wraps an IStructPointLoad in Grasshopper's GH_Goo so a point load can pass between components.
 * Both duplication paths build a new wrapper around the same load object. Display text comes from
 * the load's own ToString.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using ZenviNia.Ifc;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.GH.Structure
{
    public class GH_PointLoad : Grasshopper.Kernel.Types.GH_Goo<IStructPointLoad>
    {
        public GH_PointLoad(IStructPointLoad pl) { Value = pl; }
        /// <summary>
        /// The copy takes the source's Value reference, so both wrappers share one load object.
        /// </summary>
        public GH_PointLoad(GH_PointLoad pl) { Value = pl.Value; }
        /// <summary>
        /// Reports valid even when Value is null.
        /// </summary>
        public override bool IsValid { get { return true; } }
        public override string ToString()
        {
            if (Value != null)
                return Value.ToString();
            // A null load shows as an empty string instead of throwing.
            return "";
        }
        public override string TypeDescription { get { return "Structural List"; } }
        public override string TypeName { get { return "StrList"; } }
        public GH_PointLoad DuplicatePointLoad()
        {
            return new GH_PointLoad(this);
        }
        /// <summary>
        /// This is a shallow copy through DuplicatePointLoad, so changes to the wrapped load show
        /// in every duplicate.
        /// </summary>
        public override Grasshopper.Kernel.Types.IGH_Goo Duplicate()
        {
            return DuplicatePointLoad();
        }
    }
}
