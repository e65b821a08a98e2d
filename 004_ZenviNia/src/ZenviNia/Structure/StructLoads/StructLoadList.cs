/*
 * Defines three load records built from field lists split from text: a gravity vector, a node
 * settlement and a prescribed node displacement. Each Parse splits the string with getFields and
 * hands the list to its field parser. The gravity and displacement parsers return null on a null
 * list or a keyword that does not match. Gravity feeds the load case's self-weight vector instead
 * of creating actions. Settlement and displacement read their list as nodes.
 */
using System ;
using System.Collections.Generic ;
using Rhino.Geometry;
using ZenviNia.Ifc ;
using ZenviNia.Structure.StructLists ;

namespace ZenviNia.Structure.StructLoads
{
  public class StructLoadGravity : StructLoad
  {
    internal Vector3d GravityVector ;
    public StructLoadGravity(string list, int caseID, Vector3d load) : base(list, caseID, 0) { GravityVector = load ; }

    internal static StructLoadGravity Parse(string str, StructureModel.ScaleFactors scale)
    {
      List<string> fields = ZenviNia.Structure.StructObj.getFields(str) ;
      return ParseGravity(fields, scale) ;
    }
    internal static StructLoadGravity ParseGravity(List<string> fields, StructureModel.ScaleFactors scale)
    {
      List<string> f = fields ;
      if (f != null)
      {
        int index = 0 ;
        // bph returns the record keyword and sets index through ref. The keyword is compared with
        // the resource string, ignoring case.
        if (string.Compare(FieldKeywords.bph(f[0], ref index), EmbeddedResourceLoader.GetResourceString(19988), true) == 0)
        {
          // When index is 3 or more, the list comes from field 1, the case id from field 4 and the
          // X, Y and Z components from fields 5 to 7. Fields 2 and 3 are not read.
          if (index >= 3)
            return new StructLoadGravity(f[1], int.Parse(f[4]), new Vector3d(double.Parse(f[5], ZenviNia.ggBasic.ni), double.Parse(f[6], ZenviNia.ggBasic.ni), double.Parse(f[7], ZenviNia.ggBasic.ni))) { cdi = FieldKeywords.bqa(f[0]) } ;
          // Six fields are read as keyword, list, case id, X, Y, Z.
          if (f.Count == 6)
            return new StructLoadGravity(f[1], int.Parse(f[2]), new Vector3d(double.Parse(f[3], ZenviNia.ggBasic.ni), double.Parse(f[4], ZenviNia.ggBasic.ni), double.Parse(f[5], ZenviNia.ggBasic.ni))) { cdi = FieldKeywords.bqa(f[0]) } ;
          // Any other count is read as a named record: the name sits in field 1 and every later
          // field moves one place right.
          return new StructLoadGravity(f[2], int.Parse(f[3]), new Vector3d(double.Parse(f[4], ZenviNia.ggBasic.ni), double.Parse(f[5], ZenviNia.ggBasic.ni), double.Parse(f[6], ZenviNia.ggBasic.ni))) { cdi = FieldKeywords.bqa(f[0]), Name = f[1] } ;
        }
      }
      return null ;
    }

    override internal void AddToIfcModel(IfcStructuralAnalysisModel model, IfcStructuralLoadCase loadCase)
    {
      // No actions are created and the list is not used. The vector goes to the load case as its
      // self-weight vector.
      loadCase.SelfWeightVector = GravityVector ;
    }
  }
  public class StructLoadSettlement : StructLoad 
  {
    internal DIRECTION Direction ;
    public StructLoadSettlement(string list, int caseID, DIRECTION dir, double load) : base(list, caseID, load) { Direction = dir ;  }

    internal static StructLoadSettlement Parse(string str, StructureModel.ScaleFactors scale)
    {
      List<string> fields = ZenviNia.Structure.StructObj.getFields(str) ;
      return ParseSettlement(fields, scale) ;
    }
    /// <summary>
    /// The list string is read as node ids rather than members.
    /// </summary>
    internal override StructListType GetListType() { return StructListType.NODE ; }
    internal static StructLoadSettlement ParseSettlement(List<string> fields, StructureModel.ScaleFactors scale)
    {
      List<string> f = fields ;
      if (f != null)
        FieldKeywords.bpi(f[0]) ;
      return null ;
    }
  }
  public class StructLoadNodeDisp : StructLoad 
  {
    internal int AxisId = 0 ;
    internal DIRECTION Direction ;
    public StructLoadNodeDisp(string list, int caseID, int axisID, DIRECTION dir, double load) : base(list, caseID, load) { AxisId = axisID ; Direction = dir ;  }

    internal static StructLoadNodeDisp Parse(string str)
    {
      List<string> fields = ZenviNia.Structure.StructObj.getFields(str) ;
      return ParseNodeDisp(fields) ;
    }
    internal static StructLoadNodeDisp ParseNodeDisp(List<string> fields)
    {
      if(fields != null)
      {
        if (string.Compare(FieldKeywords.bpi(fields[0]), EmbeddedResourceLoader.GetResourceString(18587), true) == 0)
        {
          int axis = 0 ;
          if (fields.Count == 6)
          {
            // An axis field that matches the resource string ignoring case leaves axis at 0. Any
            // other text must parse as an integer.
            if (string.Compare(fields[3], EmbeddedResourceLoader.GetResourceString(23775), true) != 0)
              axis = int.Parse(fields[3]) ;
            // Enum.Parse is given no ignore-case flag, so the direction text must match a
            // DIRECTION member name exactly or be a number.
            return new StructLoadNodeDisp(fields[1], int.Parse(fields[2]), axis, (DIRECTION)Enum.Parse(typeof(DIRECTION), fields[4]), double.Parse(fields[5], ZenviNia.ggBasic.ni)) { cdi = FieldKeywords.bqa(fields[0]) } ;
          }
          else
          {
            // A record with a name has one extra field, so the axis, direction and value come one
            // place later.
            if (string.Compare(fields[4], EmbeddedResourceLoader.GetResourceString(23775), true) != 0)
              axis = int.Parse(fields[4]) ;
            return new StructLoadNodeDisp(fields[2], int.Parse(fields[3]), axis, (DIRECTION)Enum.Parse(typeof(DIRECTION), fields[5]), double.Parse(fields[6], ZenviNia.ggBasic.ni)) { cdi = FieldKeywords.bqa(fields[0]), Name = fields[1] } ;
          }

        }


      }

      return null ;
    }
    internal override StructListType GetListType() { return StructListType.NODE ; }
  }
}
