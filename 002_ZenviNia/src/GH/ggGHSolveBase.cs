using Grasshopper.Kernel;

namespace ZenviNia.GH
{
    /// <summary>
    /// Base of the add-on's components that solve a whole model at once.
    /// </summary>
    public abstract class ggGHSolveBase : GH_Component
    {
        public ggGHSolveBase(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory) : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory) { }
    }
}
