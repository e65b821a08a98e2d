namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// A load applied at a point.
    /// </summary>
    public interface IStructPointLoad
    {
    }
}
