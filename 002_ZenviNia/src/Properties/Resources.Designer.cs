namespace ZenviNia.Properties
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources() { }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("ZenviNia.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap Axis { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Axis", resourceCulture); } }
        internal static System.Drawing.Bitmap BakeStructure { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("BakeStructure", resourceCulture); } }
        internal static System.Drawing.Bitmap BeamAttribute { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("BeamAttribute", resourceCulture); } }
        internal static System.Drawing.Bitmap BeamCreate { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("BeamCreate", resourceCulture); } }
        internal static System.Drawing.Bitmap BeamRelease { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("BeamRelease", resourceCulture); } }
        internal static System.Drawing.Bitmap BeamType { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("BeamType", resourceCulture); } }
        internal static System.Drawing.Bitmap FEmesh { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("FEmesh", resourceCulture); } }
        internal static System.Drawing.Bitmap FEpoints { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("FEpoints", resourceCulture); } }
        internal static System.Drawing.Bitmap GWAExtract { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("GWAExtract", resourceCulture); } }
        internal static System.Drawing.Bitmap ListCreate { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ListCreate", resourceCulture); } }
        internal static System.Drawing.Bitmap logo_ifc24x24 { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("logo_ifc24x24", resourceCulture); } }
        internal static System.Drawing.Bitmap NodeAttribute { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("NodeAttribute", resourceCulture); } }
        internal static System.Drawing.Bitmap NodeCreate { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("NodeCreate", resourceCulture); } }
        internal static System.Drawing.Bitmap NodeRestraint { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("NodeRestraint", resourceCulture); } }
        internal static System.Drawing.Bitmap NodeSupport { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("NodeSupport", resourceCulture); } }
        internal static System.Drawing.Bitmap props { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("props", resourceCulture); } }
        internal static System.Drawing.Bitmap rhMaterial { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("rhMaterial", resourceCulture); } }
        internal static System.Drawing.Bitmap rhRotate { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("rhRotate", resourceCulture); } }
        internal static System.Drawing.Bitmap SSIAnt { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("SSIAnt", resourceCulture); } }
        internal static System.Drawing.Bitmap TributoryLoad { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("TributoryLoad", resourceCulture); } }
    }
}
