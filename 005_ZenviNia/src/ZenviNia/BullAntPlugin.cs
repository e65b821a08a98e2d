/*
 * Static identifiers for the BullAnt side: a plug-in Guid, a display name, a prefix, and category
 * and subcategory strings, all fixed and never reassigned here.
 */
using Rhino;
using Rhino.PlugIns;
using System;

namespace ZenviNia
{
    internal static class ggGH
    {
        internal static Guid mPlgInGuid = new Guid("0B2413D8-027C-4212-878E-6A8D9A9D375C");
        internal static string mName = "BullAnt";

        internal static string mGHSubCat = "BullAnt";

        internal static string mGHProfileCat = "GeomGym";
        internal static string mGHProfileSubCat = " Profiles";

        internal static string mGHCat = "GeomGym";
        internal static string mPref = "gg";
    }
}
