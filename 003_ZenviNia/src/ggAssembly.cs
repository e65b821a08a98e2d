/*
 * Keeps static, process-wide values: a version read once from the executing assembly and cached, a
 * default name and one shared options object.
 */
using System;

namespace ZenviNia
{
    internal class ggAssembly
    {
        internal static string Version
        {
            get
            {
                try
                {
                    if (String.IsNullOrEmpty(mVersion))
                    {
                        mVersion = "0.0.0.0";
                        try
                        {
                            mVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        }
                        catch (Exception)
                        { }
                    }
                }
                catch (Exception)
                { }
                return mVersion;
            }
        }
        internal static string mName = "Unknown";
        internal static MelmeBexOptions mOptions = new MelmeBexOptions();
        private static string mVersion = "";
    }
}
