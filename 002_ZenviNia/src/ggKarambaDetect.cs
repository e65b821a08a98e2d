/*
 * Finds which Karamba version is loaded or installed alongside Rhino and Grasshopper, and turns it
 * into a reference level for the rest of the plugin. detectKaramba tries four sources in order: a
 * loaded assembly carrying a known GuidAttribute, a loaded .gha whose product is Karamba3D, the
 * Rhino plugin registry, and fixed paths on disk. getKarambaVersion(Assembly) maps a major.minor
 * assembly version onto KarambaVersion, and CheckKaramba maps that onto KarambaReference. The
 * result is cached in static fields, so detection runs once per process and its log text appears
 * only on the first call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZenviNia
{
    internal static class ggKarambaDetect
    {
        internal static string category = "MelmeBexAnalysis";
        /// <summary>
        /// The export and import components in this document both register under this subcategory
        /// name.
        /// </summary>
        internal static string subcategory = "Karamba";
        internal static string subcategoryImport = "Karamba";

        /// <summary>
        /// Set at the start of detectKaramba, before any search, so a detection that failed or
        /// threw is never retried.
        /// </summary>
        private static bool mCheckedVersion = false;
        private static KarambaVersion mKarambaVersion = KarambaVersion.None;
        /// <summary>
        /// Maps the cached version onto a reference level: v3_1 to Latest, v3_0 to Penultimate,
        /// v2_2 to Antepenultimate and v1_15 to Preantepenultimate. Any other value, such as v2_1
        /// or v1_0, gives None with an incompatibility message, and success clears log.
        /// </summary>
        internal static KarambaReference CheckKaramba(ref string log)
        {
            if (!mCheckedVersion)
                mKarambaVersion = detectKaramba(ref log);
            if (mKarambaVersion == KarambaVersion.None)
            {
                // On the first call log holds detectKaramba's diagnostic text, which is kept after
                // the version prefix; on later calls it is whatever the caller passed in.
                log = "v" + ggAssemblyInfo.Version + " Can't locate Karamba Installation, please install or contact support@vendor.example " + log;
                return KarambaReference.None;
            }
            else if (mKarambaVersion == KarambaVersion.v3_1)
            {
                log = "";
                return KarambaReference.Latest;
            }
            else if (mKarambaVersion == KarambaVersion.v3_0)
            {
                log = "";
                return KarambaReference.Penultimate;
            }
            else if (mKarambaVersion == KarambaVersion.v2_2)
            {
                log = "";
                return KarambaReference.Antepenultimate;
            }
            else if (mKarambaVersion == KarambaVersion.v1_15)
            {
                log = "";
                return KarambaReference.Preantepenultimate;
            }
            else
            {
                log = "Incompatible Karamba Installed " + mKarambaVersion.ToString() + ", please contact support@vendor.example";
                return KarambaReference.None;
            }
        }
        /// <summary>
        /// Returns the cached version without mapping it. Detection runs only on the first call,
        /// which is also the only time log is written.
        /// </summary>
        internal static KarambaVersion getKarambaVersion(ref string log)
        {
            if (!mCheckedVersion)
                mKarambaVersion = detectKaramba(ref log);
            return mKarambaVersion;
        }
        private static KarambaVersion detectKaramba(ref string log)
        {
            try
            {
                mCheckedVersion = true;
                string versionString = "";
                Guid karambaGuid = new Guid("{BC862CDA-098E-4d35-B817-D7A4F8FF0E3D}");
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (Assembly a in assemblies)
                {
                    try
                    {
                        // Each assembly is checked inside its own try, so an assembly whose
                        // attributes cannot be read is skipped and the search goes on.
                        object[] aGuidA = a.GetCustomAttributes(typeof(GuidAttribute), true);
                        if (aGuidA != null)
                        {
                            if (aGuidA.Length != 0)
                            {
                                GuidAttribute guidA = aGuidA[0] as GuidAttribute;
                                if (guidA != null)
                                {
                                    Guid guid = new Guid(guidA.Value);
                                    if (karambaGuid == guid)
                                    {
                                        try
                                        {
                                            // If reading the version throws, log records the
                                            // assembly and the loop continues with the remaining
                                            // assemblies.
                                            KarambaVersion k = getKarambaVersion(a, ref versionString);
                                            log = "Sourcing Karamba version at " + a.CodeBase + " " + versionString;
                                            return k;
                                        }
                                        catch (Exception ex)
                                        {
                                            log = "gha Exception " + a.CodeBase + " " + ex.Message;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
                foreach (Assembly a in assemblies)
                {
                    try
                    {
                        // Dynamic assemblies are skipped first because they have no file location,
                        // and reading CodeBase on one throws.
                        if (a.IsDynamic)
                            continue;
                        if (a.CodeBase.ToLower().EndsWith(".gha"))
                        {
                            object[] aProdA = a.GetCustomAttributes(typeof(AssemblyProductAttribute), true);
                            if (aProdA != null)
                            {
                                if (aProdA.Length != 0)
                                {
                                    AssemblyProductAttribute prodA = aProdA[0] as AssemblyProductAttribute;
                                    if (prodA != null)
                                    {
                                        // The product name comparison ignores case.
                                        if (string.Compare(prodA.Product, "Karamba3D", true) == 0)
                                        {
                                            // This match returns even when the version maps to
                                            // None, so the registry and disk checks are not
                                            // reached. log is only rewritten in that None case,
                                            // showing the unrecognized major.minor.
                                            KarambaVersion k = getKarambaVersion(a, ref versionString);
                                            if (k == KarambaVersion.None)
                                                log = "Sourcing Karamba version at " + a.CodeBase + " " + versionString;
                                            return k;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
                // Third source is the Rhino plugin registry, looked up by a fixed plugin id; info
                // is null when no such plugin is registered.
                Rhino.PlugIns.PlugInInfo info = Rhino.PlugIns.PlugIn.GetPlugInInfo(Guid.Parse("06bb1e79-5456-47a1-ad6d-111118cd894b"));
                if (info != null)
                {
                    try
                    {
                        string version = info.Version;
                        if (version.EndsWith("."))
                            version = version.Substring(0, version.Length - 1);
                        log = "Found Rhino plugin v" + version;
                        KarambaVersion k = KarambaVersion.None;
                        // The version text becomes an enum name by prefixing v and replacing dots
                        // with underscores. Example: "3.1.40531." loses its trailing dot, and
                        // "v3_1_40531" does not parse. The text is then cut before the second dot
                        // to "3.1", and "v3_1" parses to KarambaVersion.v3_1.
                        if (Enum.TryParse("v" + version.Replace('.', '_'), out k))
                            return k;
                        int ver = version.IndexOf('.');
                        if(ver >0)                        {
                            ver = version.IndexOf('.', ver + 1);
                            if (ver > 0)
                                version = version.Substring(0, ver);
                        }
                        k = KarambaVersion.None;
                        if (Enum.TryParse("v" + version.Replace('.', '_'), out k))
                            return k;
                    }
                    catch { }
                }
                // Fourth source is a fixed series of Karamba.gha locations, checked in turn. path
                // ends empty when none of the four exists, and attempts collects the earlier
                // misses for the log.
                HashSet<string> attempts = new HashSet<string>();
                string path = Path.Combine(Rhino.ApplicationSettings.FileSettings.InstallFolder.FullName, "Plug-ins", "Karamba", "Karamba.gha");
                if (!File.Exists(path))
                {
                    attempts.Add(path);
                    path = Path.Combine(Rhino.ApplicationSettings.FileSettings.InstallFolder.FullName, "Plug-ins", "Karamba.gha");
                    if (!File.Exists(path))
                    {
                        attempts.Add(path);
                        path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Grasshopper", "Libraries", "Karamba.gha");
                        if (!File.Exists(path))
                        {
                            attempts.Add(path);
                            path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles), "Grasshopper", "Libraries", "Karamba.gha");
                            if (!File.Exists(path))
                                path = "";
                        }
                    }
                }
                if (!string.IsNullOrEmpty(path))
                {

                    try
                    {
                        // Only a file version starting with 1.15 is recognized from disk; any
                        // other file version falls through to None.
                        string fileVersion = FileVersionInfo.GetVersionInfo(path).FileVersion;
                        if (fileVersion.StartsWith("1.15"))
                            return KarambaVersion.v1_15;
                    }
                    catch (Exception ex)
                    { log = "Problem extracting version from " + path + " " + ex.Message; }
                }
                // attempts is empty when the first path exists, so log then keeps whatever an
                // earlier step wrote.
                if (attempts.Count > 0)
                    log = "Paths checked when searching for Karamba : " + string.Join(", ", attempts);

            }
            catch (Exception ex) { log = ex.Message; }
            return KarambaVersion.None;
        }
        /// <summary>
        /// Maps major.minor to the enum. 1.0, 1.1 and 1.2 map exactly, and any other 1.x maps to
        /// v1_15. 2.0 and 2.1 map to v2_1 after printing an update message, and 2.2 or later 2.x to
        /// v2_2. 3.0 maps to v3_0 and any other 3.x to v3_1.
        /// </summary>
        private static KarambaVersion getKarambaVersion(Assembly a, ref string versionString)
        {
            AssemblyName name = a.GetName();
            int majorVersion = name.Version.Major;
            int minorVersion = name.Version.Minor;
            if (majorVersion == 1)
            {
                if (minorVersion == 0)
                    return KarambaVersion.v1_0;
                else if (minorVersion == 1)
                    return KarambaVersion.v1_1;
                else if (minorVersion == 2)
                    return KarambaVersion.v1_2;
                else
                    return KarambaVersion.v1_15;
            }
            else if (majorVersion == 2)
            {
                if (minorVersion < 2)
                {
                    ggBasic.printMessage("!!! Please update to Karamba v2.2 or newer");
                    return KarambaVersion.v2_1;
                }
                else
                    return KarambaVersion.v2_2;
            }
            else if (majorVersion == 3)
            {
                if (minorVersion == 0)
                    return KarambaVersion.v3_0;
                else
                    return KarambaVersion.v3_1;
            }
            // Example: version 4.0 matches no branch, so versionString becomes "4.0" and the
            // cached version is also set to None.
            versionString = majorVersion.ToString() + "." + minorVersion.ToString();
            return mKarambaVersion = KarambaVersion.None;
        }
    }
}
