/*
 * Declares an options class that holds no state and has only a parameterless constructor.
 */
namespace ZenviNia.Structure
{
    public class SolveOptions
    {
        public SolveOptions()
        {
        }
    }
}
