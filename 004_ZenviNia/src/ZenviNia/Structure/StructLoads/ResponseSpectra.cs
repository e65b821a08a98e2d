/*
 * An empty response spectrum record that only forwards its constructors to the base.
 */
using Rhino.FileIO;

namespace ZenviNia.Structure.StructLoads
{
  public class ResponseSpectra : StructObj
  {
    public ResponseSpectra() { }
    public ResponseSpectra(ResponseSpectra s) : base(s) { }
    public ResponseSpectra(int id, string name) : base(id, name) { }
  }
}
