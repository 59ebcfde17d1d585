namespace WelreDor.GUiMCU2
{
    partial class PanelMCU2
    {
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanelMCU2));
            this._DigitDisplay1 = new pelroRix._DigitDisplay();
            this._DigitDisplay2 = new pelroRix._DigitDisplay();
            this._DigitDisplay3 = new pelroRix._DigitDisplay();
            this._DigitDisplay4 = new pelroRix._DigitDisplay();
            this.uI_Button1 = new pelroRix.Buttons.UI_Button();
            this.uI_Button2 = new pelroRix.Buttons.UI_Button();
            this.uI_Button3 = new pelroRix.Buttons.UI_Button();
            this.uI_Button4 = new pelroRix.Buttons.UI_Button();
            this.uI_Button5 = new pelroRix.Buttons.UI_Button();
            this.uI_Button6 = new pelroRix.Buttons.UI_Button();
            this.uI_Button7 = new pelroRix.Buttons.UI_Button();
            this.uI_Button8 = new pelroRix.Buttons.UI_Button();
            this.uI_Button9 = new pelroRix.Buttons.UI_Button();
            this.uI_Button10 = new pelroRix.Buttons.UI_Button();
            this.uI_Button11 = new pelroRix.Buttons.UI_Button();
            this.uI_Button12 = new pelroRix.Buttons.UI_Button();
            this.uI_Button13 = new pelroRix.Buttons.UI_Button();
            this.uI_Button14 = new pelroRix.Buttons.UI_Button();
            this.uI_Button15 = new pelroRix.Buttons.UI_Button();
            this.uI_Button16 = new pelroRix.Buttons.UI_Button();
            this.failSafeComponent1 = new pelroRix.FailSafeComponent(this.components);
            this.coolDownButton = new pelroRix.Buttons.CoolDownButton();
            this.pauseButton = new pelroRix.Buttons.PauseButton();
            this.quickStopButton = new pelroRix.Buttons.QuickStopButton();
            this.SuspendLayout();
            // 
            // _DigitDisplay1
            // 
            this._DigitDisplay1.BackColor = System.Drawing.Color.White;
            this._DigitDisplay1.DisplayString = pelroRix._DigitDisplay.Displays.SpeedDisplay;
            resources.ApplyResources(this._DigitDisplay1, "_DigitDisplay1");
            this._DigitDisplay1.Name = "_DigitDisplay1";
            this._DigitDisplay1.Click += new System.EventHandler(this._DigitDisplay1_Click);
            // 
            // _DigitDisplay2
            // 
            this._DigitDisplay2.BackColor = System.Drawing.Color.White;
            this._DigitDisplay2.DisplayString = pelroRix._DigitDisplay.Displays.TimeDisplay;
            resources.ApplyResources(this._DigitDisplay2, "_DigitDisplay2");
            this._DigitDisplay2.Name = "_DigitDisplay2";
            // 
            // _DigitDisplay3
            // 
            this._DigitDisplay3.BackColor = System.Drawing.Color.White;
            this._DigitDisplay3.DisplayString = pelroRix._DigitDisplay.Displays.DistanceDisplay;
            resources.ApplyResources(this._DigitDisplay3, "_DigitDisplay3");
            this._DigitDisplay3.Name = "_DigitDisplay3";
            // 
            // _DigitDisplay4
            // 
            this._DigitDisplay4.BackColor = System.Drawing.Color.White;
            this._DigitDisplay4.DisplayString = pelroRix._DigitDisplay.Displays.ElevationAngle;
            resources.ApplyResources(this._DigitDisplay4, "_DigitDisplay4");
            this._DigitDisplay4.Name = "_DigitDisplay4";
            this._DigitDisplay4.Click += new System.EventHandler(this._DigitDisplay4_Click);
            // 
            // uI_Button1
            // 
            this.uI_Button1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button1, "uI_Button1");
            this.uI_Button1.CommandChar = '1';
            this.uI_Button1.FlatAppearance.BorderSize = 0;
            this.uI_Button1.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button1.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button1.Name = "uI_Button1";
            this.uI_Button1.OnPressInvertBackGround = true;
            this.uI_Button1.UseVisualStyleBackColor = false;
            // 
            // uI_Button2
            // 
            this.uI_Button2.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button2, "uI_Button2");
            this.uI_Button2.CommandChar = '2';
            this.uI_Button2.FlatAppearance.BorderSize = 0;
            this.uI_Button2.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button2.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button2.Name = "uI_Button2";
            this.uI_Button2.OnPressInvertBackGround = true;
            this.uI_Button2.UseVisualStyleBackColor = false;
            // 
            // uI_Button3
            // 
            this.uI_Button3.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button3, "uI_Button3");
            this.uI_Button3.CommandChar = '3';
            this.uI_Button3.FlatAppearance.BorderSize = 0;
            this.uI_Button3.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button3.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button3.Name = "uI_Button3";
            this.uI_Button3.OnPressInvertBackGround = true;
            this.uI_Button3.UseVisualStyleBackColor = false;
            // 
            // uI_Button4
            // 
            this.uI_Button4.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button4, "uI_Button4");
            this.uI_Button4.CommandChar = '4';
            this.uI_Button4.FlatAppearance.BorderSize = 0;
            this.uI_Button4.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button4.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button4.Name = "uI_Button4";
            this.uI_Button4.OnPressInvertBackGround = true;
            this.uI_Button4.UseVisualStyleBackColor = false;
            // 
            // uI_Button5
            // 
            this.uI_Button5.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button5, "uI_Button5");
            this.uI_Button5.CommandChar = '5';
            this.uI_Button5.FlatAppearance.BorderSize = 0;
            this.uI_Button5.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button5.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.uI_Button5.Name = "uI_Button5";
            this.uI_Button5.OnPressInvertBackGround = true;
            this.uI_Button5.UseVisualStyleBackColor = false;
            // 
            // uI_Button6
            // 
            this.uI_Button6.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button6, "uI_Button6");
            this.uI_Button6.CommandChar = '6';
            this.uI_Button6.FlatAppearance.BorderSize = 0;
            this.uI_Button6.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button6.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button6.Name = "uI_Button6";
            this.uI_Button6.OnPressInvertBackGround = true;
            this.uI_Button6.UseVisualStyleBackColor = false;
            // 
            // uI_Button7
            // 
            this.uI_Button7.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button7, "uI_Button7");
            this.uI_Button7.CommandChar = '7';
            this.uI_Button7.FlatAppearance.BorderSize = 0;
            this.uI_Button7.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button7.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button7.Name = "uI_Button7";
            this.uI_Button7.OnPressInvertBackGround = true;
            this.uI_Button7.UseVisualStyleBackColor = false;
            // 
            // uI_Button8
            // 
            this.uI_Button8.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button8, "uI_Button8");
            this.uI_Button8.CommandChar = '8';
            this.uI_Button8.FlatAppearance.BorderSize = 0;
            this.uI_Button8.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button8.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button8.Name = "uI_Button8";
            this.uI_Button8.OnPressInvertBackGround = true;
            this.uI_Button8.UseVisualStyleBackColor = false;
            // 
            // uI_Button9
            // 
            this.uI_Button9.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button9, "uI_Button9");
            this.uI_Button9.CommandChar = '9';
            this.uI_Button9.FlatAppearance.BorderSize = 0;
            this.uI_Button9.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button9.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button9.Name = "uI_Button9";
            this.uI_Button9.OnPressInvertBackGround = true;
            this.uI_Button9.UseVisualStyleBackColor = false;
            // 
            // uI_Button10
            // 
            this.uI_Button10.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button10, "uI_Button10");
            this.uI_Button10.CommandChar = '0';
            this.uI_Button10.FlatAppearance.BorderSize = 0;
            this.uI_Button10.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button10.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button10.Name = "uI_Button10";
            this.uI_Button10.OnPressInvertBackGround = true;
            this.uI_Button10.UseVisualStyleBackColor = false;
            // 
            // uI_Button11
            // 
            this.uI_Button11.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button11, "uI_Button11");
            this.uI_Button11.CommandChar = '-';
            this.uI_Button11.FlatAppearance.BorderSize = 0;
            this.uI_Button11.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button11.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button11.Name = "uI_Button11";
            this.uI_Button11.OnPressInvertBackGround = true;
            this.uI_Button11.UseVisualStyleBackColor = false;
            // 
            // uI_Button12
            // 
            this.uI_Button12.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button12, "uI_Button12");
            this.uI_Button12.CommandChar = '+';
            this.uI_Button12.FlatAppearance.BorderSize = 0;
            this.uI_Button12.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button12.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button12.Name = "uI_Button12";
            this.uI_Button12.OnPressInvertBackGround = true;
            this.uI_Button12.UseVisualStyleBackColor = false;
            // 
            // uI_Button13
            // 
            this.uI_Button13.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button13, "uI_Button13");
            this.uI_Button13.CommandChar = 'U';
            this.uI_Button13.FlatAppearance.BorderSize = 0;
            this.uI_Button13.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button13.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button13.Name = "uI_Button13";
            this.uI_Button13.OnPressInvertBackGround = true;
            this.uI_Button13.UseVisualStyleBackColor = false;
            // 
            // uI_Button14
            // 
            this.uI_Button14.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button14, "uI_Button14");
            this.uI_Button14.CommandChar = 'D';
            this.uI_Button14.FlatAppearance.BorderSize = 0;
            this.uI_Button14.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button14.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button14.Name = "uI_Button14";
            this.uI_Button14.OnPressInvertBackGround = true;
            this.uI_Button14.UseVisualStyleBackColor = false;
            // 
            // uI_Button15
            // 
            this.uI_Button15.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button15, "uI_Button15");
            this.uI_Button15.CommandChar = 'S';
            this.uI_Button15.FlatAppearance.BorderSize = 0;
            this.uI_Button15.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button15.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button15.Name = "uI_Button15";
            this.uI_Button15.OnPressInvertBackGround = true;
            this.uI_Button15.UseVisualStyleBackColor = false;
            // 
            // uI_Button16
            // 
            this.uI_Button16.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.uI_Button16, "uI_Button16");
            this.uI_Button16.CommandChar = 'H';
            this.uI_Button16.FlatAppearance.BorderSize = 0;
            this.uI_Button16.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.uI_Button16.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.uI_Button16.Name = "uI_Button16";
            this.uI_Button16.OnPressInvertBackGround = true;
            this.uI_Button16.UseVisualStyleBackColor = false;
            // 
            // failSafeComponent1
            // 
            this.failSafeComponent1.FailsafeRunning = false;
            this.failSafeComponent1.Timeout = ((byte)(30));
            this.failSafeComponent1.TransmissionTime = 500;
            // 
            // coolDownButton
            // 
            this.coolDownButton.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.coolDownButton, "coolDownButton");
            this.coolDownButton.FlatAppearance.BorderSize = 0;
            this.coolDownButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.coolDownButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.coolDownButton.Name = "coolDownButton";
            this.coolDownButton.OnPressInvertBackGround = true;
            this.coolDownButton.UseVisualStyleBackColor = false;
            // 
            // pauseButton
            // 
            this.pauseButton.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.pauseButton, "pauseButton");
            this.pauseButton.FlatAppearance.BorderSize = 0;
            this.pauseButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.pauseButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.pauseButton.Name = "pauseButton";
            this.pauseButton.OnPressInvertBackGround = true;
            this.pauseButton.UseVisualStyleBackColor = false;
            // 
            // quickStopButton
            // 
            resources.ApplyResources(this.quickStopButton, "quickStopButton");
            this.quickStopButton.FlatAppearance.BorderSize = 0;
            this.quickStopButton.Name = "quickStopButton";
            this.quickStopButton.OnPressInvertBackGround = true;
            this.quickStopButton.UseVisualStyleBackColor = true;
            // 
            // PanelMCU2
            // 
            this.BackgroundImage = global::WelreDor.Properties.Resources.MCU2eng;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.quickStopButton);
            this.Controls.Add(this.pauseButton);
            this.Controls.Add(this.coolDownButton);
            this.Controls.Add(this.uI_Button16);
            this.Controls.Add(this.uI_Button15);
            this.Controls.Add(this.uI_Button14);
            this.Controls.Add(this.uI_Button13);
            this.Controls.Add(this.uI_Button12);
            this.Controls.Add(this.uI_Button11);
            this.Controls.Add(this.uI_Button10);
            this.Controls.Add(this.uI_Button9);
            this.Controls.Add(this.uI_Button8);
            this.Controls.Add(this.uI_Button7);
            this.Controls.Add(this.uI_Button6);
            this.Controls.Add(this.uI_Button5);
            this.Controls.Add(this.uI_Button4);
            this.Controls.Add(this.uI_Button3);
            this.Controls.Add(this.uI_Button2);
            this.Controls.Add(this.uI_Button1);
            this.Controls.Add(this._DigitDisplay4);
            this.Controls.Add(this._DigitDisplay3);
            this.Controls.Add(this._DigitDisplay2);
            this.Controls.Add(this._DigitDisplay1);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.PanelMCU2_MouseClick);
            this.SizeChanged += new System.EventHandler(this.PanelMCU2_SizeChanged);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
