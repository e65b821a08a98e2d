// Stand-in for Grasshopper's archive interfaces (GH_IO): Grasshopper is not available here.
namespace GH_IO.Serialization
{
    public interface GH_IReader { }
    public interface GH_IWriter { }
}
