/*
 * Builds the PWForm layout: twelve function-key buttons, all wired to the same MouseDown and
 * MouseUp handlers that replay clicks as key events, plus a cancel button that Escape also
 * triggers. KeyPreview lets the form's key handlers see keys even when a button has focus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WelreDor
{
    partial class PWForm
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so this branch is skipped and only the
            // base form's disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The shared mouse handlers tell buttons apart by comparing sender against these fields.
        /// </summary>
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonF1;
        private System.Windows.Forms.Button buttonF6;
        private System.Windows.Forms.Button buttonF12;
        private System.Windows.Forms.Button buttonF11;
        private Button buttonF10;
        private Button buttonF9;
        private Button buttonF8;
        private Button buttonF7;
        private Button buttonF5;
        private Button buttonF4;
        private Button buttonF3;
        private Button buttonF2;
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PWForm));
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonF1 = new System.Windows.Forms.Button();
            this.buttonF6 = new System.Windows.Forms.Button();
            this.buttonF12 = new System.Windows.Forms.Button();
            this.buttonF11 = new System.Windows.Forms.Button();
            this.buttonF10 = new System.Windows.Forms.Button();
            this.buttonF9 = new System.Windows.Forms.Button();
            this.buttonF8 = new System.Windows.Forms.Button();
            this.buttonF7 = new System.Windows.Forms.Button();
            this.buttonF5 = new System.Windows.Forms.Button();
            this.buttonF4 = new System.Windows.Forms.Button();
            this.buttonF3 = new System.Windows.Forms.Button();
            this.buttonF2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.AccessibleDescription = null;
            this.button1.AccessibleName = null;
            resources.ApplyResources(this.button1, "button1");
            this.button1.BackgroundImage = null;
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Font = null;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // buttonF1
            // 
            this.buttonF1.AccessibleDescription = null;
            this.buttonF1.AccessibleName = null;
            resources.ApplyResources(this.buttonF1, "buttonF1");
            this.buttonF1.BackgroundImage = null;
            this.buttonF1.Font = null;
            this.buttonF1.Name = "buttonF1";
            this.buttonF1.UseVisualStyleBackColor = true;
            this.buttonF1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseDown);
            this.buttonF1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseUp);
            // 
            // buttonF6
            // 
            this.buttonF6.AccessibleDescription = null;
            this.buttonF6.AccessibleName = null;
            resources.ApplyResources(this.buttonF6, "buttonF6");
            this.buttonF6.BackgroundImage = null;
            this.buttonF6.Font = null;
            this.buttonF6.Name = "buttonF6";
            this.buttonF6.UseVisualStyleBackColor = true;
            this.buttonF6.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseDown);
            this.buttonF6.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseUp);
            // 
            // buttonF12
            // 
            this.buttonF12.AccessibleDescription = null;
            this.buttonF12.AccessibleName = null;
            resources.ApplyResources(this.buttonF12, "buttonF12");
            this.buttonF12.BackgroundImage = null;
            this.buttonF12.Font = null;
            this.buttonF12.Name = "buttonF12";
            this.buttonF12.UseVisualStyleBackColor = true;
            this.buttonF12.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseDown);
            this.buttonF12.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseUp);
            // 
            // buttonF11
            // 
            this.buttonF11.AccessibleDescription = null;
            this.buttonF11.AccessibleName = null;
            resources.ApplyResources(this.buttonF11, "buttonF11");
            this.buttonF11.BackgroundImage = null;
            this.buttonF11.Font = null;
            this.buttonF11.Name = "buttonF11";
            this.buttonF11.UseVisualStyleBackColor = true;
            this.buttonF11.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseDown);
            this.buttonF11.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseUp);
            // 
            // buttonF10
            // 
            this.buttonF10.AccessibleDescription = null;
            this.buttonF10.AccessibleName = null;
            resources.ApplyResources(this.buttonF10, "buttonF10");
            this.buttonF10.BackgroundImage = null;
            this.buttonF10.Font = null;
            this.buttonF10.Name = "buttonF10";
            this.buttonF10.UseVisualStyleBackColor = true;
            this.buttonF10.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseDown);
            this.buttonF10.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseUp);
            // 
            // buttonF9
            // 
            this.buttonF9.AccessibleDescription = null;
            this.buttonF9.AccessibleName = null;
            resources.ApplyResources(this.buttonF9, "buttonF9");
            this.buttonF9.BackgroundImage = null;
            this.buttonF9.Font = null;
            this.buttonF9.Name = "buttonF9";
            this.buttonF9.UseVisualStyleBackColor = true;
            this.buttonF9.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseDown);
            this.buttonF9.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseUp);
            // 
            // buttonF8
            // 
            this.buttonF8.AccessibleDescription = null;
            this.buttonF8.AccessibleName = null;
            resources.ApplyResources(this.buttonF8, "buttonF8");
            this.buttonF8.BackgroundImage = null;
            this.buttonF8.Font = null;
            this.buttonF8.Name = "buttonF8";
            this.buttonF8.UseVisualStyleBackColor = true;
            this.buttonF8.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseDown);
            this.buttonF8.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseUp);
            // 
            // buttonF7
            // 
            this.buttonF7.AccessibleDescription = null;
            this.buttonF7.AccessibleName = null;
            resources.ApplyResources(this.buttonF7, "buttonF7");
            this.buttonF7.BackgroundImage = null;
            this.buttonF7.Font = null;
            this.buttonF7.Name = "buttonF7";
            this.buttonF7.UseVisualStyleBackColor = true;
            this.buttonF7.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseDown);
            this.buttonF7.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseUp);
            // 
            // buttonF5
            // 
            this.buttonF5.AccessibleDescription = null;
            this.buttonF5.AccessibleName = null;
            resources.ApplyResources(this.buttonF5, "buttonF5");
            this.buttonF5.BackgroundImage = null;
            this.buttonF5.Font = null;
            this.buttonF5.Name = "buttonF5";
            this.buttonF5.UseVisualStyleBackColor = true;
            this.buttonF5.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseDown);
            this.buttonF5.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseUp);
            // 
            // buttonF4
            // 
            this.buttonF4.AccessibleDescription = null;
            this.buttonF4.AccessibleName = null;
            resources.ApplyResources(this.buttonF4, "buttonF4");
            this.buttonF4.BackgroundImage = null;
            this.buttonF4.Font = null;
            this.buttonF4.Name = "buttonF4";
            this.buttonF4.UseVisualStyleBackColor = true;
            this.buttonF4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseDown);
            this.buttonF4.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseUp);
            // 
            // buttonF3
            // 
            this.buttonF3.AccessibleDescription = null;
            this.buttonF3.AccessibleName = null;
            resources.ApplyResources(this.buttonF3, "buttonF3");
            this.buttonF3.BackgroundImage = null;
            this.buttonF3.Font = null;
            this.buttonF3.Name = "buttonF3";
            this.buttonF3.UseVisualStyleBackColor = true;
            this.buttonF3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseDown);
            this.buttonF3.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseUp);
            // 
            // buttonF2
            // 
            this.buttonF2.AccessibleDescription = null;
            this.buttonF2.AccessibleName = null;
            resources.ApplyResources(this.buttonF2, "buttonF2");
            this.buttonF2.BackgroundImage = null;
            this.buttonF2.Font = null;
            this.buttonF2.Name = "buttonF2";
            this.buttonF2.UseVisualStyleBackColor = true;
            this.buttonF2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseDown);
            this.buttonF2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonF1_MouseUp);
            // 
            // PWForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.button1;
            this.Controls.Add(this.buttonF2);
            this.Controls.Add(this.buttonF3);
            this.Controls.Add(this.buttonF4);
            this.Controls.Add(this.buttonF5);
            this.Controls.Add(this.buttonF7);
            this.Controls.Add(this.buttonF8);
            this.Controls.Add(this.buttonF9);
            this.Controls.Add(this.buttonF10);
            this.Controls.Add(this.buttonF11);
            this.Controls.Add(this.buttonF12);
            this.Controls.Add(this.buttonF6);
            this.Controls.Add(this.buttonF1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PWForm";
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PWForm_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PWForm_KeyDown);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
