/*
 * Edits a six-flag release value through six check boxes, one each for x, y, z, xx, yy and zz. The
 * value they share lives in mArgs. setArgs loads a value and pushes its flags into the boxes. Each
 * box's CheckedChanged handler writes its own flag back into mArgs.Value, and getArgs hands out
 * mArgs as it stands. The constructor must have run InitializeComponent before setArgs is called,
 * because that creates the boxes and wires their handlers.
 */
using System;
using System.Windows.Forms;
using ZenviNia.GH.Structure;

namespace ZenviNia
{
    /// <summary>
    /// User Control to select Element Release logic
    /// </summary>
    public class BeamReleaseUI : UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private CheckBox checkBox1;
        private CheckBox checkBox2;
        private CheckBox checkBox3;
        private CheckBox checkBox4;
        private CheckBox checkBox5;
        private CheckBox checkBox6;
        /// <summary>
        /// Starts as a default release, so getArgs returns an object even if setArgs is never
        /// called; getArgs returns this same instance, so the caller also sees later box edits.
        /// </summary>
        internal GH_ElemRelease mArgs = new GH_ElemRelease();
        public BeamReleaseUI()
        {
            InitializeComponent();
        }
        internal GH_ElemRelease getArgs() { return mArgs; }
        /// <summary>
        /// mArgs is replaced by a new wrapper built from release before any box is touched, so
        /// later box edits land on that wrapper and not on the object passed in.
        /// </summary>
        internal void setArgs(GH_ElemRelease release)
        {
            mArgs = new GH_ElemRelease(release);
            // Setting Checked to a different value raises CheckedChanged. Each handler then
            // rebuilds mArgs.Value from the flags already loaded plus its own box, so the loaded
            // value comes out unchanged.
            checkBox1.Checked = mArgs.Value.x;
            checkBox2.Checked = mArgs.Value.y;
            checkBox3.Checked = mArgs.Value.z;
            checkBox4.Checked = mArgs.Value.xx;
            checkBox5.Checked = mArgs.Value.yy;
            checkBox6.Checked = mArgs.Value.zz;
        }
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Builds a whole new release: the first flag comes from the box and the other five
            // from the current value. For example, with y and zz set, ticking this box gives x, y
            // and zz set. The five handlers below do the same for their own position.
            mArgs.Value = new ZenviNia.Structure.Elements.StructElementRelease(checkBox1.Checked, mArgs.Value.y, mArgs.Value.z, mArgs.Value.xx, mArgs.Value.yy, mArgs.Value.zz);
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            mArgs.Value = new ZenviNia.Structure.Elements.StructElementRelease(mArgs.Value.x, checkBox2.Checked, mArgs.Value.z, mArgs.Value.xx, mArgs.Value.yy, mArgs.Value.zz);

        }

        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            mArgs.Value = new ZenviNia.Structure.Elements.StructElementRelease(mArgs.Value.x, mArgs.Value.y, checkBox3.Checked, mArgs.Value.xx, mArgs.Value.yy, mArgs.Value.zz);

        }

        private void checkBox4_CheckedChanged(object sender, EventArgs e)
        {
            mArgs.Value = new ZenviNia.Structure.Elements.StructElementRelease(mArgs.Value.x, mArgs.Value.y, mArgs.Value.z, checkBox4.Checked, mArgs.Value.yy, mArgs.Value.zz);
        }

        private void checkBox5_CheckedChanged(object sender, EventArgs e)
        {
            mArgs.Value = new ZenviNia.Structure.Elements.StructElementRelease(mArgs.Value.x, mArgs.Value.y, mArgs.Value.z, mArgs.Value.xx, checkBox5.Checked, mArgs.Value.zz);
        }

        private void checkBox6_CheckedChanged(object sender, EventArgs e)
        {
            mArgs.Value = new ZenviNia.Structure.Elements.StructElementRelease(mArgs.Value.x, mArgs.Value.y, mArgs.Value.z, mArgs.Value.xx, mArgs.Value.yy, checkBox6.Checked);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is only disposed on an explicit Dispose call; the base
            // class then releases the control and its child boxes.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            this.checkBox6 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            //
            // checkBox1
            //
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(18, 16);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(73, 17);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "x Release";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            //
            // checkBox2
            //
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new System.Drawing.Point(18, 37);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(73, 17);
            this.checkBox2.TabIndex = 1;
            this.checkBox2.Text = "y Release";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            //
            // checkBox3
            //
            this.checkBox3.AutoSize = true;
            this.checkBox3.Location = new System.Drawing.Point(18, 60);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new System.Drawing.Size(73, 17);
            this.checkBox3.TabIndex = 2;
            this.checkBox3.Text = "z Release";
            this.checkBox3.UseVisualStyleBackColor = true;
            this.checkBox3.CheckedChanged += new System.EventHandler(this.checkBox3_CheckedChanged);
            //
            // checkBox4
            //
            this.checkBox4.AutoSize = true;
            this.checkBox4.Location = new System.Drawing.Point(18, 83);
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.Size = new System.Drawing.Size(78, 17);
            this.checkBox4.TabIndex = 3;
            this.checkBox4.Text = "xx Release";
            this.checkBox4.UseVisualStyleBackColor = true;
            this.checkBox4.CheckedChanged += new System.EventHandler(this.checkBox4_CheckedChanged);
            //
            // checkBox5
            //
            this.checkBox5.AutoSize = true;
            this.checkBox5.Location = new System.Drawing.Point(18, 106);
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.Size = new System.Drawing.Size(78, 17);
            this.checkBox5.TabIndex = 4;
            this.checkBox5.Text = "yy Release";
            this.checkBox5.UseVisualStyleBackColor = true;
            this.checkBox5.CheckedChanged += new System.EventHandler(this.checkBox5_CheckedChanged);
            //
            // checkBox6
            //
            this.checkBox6.AutoSize = true;
            this.checkBox6.Location = new System.Drawing.Point(18, 129);
            this.checkBox6.Name = "checkBox6";
            this.checkBox6.Size = new System.Drawing.Size(78, 17);
            this.checkBox6.TabIndex = 5;
            this.checkBox6.Text = "zz Release";
            this.checkBox6.UseVisualStyleBackColor = true;
            this.checkBox6.CheckedChanged += new System.EventHandler(this.checkBox6_CheckedChanged);
            //
            // BeamReleaseUI
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBox6);
            this.Controls.Add(this.checkBox5);
            this.Controls.Add(this.checkBox4);
            this.Controls.Add(this.checkBox3);
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.checkBox1);
            this.Name = "BeamReleaseUI";
            this.Size = new System.Drawing.Size(113, 161);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
