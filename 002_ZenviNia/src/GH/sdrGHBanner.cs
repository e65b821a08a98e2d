/*
 * Supplies Grasshopper with the assembly's identifying details. Name and version come from
 * ggAssembly, so they match the values resolved there.
 */
using System;
using Grasshopper.Kernel;
using Rhino;

namespace ZenviNia.GH
{
    public class sdrGHBanner : GH_AssemblyInfo
    {
        public override string Name { get { return ggAssembly.mName; } }
        public override string Version { get { return ggAssembly.Version; } }
        /// <summary>
        /// The same string from ggAssembly serves as both Version and AssemblyVersion.
        /// </summary>
        public override string AssemblyVersion { get { return ggAssembly.Version; } }
        public override string AuthorContact { get { return "support@vendor.example"; } }
        public override string AuthorName { get { return "Contoso Engineering Ltd"; } }
    }
}
