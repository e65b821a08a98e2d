/*
 * Wraps an IfcCardinalPointReference value by passing it straight to the GH_SSIEnum base
 * constructor.
 */
using ZenviNia.Ifc;
using System.Xml.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using Grasshopper.Kernel.Types;

namespace ZenviNia.GH
{
    public class GH_StructPropInsertPoint : GH_SSIEnum<IfcCardinalPointReference>
    {
        public GH_StructPropInsertPoint(IfcCardinalPointReference item) : base(item) { }
        /// <summary>
        /// The parameterless form starts from the enum's default, which is the member whose
        /// underlying value is zero.
        /// </summary>
        public GH_StructPropInsertPoint() : base(default(IfcCardinalPointReference)) { }
    }
}
