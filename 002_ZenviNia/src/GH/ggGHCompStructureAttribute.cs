/*
 * Abstract base for a group of components. It passes each component's name, abbreviation and
 * description to ggGHComp, together with ggGH.mGHCat and ggGH.mGHSubCat with "Att" appended (for
 * example, "Struct" becomes "StructAtt").
 */
using Grasshopper.Kernel;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using ZenviNia.STEP;
using System.Xml.Serialization;
using Rhino.Display;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ZenviNia.GH
{
    public abstract class ggGHCompStructureAttribute : ggGHComp
    {
        public ggGHCompStructureAttribute(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGH.mGHCat, ggGH.mGHSubCat+"Att") { }
    }
}
