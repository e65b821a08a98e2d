/*
 * Tests the Grasshopper add-on: loading it through the component server, its refusal to load when
 * headless with no plug-in, the profile-map component, the goo wrappers, the beam-release editor
 * and Karamba detection. The Karamba tests write the detector's private static cache by
 * reflection, so each one sets that cache before it calls CheckKaramba. Each one also clears the
 * cache to unchecked at the end, so a later test starts from no cached result.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using ZenviNia.GH;
using ZenviNia.GH.Structure;
using ZenviNia.Ifc;
using ZenviNia.Structure.StructLoads;
using Xunit;

namespace ZenviNia.Tests
{
    public class AddOnTests
    {
        /// <summary>
        /// Loads the assembly that holds ggGHInit through Grasshopper's component server. The
        /// result is null when the add-on refuses to load, as AddOnRefusesToLoadWithoutThePlugIn
        /// checks.
        /// </summary>
        static GH_AssemblyInfo Load()
        {
            return Instances.ComponentServer.LoadAssembly(typeof(ggGHInit).Assembly);
        }

        [Fact]
        public void AddOnLoadsWithThePlugInAndGivesItsBanner()
        {
            // The host is started before loading, because with every plug-in shut down and
            // headless set, Load returns null.
            TestHost.Start();
            GH_AssemblyInfo info = Load();
            Assert.NotNull(info);
            Assert.Equal("ggISMIFC", info.Name);
            Assert.Equal("25.8.14.8", info.Version);
            Assert.Equal("Contoso Engineering Ltd", info.AuthorName);
            Assert.Equal("SA", Instances.ComponentServer.GetCategoryShortName("GeomGym"));
            GH_Document doc = new GH_Document();
            Instances.DocumentServer.AddDocument(doc);
            // The add-on's event handler must follow the document server: adding a Grasshopper
            // document puts it in mDocuments and removing it takes it out again.
            Assert.Contains(doc, ggGHInit.Instance.mEventHandler.mDocuments);
            Instances.DocumentServer.RemoveDocument(doc);
            Assert.DoesNotContain(doc, ggGHInit.Instance.mEventHandler.mDocuments);
        }

        [Fact]
        public void AddOnRefusesToLoadWithoutThePlugIn()
        {
            // Exit shuts every loaded plug-in down, and headless rules out any dialog, so Load
            // must return null. The static flag is put back afterwards because other tests share
            // it.
            RhinoApp.Exit();
            RhinoApp.IsRunningHeadless = true;
            Assert.Null(Load());
            RhinoApp.IsRunningHeadless = false;
        }

        [Fact]
        public void MapProfileNeedsAName()
        {
            TestHost.Start();
            Load();
            // The first compute has a profile on input 1 but no name on input 0; the second adds
            // the name. After both, no error is raised and output 0 holds no data.
            GH_Component map = Instances.ComponentServer.EmitComponent("ggMapProfile");
            Assert.True(map.Hidden);
            map.Params.Input[1].AddVolatileData("IPE200");
            map.ComputeData();
            map.Params.Input[0].AddVolatileData("Beam");
            map.ComputeData();
            Assert.Empty(map.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Empty(map.Params.Output[0].VolatileData);
            // A map with only a name prints as the name followed by " : " and nothing else, and it
            // cannot be cast to a string.
            GH_ProfileMap goo = new GH_ProfileMap(new ProfileMap { Name = "Beam" });
            Assert.Equal("Beam : ", goo.ToString());
            string s = null;
            Assert.False(goo.CastTo(ref s));
        }

        /// <summary>
        /// The only behaviour is a fixed text, so the goo's ToString can be checked against it.
        /// </summary>
        class PointLoad : IStructPointLoad
        {
            public override string ToString() { return "10 kN"; }
        }

        [Fact]
        public void GooTypesShareTheirValue()
        {
            // Duplicate keeps the same load instance rather than a copy. ToString passes the
            // load's text through, and a null load prints as an empty string.
            GH_PointLoad load = new GH_PointLoad(new PointLoad());
            GH_PointLoad copy = (GH_PointLoad)load.Duplicate();
            Assert.Same(load.Value, copy.Value);
            Assert.Equal("10 kN", copy.ToString());
            Assert.Equal("", new GH_PointLoad((IStructPointLoad)null).ToString());
            // The insert-point goo keeps its cardinal point when duplicated. One built with no
            // argument is not valid.
            GH_StructPropInsertPoint point = new GH_StructPropInsertPoint(IfcCardinalPointReference.TOPMID);
            Assert.Equal(IfcCardinalPointReference.TOPMID, ((GH_StructPropInsertPoint)point.Duplicate()).Value);
            Assert.False(new GH_StructPropInsertPoint().IsValid);
        }

        [Fact]
        public void ReleaseCheckBoxesEditACopyOfTheRelease()
        {
            // The six flags print as R for true and F for false, in order:
            // true,false,false,false,true,false gives "RFFFRF".
            GH_ElemRelease given = new GH_ElemRelease();
            given.Value = new ZenviNia.Structure.Elements.StructElementRelease(true, false, false, false, true, false);
            BeamReleaseUI ui = new BeamReleaseUI();
            ui.setArgs(given);
            // Ticking checkBox3 turns the third letter to R and clearing checkBox1 turns the first
            // to F, giving "FFRFRF". The given goo still reads "RFFFRF", so the editor changes a
            // copy.
            Assert.Equal("RFFFRF", ui.getArgs().Value.ToString());
            ((System.Windows.Forms.CheckBox)ui.Controls["checkBox3"]).Checked = true;
            ((System.Windows.Forms.CheckBox)ui.Controls["checkBox1"]).Checked = false;
            Assert.Equal("FFRFRF", ui.getArgs().Value.ToString());
            Assert.Equal("RFFFRF", given.Value.ToString());
        }

        /// <summary>
        /// Writes the private static fields mCheckedVersion and mKarambaVersion. With checked set
        /// to true, CheckKaramba reports the stored version instead of searching for one.
        /// </summary>
        static void SetDetected(bool checkedVersion, KarambaVersion version)
        {
            Type t = typeof(ggKarambaDetect);
            t.GetField("mCheckedVersion", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, checkedVersion);
            t.GetField("mKarambaVersion", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, version);
        }

        [Fact]
        public void CheckFindsTheLoadedKarambaOrSaysItCannotLocateOne()
        {
            // With nothing cached, CheckKaramba finds the Karamba assembly loaded here and maps it
            // to Latest. The typeof reference makes sure that assembly is loaded.
            SetDetected(false, KarambaVersion.None);
            string log = "";
            Assert.NotNull(typeof(Karamba.Models.Model).Assembly);
            Assert.Equal(KarambaReference.Latest, ggKarambaDetect.CheckKaramba(ref log));
            // Checked with no version gives None, and the log starts with the version text and
            // "Can't locate Karamba Installation".
            SetDetected(true, KarambaVersion.None);
            Assert.Equal(KarambaReference.None, ggKarambaDetect.CheckKaramba(ref log));
            Assert.StartsWith("v25.8.14.8 Can't locate Karamba Installation", log);
            SetDetected(false, KarambaVersion.None);
        }

        /// <summary>
        /// Each row maps an assembly version to a support level and the start of the log. 3.4 gives
        /// Latest, 3.0 gives Penultimate, 2.2 gives Antepenultimate and 1.15 gives
        /// Preantepenultimate. 2.1 and 1.0 are incompatible, written as major_minor, and 4.0 is
        /// reported as not located. An empty expected log matches any output.
        /// </summary>
        [Theory]
        [InlineData(3, 4, KarambaReference.Latest, "")]
        [InlineData(3, 0, KarambaReference.Penultimate, "")]
        [InlineData(2, 2, KarambaReference.Antepenultimate, "")]
        [InlineData(1, 15, KarambaReference.Preantepenultimate, "")]
        [InlineData(2, 1, KarambaReference.None, "Incompatible Karamba Installed v2_1")]
        [InlineData(1, 0, KarambaReference.None, "Incompatible Karamba Installed v1_0")]
        [InlineData(4, 0, KarambaReference.None, "v25.8.14.8 Can't locate Karamba")]
        public void KarambaVersionsMapToSupportedReleases(int major, int minor, KarambaReference expected, string log)
        {
            // An in-memory dynamic assembly carries only the version, so the private
            // getKarambaVersion can be fed any major.minor. It is invoked by reflection with a
            // by-ref string, and its result is cached as checked before CheckKaramba reads it.
            AssemblyName name = new AssemblyName("KarambaProbe" + major + "_" + minor) { Version = new Version(major, minor) };
            Assembly probe = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
            string versionString = "";
            SetDetected(true, KarambaVersion.None);
            object version = typeof(ggKarambaDetect).GetMethod("getKarambaVersion", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(Assembly), typeof(string).MakeByRefType() }, null).Invoke(null, new object[] { probe, versionString });
            SetDetected(true, (KarambaVersion)version);
            string got = "";
            Assert.Equal(expected, ggKarambaDetect.CheckKaramba(ref got));
            Assert.StartsWith(log, got);
            SetDetected(false, KarambaVersion.None);
        }
    }
}
