namespace WelreDor.GuiElements {
    partial class StateReport {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StateReport));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonGenerateFile = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxParaControlInfo = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxDeviceInfo = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxOptionValues = new System.Windows.Forms.TextBox();
            this.buzzerComponent1 = new pelroRix.BuzzerComponent(this.components);
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.buttonGenerateFile);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // buttonGenerateFile
            // 
            resources.ApplyResources(this.buttonGenerateFile, "buttonGenerateFile");
            this.buttonGenerateFile.Name = "buttonGenerateFile";
            this.buttonGenerateFile.UseVisualStyleBackColor = true;
            this.buttonGenerateFile.Click += new System.EventHandler(this.buttonGenerateFile_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxParaControlInfo
            // 
            resources.ApplyResources(this.textBoxParaControlInfo, "textBoxParaControlInfo");
            this.textBoxParaControlInfo.Name = "textBoxParaControlInfo";
            this.textBoxParaControlInfo.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBoxDeviceInfo
            // 
            resources.ApplyResources(this.textBoxDeviceInfo, "textBoxDeviceInfo");
            this.textBoxDeviceInfo.Name = "textBoxDeviceInfo";
            this.textBoxDeviceInfo.ReadOnly = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBoxOptionValues
            // 
            resources.ApplyResources(this.textBoxOptionValues, "textBoxOptionValues");
            this.textBoxOptionValues.Name = "textBoxOptionValues";
            this.textBoxOptionValues.ReadOnly = true;
            // 
            // StateReport
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBoxOptionValues);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBoxDeviceInfo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxParaControlInfo);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StateReport";
            this.Load += new System.EventHandler(this.StateReport_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Resources.ResourceManager m_ResourceManager;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonGenerateFile;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxParaControlInfo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxDeviceInfo;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxOptionValues;
        private pelroRix.BuzzerComponent buzzerComponent1;
    }
}
