/*
 * Converts a sample ISM repository to IFC and back through the two commands. It then compares
 * stories, materials, sections, curve members, surface members and load cases before and after.
 * Models are compared as sorted text summaries, so the order in which members are read back does
 * not matter. Further tests cover conversion failures, reading STEP text back, and saving and
 * reopening a document that holds the IFC database.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bentley.Structural.Ism.Api_8_0;
using Rhino;
using Rhino.FileIO;
using ZenviNia.Ifc;
using Xunit;

namespace ZenviNia.Tests
{
    public class ConvertFromIfcTests
    {
        /// <summary>
        /// Both repositories are read in millimetres, newtons, kilograms, degrees and kelvin, so
        /// their values can be compared as text.
        /// </summary>
        static IIsmModel Read(string path)
        {
            IIsmApi ism = IsmEntryPoint.GetIsmApi();
            ism.SetApiUnits(IsmLengthUnit.Millimeter, IsmForceUnit.Newton, IsmMassUnit.Kilogram, IsmAngleUnit.Degree, IsmTemperatureUnit.Kelvin);
            return ism.ReadRepository(path, null, null, null);
        }
        /// <summary>
        /// At most three decimals are printed, so small round-trip drift does not break equality:
        /// 3500.0004 prints as "3500".
        /// </summary>
        static string Point(IIsmPoint3D p) { return string.Format("{0:0.###},{1:0.###},{2:0.###}", p.X, p.Y, p.Z); }
        /// <summary>A tension-only member has no analysis member in IFC, so no nodes come back for it.</summary>
        static IEnumerable<string> Curves(IIsmModel m)
        {
            // Each curve member becomes one line of id, use, load resistance, placement, section,
            // material, story and end points, followed by its first node or "-" for tension-only
            // members.
            return m.GetCurveMembers().Select(x => string.Join(" ", x.ShortId, x.Use, x.LoadResistance, x.PlacementPoint, x.Section.Name, x.Material.Name, x.Story.Name,
                Point(x.Location.StartPoint), Point(x.Location.EndPoint), x.LoadResistance == IsmLoadResistance.TensionOnly ? "-" : Point(x.FirstNode.Location))).OrderBy(x => x);
        }
        static IEnumerable<string> Surfaces(IIsmModel m)
        {
            // Each member is cast to the region interface for thickness and boundary, and to the
            // member interface for id and use. Boundary points are joined with ";".
            return m.GetSurfaceMembers().Select(x => (IIsmSurfaceMemberRegion)x).Select(x => string.Join(" ", ((IIsmSurfaceMember)x).ShortId, ((IIsmSurfaceMember)x).Use, x.Material.Name, x.Thickness,
                string.Join(";", ((IIsmLineString3D)x.GetPlanarBoundary()).Points.Select(Point)))).OrderBy(x => x);
        }

        [Fact]
        public void IsmToIfcToIsmKeepsTheModel()
        {
            TestHost.Start();
            string ifc = Path.GetTempFileName(), ism = Path.GetTempFileName();
            string output;
            // The first run writes the sample to a temporary IFC file, and the second reads that
            // file and writes a new repository. Its output is the assertion message.
            Assert.True(TestHost.Run("-ggISMConvertToIFC", out output, ConvertToIfcTests.Sample + "\n" + ifc + "\n"));
            Assert.True(TestHost.Run("-ggISMConvertFromIFC", out output, ifc + "\n" + ism + "\n"), output);
            IIsmModel before = Read(ConvertToIfcTests.Sample), after = Read(ism);
            Assert.Equal(before.GetStories().Select(x => x.Name + " " + x.ReferenceElevation), after.GetStories().Select(x => x.Name + " " + x.ReferenceElevation));
            Assert.Equal(before.GetSteels().Select(x => x.Name + " " + x.ElasticModulus), after.GetSteels().Select(x => x.Name + " " + x.ElasticModulus));
            Assert.Equal(before.GetConcretes().Select(x => x.Name + " " + x.UnitMass), after.GetConcretes().Select(x => x.Name + " " + x.UnitMass));
            System.Func<IIsmModel, IEnumerable<string>> sections = m => m.GetParametricSections().Cast<IIsmSection>().Concat(m.GetTableSections()).Select(x => x.Name + " " + x.Shape + " " + x.Depth + " " + x.Width).OrderBy(x => x);
            Assert.Equal(sections(before), sections(after));
            Assert.Equal(Curves(before), Curves(after));
            // C1's last node must be the very object that is B1's first node, so a shared joint
            // comes back as one node, not two.
            IIsmCurveMember c1 = after.GetCurveMembers().First(x => x.ShortId == "C1"), b1 = after.GetCurveMembers().First(x => x.ShortId == "B1");
            Assert.Same(c1.LastNode, b1.FirstNode);
            Assert.Equal(Surfaces(before), Surfaces(after));
            System.Func<IIsmModel, IEnumerable<string>> cases = m => m.GetLoadCases().Select(x => x.Name + " " + x.LoadCause + " " + x.IncludesSelfWeightLoads);
            // Exactly one load case survives: Dead, permanent, with self weight included.
            Assert.Equal(new[] { "Dead ismLUPermanent True" }, cases(after));
            Assert.Equal(cases(before), cases(after));
        }

        [Fact]
        public void ConvertFromIfcFailsOnAMissingOrUnreadableFile()
        {
            TestHost.Start();
            string output, notIfc = Path.GetTempFileName();
            File.WriteAllText(notIfc, "not a STEP file");
            // A missing path and an existing file that is not STEP text both fail, and each names
            // the path after "Cannot convert".
            Assert.False(TestHost.Run("-ggISMConvertFromIFC", out output, "missing.ifc\nout.ism.dgn\n"));
            Assert.Contains("Cannot convert missing.ifc", output);
            Assert.False(TestHost.Run("-ggISMConvertFromIFC", out output, notIfc + "\nout.ism.dgn\n"));
            Assert.Contains("Cannot convert " + notIfc, output);
        }

        [Fact]
        public void StepTextReadsBackWhole()
        {
            DatabaseIfc db = IfcProject.LoadFromIsmRepository(ConvertToIfcTests.Sample).Database;
            string step = db.ToSTEP("a.ifc");
            DatabaseIfc read = DatabaseIfc.ParseString(step);
            // Only the text from "DATA;" onward is compared, which leaves the header section out.
            System.Func<string, string> data = s => s.Substring(s.IndexOf("DATA;"));
            Assert.Equal(data(step), data(read.ToSTEP("a.ifc")));
            Assert.Equal("Steel Project", read.Project.Name);
            // Four columns, the same count of IFCCOLUMN that the conversion writes.
            Assert.Equal(4, read.Project.UppermostBuilding().Extract<IfcColumn>().Count);
        }

        [Fact]
        public void DocumentKeepsTheCurrentModel()
        {
            TestHost.Start();
            string empty = Path.GetTempFileName(), saved = Path.GetTempFileName();
            // This file is saved before any model is set on the plug-in.
            Assert.True(RhinoDoc.ActiveDoc.Write3dmFile(empty, new FileWriteOptions()));
            GGRhinoUtil.Instance.mDatabase = IfcProject.LoadFromIsmRepository(ConvertToIfcTests.Sample).Database;
            string model = GGRhinoUtil.Instance.writeDoc();
            Assert.True(RhinoDoc.ActiveDoc.Write3dmFile(saved, new FileWriteOptions()));
            GGRhinoUtil.Instance.mDatabase = null;
            // Opening the saved file restores a database whose STEP text, from "DATA;" on, matches
            // the one written. Both sides are cut at the index found in the first text.
            RhinoDoc.Open(saved);
            Assert.Equal(model.Substring(model.IndexOf("DATA;")), GGRhinoUtil.Instance.writeDoc().Substring(model.IndexOf("DATA;")));
            // Opening the file saved before the model must not fail, and must not leave the
            // database null after the previous Open restored it.
            RhinoDoc.Open(empty);
            Assert.NotNull(RhinoDoc.ActiveDoc);
            Assert.NotNull(GGRhinoUtil.Instance.mDatabase);
        }
    }
}
