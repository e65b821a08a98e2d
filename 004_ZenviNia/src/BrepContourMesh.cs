/*
 * Builds a height-coloured mesh of a Brep. A copy of the Brep is re-expressed by a change of basis
 * between world XY and the base plane, meshed coarsely and coloured per vertex by its Z in that
 * frame, then mapped back to world.
 */
using Rhino.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure.StructLists;
using Rhino.FileIO;

internal class BrepContourMesh : ZenviNia.Structure.StructObj
{
	internal Brep SourceBrep = null ;
	internal Rhino.Geometry.Mesh ContourMesh = new Rhino.Geometry.Mesh();
	internal Plane CutPlane ;
	public BrepContourMesh()
	{

	}
	internal BrepContourMesh(Brep brep, Plane basePlane)
	{
		CutPlane = basePlane ;
		SourceBrep = brep.DuplicateBrep();
		SourceBrep.Transform(Transform.ChangeBasis(Plane.WorldXY, basePlane));
		Mesh[] meshes = Mesh.CreateFromBrep(SourceBrep, MeshingParameters.Coarse);
		BoundingBox bb = SourceBrep.GetBoundingBox(false) ;
		double max = bb.Max.Z ;
		double diff = max - bb.Min.Z ;
		if(meshes != null)
		{
			for (int i = 0; i < meshes.Length; i++)
				ContourMesh.Append(meshes[i]);
			for (int i = 0; i < ContourMesh.Vertices.Count; i++)
				ContourMesh.VertexColors.Add(ZenviNia.ggBasic.contourColour(diff > 0 ? (max - ContourMesh.Vertices[i].Z) / diff : 0)) ;
		}

		ContourMesh.Transform(Transform.ChangeBasis(basePlane, Plane.WorldXY));
	}
}
