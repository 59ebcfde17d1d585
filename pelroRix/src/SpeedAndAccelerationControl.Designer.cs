namespace pelroRix
{
    partial class SpeedAndAccelerationControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpeedAndAccelerationControl));
            this.cbSpeedScaleUnit = new System.Windows.Forms.ComboBox();
            this.gbSettings = new System.Windows.Forms.GroupBox();
            this.gbSpeed = new System.Windows.Forms.GroupBox();
            this.nupSpeed = new GeneralSources.ListView.MyOwnNumericUpAndDown();
            this.gbCountdown = new System.Windows.Forms.GroupBox();
            this.tbMinutes = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.tbSeconds = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.gbAcceleration = new System.Windows.Forms.GroupBox();
            this.nudTimeOneUnit = new GeneralSources.ListView.MyOwnNumericUpAndDown();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.nupTimeValue = new GeneralSources.ListView.MyOwnNumericUpAndDown();
            this.nupAccelerationValue = new GeneralSources.ListView.MyOwnNumericUpAndDown();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tcStep = new GeneralSources.Controls.ThrottleControl();
            this.label4 = new System.Windows.Forms.Label();
            this.btSet = new System.Windows.Forms.Button();
            this.gbSettings.SuspendLayout();
            this.gbSpeed.SuspendLayout();
            this.gbCountdown.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbMinutes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbSeconds)).BeginInit();
            this.gbAcceleration.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbSpeedScaleUnit
            // 
            this.cbSpeedScaleUnit.FormattingEnabled = true;
            this.cbSpeedScaleUnit.Items.AddRange(new object[] {
            resources.GetString("cbSpeedScaleUnit.Items"),
            resources.GetString("cbSpeedScaleUnit.Items1"),
            resources.GetString("cbSpeedScaleUnit.Items2"),
            resources.GetString("cbSpeedScaleUnit.Items3")});
            resources.ApplyResources(this.cbSpeedScaleUnit, "cbSpeedScaleUnit");
            this.cbSpeedScaleUnit.Name = "cbSpeedScaleUnit";
            this.cbSpeedScaleUnit.SelectedIndexChanged += new System.EventHandler(this.cbSpeedUnit_ValueChanged);
            // 
            // gbSettings
            // 
            this.gbSettings.Controls.Add(this.gbSpeed);
            this.gbSettings.Controls.Add(this.gbCountdown);
            this.gbSettings.Controls.Add(this.gbAcceleration);
            this.gbSettings.Controls.Add(this.btSet);
            resources.ApplyResources(this.gbSettings, "gbSettings");
            this.gbSettings.Name = "gbSettings";
            this.gbSettings.TabStop = false;
            // 
            // gbSpeed
            // 
            this.gbSpeed.Controls.Add(this.nupSpeed);
            this.gbSpeed.Controls.Add(this.cbSpeedScaleUnit);
            resources.ApplyResources(this.gbSpeed, "gbSpeed");
            this.gbSpeed.Name = "gbSpeed";
            this.gbSpeed.TabStop = false;
            // 
            // nupSpeed
            // 
            this.nupSpeed.BackColor = System.Drawing.Color.White;
            this.nupSpeed.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupSpeed.DecimalDigits = 2;
            resources.ApplyResources(this.nupSpeed, "nupSpeed");
            this.nupSpeed.max = 100D;
            this.nupSpeed.min = 0D;
            this.nupSpeed.MinIntegralDigits = 1;
            this.nupSpeed.MyOwnEnabled = true;
            this.nupSpeed.Name = "nupSpeed";
            this.nupSpeed.ReadOnly = false;
            this.nupSpeed.Step = 1D;
            this.nupSpeed.value = 2D;
            this.nupSpeed.ValueChanged += new System.EventHandler(this.nupSpeed_ValueChanged);
            // 
            // gbCountdown
            // 
            this.gbCountdown.Controls.Add(this.tbMinutes);
            this.gbCountdown.Controls.Add(this.label3);
            this.gbCountdown.Controls.Add(this.tbSeconds);
            this.gbCountdown.Controls.Add(this.label2);
            resources.ApplyResources(this.gbCountdown, "gbCountdown");
            this.gbCountdown.Name = "gbCountdown";
            this.gbCountdown.TabStop = false;
            // 
            // tbMinutes
            // 
            resources.ApplyResources(this.tbMinutes, "tbMinutes");
            this.tbMinutes.Name = "tbMinutes";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tbSeconds
            // 
            resources.ApplyResources(this.tbSeconds, "tbSeconds");
            this.tbSeconds.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.tbSeconds.Name = "tbSeconds";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // gbAcceleration
            // 
            this.gbAcceleration.Controls.Add(this.nudTimeOneUnit);
            this.gbAcceleration.Controls.Add(this.label9);
            this.gbAcceleration.Controls.Add(this.label8);
            this.gbAcceleration.Controls.Add(this.nupTimeValue);
            this.gbAcceleration.Controls.Add(this.nupAccelerationValue);
            this.gbAcceleration.Controls.Add(this.label7);
            this.gbAcceleration.Controls.Add(this.label6);
            this.gbAcceleration.Controls.Add(this.label5);
            this.gbAcceleration.Controls.Add(this.label1);
            this.gbAcceleration.Controls.Add(this.tcStep);
            this.gbAcceleration.Controls.Add(this.label4);
            resources.ApplyResources(this.gbAcceleration, "gbAcceleration");
            this.gbAcceleration.Name = "gbAcceleration";
            this.gbAcceleration.TabStop = false;
            // 
            // nudTimeOneUnit
            // 
            this.nudTimeOneUnit.BackColor = System.Drawing.Color.White;
            this.nudTimeOneUnit.CorrectValueBackColor = System.Drawing.Color.White;
            this.nudTimeOneUnit.DecimalDigits = 2;
            resources.ApplyResources(this.nudTimeOneUnit, "nudTimeOneUnit");
            this.nudTimeOneUnit.max = 100D;
            this.nudTimeOneUnit.min = 0D;
            this.nudTimeOneUnit.MinIntegralDigits = 1;
            this.nudTimeOneUnit.MyOwnEnabled = true;
            this.nudTimeOneUnit.Name = "nudTimeOneUnit";
            this.nudTimeOneUnit.ReadOnly = false;
            this.nudTimeOneUnit.Step = 0.01D;
            this.nudTimeOneUnit.value = 100D;
            this.nudTimeOneUnit.ValueChanged += new System.EventHandler(this.nudTimeOneUnit_ValueChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // nupTimeValue
            // 
            this.nupTimeValue.BackColor = System.Drawing.Color.White;
            this.nupTimeValue.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupTimeValue.DecimalDigits = 2;
            resources.ApplyResources(this.nupTimeValue, "nupTimeValue");
            this.nupTimeValue.max = 100D;
            this.nupTimeValue.min = 0D;
            this.nupTimeValue.MinIntegralDigits = 1;
            this.nupTimeValue.MyOwnEnabled = true;
            this.nupTimeValue.Name = "nupTimeValue";
            this.nupTimeValue.ReadOnly = false;
            this.nupTimeValue.Step = 0.01D;
            this.nupTimeValue.value = 100D;
            this.nupTimeValue.ValueChanged += new System.EventHandler(this.tbTime_TextChanged);
            // 
            // nupAccelerationValue
            // 
            this.nupAccelerationValue.BackColor = System.Drawing.Color.White;
            this.nupAccelerationValue.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupAccelerationValue.DecimalDigits = 2;
            resources.ApplyResources(this.nupAccelerationValue, "nupAccelerationValue");
            this.nupAccelerationValue.max = 100D;
            this.nupAccelerationValue.min = 0D;
            this.nupAccelerationValue.MinIntegralDigits = 1;
            this.nupAccelerationValue.MyOwnEnabled = true;
            this.nupAccelerationValue.Name = "nupAccelerationValue";
            this.nupAccelerationValue.ReadOnly = false;
            this.nupAccelerationValue.Step = 0.01D;
            this.nupAccelerationValue.value = 100D;
            this.nupAccelerationValue.ValueChanged += new System.EventHandler(this.nupAccelerationValue_ValueChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tcStep
            // 
            resources.ApplyResources(this.tcStep, "tcStep");
            this.tcStep.Maximum = 10;
            this.tcStep.Minimum = 0;
            this.tcStep.Name = "tcStep";
            this.tcStep.Value = 0;
            this.tcStep.ValueChanged += new System.EventHandler(this.tcStep_ValueChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // btSet
            // 
            resources.ApplyResources(this.btSet, "btSet");
            this.btSet.Name = "btSet";
            this.btSet.UseVisualStyleBackColor = true;
            this.btSet.Click += new System.EventHandler(this.btSet_Click);
            // 
            // SpeedAndAccelerationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbSettings);
            this.MinimumSize = new System.Drawing.Size(254, 181);
            this.Name = "SpeedAndAccelerationControl";
            this.gbSettings.ResumeLayout(false);
            this.gbSpeed.ResumeLayout(false);
            this.gbCountdown.ResumeLayout(false);
            this.gbCountdown.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbMinutes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbSeconds)).EndInit();
            this.gbAcceleration.ResumeLayout(false);
            this.gbAcceleration.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox cbSpeedScaleUnit;
        private System.Windows.Forms.GroupBox gbSettings;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown tbSeconds;
        private System.Windows.Forms.NumericUpDown tbMinutes;
        private GeneralSources.Controls.ThrottleControl tcStep;
        private System.Windows.Forms.GroupBox gbAcceleration;
        private System.Windows.Forms.GroupBox gbSpeed;
        private System.Windows.Forms.GroupBox gbCountdown;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label7;
        private GeneralSources.ListView.MyOwnNumericUpAndDown nupAccelerationValue;
        private GeneralSources.ListView.MyOwnNumericUpAndDown nupTimeValue;
        private GeneralSources.ListView.MyOwnNumericUpAndDown nupSpeed;
        private GeneralSources.ListView.MyOwnNumericUpAndDown nudTimeOneUnit;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        public System.Windows.Forms.Button btSet;
    }
}
