/*
 * Converts structural models between Karamba and IFC in both directions. For export, the
 * Grasshopper model wrapper goes to the nested exporter, which writes units, materials, profiles,
 * nodes, supports, members and loads into a new IFC database. exportFromKaramba then hands that
 * database to ggGHUtil.BakeFromIFC together with detection tolerances. For import, an
 * IfcStructuralAnalysisModel is converted in a fixed order: grouped point connections, then curve
 * members, then surface members, and finally load cases. The order matters because each later step
 * looks up the nodes, elements and meshes that earlier steps stored in dictionaries keyed by IFC
 * step id. Materials, cross-sections and joints are shared by name or key across all members, and
 * the results are wrapped as Grasshopper objects in a ggKarambaModel.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Karamba.CrossSections;
using Karamba.Elements;
using Karamba.Geometry;
using Karamba.GHopper.Models;
using Karamba.Joints;
using Karamba.Loads;
using Karamba.Loads.Beam;
using Karamba.Materials;
using Karamba.Models;
using Karamba.Nodes;
using Karamba.Supports;
using Karamba.Utilities;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ZenviNia
{
    using Ifc;
    using STEP;
    using Structure;

    /// <summary>
    /// Static entry points for export and import, plus private convert overloads that are chosen by
    /// argument type for each IFC entity kind; only the nested exporter keeps state between its
    /// calls.
    /// </summary>
    public class ggKaramba
    {
        /// <summary>
        /// Always reports v2_2; nothing here inspects the loaded Karamba library.
        /// </summary>
        public static KarambaVersion Version
        {
            get
            {
                return KarambaVersion.v2_2;
            }
        }
        /// <summary>
        /// The model arrives as object and is cast with as, so anything other than a GH_Model
        /// reaches the exporter as null. Each call builds a fresh exporter, and with it a fresh IFC
        /// database and load-case cache.
        /// </summary>
        public static Ifc.DatabaseIfc exportKaramba(object karambaModel, ExportOptions options)
        {
            GH_Model model = karambaModel as GH_Model;
            return (new KarambaExporterToIfc(options)).exportKaramba(model);
        }


        /// <summary>
        /// Exports in non-compliant mode, so each shell becomes one triangulated face set rather
        /// than one surface member per triangle. The returned flag and the log are whatever
        /// BakeFromIFC produces.
        /// </summary>
        public static bool exportFromKaramba(object karambaModel, string filePath, bool independent, StructureAnalysisModel.ModelInformation info, string materialmapfile, ref string log)
        {
            Ifc.DatabaseIfc ifc = exportKaramba(karambaModel, new ExportOptions() { Compliant = false });  // Export Karamba model as IFC file
            IfcProject project = ifc.Project;
            // Naming is skipped when the export produced no project or no info was given; an empty
            // title or subtitle keeps the default project names.
            if (project != null && info != null)
            {
                if (!string.IsNullOrEmpty(info.Title))
                    project.Name = info.Title;
                if (!string.IsNullOrEmpty(info.SubTitle))
                    project.LongName = info.SubTitle;
            }
            // The node seek and vertical tolerances equal the 0.0005 tolerance the exporter writes
            // into the database, and the brace node tolerance is ten times that, so points merged
            // on export are found again here.
            IfcStructuralAnalysisModel.ConvertFromIfcOptions options = new IfcStructuralAnalysisModel.ConvertFromIfcOptions(new IfcStructuralAnalysisModel.DetectOptions(ifc.ScaleSI) { NodeSeekTolerance = 0.0005, FlexTolerance = 1e-06, VerticalTolerance = 0.0005, BraceNodeSeekTolerance = 0.005 });
            // Passed on as given, including a null or empty file name.
            options.MappingMaterialsFilename = materialmapfile;
            return ggGHUtil.BakeFromIFC(ifc, independent, filePath, options, ref log);
        }
        /// <summary>
        /// A file that yields no analysis model gives an empty ggKarambaModel. importKarambaIFC
        /// given null returns null instead, so callers of the two entry points see different empty
        /// results.
        /// </summary>
        public static ggKarambaModel importKaramba(string filePath)
        {
            IfcStructuralAnalysisModel ifcModel = ggGHUtil.FileToIFC(filePath);
            if (ifcModel == null)
                return new ggKarambaModel();
            return importKarambaIFC(ifcModel);
        }
        /// <summary>
        /// Returns null only for a null model. A member that throws during conversion is printed
        /// and skipped, so a partly broken file still yields the rest of the model.
        /// </summary>
        public static Structure.ggKarambaModel importKarambaIFC(IfcStructuralAnalysisModel sam)
        {
            if (sam != null)
            {
                // Factor from file length units to metres; it scales node coordinates, shell
                // meshes and thicknesses, and beam profile dimensions.
                double scale = sam.Database.ScaleSI;

                // Maps IFC step id to Karamba node. A node's ind is the dictionary count when it
                // was added, so nodes are numbered 0, 1, 2 in the order they are first met, either
                // here or as a curve member's end.
                Dictionary<int, Node> nodes = new Dictionary<int, Karamba.Nodes.Node>();
                List<Support> supports = new List<Support>();
                // Members are only collected in this loop and converted after it, so member ends
                // usually find the grouped point connections already present in nodes.
                List<IfcStructuralMember> members = new List<IfcStructuralMember>();
                // Only objects grouped into the analysis model are visited. A point connection
                // reachable only through a member's ConnectedBy is created later, while that curve
                // member is converted.
                List<IfcObjectDefinition> objs = sam.IsGroupedBy.SelectMany(x => x.RelatedObjects).ToList();
                foreach (IfcObjectDefinition id in objs)
                {
                    // Each grouped point connection becomes a node immediately, plus a support
                    // when it carries a boundary condition.
                    IfcStructuralPointConnection iPoint = id as IfcStructuralPointConnection;
                    if (iPoint != null)
                        convert(iPoint, supports, scale, nodes);
                    else
                    {
                        IfcStructuralCurveMember sm = id as IfcStructuralCurveMember;
                        if (sm != null)
                            members.Add(sm);
                        IfcStructuralSurfaceMember ssm = id as IfcStructuralSurfaceMember;
                        if (ssm != null)
                            members.Add(ssm);
                    }
                }
                // Materials, sections and joints are shared across members by name or text key.
                // Elements and meshes are keyed by step id so the load conversion can find them.
                Dictionary<string, FemMaterial> femMaterials = new Dictionary<string, FemMaterial>();
                Dictionary<string, CroSec> crossSections = new Dictionary<string, Karamba.CrossSections.CroSec>();
                Dictionary<string, Joint> joints = new Dictionary<string, Karamba.Joints.Joint>();
                Dictionary<int, BuilderElement> elements = new Dictionary<int, BuilderElement>();
                Dictionary<int, IMesh> meshReps = new Dictionary<int, IMesh>();
                // Curve members run before surface members. When an IFC ID is 0, the fallback
                // number for a beam therefore counts only beams, while for a shell it counts beams
                // and earlier shells.
                foreach (IfcStructuralCurveMember it in members.Where(x => x is IfcStructuralCurveMember))
                {
                    // An exception in one member, for example a member with fewer than two point
                    // connections, is printed and the loop continues with the next member.
                    try
                    {
                        convert(it, femMaterials, crossSections, elements, nodes, supports, joints, scale);
                    }
                    catch(Exception e)
                    {
                        ggBasic.printMessage(e.Message);
                    }
                }
                foreach (IfcStructuralSurfaceMember it in members.Where(x => x is IfcStructuralSurfaceMember))
                {
                    try
                    {
                        // A surface member without usable faces returns null without throwing; it
                        // then adds neither an element nor a mesh.
                        convert(it, femMaterials, crossSections, elements, nodes, supports, scale, meshReps);
                    }
                    catch (Exception e)
                    {
                        ggBasic.printMessage(e.Message);
                    }
                }
                // Loads come last because every load looks up its target node, element or mesh by
                // step id in the dictionaries filled above.
                List<Load> loads = new List<Load>();
                foreach (IfcStructuralLoadGroup action in sam.LoadedBy)
                {
                    // Only groups typed LOAD_CASE are read, and other group types are ignored. The
                    // group's name becomes the Karamba load case name.
                    if (action.PredefinedType == IfcLoadGroupTypeEnum.LOAD_CASE)
                    {
                        string loadCase = action.Name;
                        // A LOAD_CASE group that is not an IfcStructuralLoadCase contributes
                        // nothing, not even its grouped actions.
                        IfcStructuralLoadCase sc = action as IfcStructuralLoadCase;
                        if(sc != null)
                        {
                            Vector3d v = sc.SelfWeightVector;
                            // A gravity load is made only from a valid self-weight vector longer
                            // than 0.1. A zero vector yields none, while (0, 0, -1) yields a
                            // gravity load with that vector.
                            if (v.IsValid && v.Length > 0.1)
                                loads.Add(new GravityLoad(new Vector3(v.X, v.Y, v.Z), loadCase));
                            // Only IfcStructuralAction objects grouped under the case are
                            // converted. convert adds each load to the list itself, so its return
                            // value is not needed here.
                            foreach(IfcStructuralAction it in sc.IsGroupedBy.SelectMany(x => x.RelatedObjects).OfType<IfcStructuralAction>())
                            {
                                convert(it, loadCase, loads, nodes, elements, meshReps);
                            }
                        }
                    }                    
                }
                // Each converted Karamba object is wrapped in its Grasshopper type; the point list
                // holds node positions already scaled to metres.
                Structure.ggKarambaModel karambaModel = new Structure.ggKarambaModel();
                foreach (Karamba.Nodes.Node node in nodes.Values)
                    karambaModel.mPoints.Add(new Rhino.Geometry.Point3d(node.pos.X, node.pos.Y, node.pos.Z));
                karambaModel.mElements.AddRange(elements.Values.ToList().ConvertAll(x => new Karamba.GHopper.Elements.GH_Element(x)));
                karambaModel.mSupports.AddRange(supports.ConvertAll(x => new Karamba.GHopper.Supports.GH_Support(x)));
                karambaModel.mLoads.AddRange(loads.ConvertAll(x => new Karamba.GHopper.Loads.GH_Load(x)));
                karambaModel.mSections.AddRange(crossSections.Values.ToList().ConvertAll(x => new Karamba.GHopper.CrossSections.GH_CrossSection(x)));
                karambaModel.mMaterials.AddRange(femMaterials.Values.ToList().ConvertAll(x => new Karamba.GHopper.Materials.GH_FemMaterial(x)));
                karambaModel.mJoints.AddRange(joints.Values.ToList().ConvertAll(x => new Karamba.GHopper.Joints.GH_Joint(x)));
                return karambaModel;
            }
            return null;
        }

        /// <summary>
        /// Builds a beam between the member's first two point connections and registers its joint,
        /// material and cross-section in the shared dictionaries. The element id is "B" plus the
        /// IFC ID, or "B" plus elements.Count + 1 when the ID is 0. For example, with three
        /// elements already converted and an ID of 0, the id becomes "B4".
        /// </summary>
        private static BuilderBeam convert(IfcStructuralCurveMember member, Dictionary<string, FemMaterial> femMaterials, Dictionary<string, CroSec> crossSections, Dictionary<int, BuilderElement> elements, Dictionary<int, Node> nodes, List<Support> supports, Dictionary<string, Joint> joints, double scale)
        {
            int id = member.ID;
            string feId = "B" + (id == 0 ? elements.Count + 1 : id).ToString();
            List<Node> beamNodes = new List<Node>();
            // Twelve release slots: 0 to 5 for the start and 6 to 11 for the end, each in the
            // order X, Y, Z translation then X, Y, Z rotation. Null means rigid; a number is a
            // spring stiffness, with 0 for a release that has no usable stiffness.
            double?[] releaseDispl = new double?[12];
            // Only the first two connections are read, taken as start then end; any further
            // connections are ignored.
            List<IfcRelConnectsStructuralMember> conns = member.ConnectedBy.ToList();
            for (int i = 0; i < Math.Min(2, conns.Count); i++)
            {
                IfcRelConnectsStructuralMember conn = conns[i];
                IfcStructuralPointConnection ispc = conn.RelatedStructuralConnection as IfcStructuralPointConnection;
                if (ispc != null)
                {
                    // Reuses a node already converted for this step id and otherwise converts the
                    // connection here, which also adds its support. The check is needed because
                    // adding the same step id to nodes twice throws.
                    if (nodes.ContainsKey(ispc.StepId))
                        beamNodes.Add(nodes[ispc.StepId]);
                    else
                        beamNodes.Add(convert(ispc, supports, scale, nodes));
                }
                IfcBoundaryNodeCondition spc = conn.AppliedCondition as IfcBoundaryNodeCondition;
                if (spc != null)
                {
                    // An absent or rigid component leaves its slot null. A non-rigid one stores
                    // its stiffness, or 0 when the stiffness is missing or NaN. The index 6*i+k
                    // puts the end connection (i = 1) into slots 6 to 11.
                    if (spc.TranslationalStiffnessX != null && !spc.TranslationalStiffnessX.Rigid)
                        releaseDispl[6 * i + 0] = spc.TranslationalStiffnessX.Stiffness == null || double.IsNaN(spc.TranslationalStiffnessX.Stiffness.Measure) ? 0 : spc.TranslationalStiffnessX.Stiffness.Measure;
                    if (spc.TranslationalStiffnessY != null && !spc.TranslationalStiffnessY.Rigid)
                        releaseDispl[6 * i + 1] = spc.TranslationalStiffnessY.Stiffness == null || double.IsNaN(spc.TranslationalStiffnessY.Stiffness.Measure) ? 0 : spc.TranslationalStiffnessY.Stiffness.Measure;
                    if (spc.TranslationalStiffnessZ != null && !spc.TranslationalStiffnessZ.Rigid)
                        releaseDispl[6 * i + 2] = spc.TranslationalStiffnessZ.Stiffness == null || double.IsNaN(spc.TranslationalStiffnessZ.Stiffness.Measure) ? 0 : spc.TranslationalStiffnessZ.Stiffness.Measure;
                    if (spc.RotationalStiffnessX != null && !spc.RotationalStiffnessX.Rigid)
                        releaseDispl[6 * i + 3] = spc.RotationalStiffnessX.Stiffness == null || double.IsNaN(spc.RotationalStiffnessX.Stiffness.Measure) ? 0 : spc.RotationalStiffnessX.Stiffness.Measure;
                    if (spc.RotationalStiffnessY != null && !spc.RotationalStiffnessY.Rigid)
                        releaseDispl[6 * i + 4] = spc.RotationalStiffnessY.Stiffness == null || double.IsNaN(spc.RotationalStiffnessY.Stiffness.Measure) ? 0 : spc.RotationalStiffnessY.Stiffness.Measure;
                    if (spc.RotationalStiffnessZ != null && !spc.RotationalStiffnessZ.Rigid)
                        releaseDispl[6 * i + 5] = spc.RotationalStiffnessZ.Stiffness == null || double.IsNaN(spc.RotationalStiffnessZ.Stiffness.Measure) ? 0 : spc.RotationalStiffnessZ.Stiffness.Measure;
                }
            }
            // A joint is made only when some slot is non-null, that is, when at least one end is
            // not fully rigid.
            if (releaseDispl[4].HasValue || releaseDispl[5].HasValue || releaseDispl[10].HasValue || releaseDispl[11].HasValue || releaseDispl[0].HasValue || releaseDispl[1].HasValue || releaseDispl[2].HasValue || releaseDispl[3].HasValue || releaseDispl[6].HasValue || releaseDispl[7].HasValue || releaseDispl[8].HasValue || releaseDispl[9].HasValue)
            {
                // The key joins all twelve slots with underscores, and a null slot prints as empty
                // text. Releasing only the start's Y rotation without a stiffness gives
                // "____0_______", so beams with identical releases share one Joint.
                string joint = releaseDispl[0].ToString() + "_" + releaseDispl[1].ToString() + "_" + releaseDispl[2].ToString() + "_" + releaseDispl[3].ToString() + "_" + releaseDispl[4].ToString() + "_" + releaseDispl[5].ToString() + "_" +
                    releaseDispl[6].ToString() + "_" + releaseDispl[7].ToString() + "_" + releaseDispl[8].ToString() + "_" + releaseDispl[9].ToString() + "_" + releaseDispl[10].ToString() + "_" + releaseDispl[11].ToString();
                if (joints.ContainsKey(joint))
                    joints[joint].AddElemId(feId);
                else
                {
                    // New joints are named J1, J2 and so on, in the order they are created, and
                    // each records the ids of the beams that use it.
                    Joint jnt = new Karamba.Joints.Joint(releaseDispl) { name = "J" + (joints.Count + 1).ToString() };
                    jnt.AddElemId(feId);
                    joints.Add(joint, jnt);
                }
            }
            // beamNodes needs two entries. A member with fewer than two point connections throws
            // here and is then printed and skipped by the caller's catch.
            BuilderBeam shell = new BuilderBeam(beamNodes[0].ind, beamNodes[1].ind) { id = feId };
            // Cable, compression, pin-joined and tension members get bending_stiff set to false;
            // every other member type keeps the default.
            if (member.PredefinedType == IfcStructuralCurveMemberTypeEnum.CABLE || member.PredefinedType == IfcStructuralCurveMemberTypeEnum.COMPRESSION_MEMBER || member.PredefinedType == IfcStructuralCurveMemberTypeEnum.PIN_JOINED_MEMBER || member.PredefinedType == IfcStructuralCurveMemberTypeEnum.TENSION_MEMBER)
                shell.bending_stiff = false;
            IfcMaterial material = null;
            IfcProfileDef profile = null;
            member.MaterialProfile(ref material, ref profile);
            Karamba.Materials.FemMaterial fm = null;
            // A material that fails to convert is dropped, leaving the section without a material
            // rather than losing the beam.
            try
            {
                fm = createOrFind(material, femMaterials);
            }
            catch (Exception) { }
            CroSec cs = null;
            // Sections are shared by profile name. The first member with a given name builds the
            // section with its own material, and later members reuse it whatever their material.
            // An unnamed or missing profile gives no cross-section.
            if (profile != null && !string.IsNullOrEmpty(profile.Name))
            {
                if (!crossSections.ContainsKey(profile.Name))
                {
                    cs = convert(profile, scale, fm);
                    if (cs != null)
                        crossSections[profile.Name] = cs;
                }
                else
                    cs = crossSections[profile.Name];
            }
            if (cs != null)
                cs.AddElemId(feId);
            // Keyed by the member's step id, so a load can find its element through the structural
            // item it is assigned to.
            elements.Add(member.StepId, shell);
            return shell;
        }
        /// <summary>
        /// Builds a shell from the member's faces and, when it has thickness, a shared shell
        /// cross-section. It returns null and registers nothing when a face has more than one bound
        /// or when no triangle results. Ids follow the same rule as beams, with the prefix "S".
        /// </summary>
        private static BuilderShell convert(IfcStructuralSurfaceMember member, Dictionary<string, FemMaterial> femMaterials, Dictionary<string, CroSec> crossSections, Dictionary<int, BuilderElement> elements, Dictionary<int, Node> nodes, List<Support> supports, double scale, Dictionary<int, IMesh> meshReps)
        {
            int id = member.ID;
            string feId = "S" + (id == 0 ? elements.Count + 1 : id).ToString();
            // Thickness in metres; it is used both for the section name and for the layer.
            double th = member.Thickness * scale;
            var material = member.MaterialSelect as IfcMaterial;
            // Each face adds its own vertices, so neighbouring faces do not share mesh vertices;
            // coordinates are scaled to metres as they are added.
            List<IfcFace> faces = member.Representation.Extract<IfcFace>();
            Mesh3 mesh = new Mesh3();
            foreach (IfcFace face in faces)
            {
                SET<IfcFaceBound> bounds = face.Bounds;
                // A face with several bounds rejects the whole member, discarding any faces
                // already added to the mesh.
                if (bounds.Count > 1)
                    return null;
                var polyLoop = bounds.First().Bound as IfcPolyLoop;
                if (polyLoop != null)
                {
                    List<Point3d> pts = polyLoop.Polygon.ToList().ConvertAll(x => x.Location);
                    // A triangle gives one face and a quadrilateral gives two, split along the
                    // diagonal from the first to the third corner, so corners 0 to 3 become
                    // (0,1,2) and (0,2,3). Polygons with more than four points are skipped.
                    if (pts.Count <= 4)
                    {
                        int start = mesh.Vertices.Count;
                        foreach (var v in pts)
                            mesh.AddVertex(v.X * scale, v.Y * scale, v.Z * scale);
                        if (pts.Count == 4)
                        {
                            mesh.AddFace(start, start + 1, start + 2);
                            mesh.AddFace(start, start + 2, start + 3);
                        }
                        else
                            mesh.AddFace(start, start + 1, start + 2);
                    }
                }
            }
            if (mesh.Faces.Count < 1)
                return null;
            // Kept so that planar loads can later be spread over this shell's mesh.
            meshReps.Add(member.StepId, mesh);
            // The raw thickness, before scaling, is compared with the database tolerance, so a
            // zero-thickness shell gets no cross-section.
            if (member.Thickness > member.Database.Tolerance)
            {
                // Shell cross-sections are shared by thickness text and material. For example,
                // 0.2 gives "Th0.2", kept apart for each material.
                string crosecName = "Th" + th.ToString();
                // Two materials at 0.2 give the keys "Th0.2 A" and "Th0.2 B", but both sections
                // keep the display name "Th0.2".
                string crosecKey = crosecName + (material == null ? "" : " " + material.Name);
                Karamba.CrossSections.CroSec crosec = null;
                if (!crossSections.TryGetValue(crosecKey, out crosec))
                {
                    // When the material is null or does not convert, the section is created with
                    // an empty layer list.
                    List<CroSec_Shell_ElemData> layers = new List<CroSec_Shell_ElemData>();
                    FemMaterial msm = createOrFind(material, femMaterials);
                    if (msm != null)
                        layers.Add(new CroSec_Shell_ElemData(th, 0, msm));
                    crosec = new CroSec_Shell("", crosecName, "", System.Drawing.Color.Empty, layers);
                    if (crosec != null)
                        crossSections.Add(crosecKey, crosec);
                }
                if (crosec != null)
                    crosec.AddElemId(feId);
            }
            BuilderShell el = new BuilderShell(mesh) { id = feId };
            elements.Add(member.StepId, el);
            return el;
        }
        /// <summary>
        /// Converts an IFC material once per material name and caches the result; later members
        /// with the same name get the cached object even if their IFC materials differ. A null
        /// material gives null.
        /// </summary>
        private static FemMaterial createOrFind(IfcMaterial material, Dictionary<string, Karamba.Materials.FemMaterial> femMaterials)
        {
            if (material == null)
                return null;
            Karamba.Materials.FemMaterial fm = null;
            if (femMaterials.TryGetValue(material.Name, out fm))
                return fm;
            StructMaterial m = material.convert();
            // The shear modulus falls back to E / (2(1 + ν)) when G is below 1e-5. For E = 210000
            // and ν = 0.3, that gives about 80769.
            double G = m.G < 1e-05 ? m.E / (2 * (1 + m.ν)) : m.G;
            // Moduli and yield stress are divided by 1000, and the density ρ becomes ρ·9.806/1000.
            // The exporter multiplies moduli by 1000 and the density by 101.978…, which equals
            // 1000/9.806, so a metric round trip restores the IFC values.
            fm = new FemMaterial_Isotrop("", material.Name, m.E / 1000, G / 1000, G / 1000, m.ρ * 9.806 / 1000, m.Fy / 1000, 0, FemMaterial.FlowHypothesis.Isotropic, m.α, System.Drawing.Color.Empty);
            femMaterials[material.Name] = fm;
            return fm;
        }
        private static Node convert(IfcStructuralPointConnection spc, List<Support> supports, double scale, Dictionary<int, Node> nodes)
        {
            // The new node's index is the current count, so indices run 0, 1, 2 in conversion
            // order, and beams and supports refer to nodes by that index.
            int nr = nodes.Count;
            Point3d loc = spc.Vertex.VertexGeometry.Location;
            Node n = new Node(nr, new Point3(loc.X, loc.Y, loc.Z) * scale);
            // Throws if this step id was already converted, so callers must check nodes first.
            nodes.Add(spc.StepId, n);
            IfcBoundaryNodeCondition bnc = spc.AppliedCondition;
            // The support refers to the node by its index and is added only when the connection
            // carries a boundary condition.
            if (bnc != null)
                supports.Add(convert(bnc, nr));
            return n;
        }
        /// <summary>
        /// A component counts as fixed only when it is present and rigid, so springs and absent
        /// components both become free and spring values are not carried over. The support plane is
        /// the global XY plane at the origin.
        /// </summary>
        private static Support convert(IfcBoundaryNodeCondition bnc, int pos)
        {
            List<bool> c = new List<bool>();
            IfcTranslationalStiffnessSelect ifcTranslationalStiffness_0 = bnc.TranslationalStiffnessX;
            IfcTranslationalStiffnessSelect ifcTranslationalStiffness_1 = bnc.TranslationalStiffnessY;
            IfcTranslationalStiffnessSelect ifcTranslationalStiffness_2 = bnc.TranslationalStiffnessZ;
            IfcRotationalStiffnessSelect ifcRotationalStiffness_0 = bnc.RotationalStiffnessX;
            IfcRotationalStiffnessSelect ifcRotationalStiffness_1 = bnc.RotationalStiffnessY;
            IfcRotationalStiffnessSelect ifcRotationalStiffness_2 = bnc.RotationalStiffnessZ;
            c.Add(ifcTranslationalStiffness_0 != null && ifcTranslationalStiffness_0.Rigid ? true : false);
            c.Add(ifcTranslationalStiffness_1 != null && ifcTranslationalStiffness_1.Rigid ? true : false);
            c.Add(ifcTranslationalStiffness_2 != null && ifcTranslationalStiffness_2.Rigid ? true : false);
            c.Add(ifcRotationalStiffness_0 != null && ifcRotationalStiffness_0.Rigid ? true : false);
            c.Add(ifcRotationalStiffness_1 != null && ifcRotationalStiffness_1.Rigid ? true : false);
            c.Add(ifcRotationalStiffness_2 != null && ifcRotationalStiffness_2.Rigid ? true : false);
            return new Support(pos, c, new Plane3(Point3.Zero, Vector3.XAxis, Vector3.YAxis));
        }
        /// <summary>
        /// Converts an IFC profile to a Karamba beam section. Dimensions are multiplied by siScale
        /// * 100, turning file units into centimetres: a 300 mm depth in a millimetre file (scale
        /// 0.001) becomes 30.
        /// </summary>
        private static CroSec_Beam convert(IfcProfileDef profile, double siScale, Karamba.Materials.FemMaterial material)
        {
            double factor = siScale * 100;
            Karamba.CrossSections.CroSec_Beam crosec = null;
            System.Drawing.Color cl = System.Drawing.Color.Empty;
            IfcIShapeProfileDef iShapeProfile = profile as IfcIShapeProfileDef;
            // Both flanges take the overall width and the flange thickness, since the IFC I-shape
            // holds a single value for each.
            if (iShapeProfile != null)
                crosec = new CroSec_I("", profile.Name, "", cl, material, iShapeProfile.OverallDepth * factor, iShapeProfile.OverallWidth * factor, iShapeProfile.OverallWidth * factor, iShapeProfile.FlangeThickness * factor, iShapeProfile.FlangeThickness * factor, iShapeProfile.WebThickness * factor, iShapeProfile.FilletRadius * factor, 0, 0);
            else
            {
                // In IFC, a hollow rectangle is a subtype of the rectangle profile, so it also
                // passes this test and is then picked out by the second cast. YDim is the height,
                // XDim gives both widths, and a solid rectangle gets wall thickness and fillet 0.
                IfcRectangleProfileDef rectProfile = profile as IfcRectangleProfileDef;
                if (rectProfile != null)
                {
                    IfcRectangleHollowProfileDef rectHollowProfile = profile as IfcRectangleHollowProfileDef;
                    double wallThickness = rectHollowProfile == null ? 0 : rectHollowProfile.WallThickness * factor;
                    crosec = new CroSec_Box("", profile.Name, "", cl, material, rectProfile.YDim * factor, rectProfile.XDim * factor, rectProfile.XDim * factor, wallThickness, wallThickness, wallThickness, rectHollowProfile == null ? 0 : rectHollowProfile.OuterFilletRadius * factor, -1);
                }
                else
                {
                    IfcCircleProfileDef circleProfile = profile as IfcCircleProfileDef;
                    if (circleProfile != null)
                    {
                        // The diameter is twice the radius; a solid circle gets wall thickness 0.
                        IfcCircleHollowProfileDef circHollowProfile = profile as IfcCircleHollowProfileDef;
                        crosec = new CroSec_Circle("", profile.Name, "", cl, material, circleProfile.Radius * 2 * factor, circHollowProfile == null ? 0 : circHollowProfile.WallThickness * factor);
                    }
                    else
                    {
                        // Any other profile type falls back to a solid circle of diameter 50 that
                        // keeps the profile's name.
                        crosec = new CroSec_Circle("", profile.Name, "", cl, material, 50, 0);
                    }
                }
            }
            // Named single-value properties override the computed section values. Names match
            // case-insensitively, and the measures are used as stored, without the dimension
            // factor.
            foreach (var prop in profile.HasProperties.SelectMany(x => x.Properties.Select(y => y.Value)).OfType<IfcPropertySingleValue>().ToList())
            {
                // A property whose value has another measure type makes the cast give null and
                // throw; only that property is printed and skipped.
                try
                {
                    if (String.Compare(prop.Name, "CrossSectionArea", true) == 0)
                    {
                        IfcAreaMeasure iAM = prop.NominalValue as IfcAreaMeasure;
                        crosec.A = iAM.Measure;
                    }
                    if (String.Compare(prop.Name, "MomentOfInertiaY", true) == 0)
                    {
                        IfcMomentOfInertiaMeasure iMIY = prop.NominalValue as IfcMomentOfInertiaMeasure;
                        crosec.Iyy = iMIY.Measure;
                    }
                    if (String.Compare(prop.Name, "MomentOfInertiaZ", true) == 0)
                    {
                        IfcMomentOfInertiaMeasure iMIZ = prop.NominalValue as IfcMomentOfInertiaMeasure;
                        crosec.Izz = iMIZ.Measure;
                    }
                    if (String.Compare(prop.Name, "TorsionalConstantX", true) == 0)
                    {
                        IfcMomentOfInertiaMeasure iMITX = prop.NominalValue as IfcMomentOfInertiaMeasure;
                        crosec.Ipp = iMITX.Measure;
                    }
                    if (String.Compare(prop.Name, "ShearAreaZ", true) == 0)
                    {
                        IfcAreaMeasure iAMZ = prop.NominalValue as IfcAreaMeasure;
                        crosec.Az = iAMZ.Measure;
                    }
                    if (String.Compare(prop.Name, "ShearAreaY", true) == 0)
                    {
                        IfcAreaMeasure iAMY = prop.NominalValue as IfcAreaMeasure;
                        crosec.Ay = iAMY.Measure;
                    }
                }
                catch(Exception e)
                {
                    ggBasic.printMessage(e.Message);
                }
            }
            return crosec;
        }

        /// <summary>
        /// Converts one structural action into a Karamba load, adds it to loads and returns it. It
        /// returns null when the action is unassigned, when its target was never converted, or when
        /// its load type is not handled. Forces are divided by 1000, matching the exporter's
        /// multiplication by 1000 for metric units.
        /// </summary>
        private static Load convert(IfcStructuralAction action, string loadCase, List<Load> loads, Dictionary<int, Node> nodes, Dictionary<int, BuilderElement> elements, Dictionary<int, IMesh> mesh)
        {
            if (action == null)
                return null;
            // Anything other than GLOBAL_COORDS is treated as local.
            LoadOrientation orientation = action.GlobalOrLocal == IfcGlobalOrLocalEnum.GLOBAL_COORDS ? LoadOrientation.global : LoadOrientation.local;
            IfcRelConnectsStructuralActivity rel = action.AssignedToStructuralItem;
            if (rel == null)
                return null;
            IfcStructuralActivityAssignmentSelect sm = rel.RelatingElement;
            IfcStructuralLoad loadObj = action.AppliedLoad;
            IfcStructuralPointConnection ifcNode = sm as IfcStructuralPointConnection;
            // A single force on a known node becomes a point load carrying forces and moments. Any
            // other case falls through to the element lookup, which cannot match a node's step id
            // and so returns null.
            if (ifcNode != null)
            {
                Node node = null;
                if (nodes.TryGetValue(ifcNode.StepId, out node))
                {
                    IfcStructuralLoadSingleForce load = loadObj as IfcStructuralLoadSingleForce;
                    if (load != null)
                    {
                        PointLoad pl = new PointLoad(node.ind, new Vector3(load.ForceX / 1000, load.ForceY / 1000, load.ForceZ / 1000), new Vector3(load.MomentX / 1000, load.MomentY / 1000, load.MomentZ / 1000), loadCase, false);
                        loads.Add(pl);
                        return pl;
                    }
                }
            }
            BuilderElement el = null;
            // Loads on members whose conversion failed or returned null are dropped here.
            if (!elements.TryGetValue(sm.StepId, out el))
                return null;
            IfcStructuralCurveAction iscr = action as IfcStructuralCurveAction;
            if (iscr != null)
            {
                // A linear action carrying a linear force becomes a uniformly distributed load on
                // the element's id, keeping the action's orientation.
                if (iscr is IfcStructuralLinearAction)
                {
                    IfcStructuralLoadLinearForce load = loadObj as IfcStructuralLoadLinearForce;
                    if (load != null)
                    {
                        Vector3d v = load.LinearForce / 1000;
                        UniformlyDistLoad_OLD lud = new UniformlyDistLoad_OLD(el.id, new Vector3(v.X, v.Y, v.Z), orientation, loadCase);
                        loads.Add(lud);
                        return lud;
                    }
                }
                // Any other curve action carrying a single force becomes a strain load whose force
                // components are negated and not divided by 1000.
                IfcStructuralLoadSingleForce load1 = loadObj as IfcStructuralLoadSingleForce;
                if (load1 != null)
                {
                    StrainLoad sl = new StrainLoad(el.id, new Vector3(-load1.ForceX, -load1.ForceY, -load1.ForceZ), new Vector3(0,0,0), loadCase);
                    loads.Add(sl);
                    return sl;
                }
            }
            else if (action is IfcStructuralPlanarAction)
            {
                IfcStructuralLoadPlanarForce load = loadObj as IfcStructuralLoadPlanarForce;
                if (load != null)
                {
                    // A planar force needs the mesh kept by the surface conversion; without that
                    // mesh the load is dropped.
                    if (!mesh.ContainsKey(sm.StepId))
                        return null;
                    IMesh m = mesh[sm.StepId];
                    Vector3d v = load.PlanarForce / 1000;
                    // The vertex loads are computed on the unit load before it is wrapped in the
                    // MeshLoad. The MeshLoad is added to loads even though this branch returns
                    // null.
                    MeshUnitLoad unitLoad = new MeshUnitLoad(m, orientation, new List<Vector3>() { new Vector3(v.X, v.Y, v.Z) }, new List<bool>() { false, true });
                    unitLoad.calculateMeshVertexLoads();
                    MeshLoad ml = new MeshLoad(new List<Vector3>() { new Vector3(v.X, v.Y, v.Z) }, loadCase);
                    ml.SetModelUnitLoads(new ModelUnitLoads(new List<Point3>(), new List<string>(), unitLoad));
                    loads.Add(ml);
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// Holds one IFC database and one load-case cache. Every exportKaramba call on an instance
        /// writes into the same database and returns it.
        /// </summary>
        internal class KarambaExporterToIfc
        {
            private DatabaseIfc mDatabase;
            private ExportOptions mExportOptions;
            /// <summary>
            /// Load cases by Karamba load case name, so gravity, point and element loads with the
            /// same name share one IFC load case.
            /// </summary>
            Dictionary<string, IfcStructuralLoadCase> mLoadCases = new Dictionary<string, IfcStructuralLoadCase>();
            internal KarambaExporterToIfc(ExportOptions options)
            {
                // Writes IFC4 when requested and IFC2x3 otherwise; the release also decides how
                // unequal-flange trapezoid sections are written.
                ReleaseVersion release = (options.IFC4 ? ReleaseVersion.IFC4 : ReleaseVersion.IFC2x3);
                mDatabase = new DatabaseIfc(true, release);
                mExportOptions = options;
            }

            /// <summary>
            /// Returns the load case for the load's name, creating it in the model the first time
            /// that name is met.
            /// </summary>
            private IfcStructuralLoadCase identifyLoadCase(IfcStructuralAnalysisModel model, Load load)
            {
                IfcStructuralLoadCase lc = null;
                string loadCase = load.LcName;
                if (mLoadCases.TryGetValue(loadCase, out lc))
                    return lc;
                lc = new IfcStructuralLoadCase(model, loadCase);
                mLoadCases[loadCase] = lc;
                return lc;
            }

            internal DatabaseIfc exportKaramba(GH_Model karamba)
            {
                DatabaseIfc ifc = mDatabase;
                // This 0.0005 tolerance is passed to every FindOrCreatePoint call, decides equal
                // trapezoid flanges, wall thickness and spring displacements, and matches the
                // re-import tolerances in exportFromKaramba.
                ifc.Tolerance = 0.0005;
                double tol = ifc.Tolerance;
                // Requires an active Rhino document; its angle tolerance decides whether a support
                // plane counts as rotated.
                double angleTol = Rhino.RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
                double massTol = 1e-06;
                IfcBuilding building = new IfcBuilding(ifc, "KarambaBuilding");
                // The unit system comes from the INI setting, with a second lookup under the key
                // spelled "UnitsSytem". Only a value equal to "imperial", ignoring case, switches
                // the units.
                string unit = INIReader.Instance().asString("UnitsSystem", "");
                if (string.IsNullOrEmpty(unit))
                    unit = INIReader.Instance().asString("UnitsSytem", "");
                bool imperial = false;
                IfcProject project = null;
                if (!string.IsNullOrEmpty(unit))
                {
                    imperial = string.Compare(unit, "imperial", true) == 0;
                }
                // The imperial branch declares conversion-based and derived units for length,
                // area, volume, mass, force, stress, moment, line and area loads and temperature.
                // The metric branch declares only metres for length.
                if (imperial)
                {
                    List<IfcUnit> units = new List<IfcUnit>();
                    imperial = true;
                    IfcConversionBasedUnit feet = new IfcConversionBasedUnit(IfcUnitEnum.LENGTHUNIT, "Feet", new IfcMeasureWithUnit(new IfcLengthMeasure(Units.FeetToMetre), ifc.Factory.SILength));
                    units.Add(feet);
                    units.Add(new IfcSIUnit(ifc, IfcUnitEnum.PLANEANGLEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.RADIAN));
                    IfcConversionBasedUnit sqft = new IfcConversionBasedUnit(IfcUnitEnum.AREAUNIT, "SquareFeet", new IfcMeasureWithUnit(new IfcAreaMeasure(Units.FeetToMetre * Units.FeetToMetre), ifc.Factory.SIArea));
                    units.Add(sqft);
                    IfcConversionBasedUnit cuft = new IfcConversionBasedUnit(IfcUnitEnum.VOLUMEUNIT, "CubicFeet", new IfcMeasureWithUnit(new IfcVolumeMeasure(Units.FeetToMetre * Units.FeetToMetre * Units.FeetToMetre), ifc.Factory.SIVolume));
                    units.Add(cuft);
                    IfcConversionBasedUnit slug = new IfcConversionBasedUnit(IfcUnitEnum.MASSUNIT, "Slug", new IfcMeasureWithUnit(new IfcMassMeasure(14.5939029), new IfcSIUnit(ifc, IfcUnitEnum.MASSUNIT, IfcSIPrefix.KILO, IfcSIUnitName.GRAM)));
                    units.Add(slug);
                    units.Add(new IfcDerivedUnit(new IfcDerivedUnitElement(slug, 1), new IfcDerivedUnitElement(cuft, -1), IfcDerivedUnitEnum.MASSDENSITYUNIT));
                    IfcSIUnit lb = new IfcSIUnit(ifc, IfcUnitEnum.FORCEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.NEWTON);
                    IfcMeasureWithUnit lbFactor = new IfcMeasureWithUnit(new IfcForceMeasure(1 / Units.getForceUnitFactor(Units.Force.Pound)), lb);
                    IfcConversionBasedUnit pound = new IfcConversionBasedUnit(IfcUnitEnum.FORCEUNIT, "Kips", lbFactor);
                    units.Add(pound);
                    IfcConversionBasedUnit inch = new IfcConversionBasedUnit(IfcUnitEnum.LENGTHUNIT, "Inches", new IfcMeasureWithUnit(new IfcLengthMeasure(0.0254), ifc.Factory.SILength));
                    units.Add(new IfcDerivedUnit(new IfcDerivedUnitElement(pound, 1), new IfcDerivedUnitElement(inch, -2), IfcDerivedUnitEnum.MODULUSOFELASTICITYUNIT));
                    IfcDerivedUnitElement iduPound = new IfcDerivedUnitElement(pound, 1);
                    units.Add(new IfcDerivedUnit(iduPound, new IfcDerivedUnitElement(feet, 1), IfcDerivedUnitEnum.TORQUEUNIT));
                    units.Add(new IfcDerivedUnit(iduPound, new IfcDerivedUnitElement(feet, -1), IfcDerivedUnitEnum.LINEARFORCEUNIT));
                    units.Add(new IfcDerivedUnit(iduPound, new IfcDerivedUnitElement(feet, -2), IfcDerivedUnitEnum.PLANARFORCEUNIT));
                    IfcSIUnit kelvin = new IfcSIUnit(ifc, IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT, IfcSIPrefix.NONE, IfcSIUnitName.KELVIN);
                    IfcConversionBasedUnit fahrenheit = new IfcConversionBasedUnit(IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT, "Fahrenheit", new IfcMeasureWithUnit(new IfcThermodynamicTemperatureMeasure(5.0 / 9.0), kelvin));
                    units.Add(fahrenheit);
                    units.Add(new IfcDerivedUnit(new IfcDerivedUnitElement(fahrenheit, -1), IfcDerivedUnitEnum.THERMALEXPANSIONCOEFFICIENTUNIT));
                    project = new IfcProject(building, "KarambaProject") { UnitsInContext = new IfcUnitAssignment(units) };
                }
                else
                    project = new IfcProject(building, "KarambaProject", IfcUnitAssignment.Length.Meter);
                IfcStructuralAnalysisModel model = building.CreateOrFindStructAnalysisModel();
                // The Karamba model is read from GH_Model's Value property through reflection.
                Karamba.Models.Model karambaModel = typeof(GH_Model).GetProperty("Value").GetValue(karamba) as Karamba.Models.Model;
                Dictionary<Guid, IfcMaterial> femMaterials = new Dictionary<Guid, IfcMaterial>();
                // Each gravity load sets the self-weight vector of its named load case.
                foreach (GravityLoad g in karambaModel.gravities.Values)
                    identifyLoadCase(model, g).SelfWeightVector = new Vector3d(g.force.X, g.force.Y, g.force.Z);
                // IFC materials are keyed by Karamba guid, so elements can later find theirs
                // through their cross-section's material.
                foreach (FemMaterial ret in karambaModel.materials)
                {
                    string name = ret.name;
                    IfcMaterial mat = new IfcMaterial(ifc, name);
                    // Every material is written with a Poisson ratio of 0.3.
                    double poisson = 0.3;
                    double youngs = ret.E(0);
                    double shear = ret.G3(0);
                    double density = ret.gamma();
                    double tCoeff = ret.alphaT(0);
                    double yieldStress = 0;
                    if (imperial)
                    {
                        youngs *= 0.00694444;
                        shear *= 0.00694444;
                        tCoeff *= 5.0 / 9.0;
                        density *= 31.080997078386275;
                        yieldStress *= 0.00694444;
                    }
                    else
                    {
                        // For metric units, moduli are multiplied by 1000 and gamma by 101.978…,
                        // which reverses createOrFind on import; the thermal coefficient is left
                        // unchanged.
                        youngs *= 1000;
                        shear *= 1000;
                        density *= 101.97838058331635;
                        yieldStress *= 1000;
                    }
                    if (Math.Abs(yieldStress) > tol)
                        mat.SetSteel(0, youngs, shear, poisson, tCoeff, density, yieldStress, 0, 0, 0, 0, 0, new List<int>());
                    else
                        mat.SetMechanical(0, youngs, shear, poisson, tCoeff, density, new List<int>());
                    femMaterials[ret.guid] = mat;
                }
                Dictionary<Guid, IfcProfileDef> profiles = new Dictionary<Guid, IfcProfileDef>();
                Dictionary<Guid, IfcPropertySet> springProps = new Dictionary<Guid, IfcPropertySet>();
                Dictionary<Guid, string> shells = new Dictionary<Guid, string>();
                // Profiles are built per cross-section guid, and names are made up from dimensions
                // when a section has none. Shell sections record only their name, springs become a
                // property set, and other types get no profile. Karamba's section dimensions are
                // centimetres; the profiles are written in metres.
                foreach (CroSec cs in karambaModel.crosecs)
                {
                    IfcProfileDef profile = null;
                    string csName = cs.name;
                    if (cs is CroSec_I)
                    {
                        Karamba.CrossSections.CroSec_Box box = cs as Karamba.CrossSections.CroSec_Box;
                        if (box != null)
                        {
                            Karamba.CrossSections.CroSec_Trapezoid trap = cs as Karamba.CrossSections.CroSec_Trapezoid;
                            if (trap != null)
                            {
                                // A trapezoid whose flange widths are equal within tolerance is
                                // written as a plain rectangle.
                                if (Math.Abs(trap.lf_width - trap.uf_width) < tol)
                                {
                                    string name = !string.IsNullOrEmpty(csName) ? csName : trap._height.ToString() + "x" + trap.uf_width.ToString();
                                    // An unnamed trapezoid of height 30 and width 20 is named
                                    // "30x20" and becomes a 0.2 by 0.3 rectangle in metres.
                                    profile = new IfcRectangleProfileDef(ifc, name, trap.lf_width / 100, trap._height / 100);
                                }
                                else
                                {
                                    string profName = !string.IsNullOrEmpty(csName) ? csName : "TRAP" + trap._height.ToString() + "x" + trap.uf_width.ToString() + "-" + trap.lf_width.ToString();
                                    // The generated name replaces csName, so later beam and column
                                    // types take the TRAP name as well.
                                    csName = profName;
                                    // At IFC2x3 or earlier, only a bare named IfcProfileDef is
                                    // written; later releases get a trapezium profile with both
                                    // widths and the height.
                                    if ((int)ifc.Release <= (int)ReleaseVersion.IFC2x3)
                                        profile = new IfcProfileDef(ifc, profName);
                                    else
                                        profile = new IfcTrapeziumProfileDef(ifc, profName, trap.lf_width / 100, trap.uf_width / 100, trap._height / 100, 0);
                                }
                            }
                            else
                            {
                                // An unnamed box of height 30, width 20 and thickness 1 is named
                                // "RHS30x20x1" and becomes a hollow rectangle 0.2 wide, 0.3 high,
                                // with a 0.01 wall.
                                string name = !string.IsNullOrEmpty(csName) ? csName : "RHS" + box._height.ToString() + "x" + box.uf_width.ToString() + "x" + box.uf_thick.ToString();
                                profile = new IfcRectangleHollowProfileDef(ifc, name, box.uf_width / 100, box._height / 100, box.uf_thick / 100);
                            }
                        }
                        else
                        {
                            CroSec_I ibeam = cs as CroSec_I;
                            string name = !string.IsNullOrEmpty(csName) ? csName : "I" + ibeam._height.ToString() + "x" + ibeam.uf_width.ToString() + "x" + ibeam.w_thick.ToString() + "x" + ibeam.uf_thick.ToString();
                            // The I-shape uses the upper flange's width and thickness for the
                            // whole profile; the fillet radius is converted to metres as well.
                            profile = new IfcIShapeProfileDef(ifc, name, ibeam.uf_width / 100, ibeam._height / 100, ibeam.w_thick / 100, ibeam.uf_thick / 100) { FilletRadius = ibeam.fillet_r / 100 };
                        }
                    }
                    else
                    {
                        CroSec_Circle circ = cs as CroSec_Circle;
                        if (circ != null)
                        {
                            // getHeight is a diameter, so h/200 gives a radius in metres. For
                            // example, h = 10 with wall 0.5 gives "CHS10x0.5" with radius 0.05 and
                            // wall 0.005, while a wall within tolerance gives a solid "CIRC10".
                            double h = circ.getHeight();
                            double wt = circ.getThickness();
                            profile = wt > ifc.Tolerance ? (IfcProfileDef)new IfcCircleHollowProfileDef(ifc, string.IsNullOrEmpty(csName) ? "CHS" + h.ToString() + "x" + wt.ToString() : csName, h / 200, wt / 100) : new IfcCircleProfileDef(ifc, string.IsNullOrEmpty(csName) ? "CIRC" + h.ToString() : csName, h / 200);
                        }
                        else
                        {
                            Karamba.CrossSections.CroSec_Shell shell = cs as Karamba.CrossSections.CroSec_Shell;
                            if (shell != null)
                                shells[shell.guid] = shell.name;
                            else
                            {
                                Karamba.CrossSections.CroSec_Spring spring = cs as Karamba.CrossSections.CroSec_Spring;
                                if (spring != null)
                                {
                                    // A spring section becomes a property set holding its name and
                                    // each stiffness that has a value; the set is attached later
                                    // to the spring's curve member.
                                    List<IfcProperty> props = new List<IfcProperty>();
                                    props.Add(new IfcPropertySingleValue(ifc, "Name", new IfcLabel(cs.name)));
                                    if (spring.props != null)
                                    {
                                        double?[] values = spring.props;
                                        if (values[0].HasValue)
                                            props.Add(new IfcPropertySingleValue(ifc, "StiffnessX", new IfcLinearStiffnessMeasure(values[0].Value)));
                                        if (values[1].HasValue)
                                            props.Add(new IfcPropertySingleValue(ifc, "StiffnessY", new IfcLinearStiffnessMeasure(values[1].Value)));
                                        if (values[2].HasValue)
                                            props.Add(new IfcPropertySingleValue(ifc, "StiffnessZ", new IfcLinearStiffnessMeasure(values[2].Value)));
                                        if (values[3].HasValue)
                                            props.Add(new IfcPropertySingleValue(ifc, "StiffnessXX", new IfcRotationalStiffnessMeasure(values[3].Value)));
                                        if (values[4].HasValue)
                                            props.Add(new IfcPropertySingleValue(ifc, "StiffnessYY", new IfcRotationalStiffnessMeasure(values[4].Value)));
                                        if (values[5].HasValue)
                                            props.Add(new IfcPropertySingleValue(ifc, "StiffnessZZ", new IfcRotationalStiffnessMeasure(values[5].Value)));
                                    }
                                    springProps[spring.guid] = new IfcPropertySet("SpringProperties", props);
                                }
                            }
                        }
                    }
                    // Only sections that produced a profile are stored and get mechanical
                    // properties. The props entries 1, 2, 3, 4, 9 and 13 are copied under the
                    // names that convert(IfcProfileDef) reads back on import.
                    if (profile != null)
                    {
                        profiles[cs.guid] = profile;
                        if (cs.props != null)
                        {
                            Pset_ProfileMechanical mech = new Pset_ProfileMechanical(profile);
                            mech.CrossSectionArea = cs.props[1].Value;
                            mech.ShearAreaY = cs.props[2].Value;
                            mech.ShearAreaZ = cs.props[3].Value;
                            mech.MomentOfInertiaY = cs.props[4].Value;
                            mech.MomentOfInertiaZ = cs.props[9].Value;
                            mech.TorsionalConstantX = cs.props[13].Value;
                        }
                    }
                }
                // Node keys are Karamba indices plus one; the same numbers index nds and serve as
                // ids passed to FindOrCreatePoint.
                Dictionary<int, Rhino.Geometry.Point3d> nodes = new Dictionary<int, Point3d>();
                // Holds the IFC point connection for each node number. An unset slot reads as
                // null, so connections are created on first use by loads, supports or elements.
                var nds = new StructureArray<IfcStructuralPointConnection>(null, 1);
                foreach (Karamba.Nodes.Node n in karambaModel.nodes)
                {
                    if (n != null)
                        nodes[n.ind + 1] = new Point3d(n.pos.X, n.pos.Y, n.pos.Z);
                }
                // Point loads whose force is below 1e-6 are skipped, and only the force vector is
                // written. The force is scaled by 1000 for metric units and left unchanged for
                // imperial.
                foreach (PointLoad pLoad in karambaModel.ploads)
                {
                    if (pLoad.force.Length < 1e-6)
                        continue;
                    int nr = pLoad.node_ind + 1;
                    IfcStructuralPointConnection spcLoad = nds[nr];
                    if (spcLoad == null)
                        nds[nr] = spcLoad = model.FindOrCreatePoint(nodes[nr], null, tol, nr);
                    if (spcLoad != null)
                    {
                        new IfcStructuralPointAction(identifyLoadCase(model, pLoad), spcLoad, new IfcStructuralLoadSingleForce(ifc) { Force = new Vector3d(pLoad.force.X, pLoad.force.Y, pLoad.force.Z) * (imperial ? 1 : 1000) }, true);
                    }
                }
                // Each support reuses or creates its node's point connection and then replaces
                // that connection's boundary condition.
                foreach (Support support in karambaModel.supports)
                {
                    int nr = support.node_ind + 1;
                    IfcStructuralPointConnection spcSupport = nds[nr];
                    if (spcSupport == null)
                        nds[nr] = spcSupport = model.FindOrCreatePoint(nodes[nr], null, ifc.Tolerance, nr);
                    if (spcSupport != null)
                    {
                        // A fixed component becomes rigid. A free component with a displacement
                        // value above tolerance becomes a stiffness of that value; otherwise it
                        // stays free.
                        IfcTranslationalStiffnessSelect sti = new IfcTranslationalStiffnessSelect(support.Condition[0]);
                        IfcTranslationalStiffnessSelect sti1 = new IfcTranslationalStiffnessSelect(support.Condition[1]);
                        IfcTranslationalStiffnessSelect sti2 = new IfcTranslationalStiffnessSelect(support.Condition[2]);
                        if (!support.Condition[0] && Math.Abs(support._displacement[0]) > tol)
                            sti = new IfcTranslationalStiffnessSelect((double)support._displacement[0]);
                        if (!support.Condition[1] && Math.Abs(support._displacement[1]) > tol)
                            sti1 = new IfcTranslationalStiffnessSelect((double)support._displacement[1]);
                        if (!support.Condition[2] && Math.Abs(support._displacement[2]) > tol)
                            sti2 = new IfcTranslationalStiffnessSelect((double)support._displacement[2]);
                        IfcRotationalStiffnessSelect sti3 = new IfcRotationalStiffnessSelect(support.Condition[3]);
                        IfcRotationalStiffnessSelect sti4 = new IfcRotationalStiffnessSelect(support.Condition[4]);
                        IfcRotationalStiffnessSelect sti5 = new IfcRotationalStiffnessSelect(support.Condition[5]);
                        if (!support.Condition[3] && Math.Abs(support._displacement[3]) > tol)
                            sti3 = new IfcRotationalStiffnessSelect(support._displacement[3]);
                        if (!support.Condition[4] && Math.Abs(support._displacement[4]) > tol)
                            sti4 = new IfcRotationalStiffnessSelect(support._displacement[4]);
                        if (!support.Condition[5] && Math.Abs(support._displacement[5]) > tol)
                            sti5 = new IfcRotationalStiffnessSelect(support._displacement[5]);
                        // The support plane is written as the condition coordinate system only
                        // when its X or Y axis is not parallel to the global axis within the angle
                        // tolerance; IsParallelTo returns 0 for non-parallel vectors.
                        Plane3 plane = support.plane();
                        Rhino.Geometry.Plane p4 = new Rhino.Geometry.Plane(new Point3d(plane.Origin.X, plane.Origin.Y, plane.Origin.Z), new Vector3d(plane.XAxis.X, plane.XAxis.Y, plane.XAxis.Z), new Vector3d(plane.YAxis.X, plane.YAxis.Y, plane.YAxis.Z));
                        spcSupport.AppliedCondition = ifc.Factory.FindOrCreateBoundaryNodeCondition(true, new Triple<IfcTranslationalStiffnessSelect>(sti, sti1, sti2), new Triple<IfcRotationalStiffnessSelect>(sti3, sti4, sti5));
                        if (p4.IsValid && ((p4.XAxis.IsParallelTo(Vector3d.XAxis, angleTol) == 0) || (p4.YAxis.IsParallelTo(Vector3d.YAxis, angleTol) == 0)))
                            spcSupport.ConditionCoordinateSystem = new IfcAxis2Placement3D(ifc, p4);
                    }
                }
                // Material layers, column types and beam types are cached by the pair (material
                // guid, section guid), with Guid.Empty standing in for a missing material or
                // section.
                Dictionary<Tuple<Guid, Guid>, IfcMaterialLayer> materialLayers = new Dictionary<Tuple<Guid, Guid>, IfcMaterialLayer>();
                Dictionary<Tuple<Guid, Guid>, IfcColumnType> columnTypes = new Dictionary<Tuple<Guid, Guid>, IfcColumnType>();
                Dictionary<Tuple<Guid, Guid>, IfcBeamType> beamTypes = new Dictionary<Tuple<Guid, Guid>, IfcBeamType>();
                HashSet<string> materialLayerNames = new HashSet<string>();
                foreach (Karamba.Elements.ModelElement element in karambaModel.elems)
                {
                    // Inactive elements are not exported.
                    if (element.IsActive)
                    {
                        string csName = "";
                        Guid matId = Guid.Empty;
                        Guid crossSectionId = Guid.Empty;
                        if (element.crosec != null)
                        {
                            csName = element.crosec.name;
                            if (element.crosec.material != null)
                            {
                                matId = element.crosec.material.guid;
                            }
                            crossSectionId = element.crosec.guid;
                        }
                        Tuple<Guid, Guid> key = new Tuple<Guid, Guid>(matId, crossSectionId);
                        Karamba.Elements.ModelShell shell = element as Karamba.Elements.ModelShell;
                        if (shell != null)
                        {
                            IfcMaterialLayer layer = null;
                            double th = shell.crosec.getHeight();
                            if (!materialLayers.TryGetValue(key, out layer))
                            {
                                // An unnamed section gives a layer named material name,
                                // underscore, thickness. A section name already used by another
                                // layer gets the material name prefixed: section "S1" used with
                                // materials A and then B gives "S1" and "B S1".
                                string name = string.IsNullOrEmpty(csName) ? shell.crosec.material.name + "_" + th.ToString() : (materialLayerNames.Contains(csName) ? shell.crosec.material.name + " " : "") + csName;
                                materialLayerNames.Add(name);
                                layer = new IfcMaterialLayer(femMaterials[matId], th, name);
                                materialLayers[key] = layer;
                            }
                            // Compliant export writes one surface member per triangle, sharing
                            // point connections with the rest of the model. Otherwise, the whole
                            // shell becomes one triangulated face set with its own coordinate
                            // list.
                            feb.ShellMesh mesh = karambaModel.febmodel.triMesh(element.fe_id);
                            if (mExportOptions.Compliant)
                            {
                                int cntr = mesh.numberOfElems();
                                for (int i = 0; i < cntr; i++)
                                {
                                    feb.TriMembrane3D elm = mesh.elem(i);
                                    feb.Node first = elm.node(0);
                                    feb.Node second = elm.node(1);
                                    feb.Node third = elm.node(2);
                                    // FE node indices plus one address nds, so a corner already
                                    // created as a point connection is reused.
                                    int n1 = first.ind() + 1;
                                    int n2 = second.ind() + 1;
                                    int n3 = third.ind() + 1;
                                    IfcStructuralPointConnection s1 = nds[n1];
                                    if (s1 == null)
                                    {
                                        Point3d nd = new Point3d(first.x(), first.y(), first.z());
                                        nds[n1] = s1 = model.FindOrCreatePoint(nd, null, ifc.Tolerance, n1);
                                    }
                                    IfcStructuralPointConnection s2 = nds[n2];
                                    if (s2 == null)
                                    {
                                        Point3d nd = new Point3d(second.x(), second.y(), second.z());
                                        nds[n2] = s2 = model.FindOrCreatePoint(nd, null, ifc.Tolerance, n2);
                                    }
                                    IfcStructuralPointConnection s3 = nds[n3];
                                    if (s3 == null)
                                    {
                                        Point3d nd = new Point3d(third.x(), third.y(), third.z());
                                        nds[n3] = s3 = model.FindOrCreatePoint(nd, null, ifc.Tolerance, n3);
                                    }
                                    // Corners that resolved to the same connection would make a
                                    // degenerate face, so such a triangle is printed and skipped.
                                    if (s1.StepId == s2.StepId || s2.StepId == s3.StepId || s3.StepId == s1.StepId)
                                    {
                                        ggBasic.printMessage("XXX Shell with coincident nodes! " + element.fe_id.ToString() + " " + i.ToString());
                                        continue;
                                    }
                                    IfcFace f = new IfcFace(new IfcFaceOuterBound(new IfcPolyLoop(new List<IfcCartesianPoint>() { s1.Vertex.VertexGeometry as IfcCartesianPoint, s2.Vertex.VertexGeometry as IfcCartesianPoint, s3.Vertex.VertexGeometry as IfcCartesianPoint }), true));
                                    new IfcStructuralSurfaceMember(model, model.SharedPlacement, f, IfcStructuralSurfaceMemberTypeEnum.SHELL, layer, shell.ind);
                                }
                            }
                            else
                            {
                                List<Point3d> pts = new List<Point3d>();
                                // vertexRewrite maps an FE node index to its 1-based position in
                                // pts, because IfcTriangulatedFaceSet indices start at 1. For
                                // example, triangles on nodes 7, 3, 9 and then 3, 9, 12 give faces
                                // (1,2,3) and (2,3,4) over four points.
                                Dictionary<int, int> vertexRewrite = new Dictionary<int, int>();
                                List<Tuple<int, int, int>> faces = new List<Tuple<int, int, int>>();
                                int cntr = mesh.numberOfElems();
                                for (int i = 0; i < cntr; i++)
                                {
                                    feb.TriMembrane3D elm = mesh.elem(i);
                                    feb.Node first = elm.node(0);
                                    feb.Node second = elm.node(1);
                                    feb.Node third = elm.node(2);
                                    int n1 = first.ind();
                                    int n2 = second.ind();
                                    int n3 = third.ind();
                                    // A triangle that repeats a node index is printed and skipped
                                    // before any of its points are added.
                                    if (n1 == n2 || n2 == n3 || n3 == n1)
                                    {
                                        ggBasic.printMessage("XXX Shell with coincident nodes! " + element.fe_id.ToString() + " " + i.ToString());
                                        continue;
                                    }
                                    int ind = first.ind();
                                    int i1 = -1;
                                    if (vertexRewrite.ContainsKey(ind))
                                        i1 = vertexRewrite[ind];
                                    else
                                    {
                                        pts.Add(new Point3d(first.x(), first.y(), first.z()));
                                        vertexRewrite.Add(ind, pts.Count);
                                        i1 = pts.Count;
                                    }
                                    ind = second.ind();
                                    int i2 = -1;
                                    if (vertexRewrite.ContainsKey(ind))
                                        i2 = vertexRewrite[ind];
                                    else
                                    {
                                        pts.Add(new Point3d(second.x(), second.y(), second.z()));
                                        vertexRewrite.Add(ind, pts.Count);
                                        i2 = pts.Count;
                                    }
                                    ind = third.ind();
                                    int i3 = -1;
                                    if (vertexRewrite.ContainsKey(ind))
                                        i3 = vertexRewrite[ind];
                                    else
                                    {
                                        pts.Add(new Point3d(third.x(), third.y(), third.z()));
                                        vertexRewrite.Add(ind, pts.Count);
                                        i3 = pts.Count;
                                    }
                                    faces.Add(new Tuple<int, int, int>(i1, i2, i3));
                                }
                                IfcTriangulatedFaceSet iFaceSet = new IfcTriangulatedFaceSet(new IfcCartesianPointList3D(ifc, pts), faces);
                                new IfcStructuralSurfaceMember(model, iFaceSet, IfcStructuralSurfaceMemberTypeEnum.SHELL, layer, shell.ind);
                            }
                            // Shells export no element loads, so the loop moves straight on to the
                            // next element.
                            continue;
                        }
                        else if (element.node_inds.Count == 2)
                        {
                            // Only two-node elements become curve members; active elements that
                            // are neither shells nor two-node elements are skipped.
                            int nr0 = element.node_inds[0] + 1;
                            int nr1 = element.node_inds[1] + 1;
                            IfcStructuralPointConnection s0 = nds[nr0];
                            IfcStructuralPointConnection s1 = nds[nr1];
                            if (s0 == null)
                            {
                                Point3d nd = Point3d.Unset;
                                if (nodes.TryGetValue(nr0, out nd))
                                    nds[nr0] = s0 = model.FindOrCreatePoint(nd, null, ifc.Tolerance, nr0);
                                else
                                {
                                    // An element whose node number has no position cannot be
                                    // placed, so it is printed and skipped.
                                    ggBasic.printMessage("XXX Failed node in Element " + element.id + "! A :" + nr0.ToString());
                                    continue;
                                }
                            }
                            if (s1 == null)
                            {
                                Point3d nd = Point3d.Unset;
                                if (nodes.TryGetValue(nr1, out nd))
                                    nds[nr1] = s1 = model.FindOrCreatePoint(nd, null, ifc.Tolerance, nr1);
                                else
                                {
                                    ggBasic.printMessage("XXX Failed node in Element " + element.id + "! B :" + nr1.ToString());
                                    continue;
                                }
                            }
                            IfcStructuralCurveMember.ExtremityAttributes att0 = new IfcStructuralCurveMember.ExtremityAttributes();
                            IfcStructuralCurveMember.ExtremityAttributes att1 = new IfcStructuralCurveMember.ExtremityAttributes();
                            IfcStructuralCurveMember cm = null;
                            // Members are rigidly joined by default; trusses become pin-joined and
                            // springs user-defined below.
                            IfcStructuralCurveMemberTypeEnum type = IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;
                            Vector3d ecce = Vector3d.Zero;
                            Vector3 vvv = element.ecce_loc;
                            // Only the global eccentricity is written, and only when the local one
                            // is tiny. It shifts both ends of the reference line and is stored on
                            // both extremities.
                            if (vvv.IsTiny(1e-12))
                            {
                                vvv = element.ecce_glo;
                                if (!vvv.IsTiny(1.0E-12))
                                {
                                    vvv = element.ecce_glo;
                                    double xxx = vvv.X;
                                    vvv = element.ecce_glo;
                                    double yyy = vvv.Y;
                                    vvv = element.ecce_glo;
                                    double zzz = vvv.Z;
                                    ecce = new Vector3d(xxx, yyy, zzz);
                                    att0.Eccentricity = new Tuple<double,double,double>(ecce.X, ecce.Y, ecce.Z);
                                    att1.Eccentricity = new Tuple<double, double, double>(ecce.X, ecce.Y, ecce.Z);
                                }
                            }
                            Line refCurve = new Line((s0.Coordinates + ecce), (s1.Coordinates + ecce));
                            // The Z-axis direction is the vector from the line's start to
                            // Karamba's reference point on the element's Z axis.
                            Point3 refDir = element.referencePointOnZAxis(karambaModel);
                            Vector3d ZAxisVector = new Point3d(refDir.X, refDir.Y, refDir.Z) - refCurve.From;
                            Karamba.Elements.ModelBeam beam = element as Karamba.Elements.ModelBeam;
                            if (beam != null)
                            {
                                // For each end of a beam joint, a null condition becomes rigid, a
                                // value below 1e-6 becomes free, and any other value becomes a
                                // stiffness. This reverses the import, which stores 0 for a
                                // release without stiffness. An end with no values gets no
                                // boundary condition.
                                Karamba.Joints.Joint part = ((Karamba.Elements.ModelTruss)beam).joint;
                                if (part != null)
                                {
                                    double tol2 = 1e-06;
                                    for (int i = 0; i < 2; i++)
                                    {
                                        List<Nullable<double>> vals = part.c_condition(i);
                                        Nullable<double> translStiffx = vals[0];
                                        Nullable<double> translStiffy = vals[1];
                                        Nullable<double> translStiffz = vals[2];
                                        Nullable<double> rotStiffx = vals[3];
                                        Nullable<double> rotStiffy = vals[4];
                                        Nullable<double> rotStiffz = vals[5];
                                        if (translStiffx.HasValue || translStiffy.HasValue || translStiffz.HasValue || rotStiffx.HasValue || rotStiffy.HasValue || rotStiffz.HasValue)
                                        {
                                            IfcTranslationalStiffnessSelect sti = translStiffx.HasValue ? (System.Math.Abs(translStiffx.Value) < tol2 ? new IfcTranslationalStiffnessSelect(false) : new IfcTranslationalStiffnessSelect(translStiffx.Value)) : new IfcTranslationalStiffnessSelect(true);
                                            IfcTranslationalStiffnessSelect sti1 = translStiffy.HasValue ? (System.Math.Abs(translStiffy.Value) < tol2 ? new IfcTranslationalStiffnessSelect(false) : new IfcTranslationalStiffnessSelect(translStiffy.Value)) : new IfcTranslationalStiffnessSelect(true);
                                            IfcTranslationalStiffnessSelect sti2 = translStiffz.HasValue ? (System.Math.Abs(translStiffz.Value) < tol2 ? new IfcTranslationalStiffnessSelect(false) : new IfcTranslationalStiffnessSelect(translStiffz.Value)) : new IfcTranslationalStiffnessSelect(true);
                                            IfcRotationalStiffnessSelect sti3 = rotStiffx.HasValue ? (System.Math.Abs(rotStiffx.Value) < tol2 ? new IfcRotationalStiffnessSelect(false) : new IfcRotationalStiffnessSelect(rotStiffx.Value)) : new IfcRotationalStiffnessSelect(true);
                                            IfcRotationalStiffnessSelect sti4 = rotStiffy.HasValue ? (System.Math.Abs(rotStiffy.Value) < tol2 ? new IfcRotationalStiffnessSelect(false) : new IfcRotationalStiffnessSelect(rotStiffy.Value)) : new IfcRotationalStiffnessSelect(true);
                                            IfcRotationalStiffnessSelect sti5 = rotStiffz.HasValue ? (System.Math.Abs(rotStiffz.Value) < tol2 ? new IfcRotationalStiffnessSelect(false) : new IfcRotationalStiffnessSelect(rotStiffz.Value)) : new IfcRotationalStiffnessSelect(true);
                                            IfcBoundaryNodeCondition bnc = ifc.Factory.FindOrCreateBoundaryNodeCondition(false, new Triple<IfcTranslationalStiffnessSelect>(sti, sti1, sti2), new Triple<IfcRotationalStiffnessSelect>(sti3, sti4, sti5));
                                            if (i == 0)
                                                att0.BoundaryCondition = bnc;
                                            else
                                                att1.BoundaryCondition = bnc;
                                        }
                                    }
                                }
                            }
                            else if (element is Karamba.Elements.ModelTruss)
                            {
                                type = IfcStructuralCurveMemberTypeEnum.PIN_JOINED_MEMBER;
                                // Both ends of a truss share the same boundary condition object
                                // from the factory.
                                att0.BoundaryCondition = att1.BoundaryCondition = ifc.Factory.FindOrCreateBoundaryNodeCondition(false, true, true, true, false, false, false);
                            }
                            else if (element is Karamba.Elements.ModelSpring)
                            {
                                // A spring becomes a user-defined member typed "SPRING" with no
                                // material profile and carries its section's spring property set.
                                // It then skips the column or beam type and the load export.
                                type = IfcStructuralCurveMemberTypeEnum.USERDEFINED;
                                IfcStructuralCurveMember scm = new IfcStructuralCurveMember(model, s0, s1, new IfcDirection(ifc, ZAxisVector), element.ind) { PredefinedType = type };
                                scm.ObjectType = "SPRING";
                                cm = scm;
                                IfcPropertySet set = springProps[crossSectionId];
                                if (set != null)
                                    set.RelateObjectDefinition(cm);
                                continue;
                            }
                            IfcMaterialProfile profile = null;
                            // With GenerateVerticalColumns set, a member within one degree of the
                            // Z axis, pointing up or down, becomes a column; all other members
                            // become beams.
                            if (mExportOptions.GenerateVerticalColumns && Rhino.Geometry.Vector3d.ZAxis.IsParallelTo(refCurve.To - refCurve.From, Math.PI / 180) != 0)
                            {
                                IfcColumnType ifcColumnType = null;
                                // The first element with a given key creates the type and declares
                                // it on the project; later elements reuse the first material
                                // profile of that type's profile set.
                                if (!columnTypes.TryGetValue(key, out ifcColumnType))
                                {
                                    profile = new IfcMaterialProfile(csName, femMaterials[matId], profiles[crossSectionId]);
                                    ifcColumnType = columnTypes[key] = new IfcColumnType(csName, profile, IfcColumnTypeEnum.COLUMN);
                                    project.AddDeclared(ifcColumnType);
                                }
                                else
                                    profile = ifcColumnType.getMaterialProfileSet().MaterialProfiles[0];
                                // The physical column is placed centred on the reference line, and
                                // the analysis member is attached to it.
                                IfcColumnStandardCase column = new IfcColumnStandardCase(building, ifcColumnType, refCurve, ZAxisVector, IfcCardinalPointReference.MID);
                                cm = new IfcStructuralCurveMember(model, s0, att0, s1, att1, profile, ZAxisVector, element.ind) { PredefinedType = type };
                                column.AddMember(cm);
                            }
                            else
                            {
                                IfcBeamType ifcBeamType = null;
                                if (!beamTypes.TryGetValue(key, out ifcBeamType))
                                {
                                    profile = new IfcMaterialProfile(csName, femMaterials[matId], profiles[crossSectionId]);
                                    ifcBeamType = beamTypes[key] = new IfcBeamType(csName, profile, IfcBeamTypeEnum.BEAM);
                                    project.AddDeclared(ifcBeamType);
                                }
                                else
                                    profile = ifcBeamType.getMaterialProfileSet().MaterialProfiles[0];
                                // The physical beam is placed centred on the reference line, and
                                // the analysis member is attached to it.
                                IfcBeamStandardCase iBeam = new IfcBeamStandardCase(building, ifcBeamType, refCurve, ZAxisVector, IfcCardinalPointReference.MID);
                                cm = new IfcStructuralCurveMember(model, s0, att0, s1, att1, profile, ZAxisVector, element.ind) { PredefinedType = type };
                                iBeam.AddMember(cm);
                            }
                            // Each element load goes to the load case of its name. Only
                            // distributed forces and old-style uniform loads produce IFC actions;
                            // any other load writes nothing.
                            foreach (ElementLoad eLoad in element.Elem_loads.ToList())
                            {
                                IfcStructuralLoadCase ifcLoadCase = identifyLoadCase(model, eLoad);
                                if (ifcLoadCase != null)
                                {
                                    if (eLoad is DistributedLoad)
                                    {
                                        DistributedForce dForce = eLoad as DistributedForce;
                                        if (dForce != null)
                                        {
                                            List<double> pos = new List<double>();
                                            List<double> vals = new List<double>();
                                            for (int i = 0; i < dForce.Positions.Count; i++)
                                            {
                                                double p = dForce.Positions[i];
                                                double v = dForce.Values[i];
                                                // Zero-valued points at position 1 that follow a
                                                // point already at 1 are dropped. Positions 0, 1, 1
                                                // with values 5, 5, 0 therefore keep only the first
                                                // two.
                                                if (Math.Abs(v) < massTol && Math.Abs(p - 1) < massTol && pos.Count > 0 && Math.Abs(pos.Last() - 1) < massTol)
                                                    continue;
                                                pos.Add(p);
                                                vals.Add(v);
                                            }
                                            // Only a constant load over the whole member is
                                            // exported: two points at 0 and 1 with equal values.
                                            // It is written as direction times value, multiplied
                                            // by 1000 for metric units; other distributions write
                                            // nothing.
                                            if (pos.Count == 2)
                                            {
                                                double start = dForce.Positions[0];
                                                double end = dForce.Positions[1];
                                                if (Math.Abs(start) < massTol && Math.Abs(end - 1) < massTol && vals.Count == 2)
                                                {
                                                    double v1 = dForce.Values[0];
                                                    double v2 = dForce.Values[1];
                                                    if (Math.Abs(v1 - v2) < massTol)
                                                    {
                                                        Vector3 dir = dForce.Direction;
                                                        new IfcStructuralCurveAction(ifcLoadCase, cm, new IfcStructuralLoadLinearForce(ifc) { LinearForce = new Vector3d(dir.X, dir.Y, dir.Z) * (imperial ? 1 : 1000) * v1 }, eLoad.LoadOrientation == LoadOrientation.global, eLoad.LoadOrientation == LoadOrientation.proj, IfcStructuralCurveActivityTypeEnum.CONST);
                                                    }
                                                }
                                            }
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        UniformlyDistLoad_OLD load = eLoad as UniformlyDistLoad_OLD;
                                        if (load != null)
                                        {
                                            Vector3 v = load.Load;
                                            // Uniform loads shorter than 1e-6 are skipped; the two
                                            // orientation flags mark global and projected loads.
                                            if (v.Length >= 1E-6)
                                                new IfcStructuralCurveAction(ifcLoadCase, cm, new IfcStructuralLoadLinearForce(ifc) { LinearForce = new Vector3d(v.X, v.Y, v.Z) * (imperial ? 1 : 1000) }, load.LoadOrientation == LoadOrientation.global, load.LoadOrientation == LoadOrientation.proj, IfcStructuralCurveActivityTypeEnum.CONST);
                                        }
                                        continue;
                                    }                                    
                                }
                            }
                        }
                    }
                }
                return ifc;
            }
        }
    }
}
