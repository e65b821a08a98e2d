/*
 * Static name, version, plug-in ID and command strings, where the request command names are built
 * from a shared prefix.
 */
using System;

namespace ZenviNia {
  internal class ggAssemblyInfo {
    internal static string Version { get { return mVersion; } }
    internal static string mName = "ggISMIFC";
    internal static string mVersion = "25.8.14.8";
  }

  internal class ggPluginBasic {
    internal static string strCmdPref = "ggISM";
    public static Guid mPlugInID = new Guid("{0409033F-DA62-4A64-9EEC-B6ED8F6F5B9A}");

    /// <summary>
    /// Static initializers run in declaration order, so strCmdPref must stay above this line; this
    /// yields "ggISMZZLicenseRequest".
    /// </summary>
    internal static string mLicRequest = strCmdPref + "ZZLicenseRequest";
    internal static string mSupportRequest = strCmdPref + "ZZSupportRequest";
  }
}
