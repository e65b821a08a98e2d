/*
 * Keeps key=value settings from an INI file in memory behind one lazily created instance.
 * Instance() builds and reads it on its first call; asString looks keys up without regard to case,
 * setString changes only the in-memory dictionary, and save rewrites the whole file from that
 * dictionary. Changes made with setString are therefore lost unless save follows. Because save
 * writes only the pairs, any comments and section headers the file had are not written back.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZenviNia
{
    /// <summary>
    /// The settings: key=value lines in an INI file in the user's application data folder. Lines
    /// that start with ';' or '[' are passed over.
    /// </summary>
    internal class INIReader
    {
        private static INIReader mInstance = null;
        /// <summary>
        /// The file name comes from the plug-in's name, inside a ZenviNia folder under the roaming
        /// application data folder.
        /// </summary>
        internal string mPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZenviNia", ggPluginAssembly.mName + ".ini");
        private Dictionary<string, string> mValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal static INIReader Instance()
        {
            if (mInstance == null)
            {
                mInstance = new INIReader();
                mInstance.read();
            }
            return mInstance;
        }
        /// <summary>
        /// Reads the file again; a missing file leaves no settings.
        /// </summary>
        internal void read()
        {
            mValues.Clear();
            if (!File.Exists(mPath))
                return;
            foreach (string line in File.ReadAllLines(mPath))
            {
                string l = line.Trim();
                int eq = l.IndexOf('=');
                // eq <= 0 skips lines with no '=' and lines that start with '=', which have no
                // key.
                if (l.StartsWith(";") || l.StartsWith("[") || eq <= 0)
                    continue;
                // For example, "  Color = red " gives key "Color" and value "red". A key that
                // appears again overwrites the earlier value, so the last line wins.
                mValues[l.Substring(0, eq).Trim()] = l.Substring(eq + 1).Trim();
            }
        }
        internal string asString(string key, string defaultValue)
        {
            string value;
            return mValues.TryGetValue(key, out value) ? value : defaultValue;
        }
        internal void setString(string key, string value)
        {
            mValues[key] = value;
        }
        internal void save()
        {
            // The folder may not exist before the first save, and WriteAllLines would fail without
            // it.
            Directory.CreateDirectory(Path.GetDirectoryName(mPath));
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in mValues)
                lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(mPath, lines);
        }
    }
}
