/*
 * Static plug-in identifiers: a fixed GUID and two command names formed by prefixing strCmdPref at
 * type initialization.
 */
using System;

namespace ZenviNia
{
    internal class ggPluginBasic
    {
        internal static string strCmdPref = "ggISM";
        public static Guid mPlugInID = new Guid("{0409033F-DA62-4A64-9EEC-B6ED8F6F5B9A}");

        internal static string mLicRequest = strCmdPref + "ZZLicenseRequest";
        internal static string mSupportRequest = strCmdPref + "ZZSupportRequest";
    }
}
