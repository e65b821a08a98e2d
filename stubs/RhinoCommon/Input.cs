// Stand-in for Rhino's command-line prompts: Rhino is a CAD host that is not available here.
// A prompt is written to standard output and answered by a line of standard input.
using System;
using System.Collections.Generic;

namespace Rhino.Input
{
    public enum GetResult { NoResult = 0, Cancel = 1, Nothing = 2, Option = 3, Number = 4, String = 11 }
}

namespace Rhino.Input
{
    public static class RhinoGet
    {
        /// <summary>Prompts for a line of text: Cancel at the end of input, Nothing for an empty line unless acceptNothing.</summary>
        public static Rhino.Commands.Result GetString(string prompt, bool acceptNothing, ref string outputString)
        {
            RhinoApp.WriteLine(prompt);
            string line = Console.In.ReadLine();
            if (line == null)
                return Rhino.Commands.Result.Cancel;
            line = line.Trim();
            if (line.Length == 0 && !acceptNothing)
                return Rhino.Commands.Result.Nothing;
            outputString = line;
            return Rhino.Commands.Result.Success;
        }
    }
}

namespace Rhino.Input.Custom
{
    /// <summary>A two-valued command option: the first name stands for true, the second for false.</summary>
    public class OptionToggle
    {
        internal readonly string TrueName;
        internal readonly string FalseName;
        public OptionToggle(bool initialValue, string trueName, string falseName)
        {
            CurrentValue = initialValue;
            TrueName = trueName;
            FalseName = falseName;
        }
        public bool CurrentValue { get; set; }
        internal string ValueName { get { return CurrentValue ? TrueName : FalseName; } }
    }

    public class GetOption
    {
        readonly List<KeyValuePair<string, OptionToggle>> mToggles = new List<KeyValuePair<string, OptionToggle>>();

        public int AddOptionToggle(string englishName, ref OptionToggle toggleValue)
        {
            mToggles.Add(new KeyValuePair<string, OptionToggle>(englishName, toggleValue));
            return mToggles.Count;
        }

        /// <summary>
        /// Reads one answer: an empty line is Enter (Nothing), the end of input is Cancel, an option's
        /// name toggles it and "Name=Value" sets it (Option).
        /// </summary>
        public GetResult Get()
        {
            List<string> shown = new List<string>();
            foreach (KeyValuePair<string, OptionToggle> t in mToggles)
                shown.Add(t.Key + "=" + t.Value.ValueName);
            RhinoApp.WriteLine("Choose option ( " + string.Join(" ", shown) + " )");
            string line = Console.In.ReadLine();
            if (line == null)
                return GetResult.Cancel;
            line = line.Trim();
            if (line.Length == 0)
                return GetResult.Nothing;
            string[] parts = line.Split('=');
            foreach (KeyValuePair<string, OptionToggle> t in mToggles)
            {
                if (string.Compare(parts[0].Trim(), t.Key, true) != 0)
                    continue;
                if (parts.Length == 1)
                    t.Value.CurrentValue = !t.Value.CurrentValue;
                else if (string.Compare(parts[1].Trim(), t.Value.TrueName, true) == 0)
                    t.Value.CurrentValue = true;
                else if (string.Compare(parts[1].Trim(), t.Value.FalseName, true) == 0)
                    t.Value.CurrentValue = false;
                else
                    return GetResult.Cancel;
                return GetResult.Option;
            }
            RhinoApp.WriteLine("Unknown option: " + line);
            return GetResult.Cancel;
        }
    }
}
