namespace ZenviNia.Ifc
{
    /// <summary>
    /// Options shared by the add-on's components; none is set yet.
    /// </summary>
    internal class GeomGymOptions
    {
    }
}
