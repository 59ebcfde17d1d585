/*
 * Dialog that starts heart-rate-controlled treadmill running from a start speed, upper and lower
 * heart-rate limits and an age. SetServices has to be called after construction and before Start
 * is pressed, because it stores the service interfaces the handlers use and loads the drive's
 * speed range and the user's age. The age drives both heart-rate limits: 180 minus the age, and
 * ten below that. On Start the lock mask is checked, the speed is converted to m/s, the measures
 * are reset, heart-rate control is started and the age is written back into the person data. A
 * missing heart rate then opens a separate window.
 */
using System;
using System.Windows.Forms;
using XDOP.schemas_galdevia_org.service;
using CommonClasses;
using System.ComponentModel;

namespace pelroRix.Leds
{
    /// <summary>
    /// Creates a form to start the treadmill in heart rate control (cardio mode).
    /// </summary>
    internal class StartCardio : Form
    {

        #region fields

        private System.ComponentModel.IContainer components;
        private Label label2;
        private GeneralSources.ListView.MyOwnNumericUpAndDown nupMinHeartRate;
        private GeneralSources.ListView.MyOwnNumericUpAndDown nupMaxHeartRate;
        private GeneralSources.ListView.MyOwnNumericUpAndDown nupSpeed;
        private Button btStart;
        private Button btCancel;
        private Label label4;
        private Label label6;
        private GroupBox gbCardioSetting;
        private ComboBox cbSpeedScaleUnit;

        private GeneralSources.ListView.MyOwnNumericUpAndDown nupAge;
        private Label label1;

        private System.Resources.ResourceManager m_ResourceManager;

        private ISTreadmillUserControl MyServiceUserControl;
        private ISTreadmillMeasures MyServiceMeasures;
        private ISTreadmillDirectControl MyServiceDirectControl;
        private ISTreadmillOptions MyServiceOptions;
        private ISTerminalLCD6x4Panel MyServiceTerminal;
        private ISTreadmillGeneralConfig MyServiceGeneralConfig;
        #endregion fields

        #region methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <returns>true if managed resources should be disposed; otherwise, false.</returns>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartCardio));
            this.label2 = new System.Windows.Forms.Label();
            this.btStart = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.gbCardioSetting = new System.Windows.Forms.GroupBox();
            this.nupAge = new GeneralSources.ListView.MyOwnNumericUpAndDown();
            this.label1 = new System.Windows.Forms.Label();
            this.cbSpeedScaleUnit = new System.Windows.Forms.ComboBox();
            this.nupSpeed = new GeneralSources.ListView.MyOwnNumericUpAndDown();
            this.nupMaxHeartRate = new GeneralSources.ListView.MyOwnNumericUpAndDown();
            this.nupMinHeartRate = new GeneralSources.ListView.MyOwnNumericUpAndDown();
            this.gbCardioSetting.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // btStart
            // 
            resources.ApplyResources(this.btStart, "btStart");
            this.btStart.Name = "btStart";
            this.btStart.UseVisualStyleBackColor = true;
            this.btStart.Click += new System.EventHandler(this.btStart_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // gbCardioSetting
            // 
            this.gbCardioSetting.Controls.Add(this.nupAge);
            this.gbCardioSetting.Controls.Add(this.label1);
            this.gbCardioSetting.Controls.Add(this.cbSpeedScaleUnit);
            this.gbCardioSetting.Controls.Add(this.label4);
            this.gbCardioSetting.Controls.Add(this.nupSpeed);
            this.gbCardioSetting.Controls.Add(this.label2);
            this.gbCardioSetting.Controls.Add(this.nupMaxHeartRate);
            this.gbCardioSetting.Controls.Add(this.label6);
            this.gbCardioSetting.Controls.Add(this.nupMinHeartRate);
            resources.ApplyResources(this.gbCardioSetting, "gbCardioSetting");
            this.gbCardioSetting.Name = "gbCardioSetting";
            this.gbCardioSetting.TabStop = false;
            // 
            // nupAge
            // 
            this.nupAge.BackColor = System.Drawing.Color.White;
            this.nupAge.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupAge.DecimalDigits = 0;
            resources.ApplyResources(this.nupAge, "nupAge");
            this.nupAge.max = 150D;
            this.nupAge.min = 1D;
            this.nupAge.MyOwnEnabled = true;
            this.nupAge.Name = "nupAge";
            this.nupAge.ReadOnly = false;
            this.nupAge.Step = 1D;
            this.nupAge.value = 35D;
            this.nupAge.ValueChanged += new System.EventHandler(this.nupAge_ValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cbSpeedScaleUnit
            // 
            this.cbSpeedScaleUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSpeedScaleUnit.FormattingEnabled = true;
            this.cbSpeedScaleUnit.Items.AddRange(new object[] {
            resources.GetString("cbSpeedScaleUnit.Items"),
            resources.GetString("cbSpeedScaleUnit.Items1"),
            resources.GetString("cbSpeedScaleUnit.Items2")});
            resources.ApplyResources(this.cbSpeedScaleUnit, "cbSpeedScaleUnit");
            this.cbSpeedScaleUnit.Name = "cbSpeedScaleUnit";
            this.cbSpeedScaleUnit.SelectedIndexChanged += new System.EventHandler(this.cbSpeedScaleUnit_SelectedIndexChanged);
            // 
            // nupSpeed
            // 
            this.nupSpeed.BackColor = System.Drawing.Color.White;
            this.nupSpeed.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupSpeed.DecimalDigits = 2;
            resources.ApplyResources(this.nupSpeed, "nupSpeed");
            this.nupSpeed.max = 22D;
            this.nupSpeed.min = 0D;
            this.nupSpeed.MyOwnEnabled = true;
            this.nupSpeed.Name = "nupSpeed";
            this.nupSpeed.ReadOnly = false;
            this.nupSpeed.Step = 1D;
            this.nupSpeed.value = 6D;
            // 
            // nupMaxHeartRate
            // 
            this.nupMaxHeartRate.BackColor = System.Drawing.Color.White;
            this.nupMaxHeartRate.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupMaxHeartRate.DecimalDigits = 0;
            resources.ApplyResources(this.nupMaxHeartRate, "nupMaxHeartRate");
            this.nupMaxHeartRate.max = 220D;
            this.nupMaxHeartRate.min = 0D;
            this.nupMaxHeartRate.MyOwnEnabled = true;
            this.nupMaxHeartRate.Name = "nupMaxHeartRate";
            this.nupMaxHeartRate.ReadOnly = false;
            this.nupMaxHeartRate.Step = 1D;
            this.nupMaxHeartRate.value = 140D;
            // 
            // nupMinHeartRate
            // 
            this.nupMinHeartRate.BackColor = System.Drawing.Color.White;
            this.nupMinHeartRate.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupMinHeartRate.DecimalDigits = 0;
            resources.ApplyResources(this.nupMinHeartRate, "nupMinHeartRate");
            this.nupMinHeartRate.max = 220D;
            this.nupMinHeartRate.min = 0D;
            this.nupMinHeartRate.MyOwnEnabled = true;
            this.nupMinHeartRate.Name = "nupMinHeartRate";
            this.nupMinHeartRate.ReadOnly = false;
            this.nupMinHeartRate.Step = 1D;
            this.nupMinHeartRate.value = 80D;
            // 
            // StartCardio
            // 
            this.AcceptButton = this.btStart;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.gbCardioSetting);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btStart);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StartCardio";
            this.gbCardioSetting.ResumeLayout(false);
            this.gbCardioSetting.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        public void SetServices(ISTreadmillMeasures serviceMeasures,
                                ISTreadmillUserControl serviceUserControl,
                                ISTreadmillDirectControl serviceDirectcontrol,
                                ISTreadmillOptions serviceOptions,
                                ISTerminalLCD6x4Panel serviceTerminal,
                                ISTreadmillGeneralConfig serviceGeneralConfig)
        {
            MyServiceGeneralConfig = serviceGeneralConfig;
            MyServiceTerminal = serviceTerminal;
            MyServiceUserControl = serviceUserControl;
            MyServiceDirectControl = serviceDirectcontrol;
            MyServiceMeasures = serviceMeasures;
            MyServiceOptions = serviceOptions;

            // The factor 1 for m/s shows the drive range is in m/s. It is scaled by 3.6 for km/h
            // or by 2.2369363 for mph, so a range of 0 to 5 m/s becomes 0 to 18 in km/h.
            float min = 0f, max = 0f;
            MyServiceDirectControl.GetDriveSpeedRange(ref min, ref max);
            nupSpeed.max = max * (cbSpeedScaleUnit.SelectedIndex == (int)SpeedScaleEnum.Kmh ? 3.6 :
                               (cbSpeedScaleUnit.SelectedIndex == (int)SpeedScaleEnum.ms ? 1 : 2.2369363f));
            nupSpeed.min = min * (cbSpeedScaleUnit.SelectedIndex == (int)SpeedScaleEnum.Kmh ? 3.6 :
                               (cbSpeedScaleUnit.SelectedIndex == (int)SpeedScaleEnum.ms ? 1 : 2.2369363f));
            char gender = ' ';
            byte age = 0, weight = 0, height = 0;
            MyServiceUserControl.GetPersonData(ref gender, ref age, ref weight, ref height);
            // An age of 35 from the person data gives limits of 145 and 135.
            nupMaxHeartRate.value = 180 - age;
            nupMinHeartRate.value = (180 - age) - 10;
            setAge(age);
        }
        private void setAge(int age)
        {
            nupAge.value = age;
        }

        public StartCardio()
        {
            InitializeComponent();

            m_ResourceManager = new System.Resources.ResourceManager("pelroRix.TextResource", System.Reflection.Assembly.GetExecutingAssembly());

            // Selecting index 0 fires cbSpeedScaleUnit_SelectedIndexChanged, which does nothing
            // yet because no services are set; SetServices loads the range afterwards.
            cbSpeedScaleUnit.SelectedIndex = 0;

        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void btStart_Click(object sender, EventArgs e)
        {
            try
            {
                // Start is disabled and the wait cursor is shown during the service calls; the
                // refusal path, the success path and the catch each restore both.
                btStart.Enabled = false;
                Cursor = Cursors.WaitCursor;

                byte[] _LockMask = new byte[0];
                MyServiceGeneralConfig.GetLockMask(ref _LockMask);

                // Starting is refused when bit 0x40 of the first mask byte is set or when all four
                // of its low bits are set.
                if ((_LockMask[0] & 0x40) == 0x40 || (_LockMask[0] & 0x0f) == 0x0f)
                {
                    MyMessageBox.Show(
                        m_ResourceManager.GetString("ModeNotPermitted"),
                        m_ResourceManager.GetString("Error"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);

                    btStart.Enabled = true;
                    Cursor = Cursors.Default;
                    return;
                }

                float speed = (float)nupSpeed.value;

                // The conversion goes by the shown text, not the index; any other text leaves the
                // value as m/s. For example, 10.8 km/h becomes 3 m/s and 10 mph becomes 4.4704
                // m/s.
                if (cbSpeedScaleUnit.Text.Equals("km/h"))
                {
                    speed = (float)(speed / 3.6);//convert kmh to ms
                }
                else if (cbSpeedScaleUnit.Text.Equals("mph"))
                {
                    speed = (float)(speed * 0.44704);//convert mph to ms
                }

                // Distance, energy and time are reset before control starts, so this session's
                // measures begin from zero.
                MyServiceMeasures.ResetDistance();
                MyServiceMeasures.ResetEnergy();
                MyServiceMeasures.ResetTime();

                MyServiceUserControl.StartHeartRateControl(speed,
                                                           (byte)nupMaxHeartRate.value,
                                                           (byte)nupMinHeartRate.value);
                // The person data is read back so that only the age changes; gender, weight and
                // height are written back unchanged.
                char gender = ' ';
                byte age = 0, weight = 0, height = 0;
                MyServiceUserControl.GetPersonData(ref gender, ref age, ref weight, ref height);
                MyServiceUserControl.SetPersonData(gender, (byte)nupAge.value, weight, height);

                btStart.Enabled = true;
                Cursor = Cursors.Default;

                // A heart rate of 0 right after starting opens a separate window; this dialog
                // closes in either case.
                if (MyServiceMeasures.HeartRate == 0)
                {
                    MissingHeartRate.ShowWindow(MyServiceMeasures, MyServiceUserControl);
                }

                Close();
            }
            catch (Exception)
            {
                // Any exception in the sequence above shows the cardio error and leaves the dialog
                // open for another try.
                MyMessageBox.Show(
                        m_ResourceManager.GetString("ErrorCardioMode"),
                        m_ResourceManager.GetString("Error"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);

                btStart.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Rescales the speed limits for the newly chosen unit and is skipped until SetServices has
        /// set the direct-control service. The current speed value is not converted.
        /// </summary>
        private void cbSpeedScaleUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (MyServiceDirectControl != null)
            {
                float min = 0f, max = 0f;
                MyServiceDirectControl.GetDriveSpeedRange(ref min, ref max);
                nupSpeed.max = max * (cbSpeedScaleUnit.SelectedIndex == (int)SpeedScaleEnum.Kmh ? 3.6 :
                               (cbSpeedScaleUnit.SelectedIndex == (int)SpeedScaleEnum.ms ? 1 : 2.2369363f));
                nupSpeed.min = min * (cbSpeedScaleUnit.SelectedIndex == (int)SpeedScaleEnum.Kmh ? 3.6 :
                               (cbSpeedScaleUnit.SelectedIndex == (int)SpeedScaleEnum.ms ? 1 : 2.2369363f));
            }
        }

        #endregion methods

        private void nupAge_ValueChanged(object sender, EventArgs e)
        {
            // Both limits follow the age; the lower limit stays 10 below the upper. Age 40 gives
            // 140 and 130.
            nupMaxHeartRate.value = 180 - nupAge.value;
            nupMinHeartRate.value = (180 - nupAge.value) - 10;
        }

    }
}
