/*
 * Imports the sample through the ggImportISM command and through RhinoDoc.Import, then checks that
 * each drawn object links to a built element in the plug-in's IFC database. Other tests cover
 * failed or cancelled imports, exporting the node points, the selection summary by IFC class, and
 * the watcher that drops a product when its drawn object is deleted.
 */
using System;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using ZenviNia.Ifc;
using Xunit;

namespace ZenviNia.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// The sample draws 12 objects. Each object's "GlobalId" user string must match exactly one
        /// IfcRoot, which must be a built element; Single fails on no match or on a duplicate.
        /// </summary>
        static void AssertDrawn()
        {
            DatabaseIfc db = GGRhinoUtil.Instance.mDatabase;
            Assert.Equal(12, RhinoDoc.ActiveDoc.Objects.Count);
            foreach (RhinoObject o in RhinoDoc.ActiveDoc.Objects)
                Assert.IsAssignableFrom<IfcBuiltElement>(db.OfType<IfcRoot>().Single(x => x.GlobalId == o.Attributes.GetUserString("GlobalId")));
        }

        [Fact]
        public void ImportFromAFileOrTheClipboardDrawsEachProduct()
        {
            TestHost.Start();
            string output;
            // The first run sets the Input option to File and then gives the path. The second,
            // answered with a newline only, reads the path on the clipboard.
            Assert.True(TestHost.Run("-ggImportISM", out output, "Input=File\n\n" + ConvertToIfcTests.Sample + "\n"), output);
            AssertDrawn();
            TestHost.Start();
            System.Windows.Forms.Clipboard.SetText(ConvertToIfcTests.Sample);
            Assert.True(TestHost.Run("-ggImportISM", out output, "\n"), output);
            AssertDrawn();
        }

        [Fact]
        public void FileImportUsesTheFileNotTheClipboard()
        {
            TestHost.Start();
            // The clipboard holds text that is not a repository, so success shows that Import used
            // the path it was given.
            System.Windows.Forms.Clipboard.SetText("not a repository");
            Assert.True(RhinoDoc.ActiveDoc.Import(ConvertToIfcTests.Sample));
            AssertDrawn();
        }

        [Fact]
        public void ImportFailsOnAnUnreadableOrCancelledInput()
        {
            TestHost.Start();
            string output;
            // A missing clipboard path fails with "Cannot read", the File option with a blank path
            // fails, and empty input fails even with a valid clipboard. Afterwards nothing is
            // drawn and no database is set.
            System.Windows.Forms.Clipboard.SetText("missing.ism.dgn");
            Assert.False(TestHost.Run("-ggImportISM", out output, "\n"));
            Assert.Contains("Cannot read missing.ism.dgn", output);
            Assert.False(TestHost.Run("-ggImportISM", out output, "Input=File\n\n"));
            System.Windows.Forms.Clipboard.SetText(ConvertToIfcTests.Sample);
            Assert.False(TestHost.Run("-ggImportISM", out output, ""));
            Assert.Equal(0, RhinoDoc.ActiveDoc.Objects.Count);
            Assert.Null(GGRhinoUtil.Instance.mDatabase);
        }

        [Fact]
        public void ExportPointsWritesEachNodeOrFailsWithoutAModel()
        {
            TestHost.Start();
            string output, nodes = Path.GetTempFileName();
            // Before any import the command fails with "No model loaded". After the import it
            // writes 8 lines, one per node: id, then x, y and z.
            Assert.False(TestHost.Run("-ggISMExportPoints", out output, nodes + "\n"));
            Assert.Contains("No model loaded", output);
            RhinoDoc.ActiveDoc.Import(ConvertToIfcTests.Sample);
            Assert.True(TestHost.Run("-ggISMExportPoints", out output, nodes + "\n"));
            string[] lines = File.ReadAllLines(nodes);
            Assert.Equal(8, lines.Length);
            Assert.Contains("N7,6.,4.,3.5", lines);
        }

        [Fact]
        public void SummaryCountsTheSelectionByClass()
        {
            TestHost.Start();
            string output;
            // With no model, the summary returns Result.Nothing as an int.
            Assert.Equal((int)Rhino.Commands.Result.Nothing, GGRhinoUtil.Instance.getSummary());
            RhinoDoc.ActiveDoc.Import(ConvertToIfcTests.Sample);
            DatabaseIfc db = GGRhinoUtil.Instance.mDatabase;
            // Two columns are selected, plus a mesh that maps to no product, so the summary counts
            // IfcColumn: 2 and one other object.
            foreach (RhinoObject o in RhinoDoc.ActiveDoc.Objects.Where(x => GGRhinoUtil.Instance.findProduct(x) is IfcColumn).Take(2))
                RhinoDoc.ActiveDoc.Objects.Select(o.Id);
            Guid other = RhinoDoc.ActiveDoc.Objects.AddMesh(new Rhino.Geometry.Mesh(), null);
            RhinoDoc.ActiveDoc.Objects.Select(other);
            Assert.True(TestHost.Run("ggISMGetSelectSummary", out output));
            Assert.Contains("IfcColumn: 2", output);
            Assert.Contains("Other objects: 1", output);
        }

        [Fact]
        public void DeletingADrawnObjectRemovesItsProductWhileWatching()
        {
            TestHost.Start();
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            doc.Import(ConvertToIfcTests.Sample);
            RhinoObject first = doc.Objects.First(), second = doc.Objects.Skip(1).First();
            IfcRoot firstProduct = GGRhinoUtil.Instance.findProduct(first), secondProduct = GGRhinoUtil.Instance.findProduct(second);
            // While the watcher runs, deleting a drawn object removes its product from the
            // database and from the STEP text ("#id," no longer appears).
            doc.Objects.Delete(first.Id, true);
            Assert.Null(GGRhinoUtil.Instance.mDatabase[firstProduct.StepId]);
            Assert.DoesNotContain("#" + firstProduct.StepId + ",", GGRhinoUtil.Instance.writeDoc());
            string output;
            TestHost.Run("ggISMDisableEventWatcher", out output);
            // With the watcher off, a deletion leaves the product in the database.
            doc.Objects.Delete(second.Id, true);
            Assert.Same(secondProduct, GGRhinoUtil.Instance.mDatabase[secondProduct.StepId]);
        }
    }
}
