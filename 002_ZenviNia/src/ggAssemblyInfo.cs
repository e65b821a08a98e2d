using System;

namespace ZenviNia
{
    internal class ggAssemblyInfo
    {
        internal static string Version { get { return mVersion; } }
        public ggAssemblyInfo() { }
        internal static string mName = "ggRhinoISM";
        internal static string mVersion = "25.8.14.8";
    }
}
