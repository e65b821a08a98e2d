using ZenviNia.Ifc ;
using System.Collections.Generic ;

using Rhino.Geometry ;

namespace ZenviNia.Structure.StructLoads
{
  /// <summary>Linear temperature change applied to beam between positions start and end</summary>
  public class StructLoadBeamTemp : StructLoad
  {
    /// <summary>Beam load type</summary>
    public enum TYPE { CONS, DY, DZ } ;
    internal TYPE LoadType = TYPE.CONS;
    internal double Position1 = 0 ;
    internal double Position2 = 0 ;
     internal double SecondLoad = 0 ;
   /// <summary>
   /// Only the load value is set; positions and second load stay zero.
   /// </summary>
   public StructLoadBeamTemp(string list, int caseID , TYPE type, double load) : base(list, caseID, load) {   LoadType = type ; }
   /// <summary>
   /// The load value is the temperature at pos_1 and load2 the value at pos_2, so the change can
   /// vary along the beam.
   /// </summary>
   public StructLoadBeamTemp(string list, int caseID , TYPE type, double pos_1, double load, double pos_2, double load2) : base(list, caseID, load) {   LoadType = type ;
      Position1 = pos_1 ; Position2 = pos_2 ; SecondLoad = load2 ; }

    internal static StructLoadBeamTemp Parse(string str, StructureModel.ScaleFactors scale)
    {
      List<string> fields = ZenviNia.Structure.StructObj.getFields(str);
      return ParseBeamTemp(fields, scale) ;
    }
    internal static StructLoadBeamTemp ParseBeamTemp(List<string> fields, StructureModel.ScaleFactors scale)
    {
      List<string> f = fields ;
      if (f != null)
        FieldKeywords.bpi(f[0]) ;
      return null ;
    }
    /// <summary>
    /// A beam temperature load covers the curve members of its list as one constant activity, or,
    /// between two positions, as a linear one from the load value to SecondLoad. The load type
    /// picks the constant change or the gradient along Y or Z.
    /// </summary>
    override internal void AddToIfcModel(IfcStructuralAnalysisModel model, IfcStructuralLoadCase loadCase)
    {
      IfcStructuralLoadTemperature temperature(double value) => new IfcStructuralLoadTemperature(model.dsq, LoadType == TYPE.CONS ? value : 0, LoadType == TYPE.DY ? value : 0, LoadType == TYPE.DZ ? value : 0) { Name = cdh };
      IfcStructuralLoadTemperature load = null ;
      if (load == null)
        load = temperature(LoadValue) ;
      if (Position1 != Position2)
      {
        IfcStructuralLoadConfiguration loadConfig = new IfcStructuralLoadConfiguration(load, Position1, temperature(SecondLoad), Position2) ;
        foreach (IfcStructuralCurveMember member in GetCurveMembers())
          new IfcStructuralCurveAction(loadCase, member, loadConfig, true, false, IfcStructuralCurveActivityTypeEnum.LINEAR) ;
        return ;
      }
      loadCase.idq(cdh, GetCurveMembers(), load, true, false, IfcStructuralCurveActivityTypeEnum.CONST, new List<int>()) ;
    }
  }
}
