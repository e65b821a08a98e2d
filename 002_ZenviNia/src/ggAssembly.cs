/*
 * Holds assembly-wide static values: a version read from the executing assembly's metadata, a
 * display name, and shared options.
 */
using System;
using ZenviNia.Ifc;
using System.Reflection;

namespace ZenviNia
{
    internal class ggAssembly
    {
        /// <summary>
        /// Stays "unknown" if reading the version throws.
        /// </summary>
        internal static string Version = "unknown";
        internal static GeomGymOptions mOptions = new GeomGymOptions();
        internal static string mName = "ggISMIFC";
        static ggAssembly()
        {
            try
            {
                Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            catch (Exception )
            {
            }
            try
            {
                // Field initializers run before this body. Because mName starts non-empty, the
                // fallback to the assembly's own name is used only when that initializer is null
                // or empty.
                if (string.IsNullOrEmpty(mName))
                    mName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            }
            catch (Exception ) { }
        }
    }
}
