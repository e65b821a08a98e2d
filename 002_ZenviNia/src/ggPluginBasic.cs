/*
 * Holds fixed plugin identifiers: the plugin Guid, a command prefix, and two command names built
 * by appending text to that prefix.
 */
using System;

namespace ZenviNia
{
    internal class ggPluginBasic
    {
        public ggPluginBasic() { }
        internal static string strCmdPref = "ggISM";
        public static Guid mPlugInID = new Guid("{0409033F-DA62-4A64-9EEC-B6ED8F6F5B9A}");
        internal static string mLicRequest = strCmdPref + "ZZLicenseRequest";
        internal static string mSupportRequest = strCmdPref + "ZZSupportRequest";
    }
}
