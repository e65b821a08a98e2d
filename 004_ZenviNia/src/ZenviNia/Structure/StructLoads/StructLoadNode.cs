/*
 * A node load that holds a force vector, a moment vector and an axis id for the nodes of its list.
 * The constructor replaces invalid vectors with zero and zeroes small components. AddToIfcModel
 * skips the load when both vectors are no longer than 1e-6. Otherwise it passes a single-force
 * load for the list's point connections to the load case.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry ;
using ZenviNia.Ifc ;
using ZenviNia.Structure.StructLists;

namespace ZenviNia.Structure.StructLoads
{
  public class StructLoadNode : StructLoad, IStructPointLoad, IStructLoadDirected
  {
    internal int AxisId = 0 ;
    internal Vector3d LoadVector = Vector3d.Zero ;
    internal Vector3d MomentVector = Vector3d.Zero ;
    /// <summary>
    /// A single node id becomes a one-item list string.
    /// </summary>
    public StructLoadNode(int node, int caseID, int axisID, Vector3d load, Vector3d moment) : this(node.ToString(), caseID, axisID, load, moment) { }
    public StructLoadNode(string list, int caseID, int axisID, Vector3d load, Vector3d moment) : base(list, caseID, 0)
    {
      double tol = 1e-6 ;
      // Components under 1e-6 in size become 0, so (0.0000005, 2, -3) is stored as (0, 2, -3).
      LoadVector = load.IsValid ? new Vector3d(Math.Abs(load.X) < tol ? 0 : load.X, Math.Abs(load.Y) < tol ? 0 : load.Y, Math.Abs(load.Z) < tol ? 0 : load.Z) : Vector3d.Zero ;
      MomentVector = moment.IsValid ? new Vector3d(Math.Abs(moment.X) < tol ? 0 : moment.X, Math.Abs(moment.Y) < tol ? 0 : moment.Y, Math.Abs(moment.Z) < tol ? 0 : moment.Z) : Vector3d.Zero ;
      AxisId = axisID ;
    }

    override internal void AddToIfcModel(IfcStructuralAnalysisModel model, IfcStructuralLoadCase loadCase)
    {
      double load = LoadVector.Length ;
      double tol = 1e-6 ;
      if (load > tol || MomentVector.Length > tol)
        loadCase.idn(cdh, GetPointConnections(), new IfcStructuralLoadSingleForce(model.dsq) { Force = LoadVector, Moment = MomentVector }, true, new List<int>()) ;
    }

    /// <summary>
    /// Gives subclasses a zero-force, zero-moment load on axis 0.
    /// </summary>
    protected StructLoadNode(string list, int caseID) : base(list, caseID, 0) { }

    internal static StructLoadNode Parse(string str, StructureModel.ScaleFactors scale)
    {
      List<string> fields = ZenviNia.Structure.StructObj.getFields(str) ;
      return ParseNodeLoad(fields, scale) ;
    }
    internal static StructLoadNode ParseNodeLoad(List<string> fields, StructureModel.ScaleFactors scale)
    {
      List<string> f = fields ;
      if (f != null && string.Compare(FieldKeywords.bpi(f[0]), EmbeddedResourceLoader.GetResourceString(20101), true) == 0)
      {
      }
      return null ;
    }
    internal override StructListType GetListType() { return StructListType.NODE ; }
  }
}
