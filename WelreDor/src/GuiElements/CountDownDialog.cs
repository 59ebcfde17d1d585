/*
 * Runs a stop countdown for a treadmill-style device, either by elapsed time or by distance, and
 * can start a cool-down afterwards. setDevice must run first, because it picks out the user
 * control, measures, direct control and panel services that every later step uses. Clicking OK
 * opens a DisplayCountDown window and hides this dialog. Depending on the control status, OK
 * either starts following the chosen measure right away or waits for ControlStatusChanged to
 * report 1. The time and distance handlers compute the remaining amount from values captured at
 * start and call FinishCountDown at zero. FinishCountDown and the other shared state are
 * serialized by LockObjectForm, and UI work coming from device callbacks or helper threads is
 * marshalled with Invoke or BeginInvoke.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using CodeGenerator;
using CommonClasses;
using pelroRix.Dialogs;
using GeneralSources.Logging;

namespace WelreDor.GuiElements
{
    public class CountDownDialog : Form
    {
        /// <summary>
        /// Designer component container; Dispose releases it along with the form.
        /// </summary>
        IContainer components;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox cbCountDownAfterwards;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown nupDistance;
        private System.Windows.Forms.NumericUpDown nupHours;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown nupMinutes;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown nupSeconds;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton rbDistance;
        private System.Windows.Forms.RadioButton rbTime;
        private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// Supplies every localized text shown by this dialog and by the countdown and cool-down
        /// windows.
        /// </summary>
        private ResourceManager m_ResourceManager;
        /// <summary>
        /// Shared singleton that holds the cool-down settings and the saved window positions; its
        /// ConfigChanged event refreshes the countdown text.
        /// </summary>
        ControlConfiguration controlconfig;
        IDeviceObject MyDevice;
        /// <summary>
        /// Set by setDevice when the reported firmware version contains "4.04.1". It switches
        /// distance tracking from DistanceChanged events to once-per-second polling through
        /// MyTimer, and it makes FinishCountDown stop that timer.
        /// </summary>
        bool Firmware_4_1_1 = false;

        /// <summary>
        /// Guards CountDownCoolDownCount between the cool-down tick handler and the skip handler.
        /// </summary>
        object lockObjectCoolDown = new object();
        /// <summary>
        /// FinishCountDown replaces this with a fresh timer each time a simulated cool-down starts;
        /// closing the cool-down window stops whichever instance the field holds at that moment.
        /// </summary>
        System.Windows.Forms.Timer MyCoolDownTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Remaining cool-down seconds. Each tick subtracts one, and reaching 0 ends the cool-down.
        /// </summary>
        long CountDownCoolDownCount = 0;

        /// <summary>
        /// Releases the designer components only on an explicit dispose, then lets the Form base
        /// release the window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls; text, positions and sizes come from the form's resource file
        /// through ApplyResources. The defaults are time mode selected, 0 h 5 min 0 s, and a
        /// distance of 1000. The distance field goes up to 100000, hours up to 99, and minutes and
        /// seconds up to 60.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CountDownDialog));
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rbTime = new System.Windows.Forms.RadioButton();
            this.rbDistance = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.nupDistance = new System.Windows.Forms.NumericUpDown();
            this.nupHours = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.nupMinutes = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.nupSeconds = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbCountDownAfterwards = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nupDistance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupHours)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupMinutes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupSeconds)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btOk
            // 
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.Name = "btOk";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.panel1);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.nupDistance);
            this.groupBox1.Controls.Add(this.nupHours);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.nupMinutes);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.nupSeconds);
            this.groupBox1.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.rbTime);
            this.panel1.Controls.Add(this.rbDistance);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // rbTime
            // 
            resources.ApplyResources(this.rbTime, "rbTime");
            this.rbTime.Checked = true;
            this.rbTime.Name = "rbTime";
            this.rbTime.TabStop = true;
            this.rbTime.UseVisualStyleBackColor = true;
            this.rbTime.CheckedChanged += new System.EventHandler(this.cbTime_CheckedChanged);
            // 
            // rbDistance
            // 
            resources.ApplyResources(this.rbDistance, "rbDistance");
            this.rbDistance.Name = "rbDistance";
            this.rbDistance.UseVisualStyleBackColor = true;
            this.rbDistance.CheckedChanged += new System.EventHandler(this.cbDistance_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // nupDistance
            // 
            resources.ApplyResources(this.nupDistance, "nupDistance");
            this.nupDistance.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nupDistance.Name = "nupDistance";
            this.nupDistance.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // nupHours
            // 
            resources.ApplyResources(this.nupHours, "nupHours");
            this.nupHours.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.nupHours.Name = "nupHours";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // nupMinutes
            // 
            resources.ApplyResources(this.nupMinutes, "nupMinutes");
            this.nupMinutes.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
            this.nupMinutes.Name = "nupMinutes";
            this.nupMinutes.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // nupSeconds
            // 
            resources.ApplyResources(this.nupSeconds, "nupSeconds");
            this.nupSeconds.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
            this.nupSeconds.Name = "nupSeconds";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbCountDownAfterwards);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // cbCountDownAfterwards
            // 
            resources.ApplyResources(this.cbCountDownAfterwards, "cbCountDownAfterwards");
            this.cbCountDownAfterwards.Name = "cbCountDownAfterwards";
            this.cbCountDownAfterwards.UseVisualStyleBackColor = true;
            // 
            // CountDownDialog
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CountDownDialog";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nupDistance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupHours)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupMinutes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupSeconds)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Stores typed references to the device's services by comparing each ServiceType. If a
        /// type appears more than once, the last match wins. It must be called before btOk_Click,
        /// which reads MyusercontrolService and Service_Measures without checking them for null.
        /// </summary>
        public void setDevice(IDeviceObject device)
        {
            MyDevice = device;

            foreach (IServiceObject service in device.Services)
            {
                
                // Only the firmware version is read from this service. The test is a
                // case-insensitive substring match, so any version text that contains the marker
                // sets the flag.
                if (service.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillGeneralConfig.CodeGeneratorServiceType) && service is XDOP.schemas_galdevia_org.service.TreadmillGeneralConfig)
                {
                    // Starts empty and is filled through the ref parameter. If the call leaves it
                    // empty, the flag stays false.
                    string version = "";
                    ((XDOP.schemas_galdevia_org.service.TreadmillGeneralConfig)service).GetFirmwareVersion(ref version);
                    if (version.ToLower().Contains("4.04.1"))
                    {
                        Firmware_4_1_1 = true;
                    }
                    
                }
                if (service.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillUserControl.CodeGeneratorServiceType))
                {
                    MyusercontrolService = (XDOP.schemas_galdevia_org.service.ISTreadmillUserControl)service;
                }
                else if (service.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillMeasures.CodeGeneratorServiceType))
                {
                    Service_Measures = (XDOP.schemas_galdevia_org.service.ISTreadmillMeasures)service;
                }
                else if (service.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillDirectControl.CodeGeneratorServiceType))
                {
                    Service_directControlService = (XDOP.schemas_galdevia_org.service.ISTreadmillDirectControl)service;
                }
                else if (service.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TerminalLCD6x4Panel.CodeGeneratorServiceType))
                {
                    this.MyUserInterfaceService = (XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel)service;
                }
            }

            // Without a user control service no countdown can be started or watched, so setup
            // fails here. The other services stay null when missing, and of them only
            // MyUserInterfaceService is checked for null before its event is wired.
            if (MyusercontrolService == null)
            {
                throw new Exception("Specified device hasn't serviceType (" +
                    XDOP.schemas_galdevia_org.service.TreadmillDirectControl.CodeGeneratorServiceType + ")");
            }
        }

        /// <summary>
        /// Filled by setDevice. A ControlStatus of 1 starts a pending countdown and 0 finishes a
        /// running one, and Cooldown and Stop are sent through it.
        /// </summary>
        XDOP.schemas_galdevia_org.service.ISTreadmillUserControl MyusercontrolService;
       internal XDOP.schemas_galdevia_org.service.ISTreadmillMeasures Service_Measures;
       XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel MyUserInterfaceService;
       internal XDOP.schemas_galdevia_org.service.ISTreadmillDirectControl Service_directControlService;

        /// <summary>
        /// The countdown window currently shown, or null when there is none. btOk_Click creates it,
        /// and FinishCountDown, the closing thread and the cool-down window's closing handler set
        /// it back to null.
        /// </summary>
        DisplayCountDown countDownDialog;

        /// <summary>
        /// Measure readings captured when counting begins. The remaining amount is always the
        /// interval minus how far the reading has moved since this start value.
        /// </summary>
        float StartDistance;
        uint StartTime;

        /// <summary>
        /// DistanceIntervall is the value entered in nupDistance. TimeIntervall is in seconds, for
        /// example 0 h 5 min 0 s gives 300.
        /// </summary>
        int DistanceIntervall;
        int TimeIntervall;

        /// <summary>
        /// countdownStarted is true while measure changes drive the display; countdownMustBeStarted
        /// is true while OK has been pressed but ControlStatus has not yet become 1.
        /// FinishCountDown clears both.
        /// </summary>
        private bool countdownStarted;
        private bool countdownMustBeStarted;

        log4net.ILog logger;

        /// <summary>
        /// Both measure handlers compare this value and return when it names the other kind, so
        /// only the measure the user picked can update the display or finish the countdown.
        /// </summary>
        private enum CountDownType
        {
            distance,
            time,
        }
        CountDownType ActualCountDown = CountDownType.time;

        /// <summary>
        /// Serializes btOk_Click, the measure handlers, the window-closing thread and
        /// FinishCountDown. The measure handlers call FinishCountDown while already holding it; a
        /// C# lock is reentrant on the same thread, so that nesting does not block.
        /// </summary>
        object LockObjectForm = new object();

        /// <summary>
        /// Cool-down window, created only when the user control service is the simulation type.
        /// </summary>
        DisplayCountDown MyDisplayCountdownCoolDown;

        /// <summary>
        /// Builds the controls, saves this dialog's position when it closes, loads the text
        /// resources, follows configuration changes and sets up logging. The polling timer is
        /// created with an infinite due time, so it stays idle until MyTimer.Change activates it.
        /// </summary>
        public CountDownDialog()
        {
            InitializeComponent();

            this.FormClosing += new FormClosingEventHandler(CountDownDialog_FormClosing);
            
            m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            controlconfig = ControlConfiguration.getInstance();
            controlconfig.ConfigChanged += new ControlConfiguration.ControlConfigurationChangedEventHandler(controlconfig_ConfigChanged);

            LoggerConfig.configLogger(CommonClasses.CommonFunctions.LoggerPath);
            logger = Logger.GetLogger(typeof(CountDownDialog));

            MyTimer = new System.Threading.Timer(MyTimerCallback);
        }

        /// <summary>
        /// Stores this dialog's location, size and maximized state under its own settings key,
        /// separate from the key used for the countdown window.
        /// </summary>
        void CountDownDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            CommonClasses.ControlConfiguration.getInstance().StopCountDownSettingsDefaultLocationAndSize = new CommonClasses.DefaultLocationAndSize(this.Location, this.Size, this.WindowState == FormWindowState.Maximized);

        }

        System.Threading.Timer MyTimer;
        /// <summary>
        /// Runs on a thread-pool thread once per second while polling is active. It feeds the
        /// current Distance reading into the same handler the event path uses, so unchanged
        /// readings are filtered there. Errors are logged instead of escaping the callback.
        /// </summary>
        private void MyTimerCallback(object o)
        {
            try
            {
                Service_Measures_DistanceChanged(Service_Measures.Distance);
            }
            catch (Exception e1)
            {
                logger.Error("Error at setting distance for firmware 4.1.1 stop countdown", e1);
            }            
        }
        /// <summary>
        /// Both radio handlers fire when the selection switches. Each one enables the inputs of its
        /// own mode and disables the other mode's inputs.
        /// </summary>
        private void cbTime_CheckedChanged(object sender, EventArgs e)
        {
            nupHours.Enabled = nupMinutes.Enabled = nupSeconds.Enabled = rbTime.Checked;
            nupDistance.Enabled = !rbTime.Checked;
        }

        private void cbDistance_CheckedChanged(object sender, EventArgs e)
        {
            nupDistance.Enabled = rbDistance.Checked;
            nupHours.Enabled = nupMinutes.Enabled = nupSeconds.Enabled = !rbDistance.Checked;
        }



        /// <summary>
        /// Closing runs CountDownDialog_FormClosing, which saves the position.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Rebuilds the countdown text after the cool-down settings change, but only while a
        /// countdown window exists. The duration is in seconds and is shown as minutes plus
        /// two-digit seconds, for example 95 becomes "1:35".
        /// </summary>
        void controlconfig_ConfigChanged(object sender)
        {
            if (this.countDownDialog != null)
            {
                String displayCountDownText = (this.rbDistance.Checked ? "Distance" : "Time") + Environment.NewLine;

                displayCountDownText += this.m_ResourceManager.GetString("CoolDownAfterwards") + " " + (cbCountDownAfterwards.Checked ? this.m_ResourceManager.GetString("Yes") : this.m_ResourceManager.GetString("No"));

                displayCountDownText += Environment.NewLine + this.m_ResourceManager.GetString("Speed") + ": " + controlconfig.MyCooldownSetting.speedValue + " " + controlconfig.MyCooldownSetting.speedUnit +
                    "; " + this.m_ResourceManager.GetString("Elevation") + ": " + controlconfig.MyCooldownSetting.elevation + " " + controlconfig.MyCooldownSetting.elevationUnit +
                    "; " + this.m_ResourceManager.GetString("Time") + ": " + controlconfig.MyCooldownSetting.duration / 60 + ":" + (controlconfig.MyCooldownSetting.duration % 60).ToString("00");
                this.countDownDialog.setDisplayText(displayCountDownText);
            }
        }

        /// <summary>
        /// Sets up the countdown under LockObjectForm. It opens a new DisplayCountDown window,
        /// restores its saved placement, builds its text, wires the device events and then starts
        /// counting at once or leaves the countdown pending. Any failure is logged and reported in
        /// a generic message box, and this dialog stays visible.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            lock (LockObjectForm)
            {
                try
                {

                    // A new window is created on every OK, so older handlers are never attached to
                    // it.
                    this.countDownDialog = new DisplayCountDown();
                    this.countDownDialog.setTitle(this.m_ResourceManager.GetString("StopCountdown"));
                    this.countDownDialog.setSkipVisible(false);

                    ControlConfiguration configfile = ControlConfiguration.getInstance();
                    // With no saved placement the window is centered; otherwise its saved
                    // location, size and maximized state are restored.
                    if (configfile.StopCountDownDefaultLocationAndSize ==null)
                    {
                        this.countDownDialog.StartPosition = FormStartPosition.CenterScreen;
                    }
                    else
                    {
                        this.countDownDialog.StartPosition = FormStartPosition.Manual;
                        this.countDownDialog.Location = configfile.StopCountDownDefaultLocationAndSize.Location;
                        this.countDownDialog.Size = configfile.StopCountDownDefaultLocationAndSize.Size;
                        if (configfile.StopCountDownDefaultLocationAndSize.WasMaximized)
                        {
                            this.countDownDialog.WindowState = FormWindowState.Maximized;
                        }
                    }

                    // Closing, aborting or skipping in the countdown window all lead to
                    // FinishCountDown, each through its own helper thread.
                    this.countDownDialog.FormClosing += new FormClosingEventHandler(countDownDialog_FormClosing);
                    this.countDownDialog.Abort += new EventHandler(countDownDialog_Abort);
                    
                    String displayCountDownText = (this.rbDistance.Checked ? this.m_ResourceManager.GetString("Distance") : this.m_ResourceManager.GetString("Time")) + Environment.NewLine;

                    displayCountDownText += this.m_ResourceManager.GetString("CoolDownAfterwards") + " " + (cbCountDownAfterwards.Checked ? this.m_ResourceManager.GetString("Yes") : this.m_ResourceManager.GetString("No"));

                    displayCountDownText += Environment.NewLine + this.m_ResourceManager.GetString("Speed") + ": " + controlconfig.MyCooldownSetting.speedValue + " " + controlconfig.MyCooldownSetting.speedUnit +
                        "; " + this.m_ResourceManager.GetString("Elevation") + ": " + controlconfig.MyCooldownSetting.elevation + " " + controlconfig.MyCooldownSetting.elevationUnit +
                        "; " + this.m_ResourceManager.GetString("Time") + ": " + controlconfig.MyCooldownSetting.duration / 60 + ":" + (controlconfig.MyCooldownSetting.duration % 60).ToString("00");
                    this.countDownDialog.setDisplayText(displayCountDownText);

                    this.countDownDialog.SkipCountDown += new EventHandler(countDownDialog_SkipCountDown);

                    // FinishCountDown removes this subscription; until then each status change can
                    // start or abort the countdown.
                    this.MyusercontrolService.ControlStatusChanged +=
                        new XDOP.schemas_galdevia_org.service.OnChangeTreadmillUserControlControlStatus(MyusercontrolService_ControlStatusChanged);
                    
                    // The panel service is optional; without it, the key path to abort is simply
                    // not available.
                    if (this.MyUserInterfaceService != null)
                    {
                        this.MyUserInterfaceService.KeyStateChanged +=
                            new XDOP.schemas_galdevia_org.service.OnChangeTerminalLCD6x4PanelKeyState(MyUserInterfaceService_KeyStateChanged);
                    }

                    // Set before any measure subscription so the first event is already filtered
                    // by the right kind.
                    if (this.rbDistance.Checked)
                    {
                        this.ActualCountDown = CountDownType.distance;
                    }
                    else
                    {
                        this.ActualCountDown = CountDownType.time;
                    }

                    // Status 1 means counting starts immediately from the current readings; any
                    // other value leaves the countdown pending until
                    // MyusercontrolService_ControlStatusChanged sees 1.
                    if (this.MyusercontrolService.ControlStatus == 1)
                    {
                        this.countdownStarted = true;

                        if (this.rbDistance.Checked)
                        {
                            int distance = (int)this.nupDistance.Value;
                            this.countDownDialog.setDistance(distance);

                            // Read before subscribing, so the first distance event is measured
                            // against this start.
                            this.StartDistance = Service_Measures.Distance;
                            this.DistanceIntervall = distance;

                            // A due time of 0 makes the first poll happen right away, followed by
                            // one poll every 1000 ms.
                            if (Firmware_4_1_1)
                            {
                                //polling can be used for firmware 4_04_1, as distance changed is not sent while
                                //error E-105 is valid for firmware 4_04_1
                                MyTimer.Change(0, 1000);
                            }
                            else
                            {
                                // Adds a value to the shared event mask and sends the whole mask
                                // to the measures service. The distance path uses 2 and the time
                                // path uses 1.
                                CommonClasses.CommonFunctions.AddToEventMask(2);

                                Service_Measures.SetEventMask(CommonClasses.CommonFunctions.EventMask);
                                Service_Measures.DistanceChanged += new XDOP.schemas_galdevia_org.service.OnChangeTreadmillMeasuresDistance(Service_Measures_DistanceChanged);
                            }

                        }
                        else
                        {
                            this.countDownDialog.setTime((int)this.nupHours.Value, (int)this.nupMinutes.Value, (int)this.nupSeconds.Value);
                            
                            CommonClasses.CommonFunctions.AddToEventMask(1);
                            Service_Measures.SetEventMask(CommonClasses.CommonFunctions.EventMask);

                            StartTime = Service_Measures.Time;
                            // Converts the entry to seconds; for example 1 h 2 min 3 s gives 3600
                            // + 120 + 3 = 3723.
                            TimeIntervall = (int)(this.nupHours.Value * 3600 + this.nupMinutes.Value * 60 + this.nupSeconds.Value);

                            Service_Measures.TimeChanged += new XDOP.schemas_galdevia_org.service.OnChangeTreadmillMeasuresTime(Service_Measures_TimeChanged);
                        }
                    }
                    else
                    {
                        // Pending start: start values and intervals are captured now for the
                        // display, but they are read again when the status changes to 1, so
                        // counting measures from that moment.
                        this.countdownStarted = false;
                        this.countdownMustBeStarted = true;
                        if (this.rbDistance.Checked)
                        {
                            this.StartDistance = Service_Measures.Distance;
                            int distance = (int)this.nupDistance.Value;
                            this.DistanceIntervall = distance;

                            this.countDownDialog.setDistance(distance);
                        }
                        else
                        {
                            this.StartTime = Service_Measures.Time;
                            this.TimeIntervall = (int)(this.nupHours.Value * 3600 + this.nupMinutes.Value * 60 + this.nupSeconds.Value);

                            this.countDownDialog.setTime((int)nupHours.Value, (int)nupMinutes.Value, (int)nupSeconds.Value);
                        }
                    }
                    // This dialog is hidden while the countdown runs; FinishCountDown shows it
                    // again.
                    this.countDownDialog.Show();
                    this.Hide();
                }

                catch (Exception e1)
                {
                    this.logger.Error("Error starting count down.", e1);
                    MyMessageBox.Show(m_ResourceManager.GetString("ErrorGeneral"), m_ResourceManager.GetString("Error"),
                    MessageBoxButtons.OK, MessageBoxIcon.Hand,
                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }
        }

        /// <summary>
        /// Bit 0 of the first key state byte aborts the countdown. Only a running countdown reacts;
        /// a pending one ignores the key.
        /// </summary>
        void MyUserInterfaceService_KeyStateChanged(byte[] newValue)
        {
            if ((newValue[0] & 0x01) == 0x01)
            {
                //key pressed, stop countdown
                if (this.countdownStarted)
                {
                    FinishCountDown(true,true);
                }
            }
        }

        /// <summary>
        /// Status 0 aborts a running countdown, and status 1 starts a pending one with the same
        /// steps btOk_Click uses for an immediate start. The event can arrive off the UI thread,
        /// which is why each window update checks InvokeRequired, and any failure is only logged.
        /// </summary>
        void MyusercontrolService_ControlStatusChanged(byte newValue)
        {
            try
            {
                if (newValue == 0)
                {
                    if (this.countdownStarted)
                    {
                        FinishCountDown(true, true);
                    }
                }
                if (newValue == 1)
                {
                    if (!this.countdownStarted && countdownMustBeStarted)
                    {
                        this.countdownStarted = true;
                        this.countdownMustBeStarted = false;
                        //starte countdown
                        if (this.rbDistance.Checked)
                        {
                            int distance = (int)this.nupDistance.Value;

                            if (this.countDownDialog != null && !this.countDownDialog.IsDisposed)
                            {
                                if (this.countDownDialog.InvokeRequired)
                                {
                                    // Invoke waits until the UI thread has set the starting
                                    // distance, so the display is ready before tracking begins.
                                    this.countDownDialog.Invoke(new pelroRix.Dialogs.DisplayCountDown.SetDistanceDelegate(this.countDownDialog.setDistance), distance);
                                }
                                else
                                {
                                    this.countDownDialog.setDistance(distance);
                                }
                            }

                            // Re-read here, so the distance counts from the moment the device
                            // reported status 1 and not from when OK was pressed.
                            this.StartDistance = Service_Measures.Distance;                            
                            this.DistanceIntervall = distance;

                            if (Firmware_4_1_1)
                            {
                                //polling can be used for firmware 4_04_1, as distance changed is not sent while
                                //error E-105 is valid for firmware 4_04_1
                                MyTimer.Change(0, 1000);
                            }
                            else
                            {
                                CommonClasses.CommonFunctions.AddToEventMask(2);
                                Service_Measures.SetEventMask(CommonClasses.CommonFunctions.EventMask);
                                Service_Measures.DistanceChanged += new XDOP.schemas_galdevia_org.service.OnChangeTreadmillMeasuresDistance(Service_Measures_DistanceChanged);
                            }
                        }
                        else
                        {
                            if (this.countDownDialog != null && !this.countDownDialog.IsDisposed)
                            {
                                if (this.countDownDialog.InvokeRequired)
                                {
                                    this.countDownDialog.Invoke(new pelroRix.Dialogs.DisplayCountDown.SetTimeWithHourDelegate(this.countDownDialog.setTime), (int)this.nupHours.Value, (int)this.nupMinutes.Value, (int)this.nupSeconds.Value);
                                }
                                else
                                {
                                    this.countDownDialog.setTime((int)this.nupHours.Value, (int)this.nupMinutes.Value, (int)this.nupSeconds.Value);
                                }
                            }
                            

                            CommonClasses.CommonFunctions.AddToEventMask(1);
                            Service_Measures.SetEventMask(CommonClasses.CommonFunctions.EventMask);

                            StartTime = Service_Measures.Time;
                            TimeIntervall = (int)(this.nupHours.Value * 3600 + this.nupMinutes.Value * 60 + this.nupSeconds.Value);
                            Service_Measures.TimeChanged += new XDOP.schemas_galdevia_org.service.OnChangeTreadmillMeasuresTime(Service_Measures_TimeChanged);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                this.logger.Error("Error DisplayCountdown, controlstatus changed", e1);
            }
        }

        /// <summary>
        /// Runs FinishCountDown on a separate thread so the window's event handler returns at once.
        /// FinishCountDown marshals its own UI work back with Invoke.
        /// </summary>
        void countDownDialog_Abort(object sender, EventArgs e)
        {
            System.Threading.Thread thread = new System.Threading.Thread(AbortCountDownThread);
            thread.Start();
        }

        void AbortCountDownThread()
        {
            this.FinishCountDown(true, true);
        }

        /// <summary>
        /// Saves the countdown window's placement before it goes away, then finishes on a helper
        /// thread.
        /// </summary>
        void countDownDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            CommonClasses.ControlConfiguration.getInstance().StopCountDownDefaultLocationAndSize = 
                new CommonClasses.DefaultLocationAndSize(this.countDownDialog.Location, 
                    this.countDownDialog.Size, 
                    this.countDownDialog.WindowState == FormWindowState.Maximized);

            System.Threading.Thread thread = new System.Threading.Thread(CountDownDialogClosingThread);
            thread.Start();
        }

        /// <summary>
        /// Clearing countDownDialog first means FinishCountDown does not try to close a window that
        /// is already closing. A running or pending countdown is then aborted.
        /// </summary>
        void CountDownDialogClosingThread()
        {
            lock (LockObjectForm)
            {
                this.countDownDialog = null;
                if (this.countdownMustBeStarted || this.countdownStarted)
                {
                    this.FinishCountDown(true, true);
                }
            }
        }

        /// <summary>
        /// Skipping goes through a helper thread like abort does.
        /// </summary>
        void countDownDialog_SkipCountDown(object sender, EventArgs e)
        {

            System.Threading.Thread thread = new System.Threading.Thread(SkipCountDownThread);
            thread.Start();
        }

        /// <summary>
        /// Skip is treated like reaching zero: abort is false, so the cool-down or the stop command
        /// still follows.
        /// </summary>
        void SkipCountDownThread()
        {
            FinishCountDown(rbTime.Checked, false);
        }

        /// <summary>
        /// Starts at ulong.MaxValue, which no uint reading can equal, so the first time event
        /// always gets through.
        /// </summary>
        ulong oldTimeValue = ulong.MaxValue;
        /// <summary>
        /// Drops repeated readings before taking the lock. The remaining time is computed from
        /// StartTime; for example, an interval of 300, a start of 1000 and a reading of 1120 leave
        /// 180, which is shown as 0 h 3 min 0 s. Zero or less sets the display to zero and finishes
        /// without abort. Update exceptions are discarded.
        /// </summary>
        void Service_Measures_TimeChanged(uint newValue)
        {
            if (this.oldTimeValue == newValue)
            {
                return;
            }
            this.oldTimeValue = newValue;
            lock (LockObjectForm)
            {
                if (this.ActualCountDown == CountDownType.distance)
                {
                    return;
                }
                if (this.countDownDialog != null && !this.countDownDialog.IsDisposed)
                {
                    try
                    {
                        int remaining = (int)TimeIntervall - (int)(newValue - StartTime);
                        if (remaining > 0)
                        {
                            if (this.countDownDialog.InvokeRequired)
                            {
                                // BeginInvoke queues the display update without waiting for the UI
                                // thread while this handler holds LockObjectForm.
                                this.countDownDialog.BeginInvoke(new DisplayCountDown.SetTimeWithHourDelegate(this.countDownDialog.setTime), remaining / 3600, remaining / 60 % 60, remaining % 60);
                            }
                            else
                            {
                                this.countDownDialog.setTime(remaining / 3600, remaining / 60 % 60, remaining % 60);
                            }
                        }
                        else
                        {
                            if (this.countDownDialog.InvokeRequired)
                            {
                                // Uses the two-argument setTime overload to show zero before
                                // finishing.
                                this.countDownDialog.BeginInvoke(new DisplayCountDown.SetTimeDelegate(this.countDownDialog.setTime), 0, 0);
                            }
                            else
                            {
                                this.countDownDialog.setTime(0, 0);
                            }
                            this.FinishCountDown(true, false);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

            }
        }

        /// <summary>
        /// NaN never equals any reading, so the first distance value always passes the repeat
        /// check. oldRemaining holds the last remaining distance that was compared for display.
        /// </summary>
        Single oldDistanceValue = Single.NaN;
        Single oldRemaining = Single.NaN;
        /// <summary>
        /// Filters repeated readings, computes the remaining distance and updates the display only
        /// when its whole-number part changes. At zero or below it shows 0 and finishes without
        /// abort. Update exceptions are discarded.
        /// </summary>
        void Service_Measures_DistanceChanged(float newValue)
        {
            if (this.oldDistanceValue == newValue)
            {
                return;
            }
            this.oldDistanceValue = newValue;
            
            lock (LockObjectForm)
            {
                if (this.ActualCountDown == CountDownType.time)
                {
                    return;
                }
                
                if (this.countDownDialog != null && !this.countDownDialog.IsDisposed)
                {
                    // For example, an interval of 1000, a start of 250.5 and a reading of 400.0
                    // give 850.5, which is shown as 850. A later 850.9 truncates to the same 850
                    // and is skipped.
                    float remaining = DistanceIntervall - (newValue - StartDistance);

                    if ((int)remaining == (int)this.oldRemaining)
                    {
                        return;
                    }

                    this.oldRemaining = remaining;
                    try
                    {

                        if (remaining > 0)
                        {
                            if (this.countDownDialog.InvokeRequired)
                            {
                                this.countDownDialog.BeginInvoke(new DisplayCountDown.SetDistanceDelegate(this.countDownDialog.setDistance), (int)(remaining));
                            }
                            else
                            {
                                this.countDownDialog.setDistance((int)(remaining));
                            }
                        }
                        else
                        {
                            if (this.countDownDialog.InvokeRequired)
                            {
                                this.countDownDialog.BeginInvoke(new DisplayCountDown.SetDistanceDelegate(this.countDownDialog.setDistance), 0);
                            }
                            else
                            {
                                this.countDownDialog.setDistance(0);
                            }
                            this.FinishCountDown(false, false);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Treats the input as an angle in degrees and returns its slope as a percentage:
        /// tan(angle) times 100. For example, 45 gives 100 and 5 gives about 8.75.
        /// </summary>
        private double ConvertGradeToPercent(double doubleValue)
        {
            return Math.Tan(doubleValue * Math.PI / 180) * 100;
        }

        /// <summary>
        /// Closing the cool-down window stops its tick timer and clears the countdown window
        /// reference.
        /// </summary>
        private void MyDisplayCountdownCoolDown_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.MyCoolDownTimer.Stop();
            this.countDownDialog = null; //new to reset countdown dialog
        }

        /// <summary>
        /// Ends a running or pending countdown. Both flags are cleared first, so later events or
        /// key presses don't finish it again. Unless aborting, it either starts the cool-down or
        /// sends Stop, and a failure in either returns early, skipping the teardown below. The
        /// teardown shows this dialog, unhooks the device events, stops polling and closes the
        /// countdown window.
        /// </summary>
        private void FinishCountDown(bool time, bool abort)
        {
            lock (LockObjectForm)
            {
                this.countdownStarted = false;
                this.countdownMustBeStarted = false;

                if (!abort)
                {
                    if (cbCountDownAfterwards.Checked)
                    {

                        try
                        {
                            // Divides the configured speed by a factor to get metres per second:
                            // "m/s" uses 1, "km/h" uses 3.6, and any other unit uses 2.2369363.
                            // For example, 7.2 km/h gives 2.
                            Single convertspeed = (controlconfig.MyCooldownSetting.speedUnit.ToLower().Equals("m/s") ? 1 :
                                controlconfig.MyCooldownSetting.speedUnit.ToLower().Equals("km/h") ? 3.6f : 2.2369363f);
                            Single cooldownspeed = controlconfig.MyCooldownSetting.speedValue / convertspeed;
                            // The elevation is used as-is when its unit is exactly "%"; any other
                            // unit is treated as degrees and converted.
                            Single cooldownelevation = controlconfig.MyCooldownSetting.elevationUnit.Equals("%") ? controlconfig.MyCooldownSetting.elevation :
                                (float)ConvertGradeToPercent(controlconfig.MyCooldownSetting.elevation); //always z in percent
                            UInt16 cooldownduration = (ushort)controlconfig.MyCooldownSetting.duration;

                            // Real device: sends the cool-down command and then the drive speed
                            // with the configured acceleration; the device handles the cool-down
                            // timing itself.
                            if (this.MyusercontrolService is XDOP.schemas_galdevia_org.service.TreadmillUserControl)
                            {
                                MyusercontrolService.Cooldown(cooldownspeed, cooldownelevation, cooldownduration);
                                Service_directControlService.SetDriveSpeed(cooldownspeed, 0, controlconfig.MyCooldownSetting.accelerationValue);
                            }
                            else if (this.MyusercontrolService is RalmeTro.Common.UserControl_Service_Simulation_V1_V2)
                            {
                                Service_directControlService.SetDriveSpeed(cooldownspeed, 3, 0);
                                this.Invoke((MethodInvoker)delegate
                                {
                                MyDisplayCountdownCoolDown = new DisplayCountDown(MyUserInterfaceService);
                                this.countDownDialog.setSkipVisible(true);
                                MyDisplayCountdownCoolDown.setTime(cooldownduration / 60, cooldownduration % 60);
                                MyDisplayCountdownCoolDown.setTitle(this.m_ResourceManager.GetString("CoolDownCountDownTitle"));
                                MyDisplayCountdownCoolDown.setDisplayText(this.m_ResourceManager.GetString("CoolDownCountDownMessage"));
                                CountDownCoolDownCount = cooldownduration;

                                MyCoolDownTimer = new System.Windows.Forms.Timer();
                                MyCoolDownTimer.Interval = 1000;
                                MyCoolDownTimer.Tick += new EventHandler(MyTimerCoolDown_Tick);

                                MyCoolDownTimer.Start();

                                MyDisplayCountdownCoolDown.Show();
                                MyDisplayCountdownCoolDown.FormClosing += new FormClosingEventHandler(MyDisplayCountdownCoolDown_FormClosing);
                                this.countDownDialog.SkipCountDown += new EventHandler(MyDisplayCountdown_SkipCoolDownCountDown);
                                });
                            }

                            
                        }
                        catch (Exception)
                        {
                            // On any cool-down failure the countdown window shows the localized
                            // not-possible text, and the method returns before the teardown.
                            try
                            {
                                if (this.countDownDialog != null && !this.countDownDialog.IsDisposed)
                                {
                                    this.countDownDialog.Invoke(new DisplayCountDown.SetDisplayText(this.countDownDialog.setDisplayText), this.m_ResourceManager.GetString("CoolDownNotPossible"));
                                }
                            }
                            catch (Exception)
                            {
                            }
                            return;
                        }
                    }
                    else
                    {
                        try
                        {
                            // Without a cool-down the device is stopped; if sending fails, an
                            // error text is shown and the method returns before the teardown.
                            MyusercontrolService.Stop();
                        }
                        catch (Exception)
                        {
                            try
                            {
                                if (this.countDownDialog != null && !this.countDownDialog.IsDisposed)
                                {
                                    this.countDownDialog.Invoke(new DisplayCountDown.SetDisplayText(this.countDownDialog.setDisplayText), this.m_ResourceManager.GetString("ErrorSend"));
                                }
                            }
                            catch (Exception)
                            {
                            }
                            return;
                        }
                    }
                }
                try
                {
                    // Invoke is needed because FinishCountDown is reached from helper threads and
                    // device callbacks.
                    this.Invoke(new CommonClasses.VoidDelegate(this.Show));



                    // Removing with a new delegate instance works because delegate equality
                    // compares target and method.
                    this.MyusercontrolService.ControlStatusChanged -=
                        new XDOP.schemas_galdevia_org.service.OnChangeTreadmillUserControlControlStatus(MyusercontrolService_ControlStatusChanged);
                    if (this.MyUserInterfaceService != null)
                    {
                        this.MyUserInterfaceService.KeyStateChanged -=
                            new XDOP.schemas_galdevia_org.service.OnChangeTerminalLCD6x4PanelKeyState(MyUserInterfaceService_KeyStateChanged);
                    }

                    // Sends the current shared event mask to the measures service again.
                    this.Service_Measures.SetEventMask(CommonClasses.CommonFunctions.EventMask);
                }
                catch (Exception)
                {
                }
                
                // Change(-1, -1) disables the polling timer started for that firmware.
                if (Firmware_4_1_1)
                {
                    MyTimer.Change(-1, -1);
                }

                if (this.countDownDialog != null && !this.countDownDialog.IsDisposed)
                {
                    try
                    {
                        // Closes the window on its own thread; a failure there still lets the
                        // reference be cleared.
                        this.countDownDialog.Invoke(new CommonClasses.VoidDelegate(this.countDownDialog.Close));
                    }
                    catch (Exception)
                    {
                    }
                    this.countDownDialog = null;
                }
                
            }
        }

        /// <summary>
        /// Runs on the UI thread once per second. It counts down, shows the rest as hours, minutes
        /// and seconds (for example 125 becomes 0, 2, 5), and at zero shows this dialog again,
        /// closes the cool-down window and sets the drive speed to 0.
        /// </summary>
        private void MyTimerCoolDown_Tick(object sender, EventArgs e)
        {
            lock (lockObjectCoolDown)
            {
                CountDownCoolDownCount = CountDownCoolDownCount - 1;

                try
                {
                    this.MyDisplayCountdownCoolDown.BeginInvoke(new DisplayCountDown.SetTimeWithHourDelegate(MyDisplayCountdownCoolDown.setTime), (int)(CountDownCoolDownCount / 3600), (int)(CountDownCoolDownCount / 60 % 60), (int)(CountDownCoolDownCount % 60));
                }
                catch (Exception e1)
                {
                    logger.Error("Timer count down", e1);
                }


                if (CountDownCoolDownCount == 0)
                {
                    if (!this.IsDisposed)
                    {
                        // Reading Handle creates the window handle if it doesn't exist yet, before
                        // Show.
                        IntPtr zeiger = this.Handle;
                        try
                        {
                            base.Show();
                        }
                        catch (Exception) { }
                    }

                    // Closing the cool-down window runs MyDisplayCountdownCoolDown_FormClosing,
                    // which stops this timer so no further ticks follow.
                    this.MyDisplayCountdownCoolDown.Invoke(new CommonClasses.VoidDelegate(this.MyDisplayCountdownCoolDown.Close));

                    this.MyDisplayCountdownCoolDown = null;

                    this.Service_directControlService.SetDriveSpeed(0, 3, 0);
                }

            }
        }

        /// <summary>
        /// Skipping sets the count to 1, so the next tick reaches 0 and runs the normal end steps.
        /// If the count is already 0, it does nothing.
        /// </summary>
        private void MyDisplayCountdown_SkipCoolDownCountDown(object sender, EventArgs e)
        {
            lock (lockObjectCoolDown)
            {
                if (this.CountDownCoolDownCount == 0)
                {
                    return;
                }
                //sets the times to 1 second for countdown, so that cooldown is ended instant
                this.CountDownCoolDownCount = 1;
            }
        }
    }

}
