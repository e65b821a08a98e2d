namespace ZenviNia
{
    /// <summary>
    /// How a Karamba model is written as IFC: the release (IFC4, else IFC2x3), one surface member
    /// per shell triangle (Compliant, else one face set per shell), vertical members as columns.
    /// </summary>
    public class ExportOptions
    {
        public bool IFC4 { get; set; }
        public bool Compliant { get; set; }
        public bool GenerateVerticalColumns { get; set; }
    }
}
