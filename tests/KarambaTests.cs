/*
 * Drives the plug-in's Grasshopper components headlessly to check that a structural model survives
 * conversion: ISM to Karamba, Karamba back to ISM, and Karamba to IFC4 or IFC2x3 and back. Solve
 * emits a component by name, feeds its inputs by position and computes it. Values and Assemble
 * then unwrap its outputs into Karamba objects and a model. Frame builds a small hand-made model,
 * and Write turns it into STEP text and parses it again, so assertions see what a file reader
 * would. Each test calls TestHost.Start first, because the plug-in, its settings and the unit
 * system are shared process state.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Karamba.CrossSections;
using Karamba.Elements;
using Karamba.Geometry;
using Karamba.GHopper.Models;
using Karamba.Joints;
using Karamba.Loads;
using Karamba.Materials;
using Karamba.Supports;
using Rhino;
using Rhino.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using Xunit;

namespace ZenviNia.Tests
{
    public class KarambaTests
    {
        /// <summary>
        /// Inputs go to input parameters by position, and a null leaves that parameter empty
        /// without shifting the later inputs.
        /// </summary>
        static GH_Component Solve(string name, params object[] inputs)
        {
            // Registers the components of the assembly that defines ggKaramba so that
            // EmitComponent can find them by name.
            Instances.ComponentServer.LoadAssembly(typeof(ggKaramba).Assembly);
            GH_Component c = Instances.ComponentServer.EmitComponent(name);
            for (int i = 0; i < inputs.Length; i++)
                if (inputs[i] != null)
                    c.Params.Input[i].AddVolatileData(inputs[i]);
            c.ComputeData();
            return c;
        }
        /// <summary>
        /// Keeps only items wrapped as GH_Goo&lt;T&gt; and unwraps them; items of any other type
        /// are dropped silently, so a mismatch shows as a shorter list, not an error.
        /// </summary>
        static List<T> Values<T>(GH_Component c, int output) { return c.Params.Output[output].VolatileData.OfType<Grasshopper.Kernel.Types.GH_Goo<T>>().Select(x => x.Value).ToList(); }
        static GH_Model Assemble(GH_Component import)
        {
            // Outputs 1 to 6 of the import component are read as elements, supports, loads,
            // sections, materials and joints, in that order. Output 0 is filtered as raw Point3d
            // values, not as goo.
            return Karamba.Models.Model.Assemble(import.Params.Output[0].VolatileData.OfType<Point3d>().ToList(), Values<BuilderElement>(import, 1), Values<Support>(import, 2), Values<Load>(import, 3),
                Values<CroSec>(import, 4), Values<FemMaterial>(import, 5), Values<Joint>(import, 6), 0.001);
        }

        [Fact]
        public void IsmToKarambaToIsmKeepsTheFrame()
        {
            TestHost.Start();
            // The sample ISM file yields 8 nodes and 9 elements, and the IFC menu test relies on
            // the same 9 elements.
            GH_Component import = Solve("ggISMToKaramba", ConvertToIfcTests.Sample);
            Assert.Empty(import.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Equal(8, import.Params.Output[0].VolatileData.Count);
            Assert.Equal(9, import.Params.Output[1].VolatileData.Count);
            Assert.Equal(2.1e8, Values<FemMaterial>(import, 5).Single(x => x.name == "S355").E(0), 3);
            string ism = Path.GetTempFileName();
            // The first input true enables the component, since the next test shows that false
            // writes nothing; the model goes in second and the target path fourth.
            GH_Component export = Solve("ggKarambaToISM", true, Assemble(import), true, ism);
            Assert.Empty(export.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.StartsWith("Wrote", (string)export.Params.Output[0].VolatileData[0]);
            GH_Component again = Solve("ggISMToKaramba", ism);
            // Nodes are compared as one sorted, joined string, so a reordering by the round trip
            // passes while any coordinate change fails.
            System.Func<GH_Component, string> points = c => string.Join(";", c.Params.Output[0].VolatileData.Select(x => x.ToString()).OrderBy(x => x));
            Assert.Equal(points(import), points(again));
            Assert.Equal(9, again.Params.Output[1].VolatileData.Count);
            // Sections are compared by name and height after sorting, but materials are compared
            // in output order, so the round trip must also keep the material order.
            Assert.Equal(Values<CroSec>(import, 4).Select(x => x.name + " " + x.getHeight()).OrderBy(x => x), Values<CroSec>(again, 4).Select(x => x.name + " " + x.getHeight()).OrderBy(x => x));
            Assert.Equal(Values<FemMaterial>(import, 5).Select(x => x.name + " " + x.E(0)), Values<FemMaterial>(again, 5).Select(x => x.name + " " + x.E(0)));
        }

        [Fact]
        public void ComponentsWaitForEnabledAndReportMissingFiles()
        {
            TestHost.Start();
            // The file is deleted first, so the later File.Exists check passes only if the
            // disabled component wrote nothing; File.Delete does not throw when the file is
            // absent.
            string ism = Path.Combine(Path.GetTempPath(), "never.ism.dgn");
            File.Delete(ism);
            GH_Component export = Solve("ggKarambaToISM", false, Assemble(Solve("ggISMToKaramba", ConvertToIfcTests.Sample)), true, ism);
            Assert.Empty(export.Params.Output[0].VolatileData);
            Assert.False(File.Exists(ism));
            // A file that does not exist must give an error message naming it, not an exception.
            GH_Component import = Solve("ggISMToKaramba", "missing.ism.dgn");
            Assert.Contains("Cannot read missing.ism.dgn", import.RuntimeMessages(GH_RuntimeMessageLevel.Error)[0]);
        }

        [Fact]
        public void MenuWritesTheLastModelAsIfc4()
        {
            TestHost.Start();
            // Only the enable flag (false) and the model are given, yet the menu still exports
            // this model, as the 9 curve members checked below show.
            GH_Component export = Solve("ggKarambaToISM", false, Assemble(Solve("ggISMToKaramba", ConvertToIfcTests.Sample)));
            System.Windows.Forms.ContextMenuStrip menu = new System.Windows.Forms.ContextMenuStrip();
            export.AppendAdditionalMenuItems(menu);
            string ifc = Path.GetTempFileName();
            // In headless mode the export takes its file name from the input given to
            // TestHost.Output, which is the temp path plus a newline; the flag is cleared right
            // afterwards.
            RhinoApp.IsRunningHeadless = true;
            TestHost.Output(() => menu.Items.OfType<System.Windows.Forms.ToolStripMenuItem>().First(x => x.Text == "Export to IFC4").PerformClick(), ifc + "\n");
            RhinoApp.IsRunningHeadless = false;
            string step = File.ReadAllText(ifc);
            Assert.Contains("FILE_SCHEMA(('IFC4'));", step);
            Assert.Equal(9, DatabaseIfc.ParseString(step).OfType<IfcStructuralCurveMember>().Count());
            // The IFC4 output must hold a load case entity of LOAD_CASE type whose last argument
            // is (0.,0.,-1.).
            Assert.Matches("=IFCSTRUCTURALLOADCASE\\(.*\\.LOAD_CASE\\..*,\\(0\\.,0\\.,-1\\.\\)\\);", step);
            RhinoApp.IsRunningHeadless = true;
            TestHost.Output(() => menu.Items.OfType<System.Windows.Forms.ToolStripMenuItem>().First(x => x.Text == "Export to IFC2x3").PerformClick(), ifc + "\n");
            RhinoApp.IsRunningHeadless = false;
            step = File.ReadAllText(ifc);
            // IFC2x3 has no IfcStructuralLoadCase, so the same case must appear as a single
            // IfcStructuralLoadGroup of LOAD_CASE type with an unset ($) last attribute.
            Assert.DoesNotContain("LOADCASE(", step);
            Assert.Matches("=IFCSTRUCTURALLOADGROUP\\(.*\\.LOAD_CASE\\.,.*,\\$\\);", step);
            IfcStructuralLoadGroup group = DatabaseIfc.ParseString(step).OfType<IfcStructuralLoadGroup>().Single();
            Assert.Equal(IfcLoadGroupTypeEnum.LOAD_CASE, group.PredefinedType);
        }

        /// <summary>Two beams with the same releases, a truss, two shells of one thickness in two materials, supports and a point load.</summary>
        static GH_Model Frame()
        {
            FemMaterial steel = new FemMaterial_Isotrop("", "S235", 21000, 8077, 8077, 78.5, 23.5, 0, FemMaterial.FlowHypothesis.Isotropic, 1.2e-5, Color.Empty);
            // The height 30 becomes an IFC OverallDepth of 0.3, a factor of 0.01, and reads back
            // as 30.
            CroSec_I ipe = new CroSec_I("", "IPE300", "", Color.Empty, steel, 30, 15, 15, 1.07, 1.07, 0.71, 1.5, 0, 0);
            CroSec_Box shs = new CroSec_Box("", "SHS100", "", Color.Empty, steel, 10, 10, 10, 0.5, 0.5, 0.5, 0, -1);
            FemMaterial concrete = new FemMaterial_Isotrop("", "C25", 3000, 1250, 1250, 25, 1.5, 0, FemMaterial.FlowHypothesis.Isotropic, 1e-5, Color.Empty);
            CroSec_Shell plate = new CroSec_Shell("", "Plate", "", Color.Empty, new List<CroSec_Shell_ElemData>() { new CroSec_Shell_ElemData(0.2, 0, steel) });
            // Both shell sections share the name Plate and the thickness 0.2 but differ in
            // material, so the round trip must keep two sections, one per shell, without merging
            // them by name.
            CroSec_Shell slab = new CroSec_Shell("", "Plate", "", Color.Empty, new List<CroSec_Shell_ElemData>() { new CroSec_Shell_ElemData(0.2, 0, concrete) });
            // Nodes 0 and 1 lie at z 0 and nodes 2 and 3 above them at z 3; B1 and B2 are the
            // columns and B3 the beam between their heads.
            List<Point3d> points = new List<Point3d>() { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(0, 0, 3), new Point3d(4, 0, 3) };
            // With bending_stiff false, B3 is a truss and is exported as the only
            // PIN_JOINED_MEMBER.
            BuilderBeam b1 = new BuilderBeam(0, 2) { id = "B1" }, b2 = new BuilderBeam(1, 3) { id = "B2" }, b3 = new BuilderBeam(2, 3) { id = "B3", bending_stiff = false };
            Mesh3 m1 = new Mesh3(), m2 = new Mesh3();
            foreach (Mesh3 m in new[] { m1, m2 })
            {
                // Each shell is one triangle at (0,y,3), (4,y,3) and (4,y+1,3), with y 1 for S1
                // and 2 for S2, so none of its vertices is among the four nodes.
                double y = m == m1 ? 1 : 2;
                m.AddVertex(0, y, 3); m.AddVertex(4, y, 3); m.AddVertex(4, y + 1, 3);
                m.AddFace(0, 1, 2);
            }
            BuilderShell s1 = new BuilderShell(m1) { id = "S1" }, s2 = new BuilderShell(m2) { id = "S2" };
            ipe.AddElemId("B1"); ipe.AddElemId("B2"); shs.AddElemId("B3"); plate.AddElemId("S1"); slab.AddElemId("S2");
            // There are twelve entries, six for each element end, as c_condition(0) and
            // c_condition(1) show on read-back. Only indices 4 and 5 of the first end are set, to
            // 0, and the rest stay null.
            Joint joint = new Joint(new double?[] { null, null, null, null, 0, 0, null, null, null, null, null, null });
            joint.AddElemId("B1"); joint.AddElemId("B2");
            Plane3 xy = new Plane3(new Point3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0));
            // Node 0 is fixed in all six directions and node 1 only in the three translations, so
            // the read-back counts are 6 and 3.
            List<Support> supports = new List<Support>() { new Support(0, new List<bool>() { true, true, true, true, true, true }, xy), new Support(1, new List<bool>() { true, true, true, false, false, false }, xy) };
            // A point load of (10, 0, -5) on node 3 and a gravity load, both in load case LC0.
            List<Load> loads = new List<Load>() { new PointLoad(3, new Vector3(10, 0, -5), new Vector3(0, 0, 0), "LC0", false), new GravityLoad(new Vector3(0, 0, -1), "LC0") };
            return Karamba.Models.Model.Assemble(points, new List<BuilderElement>() { b1, b2, b3, s1, s2 }, supports, loads, new List<CroSec>() { ipe, shs, plate, slab }, new List<FemMaterial>() { steel, concrete }, new List<Joint>() { joint }, 0.001);
        }
        /// <summary>The model written as IFC, read back from its STEP text as the import reads a file.</summary>
        static DatabaseIfc Write(GH_Model model, bool compliant)
        {
            // Only the Compliant flag varies here, since IFC4 is always set. Parsing the STEP text
            // back means the assertions check what was written, not objects held in memory.
            return DatabaseIfc.ParseString(ggKaramba.exportKaramba(model, new ExportOptions() { Compliant = compliant, IFC4 = true }).ToSTEP("k.ifc"));
        }

        [Fact]
        public void KarambaThroughIfcKeepsSupportsLoadsJointsTrussesAndShellSections()
        {
            TestHost.Start();
            DatabaseIfc ifc = Write(Frame(), true);
            IfcIShapeProfileDef ipe = ifc.OfType<IfcIShapeProfileDef>().Single();
            Assert.Equal(0.3, ipe.OverallDepth, 9);
            // The point load's X of 10 is written as 10000.
            Assert.Equal(10000, ifc.OfType<IfcStructuralLoadSingleForce>().Single().ForceX, 6);
            // The truss member's first connection carries its end condition: all translations
            // rigid and the rotation about Y free.
            IfcBoundaryNodeCondition pin = (IfcBoundaryNodeCondition)ifc.OfType<IfcStructuralCurveMember>().Single(x => x.PredefinedType == IfcStructuralCurveMemberTypeEnum.PIN_JOINED_MEMBER).ConnectedBy[0].AppliedCondition;
            Assert.Equal(new[] { true, true, true, false }, new[] { pin.TranslationalStiffnessX.Rigid, pin.TranslationalStiffnessY.Rigid, pin.TranslationalStiffnessZ.Rigid, pin.RotationalStiffnessY.Rigid });
            ggKarambaModel back = ggKaramba.importKarambaIFC(ifc.OfType<IfcStructuralAnalysisModel>().Single());
            Assert.Equal(2, back.mSupports.Count);
            Assert.Equal(new[] { "6", "3" }, back.mSupports.Select(x => x.Value.Condition.Count(c => c).ToString()));
            PointLoad load = back.mLoads.Select(x => x.Value).OfType<PointLoad>().Single();
            Assert.Equal(10, load.force.X, 9);
            Assert.Equal(-5, load.force.Z, 9);
            // The joint that still names two elements is the B1/B2 release: index 4 of the first
            // end keeps its 0, and the second end stays null.
            Joint joint = back.mJoints.Select(x => x.Value).Single(x => x.ElemIds.Count == 2);
            Assert.Equal(0, joint.c_condition(0)[4]);
            Assert.Null(joint.c_condition(1)[4]);
            Assert.Single(back.mElements.Select(x => x.Value).OfType<BuilderBeam>().Where(x => !x.bending_stiff));
            CroSec beam = back.mSections.Select(x => x.Value).Single(x => x.name == "IPE300");
            Assert.Equal(30, beam.getHeight(), 9);
            Assert.Equal(0.5, ((CroSec_Box)back.mSections.Select(x => x.Value).Single(x => x.name == "SHS100")).w_thick, 9);
            List<CroSec_Shell> plates = back.mSections.Select(x => x.Value).OfType<CroSec_Shell>().ToList();
            Assert.Equal(new[] { "C25", "S235" }, plates.Select(x => x.material.name).OrderBy(x => x));
            // Each shell section must name exactly one imported shell, which proves the two
            // sections named Plate stayed apart.
            Assert.All(plates, p => Assert.Single(back.mElements.Select(x => x.Value).OfType<BuilderShell>(), x => p.ElemIds.Contains(x.id)));
        }

        [Fact]
        public void ImperialSettingsWriteFeetAndKips()
        {
            TestHost.Start();
            // The unit system is a process-wide setting, so the finally block resets it. The last
            // assertion then confirms that a metric export has a ScaleSI of 1 again.
            INIReader.Instance().setString("UnitsSystem", "Imperial");
            try
            {
                DatabaseIfc ifc = Write(Frame(), false);
                // Lengths are written in feet at 0.3048 m each, while forces are not converted:
                // ForceX stays 10 instead of the metric 10000, and mass uses a Slug unit.
                Assert.Equal(0.3048, ifc.ScaleSI, 9);
                Assert.Equal(10, ifc.OfType<IfcStructuralLoadSingleForce>().Single().ForceX, 9);
                Assert.Equal(14.5939029, ifc.OfType<IfcConversionBasedUnit>().Single(x => x.mName == "Slug").SIFactor, 6);
                // Read back from feet: the shells lie on the nodes, with their thickness in metres.
                ggKarambaModel back = ggKaramba.importKarambaIFC(Write(Frame(), true).OfType<IfcStructuralAnalysisModel>().Single());
                foreach (BuilderShell shell in back.mElements.Select(x => x.Value).OfType<BuilderShell>())
                    Assert.All(shell.mesh.Vertices, v => Assert.Contains(back.mPoints, p => p.DistanceTo(new Point3d(v.X, v.Y, v.Z)) < 1e-9));
                // A thickness of 0.2 in feet gives 0.2 × 0.3048 = 0.06096 m.
                Assert.All(back.mSections.Select(x => x.Value).OfType<CroSec_Shell>(), x => Assert.Equal(0.2 * 0.3048, x.getHeight(), 9));
            }
            finally
            {
                INIReader.Instance().setString("UnitsSystem", "");
            }
            Assert.Equal(1, Write(Frame(), false).ScaleSI);
        }
    }
}
