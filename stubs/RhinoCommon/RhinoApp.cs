// Stand-in for Rhino's application object: Rhino is a CAD host that is not available here.
// It writes the command line to standard output, runs commands by their English name and
// shuts the loaded plug-ins down.
using System;
using System.Linq;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Rhino
{
    public static class RhinoApp
    {
        /// <summary>True when no user is there to see a dialog; the host sets it.</summary>
        public static bool IsRunningHeadless { get; set; }
        /// <summary>True while a command runs scripted: its prompts are answered on the command line, not in dialogs.</summary>
        public static bool InScriptedCommand { get; private set; }

        public static void Write(string message) { Console.Out.Write(message); }
        public static void WriteLine(string message) { Console.Out.WriteLine(message); }

        /// <summary>Runs one command by its English name; a leading '-' runs it scripted, as a macro would.</summary>
        public static bool RunScript(string script, bool echo)
        {
            string name = script.Trim();
            RunMode mode = RunMode.Interactive;
            if (name.StartsWith("-"))
            {
                mode = RunMode.Scripted;
                name = name.Substring(1);
            }
            name = name.TrimStart('_');
            Command command = PlugIn.Commands.FirstOrDefault(c => string.Compare(c.EnglishName, name, true) == 0);
            if (command == null)
            {
                WriteLine("Unknown command: " + name);
                return false;
            }
            if (echo)
                WriteLine("Command: " + command.EnglishName);
            RhinoDoc doc = RhinoDoc.ActiveDoc ?? RhinoDoc.Create(null);
            InScriptedCommand = mode == RunMode.Scripted;
            Result result;
            try
            {
                result = command.Run(doc, mode);
            }
            finally
            {
                InScriptedCommand = false;
            }
            if (echo)
                WriteLine(command.EnglishName + ": " + result);
            return result == Result.Success;
        }

        /// <summary>The object that a loaded plug-in hands to other plug-ins and scripts.</summary>
        public static object GetPlugInObject(Guid pluginId)
        {
            PlugIn plugIn = PlugIn.Find(pluginId);
            return plugIn == null ? null : plugIn.GetPlugInObject();
        }

        /// <summary>Closes the application: every loaded plug-in is shut down.</summary>
        public static void Exit()
        {
            PlugIn.ShutdownAll();
        }
    }
}

namespace Rhino.ApplicationSettings
{
    public static class FileSettings
    {
        /// <summary>The host's own folder.</summary>
        public static System.IO.DirectoryInfo InstallFolder { get { return new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); } }
    }
}
