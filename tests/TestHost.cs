// Does Rhino's and Grasshopper's part for the tests, as examples/Host does: loads the plug-in,
// answers its EULA, runs commands with prompt answers and catches what they print.
using System;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.PlugIns;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZenviNia.Tests
{
    static class TestHost
    {
        internal static readonly Guid PlugInId = new Guid("0409033F-DA62-4A64-9EEC-B6ED8F6F5B9A");
        internal static int EulaShown;

        /// <summary>Makes the dialog's answer: when accept, ticks the box and clicks Accept.</summary>
        internal static void AnswerEula(bool accept)
        {
            Rhino.UI.EtoPlatform.ModalShown = dialog =>
            {
                EulaShown++;
                if (!accept)
                    return;
                TableLayout top = (TableLayout)dialog.Content;
                foreach (CheckBox cb in top.Rows.SelectMany(r => r.Cells).Select(c => c.Control).OfType<TableLayout>().SelectMany(t => t.Rows).SelectMany(r => r.Cells).Select(c => c.Control).OfType<CheckBox>())
                    cb.Checked = true;
                ((Button)dialog.DefaultButton).PerformClick();
            };
        }

        /// <summary>Starts a Rhino with the plug-in loaded and its EULA accepted once before.</summary>
        internal static void Start()
        {
            Output(() => Restart(true, true));
        }

        /// <summary>Shuts down what is loaded and loads the plug-in again; keepSettings false forgets the EULA answer.</summary>
        internal static LoadReturnCode Restart(bool keepSettings, bool accept, bool headless = false)
        {
            RhinoApp.Exit();
            if (!keepSettings && File.Exists(INIReader.Instance().mPath))
                File.Delete(INIReader.Instance().mPath);
            AnswerEula(accept);
            EulaShown = 0;
            RhinoApp.IsRunningHeadless = headless;
            RhinoDoc.Create(null);
            return PlugIn.LoadPlugIn(typeof(GGRhinoUtil).Assembly.Location);
        }

        /// <summary>Runs an action with the given standard input and returns what it printed.</summary>
        internal static string Output(Action action, string input = "")
        {
            TextWriter oldOut = Console.Out;
            TextReader oldIn = Console.In;
            StringWriter sw = new StringWriter();
            Console.SetOut(sw);
            Console.SetIn(new StringReader(input));
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
            return sw.ToString();
        }

        /// <summary>Runs a command by name and returns whether it succeeded and what it printed.</summary>
        internal static bool Run(string command, out string output, string input = "")
        {
            bool ok = false;
            output = Output(() => ok = RhinoApp.RunScript(command, false), input);
            return ok;
        }
    }
}
