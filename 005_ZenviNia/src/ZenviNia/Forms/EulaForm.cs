/*
 * A modal Eto dialog that shows the EULA text and returns true only when the user accepts. The
 * text comes from a file beside the executing assembly. A placeholder message is kept if that file
 * cannot be read. Accept starts disabled and is enabled by the checkbox handler, then closes with
 * true. Cancel closes with false.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ZenviNia.Forms
{
    internal class EulaForm : Dialog<bool>
    {
        public EulaForm()
        {
            Padding = new Padding(5);
            // Starts as false, so the dialog reports a decline unless Accept closes it with true.
            Result = false;
            Title = "ZenviNia EULA";
            Height = 600;
            Width = 1000;
            WindowStyle = WindowStyle.Default;

            Padding p = new Padding(5, 10, 5, 5);
            Size spacing = new Size(5, 5);

            Button btnOk = new Button() { Text = "Accept" }; DefaultButton = btnOk;
            DefaultButton.Click += (sender, e) => Close(true);
            // Accept cannot be clicked until the checkbox handler turns it on.
            DefaultButton.Enabled = false;
            Button btnCancel = new Button() { Text = "Cancel" }; AbortButton = btnCancel;
            AbortButton.Click += (sender, e) => Close(false);

            TextArea tb = new TextArea() { ReadOnly = true, Text = "EULA not found, please review from https://vendor.example/eula" };
            try
            {
                // Any failure here (missing file, unreadable path) is caught and ignored, which
                // leaves the placeholder text in the box.
                String loc = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                loc = System.IO.Path.Combine(loc, "ZenviNia Pty Ltd EULA.txt");
                tb.Text = File.ReadAllText(loc);
            }
            catch(Exception) { }
            TableLayout tlEULA = new TableLayout() { Padding = p, Spacing = spacing };
            tlEULA.Rows.Add(new TableRow(tb));

            CheckBox cb = new CheckBox { Text = "I accept the terms in the License Agreement", Checked = false };
            cb.CheckedChanged += Cb_CheckedChanged;
            TableLayout tl = new TableLayout() { Padding = p, Spacing = spacing };
            tl.Rows.Add(new TableRow(DefaultButton, AbortButton, cb));
            
            // The button row is added first, so the buttons and checkbox sit above the EULA text.
            TableLayout top = new TableLayout() { Padding = new Padding(5), Spacing = new Size(5, 5) };
            top.Rows.Add(new TableRow(tl));
            top.Rows.Add(new TableRow(tlEULA));
            Content = top;
        }

        private void Cb_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if(cb != null)
            {
                // Checked is a nullable bool. Value is read only after the sender proved to be a
                // CheckBox.
                if(cb.Checked.Value)
                    DefaultButton.Enabled = true;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            Close(true);
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close(false);
        }
    }
}
