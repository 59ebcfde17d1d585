/*
 * Starts a cool-down run from the settings held in the shared ControlConfiguration instance, and
 * lets the user edit those settings in a dialog opened from the context menu. A left mouse press,
 * or CoolDownButtonMouseClick(false), converts the stored speed to m/s and the elevation to
 * percent. It then either hands the run to the user-control service or, for the V1/V2 simulation
 * service, sets the drive speed itself, counts the duration down once a second in a
 * DisplayCountDown window and sets the speed to zero at the end. Only one settings dialog is kept
 * open; when it closes, applied values are copied into the configuration and saved, the tooltip is
 * rebuilt and the dialog's placement is remembered. MyTimer, CountDownCount and MyDisplayCountdown
 * are shared by the mouse handler, the tick and the abort and closing handlers, which stop the
 * timer and clear the window reference.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CommonClasses;

namespace pelroRix.Buttons
{
    [MyButton(typeof(CoolDownButton))]
    public partial class CoolDownButton : MyButtonBase        
    {
        /// <summary>
        /// Replaced by a fresh Timer each time a V1/V2 countdown starts; the initializer gives the
        /// abort and closing handlers an object to call Stop on even before any countdown ran.
        /// </summary>
        private Timer MyTimer = new Timer();
        /// <summary>
        /// Non-null only while a countdown window is open; the mouse handler checks it so a second
        /// press does not start another countdown.
        /// </summary>
        pelroRix.Dialogs.DisplayCountDown MyDisplayCountdown;
        /// <summary>
        /// Seconds left in the countdown, decremented by one on each tick.
        /// </summary>
        private int CountDownCount;
        private CommonClasses.ControlConfiguration MyConfiguration;

        private System.Resources.ResourceManager my_ResourceManager;
        private ContextMenuStrip contextMenuCoolDown;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Holds the open settings dialog so Settings_Click can bring it forward instead of opening
        /// another; cleared when the dialog closes.
        /// </summary>
        private CoolDownSettings SettingsDialog;

        private ToolTip tt = new ToolTip();
        private ToolStripMenuItem Settings = new ToolStripMenuItem();


        /// <summary>
        /// LicenseManager reports design time while the control is hosted in the forms designer,
        /// where the run-time configuration and menu wiring below must not run.
        /// </summary>
        private bool isDesignmode()
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return true;
            return false;
        }

        public CoolDownButton()
            : base()
        {
            // Created before InitializeComponent so every later step can read localized strings
            // from the assembly's TextResource resources.
            my_ResourceManager = new System.Resources.ResourceManager(
                        "pelroRix.TextResource",
                        System.Reflection.Assembly.GetExecutingAssembly());

            InitializeComponent();
            
            if (!isDesignmode())
            {
                // The tooltip built below shows duration, stored in seconds, as minutes and
                // two-digit seconds, e.g. 150 becomes 2:30 min.; acceleration has two decimals and
                // elevation one.
                MyConfiguration = ControlConfiguration.getInstance();
                
                
                // Set tool tip
                this.tt.SetToolTip(this, my_ResourceManager.GetString("Speed") +
                    ": " + MyConfiguration.MyCooldownSetting.speedValue + " " + 
                    MyConfiguration.MyCooldownSetting.speedUnit + " " + 
                    my_ResourceManager.GetString("Acceleration") +
                    ": " + MyConfiguration.MyCooldownSetting.accelerationValue.ToString("N2") + " m/s² " + Environment.NewLine +
                    my_ResourceManager.GetString("Elevation") +
                    ": " + MyConfiguration.MyCooldownSetting.elevation.ToString("0.0") + " " + 
                    MyConfiguration.MyCooldownSetting.elevationUnit + Environment.NewLine +
                    my_ResourceManager.GetString("Duration") +
                    ": " + (MyConfiguration.MyCooldownSetting.duration / 60).ToString() + ":" +
                    (MyConfiguration.MyCooldownSetting.duration % 60).ToString("00") + " min.");
                this.tt.Active = true;
                // ShowAlways lets the tooltip appear even when the button's form is not the active
                // window.
                this.tt.ShowAlways = true;

                this.Settings.Text = my_ResourceManager.GetString("Settings");
                this.Settings.Click += new EventHandler(Settings_Click);
                this.contextMenuCoolDown.Items.Add(Settings);

                this.contextMenuCoolDown.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuCoolDown_Opening);
                
            }
            
        }

        private void contextMenuCoolDown_Opening(object sender, CancelEventArgs e)
        {
            // The text is read again each time the menu opens, so it follows the current UI
            // culture at that moment.
            this.Settings.Text = my_ResourceManager.GetString("Settings");

        }
        void Settings_Click(object sender, EventArgs e)
        {
            // Check Communication
            if (this.Service_directControlService == null)
            {
                // Settings can only be edited while a direct-control service is connected, because
                // the dialog is handed that service.
                MyMessageBox.Show(my_ResourceManager.GetString("ConnectFirst"),
                         my_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error,
                         MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            else
            {
                // A dialog that is already open is brought forward rather than duplicated.
                if (SettingsDialog != null)
                {
                    SettingsDialog.BringToFront();
                    return;
                }

                // The dialog is seeded with the stored settings; its values are read back only if
                // it reports Applied when closing.
                SettingsDialog = new CoolDownSettings(MyConfiguration.MyCooldownSetting.duration,
                MyConfiguration.MyCooldownSetting.elevation, MyConfiguration.MyCooldownSetting.elevationUnit, 
                MyConfiguration.MyCooldownSetting.speedValue, 
                MyConfiguration.MyCooldownSetting.speedUnit, MyConfiguration.MyCooldownSetting.accelerationValue);
                this.SettingsDialog.SetService(this.Service_directControlService);
                ControlConfiguration c = ControlConfiguration.getInstance();
                // Without a saved placement the dialog is centred; otherwise the location, size
                // and maximized state recorded at its last closing are restored, and Manual start
                // position is needed for Location to take effect.
                if (c.MyCooldownSetting.DefaultLocationAndSize == null)
                {
                    this.SettingsDialog.StartPosition = FormStartPosition.CenterScreen;

                }
                else
                {
                    this.SettingsDialog.StartPosition = FormStartPosition.Manual;
                    this.SettingsDialog.Location = c.MyCooldownSetting.DefaultLocationAndSize.Location;
                    this.SettingsDialog.Size = c.MyCooldownSetting.DefaultLocationAndSize.Size;
                    if (c.MyCooldownSetting.DefaultLocationAndSize.WasMaximized)
                        this.SettingsDialog.WindowState = FormWindowState.Maximized;
                }
                this.SettingsDialog.FormClosing += new FormClosingEventHandler(SettingsDialog_FormClosing);
                // Show is modeless, so the results are handled in the closing handler rather than
                // here.
                this.SettingsDialog.Show();

            }
        }
        void SettingsDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Values are copied back only when the dialog was applied; the unit strings are taken
            // straight from the combo boxes' text.
            if (this.SettingsDialog.Applied)
            {
                MyConfiguration.MyCooldownSetting.duration = this.SettingsDialog.CurrentSeconds;
                MyConfiguration.MyCooldownSetting.elevation = this.SettingsDialog.CurrentElevation;
                MyConfiguration.MyCooldownSetting.speedValue = this.SettingsDialog.CurrentSpeed;
                MyConfiguration.MyCooldownSetting.accelerationValue = this.SettingsDialog.CurrentAcceleration;
                MyConfiguration.MyCooldownSetting.elevationUnit = this.SettingsDialog.cbElevationUnit.Text;
                MyConfiguration.MyCooldownSetting.speedUnit = this.SettingsDialog.cbSpeedScaleUnit.Text;
                // Saved before the tooltip is rebuilt, so the tooltip matches the stored values.
                MyConfiguration.save();
                // Set tool tip
                this.tt.SetToolTip(this, my_ResourceManager.GetString("Speed") +
                    ": " + MyConfiguration.MyCooldownSetting.speedValue + " " +
                    MyConfiguration.MyCooldownSetting.speedUnit + " " +
                    my_ResourceManager.GetString("Acceleration") +
                    ": " + MyConfiguration.MyCooldownSetting.accelerationValue.ToString("N2") + " m/s² " + Environment.NewLine +
                    my_ResourceManager.GetString("Elevation") +
                    ": " + MyConfiguration.MyCooldownSetting.elevation.ToString("0.0") + " " +
                    MyConfiguration.MyCooldownSetting.elevationUnit + Environment.NewLine +
                    my_ResourceManager.GetString("Duration") +
                    ": " + (MyConfiguration.MyCooldownSetting.duration / 60).ToString() + ":" +
                    (MyConfiguration.MyCooldownSetting.duration % 60).ToString("00") + " min.");
                this.tt.Active = true;
            }
            // Save location and size
            ControlConfiguration.getInstance().MyCooldownSetting.DefaultLocationAndSize = 
                new DefaultLocationAndSize(
                    this.SettingsDialog.Location,
                    this.SettingsDialog.Size,
                    this.SettingsDialog.WindowState == FormWindowState.Maximized
                    );

            // The placement above is recorded whether or not the dialog was applied; clearing the
            // field lets the next Settings click create a new dialog.
            this.SettingsDialog = null;
        }
        /// <summary>
        /// Left empty: this button sets no device code.
        /// </summary>
        public override void setMyDeviceCode()
        {
        }

        /// <summary>
        /// Creates the context menu, sets the stretched background image from resources and hooks
        /// the mouse-down handler that starts the cool-down.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CoolDownButton));
            this.contextMenuCoolDown = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuCoolDown.Name = "contextMenuStrip1";
            this.contextMenuCoolDown.Size = new System.Drawing.Size(61, 4);
            this.contextMenuCoolDown.Text = "";
            // 
            // CoolDownButton
            // 
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ContextMenuStrip = this.contextMenuCoolDown;
            this.FlatAppearance.BorderSize = 0;
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CoolDownButton_MouseDown);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Treats the input as degrees and returns tan times 100, e.g. 45 gives 100 percent and 5
        /// gives about 8.75.
        /// </summary>
        private double ConvertGradeToPercent(double doubleValue)
        {
            return (Math.Tan(doubleValue * Math.PI / 180.0) * 100.0);
        }

        private void ShowCoolDownNotPossibleMessageBox()
        {
            MyMessageBox.Show(my_ResourceManager.GetString("CoolDownNotPossible"),
                     my_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error,
                     MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }

        /// <summary>
        /// Raised by the countdown window's abort: stops the timer and closes the window on its own
        /// thread if needed; unlike the tick at zero, it leaves the drive speed unchanged.
        /// </summary>
        private void MyDisplayCountdown_Abort(object sender, EventArgs e)
        {
            this.MyTimer.Stop();
            if (MyDisplayCountdown != null)
            {
                if (MyDisplayCountdown.InvokeRequired)
                {
                    MyDisplayCountdown.Invoke(new MyVoidDelegate(MyDisplayCountdown.Close));
                }
                else
                {
                    MyDisplayCountdown.Close();
                }
            }

            this.MyDisplayCountdown = null;
        }

        /// <summary>
        /// Used with Control.Invoke to run the countdown window's Close and setTime on its UI
        /// thread.
        /// </summary>
        private delegate void MyVoidDelegate();
        private delegate void MySetTimeDelegate(int a, int b);

        /// <summary>
        /// Each tick lowers the count and shows it as minutes and seconds, e.g. 61 becomes 60,
        /// shown as 1:00. At zero it stops the timer, shows the button, closes the window and sets
        /// the drive speed to 0. Any exception here is caught and ignored.
        /// </summary>
        private void MyTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                CountDownCount--;
                MyDisplayCountdown.Invoke(new MySetTimeDelegate(MyDisplayCountdown.setTime), CountDownCount / 60, CountDownCount % 60);

                if (this.CountDownCount == 0)
                {
                    this.MyTimer.Stop();
                    this.Show();
                    MyDisplayCountdown.Invoke(new MyVoidDelegate(MyDisplayCountdown.Close));
                    MyDisplayCountdown = null;
                    Service_directControlService.SetDriveSpeed(0f, (byte)ControlProtocol.DriveSpeedOptions.CockpitRemote, 0f);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closing the window by other means also stops the timer and frees the reference so a new
        /// countdown can start; the drive speed is not changed.
        /// </summary>
        private void MyDisplayCountdown_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.MyTimer.Stop();
            MyDisplayCountdown = null;
        }

        /// <summary>
        /// Starts the cool-down with the saved settings, in m/s and percent. A device with the
        /// user-control service runs it itself. On the V1/V2 boards the belt is set to the
        /// cool-down speed and this button counts the duration down, then stops the belt.
        /// </summary>
        private void CoolDownButton_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button starts a cool-down; the right button is left to the context
            // menu.
            if (e.Button != MouseButtons.Left)
                return;
            if (this.Service_directControlService == null)
            {
                MyMessageBox.Show(my_ResourceManager.GetString("ConnectFirst"),
                         my_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error,
                         MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            try
            {
                ControlConfiguration.CoolDownSettings settings = MyConfiguration.MyCooldownSetting;
                // Any unit other than m/s or km/h is taken as mph.
                Single convertspeed = (settings.speedUnit.ToLower().Equals("m/s") ? 1 :
                    settings.speedUnit.ToLower().Equals("km/h") ? 3.6f : 2.2369363f);
                // Dividing by the factor gives m/s, e.g. 10 km/h / 3.6 is about 2.78 and 5 mph /
                // 2.2369363 is about 2.24; the speed unit is compared case-insensitively.
                Single cooldownspeed = settings.speedValue / convertspeed;
                // An elevation unit of exactly "%" is used as is; any other unit is taken as
                // degrees and converted.
                Single cooldownelevation = settings.elevationUnit.Equals("%") ? settings.elevation :
                    (float)ConvertGradeToPercent(settings.elevation);
                // The cast keeps only the low 16 bits, so the duration must fit in 0 to 65535
                // seconds.
                UInt16 cooldownduration = (ushort)settings.duration;

                if (Service_usercontrol is XDOP.schemas_galdevia_org.service.TreadmillUserControl)
                {
                    // The service runs the cool-down itself; the direct speed call passes option 0
                    // and the stored acceleration.
                    Service_usercontrol.Cooldown(cooldownspeed, cooldownelevation, cooldownduration);
                    Service_directControlService.SetDriveSpeed(cooldownspeed, 0, settings.accelerationValue);
                }
                else if (Service_usercontrol is RalmeTro.Common.UserControl_Service_Simulation_V1_V2)
                {
                    // A countdown that is already running is left alone.
                    if (MyDisplayCountdown != null)
                        return;
                    // Sets the belt speed with the CockpitRemote option and zero acceleration,
                    // then starts the count at the full duration.
                    Service_directControlService.SetDriveSpeed(cooldownspeed, (byte)ControlProtocol.DriveSpeedOptions.CockpitRemote, 0f);
                    CountDownCount = cooldownduration;
                    MyTimer = new Timer();
                    // An interval of 1000 ms gives one tick per second.
                    MyTimer.Interval = 1000;
                    MyTimer.Tick += new EventHandler(MyTimer_Tick);
                    MyDisplayCountdown = new pelroRix.Dialogs.DisplayCountDown(Service_userinterfaceService);
                    MyDisplayCountdown.setTime(cooldownduration / 60, cooldownduration % 60);
                    MyDisplayCountdown.setTitle("Cool down count down");
                    MyDisplayCountdown.setDisplayText(my_ResourceManager.GetString("Speed") + ": " + settings.speedValue + " " + settings.speedUnit);
                    MyDisplayCountdown.Abort += new EventHandler(MyDisplayCountdown_Abort);
                    MyDisplayCountdown.FormClosing += new FormClosingEventHandler(MyDisplayCountdown_FormClosing);
                    MyTimer.Start();
                    // The window is modeless, so the method returns while the timer keeps
                    // counting.
                    MyDisplayCountdown.Show();
                }
                else
                {
                    ShowCoolDownNotPossibleMessageBox();
                }
            }
            catch (Exception)
            {
                // Any exception, for instance from a null unit string, ends in the same
                // cool-down-not-possible message.
                ShowCoolDownNotPossibleMessageBox();
            }
        }

        /// <summary>
        /// Key presses on the parent control are ignored by this button.
        /// </summary>
        internal override void parentcontrol_KeyDown(object sender, KeyEventArgs e)
        {
        }

        internal override void parentcontrol_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Simulates a left click: down runs only the base press handling, and up runs the base
        /// release and then starts the cool-down. A real mouse starts it on press instead.
        /// </summary>
        public void CoolDownButtonMouseClick(bool down)
        {
            if (down)
                this.MyButtonBase_MouseDown(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            else
            {
                this.MyButtonBase_MouseUp(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                this.CoolDownButton_MouseDown(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
        }
    }
}
