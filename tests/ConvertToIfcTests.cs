/*
 * Runs the convert-to-IFC command on the sample repository and checks the STEP text it writes, by
 * entity counts and by the values of chosen entities. It also checks the failure messages. The
 * sample is then loaded directly to show shared nodes, shared types, metre scaling, and what
 * happens when the sample's text is edited.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino.Geometry;
using ZenviNia.Ifc;
using Xunit;

namespace ZenviNia.Tests
{
    public class ConvertToIfcTests
    {
        /// <summary>
        /// The sample repository sits in the test assembly's folder.
        /// </summary>
        internal static readonly string Sample = Path.Combine(Path.GetDirectoryName(typeof(ConvertToIfcTests).Assembly.Location), "sample.ism.dgn");

        /// <summary>
        /// Matches "=NAME(" so only entity instances such as "#12=IFCBEAM(" count. IFCBEAMTYPE is
        /// not counted as IFCBEAM, because "(" must follow the name.
        /// </summary>
        static int Count(string step, string entity) { return Regex.Matches(step, "=" + entity + "\\(").Count; }

        [Fact]
        public void ConvertWritesTheRepositoryAsIfc()
        {
            TestHost.Start();
            string ifc = Path.GetTempFileName();
            string output;
            Assert.True(TestHost.Run("-ggISMConvertToIFC", out output, Sample + "\n" + ifc + "\n"));
            string step = File.ReadAllText(ifc);
            Assert.StartsWith("ISO-10303-21;", step);
            Assert.Contains("FILE_SCHEMA(('IFC4'));", step);
            // The counts are for the sample. 4 columns, 4 beams and 2 members make 10 elements,
            // but the tension-only member T1 has no analysis member, so 9 structural curve members
            // are written.
            Assert.Equal(2, Count(step, "IFCBUILDINGSTOREY"));
            Assert.Equal(4, Count(step, "IFCCOLUMN"));
            Assert.Equal(4, Count(step, "IFCBEAM"));
            Assert.Equal(2, Count(step, "IFCMEMBER"));
            Assert.Equal(1, Count(step, "IFCSLAB"));
            Assert.Equal(1, Count(step, "IFCWALL"));
            Assert.Equal(1, Count(step, "IFCREINFORCINGBAR"));
            Assert.Equal(9, Count(step, "IFCSTRUCTURALCURVEMEMBER"));
            Assert.Equal(8, Count(step, "IFCSTRUCTURALPOINTCONNECTION"));
            // Values are written in SI units: the storey elevation and the profile sizes in
            // metres, the modulus and the yield stress in pascals.
            Assert.Matches("IFCBUILDINGSTOREY\\('[^']+',\\$,'Level 2',.*,3\\.5\\);", step);
            Assert.Matches("=IFCISHAPEPROFILEDEF\\(\\.AREA\\.,'IPE200',\\$,0\\.1,0\\.2,0\\.0056,0\\.0085", step);
            Assert.Matches("=IFCMATERIALPROFILE\\('IPE200-S355',\\$,#\\d+,#\\d+", step);
            Assert.Contains("'YoungModulus',$,IFCMODULUSOFELASTICITYMEASURE(210000000000.)", step);
            Assert.Contains("'MassDensity',$,IFCMASSDENSITYMEASURE(2400.)", step);
            Assert.Matches("=IFCREINFORCINGBARTYPE\\(.*'B12',.*,0\\.012,0\\.000113,", step);
            Assert.Contains("'YieldStress',$,IFCPRESSUREMEASURE(500000000.)", step);
            // Dead is written with a gravity direction of (0,0,-1).
            Assert.Matches("=IFCSTRUCTURALLOADCASE\\('[^']+',\\$,'Dead',.*,\\(0\\.,0\\.,-1\\.\\)\\);", step);
        }

        [Fact]
        public void ConvertFailsOnAMissingRepositoryOrACancelledPrompt()
        {
            TestHost.Start();
            string output;
            // A missing repository fails with "Cannot convert" and its path. Empty input leaves
            // the prompt unanswered, and the output says the command was cancelled.
            Assert.False(TestHost.Run("-ggISMConvertToIFC", out output, "missing.ism.dgn\n" + Path.GetTempFileName() + "\n"));
            Assert.Contains("Cannot convert missing.ism.dgn", output);
            Assert.False(TestHost.Run("-ggISMConvertToIFC", out output, ""));
            Assert.Contains("cancelled", output);
        }

        static IfcElement Element(DatabaseIfc db, string tag) { return db.OfType<IfcElement>().First(x => x.Tag == tag); }
        /// <summary>
        /// Follows the element's mReferencedBy relations to the first structural curve member, or
        /// null when there is none.
        /// </summary>
        static IfcStructuralCurveMember Member(IfcElement element) { return element.mReferencedBy.SelectMany(x => x.RelatedObjects).OfType<IfcStructuralCurveMember>().FirstOrDefault(); }

        [Fact]
        public void ImportSharesNodesAndTypesAndScalesToMetres()
        {
            DatabaseIfc db = IfcProject.LoadFromIsmRepository(Sample).Database;
            // A ScaleSI of 1 means metres. The column's top at z=3.5 is the very point object that
            // starts the beam, and the sample has 8 nodes in all.
            Assert.Equal(1, db.ScaleSI);
            IfcStructuralCurveMember column = Member(Element(db, "C1")), beam = Member(Element(db, "B1"));
            Assert.Equal(new Point3d(0, 0, 3.5), column.Points[1].Location);
            Assert.Same(column.Points[1], beam.Points[0]);
            Assert.Equal(8, db.OfType<IfcStructuralPointConnection>().Count());

            // One column type serves all four columns. BR1 and T1 share one type, named
            // section-material.
            Assert.Single(db.OfType<IfcColumnType>());
            Assert.Equal(4, db.OfType<IfcColumnType>().First().ObjectTypeOf.Count());
            Assert.Same(Element(db, "BR1").RelatingType, Element(db, "T1").RelatingType);
            Assert.Equal("SHS100-S355", Element(db, "BR1").RelatingType.Name);

            // T1 gets no analysis member, BR1 does. The highest storey is at 3.5.
            Assert.Null(Member(Element(db, "T1")));
            Assert.NotNull(Member(Element(db, "BR1")));
            Assert.Equal(3.5, db.OfType<IfcBuildingStorey>().Max(x => x.Elevation));

            // A concrete with no Poisson's ratio takes none from the steel before it; a "#5" bar is 5/8 in.
            string edited = Path.GetTempFileName();
            // Deletes the concrete's poissonsRatio entry and renames the bar. 5/8 in × 0.0254 m/in
            // = 0.015875 m, checked to 9 decimals.
            File.WriteAllText(edited, File.ReadAllText(Sample).Replace("\"poissonsRatio\": 0.2, ", "").Replace("\"name\": \"B12\"", "\"name\": \"#5\""));
            db = IfcProject.LoadFromIsmRepository(edited).Database;
            Assert.Equal(0, db.OfType<IfcMaterial>().Single(x => x.Name == "C30").convert().ν);
            Assert.Equal(0.015875, db.OfType<IfcReinforcingBarType>().Single().NominalDiameter, 9);
        }
    }
}
