using Grasshopper.Kernel;

namespace ZenviNia.GH
{
    /// <summary>
    /// Base of the add-on's components.
    /// </summary>
    public abstract class ggGHComp : GH_Component
    {
        public ggGHComp(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory) : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory) { }
    }
}
