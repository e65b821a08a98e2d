// The start: a short console program that does Rhino's and Grasshopper's part. It loads the
// plug-in as Rhino would, then takes its arguments in order:
//   NAME                       run the command NAME (interactive); -NAME runs it scripted
//   --import FILE              open FILE through the file-import plug-in
//   --save FILE, --open FILE   save the document, open a saved one
//   --clipboard TEXT           copy TEXT to the clipboard
//   --select-all               select every object of the document
//   --plugin-object            ask the plug-in for the object that other plug-ins reach
//   --gh COMPONENT [IN=VALUE]  load the Grasshopper add-on and solve COMPONENT with its inputs
//                              (IN=@model gives the model that --assemble made)
//   --assemble                 assemble a Karamba model from the last component's outputs
//                              (points, elements, supports, loads, sections, materials, joints)
//   --headless                 (first) run as a Rhino with no user to see a dialog
// Prompts, and the EULA dialog on the first load, are answered from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.PlugIns;

static class Program
{
    static int Main(string[] args)
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        int i = 0;
        if (args.Length > 0 && args[0] == "--headless")
        {
            RhinoApp.IsRunningHeadless = true;
            i++;
        }
        Rhino.UI.EtoPlatform.ModalShown = AnswerDialog;
        // No user is here to close a Windows Forms window that is shown modally (a message box
        // or a file dialog): each is printed and closed, as if cancelled.
        System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
        closer.Tick += (s, e) =>
        {
            foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
            {
                Console.WriteLine("Window closed: " + f.Text + " " + string.Join(" ", f.Controls.Cast<System.Windows.Forms.Control>().Select(c => c.Text)));
                f.Close();
            }
        };
        closer.Start();
        RhinoDoc doc = RhinoDoc.Create(null);
        if (PlugIn.LoadPlugIn(Path.Combine(dir, "ZenviNia.dll")) != LoadReturnCode.Success)
            Console.WriteLine("Plug-in not loaded");
        bool ok = true;
        for (; i < args.Length; i++)
        {
            if (args[i] == "--import")
                ok &= doc.Import(args[++i]);
            else if (args[i] == "--save")
                ok &= doc.Write3dmFile(args[++i], new Rhino.FileIO.FileWriteOptions());
            else if (args[i] == "--open")
                doc = RhinoDoc.Open(args[++i]);
            else if (args[i] == "--clipboard")
                System.Windows.Forms.Clipboard.SetText(args[++i]);
            else if (args[i] == "--assemble")
            {
                mModel = Assemble(mLast);
                Console.WriteLine("Assembled " + mModel);
            }
            else if (args[i] == "--select-all")
            {
                foreach (Rhino.DocObjects.RhinoObject o in doc.Objects)
                    doc.Objects.Select(o.Id);
            }
            else if (args[i] == "--plugin-object")
            {
                object o = RhinoApp.GetPlugInObject(new Guid("0409033F-DA62-4A64-9EEC-B6ED8F6F5B9A"));
                Console.WriteLine("Plug-in object: " + (o == null ? "none" : o.GetType().FullName));
                ok &= o != null;
            }
            else if (args[i] == "--gh")
            {
                int end = Array.FindIndex(args, i + 2, a => a.StartsWith("--"));
                if (end < 0)
                    end = args.Length;
                ok &= Solve(args[i + 1], args.Skip(i + 2).Take(end - i - 2).ToArray(), dir);
                i = end - 1;
            }
            else
                ok &= RhinoApp.RunScript(args[i], true);
        }
        RhinoApp.Exit();
        return ok ? 0 : 1;
    }

    /// <summary>Shows the dialog's text and asks the user; "yes" ticks its check box and clicks its default button.</summary>
    static void AnswerDialog(Dialog dialog)
    {
        TableLayout top = (TableLayout)dialog.Content;
        var controls = top.Rows.SelectMany(r => r.Cells).Select(c => c.Control).OfType<TableLayout>().SelectMany(t => t.Rows).SelectMany(r => r.Cells).Select(c => c.Control).ToList();
        TextArea text = controls.OfType<TextArea>().FirstOrDefault();
        Console.WriteLine(dialog.Title);
        if (text != null)
            Console.WriteLine(text.Text);
        Console.WriteLine("Accept? (yes/no)");
        string answer = Console.In.ReadLine();
        if (answer == null || answer.Trim().ToLowerInvariant() != "yes")
            return;
        foreach (CheckBox cb in controls.OfType<CheckBox>())
            cb.Checked = true;
        ((Button)dialog.DefaultButton).PerformClick();
    }

    static GH_AssemblyInfo mAddOn = null;
    static GH_Component mLast = null;
    static object mModel = null;

    static List<T> Values<T>(GH_Component c, int output) { return c.Params.Output[output].VolatileData.OfType<Grasshopper.Kernel.Types.GH_Goo<T>>().Select(x => x.Value).ToList(); }

    /// <summary>A Karamba model from the outputs of a component that gives a model's parts, as Karamba's assemble component would.</summary>
    static object Assemble(GH_Component c)
    {
        return Karamba.Models.Model.Assemble(c.Params.Output[0].VolatileData.OfType<Rhino.Geometry.Point3d>().ToList(), Values<Karamba.Elements.BuilderElement>(c, 1), Values<Karamba.Supports.Support>(c, 2),
            Values<Karamba.Loads.Load>(c, 3), Values<Karamba.CrossSections.CroSec>(c, 4), Values<Karamba.Materials.FemMaterial>(c, 5), Values<Karamba.Joints.Joint>(c, 6), 0.001);
    }

    /// <summary>Loads the add-on once, solves the component with NAME=VALUE inputs and prints its outputs and messages.</summary>
    static bool Solve(string name, string[] inputs, string dir)
    {
        if (mAddOn == null)
        {
            mAddOn = Instances.ComponentServer.LoadAssembly(System.Reflection.Assembly.LoadFrom(Path.Combine(dir, "ZenviNia.dll")));
            if (mAddOn == null)
            {
                Console.WriteLine("Grasshopper add-on not loaded");
                return false;
            }
            Console.WriteLine("Loaded " + mAddOn.Name + " " + mAddOn.Version + " by " + mAddOn.AuthorName + " (" + mAddOn.AuthorContact + ")");
        }
        GH_Component component = Instances.ComponentServer.EmitComponent(name);
        if (component == null)
        {
            Console.WriteLine("Unknown component: " + name);
            return false;
        }
        foreach (string input in inputs)
        {
            int eq = input.IndexOf('=');
            string key = input.Substring(0, eq);
            IGH_Param p = component.Params.Input.First(x => x.Name == key || x.NickName == key);
            string value = input.Substring(eq + 1);
            p.AddVolatileData(value == "@model" ? mModel : value);
        }
        component.ComputeData();
        mLast = component;
        foreach (IGH_Param p in component.Params.Output)
            Console.WriteLine(p.Name + ": " + string.Join("; ", p.VolatileData));
        foreach (GH_RuntimeMessageLevel level in new[] { GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Error })
            foreach (string m in component.RuntimeMessages(level))
                Console.WriteLine(level + ": " + m);
        return component.RuntimeMessages(GH_RuntimeMessageLevel.Error).Count == 0;
    }
}
