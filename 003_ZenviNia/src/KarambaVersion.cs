/*
 * Enumerates three Karamba versions as integer values, starting at 1 and rising in declaration
 * order.
 */
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino;


namespace ZenviNia
{
    using Structure;
    public enum KarambaVersion
    {
        v1_3_3 = 1,
        v2_1,
        v2_2
    }
}
