namespace WelreDor.GuiElements
{
    partial class DeviceInformation
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceInformation));
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.lbOptionVersion = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lbOEMCode = new System.Windows.Forms.Label();
            this.lbType = new System.Windows.Forms.Label();
            this.lbDefaultType = new System.Windows.Forms.Label();
            this.lbFirmwareVersion = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.lbOptionVersion);
            this.groupBox4.Controls.Add(this.label6);
            this.groupBox4.Controls.Add(this.lbOEMCode);
            this.groupBox4.Controls.Add(this.lbType);
            this.groupBox4.Controls.Add(this.lbDefaultType);
            this.groupBox4.Controls.Add(this.lbFirmwareVersion);
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Controls.Add(this.label3);
            this.groupBox4.Controls.Add(this.label4);
            this.groupBox4.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // lbOptionVersion
            // 
            resources.ApplyResources(this.lbOptionVersion, "lbOptionVersion");
            this.lbOptionVersion.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbOptionVersion.Name = "lbOptionVersion";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // lbOEMCode
            // 
            resources.ApplyResources(this.lbOEMCode, "lbOEMCode");
            this.lbOEMCode.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbOEMCode.Name = "lbOEMCode";
            // 
            // lbType
            // 
            resources.ApplyResources(this.lbType, "lbType");
            this.lbType.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbType.Name = "lbType";
            // 
            // lbDefaultType
            // 
            resources.ApplyResources(this.lbDefaultType, "lbDefaultType");
            this.lbDefaultType.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbDefaultType.Name = "lbDefaultType";
            // 
            // lbFirmwareVersion
            // 
            resources.ApplyResources(this.lbFirmwareVersion, "lbFirmwareVersion");
            this.lbFirmwareVersion.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbFirmwareVersion.Name = "lbFirmwareVersion";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // DeviceInformation
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AcceptButton = this.button1;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceInformation";
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label lbOptionVersion;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lbOEMCode;
        private System.Windows.Forms.Label lbType;
        private System.Windows.Forms.Label lbDefaultType;
        private System.Windows.Forms.Label lbFirmwareVersion;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button1;
    }
}
