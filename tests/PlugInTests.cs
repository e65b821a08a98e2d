/*
 * Checks how the plug-in loads and how its commands behave, through TestHost, which restarts
 * Rhino, answers the EULA dialog and captures console output. The EULA answer is saved in the
 * settings file at INIReader's path, so whether that file survives a restart decides whether the
 * dialog appears. GGRhinoUtil.Instance and its event watcher flag are shared too, so each test
 * begins with Start or Restart.
 */
using System.IO;
using Rhino;
using Rhino.PlugIns;
using Xunit;

namespace ZenviNia.Tests
{
    public class PlugInTests
    {
        [Fact]
        public void LoadAsksEulaOnceAndLicenceThenWatchesAndShutdownStops()
        {
            // With fresh settings and an accepted EULA, the dialog shows once and the acceptance
            // is saved. The load succeeds with the watcher on, even though licensing fails.
            string output = TestHost.Output(() => Assert.Equal(LoadReturnCode.Success, TestHost.Restart(false, true)));
            Assert.Equal(1, TestHost.EulaShown);
            Assert.Contains("EulaAccepted=true", File.ReadAllText(INIReader.Instance().mPath));
            Assert.Contains("not licensed: the licence server refused", output);
            Assert.True(GGRhinoUtil.Instance.mEventWatcher);
            Assert.True(PlugIn.GetPlugInInfo(TestHost.PlugInId).IsLoaded);

            // The settings are kept, so the saved acceptance skips the dialog and the decline
            // answer is never used.
            Assert.Equal(LoadReturnCode.Success, TestHost.Restart(true, false));
            Assert.Equal(0, TestHost.EulaShown);
            // The reference is taken before Exit so that the checks look at the instance that was
            // loaded.
            GGRhinoUtil util = GGRhinoUtil.Instance;
            RhinoApp.Exit();
            Assert.False(util.mEventWatcher);
            Assert.False(PlugIn.GetPlugInInfo(TestHost.PlugInId).IsLoaded);
        }

        [Fact]
        public void DeclinedOrUnaskedEulaFailsTheLoad()
        {
            // Declining fails the load, writes no settings file and leaves the plug-in's commands
            // unavailable.
            string output = TestHost.Output(() => Assert.Equal(LoadReturnCode.ErrorShowDialog, TestHost.Restart(false, false)));
            Assert.Equal(1, TestHost.EulaShown);
            Assert.Contains("ggMCM not loaded: the EULA was not accepted", output);
            Assert.False(File.Exists(INIReader.Instance().mPath));
            Assert.False(TestHost.Run("ggISMVersion", out output));

            // In headless mode with no saved answer, the dialog is not shown and the load fails,
            // even though an accept answer is set.
            TestHost.Output(() => Assert.Equal(LoadReturnCode.ErrorShowDialog, TestHost.Restart(false, true, true)));
            Assert.Equal(0, TestHost.EulaShown);
            // Restart left the headless flag set, so it is cleared for code that reads it before
            // the next Restart.
            RhinoApp.IsRunningHeadless = false;
        }

        [Fact]
        public void VersionPrintsTheAssemblyVersion()
        {
            TestHost.Start();
            string output;
            Assert.True(TestHost.Run("ggISMVersion", out output));
            Assert.Contains("Version 25.8.14.8", output);
        }

        [Fact]
        public void LicenceRequestAndUpdateAreRefused()
        {
            TestHost.Start();
            string output;
            Assert.False(TestHost.Run("ggISMZZLicenseRequest", out output));
            Assert.Contains("Licence request failed: the licence server refused", output);
            // The leading dash runs the command's scripted form, as Rhino does for any command.
            Assert.False(TestHost.Run("-ggISMZZLicenseUpdate", out output));
            Assert.Contains("Licence update failed: the licence server refused", output);
        }

        [Fact]
        public void SaveSettingsWritesTheFile()
        {
            TestHost.Start();
            // The file is deleted first, so the assertion proves the command itself wrote it.
            File.Delete(INIReader.Instance().mPath);
            string output;
            Assert.True(TestHost.Run("ggISMSaveSettings", out output));
            Assert.Contains("EulaAccepted=true", File.ReadAllText(INIReader.Instance().mPath));
        }

        [Fact]
        public void DisableEventWatcherTurnsTheWatcherOff()
        {
            TestHost.Start();
            string output;
            Assert.True(TestHost.Run("ggISMDisableEventWatcher", out output));
            Assert.False(GGRhinoUtil.Instance.mEventWatcher);
        }

        [Fact]
        public void PlugInObjectIsTheHelper()
        {
            TestHost.Start();
            Assert.Same(GGRhinoUtil.Instance, RhinoApp.GetPlugInObject(TestHost.PlugInId));
        }

        [Fact]
        public void FileImportTakesOnlyIsmFiles()
        {
            TestHost.Start();
            // A name ending in .ism.dgn reaches the plug-in's reader, which reports the missing
            // file, while other extensions find no reader at all.
            string output = TestHost.Output(() => RhinoDoc.ActiveDoc.Import("model.ism.dgn"));
            Assert.Contains("Cannot read model.ism.dgn", output);
            output = TestHost.Output(() => RhinoDoc.ActiveDoc.Import("model.txt"));
            Assert.Contains("No plug-in reads model.txt", output);
        }
    }
}
