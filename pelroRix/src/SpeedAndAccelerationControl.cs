/*
 * Lets the user choose a target drive speed, an acceleration and an optional countdown, then sends
 * the speed to the device's direct-control service and closes the hosting form. setDevice finds
 * the device's services and derives the speed and acceleration ranges, either from the device or
 * from fixed values, and sets the bounds of the numeric fields. The HandleCreated handler restores
 * the last-used settings from the shared ControlConfiguration singleton. Value-changed handlers
 * keep the acceleration, ramp time, time-per-unit field and step slider in step with one another,
 * guarded by UpdatingParameters. Apply either calls Set at once or runs a one-second timer behind
 * a countdown window and calls Set when the count reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Media;

using System.ComponentModel;
using CommonClasses;
using CodeGenerator;
using XDOP.schemas_galdevia_org.service;
using System.Resources;
using System.Reflection;
using System.Windows.Forms.VisualStyles;

using System.Windows.Forms;
using GeneralSources.ListView;
using System.Globalization;
using System.Threading;
using RalmeTro.Common;

namespace pelroRix
{
    public partial class SpeedAndAccelerationControl : UserControl, IGaldeviaControl
    {
        /// <summary>
        /// Exact acceleration bounds. They are read from the device, or computed in setDevice as
        /// MaxSpeed divided by Levels entries, and they become the min and max of
        /// nupAccelerationValue.
        /// </summary>
        private float MinAccelerationExact;
        private float MaxAccelerationExact;

        /// <summary>
        /// Unit index the speed field was last shown in. The order matches the combo box: 0 km/h
        /// (factor 3.6), 1 m/s (1), 2 mph (2.2369363), and anything else m/min (60).
        /// cbSpeedUnit_ValueChanged uses it to turn the current value back into m/s.
        /// </summary>
        private int oldSpeedUnit;
        /// <summary>
        /// Drive speed range in m/s. Every display bound is this value times the factor of the
        /// selected unit.
        /// </summary>
        private float MinSpeed;
        private float MaxSpeed;

        /// <summary>
        /// Bounds of tcStep as indices into Levels. setDevice overwrites them, either from the
        /// device or with the fixed 1 and 3.
        /// </summary>
        private byte MinAccelerationIndex = 1;
        private byte MaxAccelerationIndex = 3;

        /// <summary>
        /// Layout captured once by afterDesignerInit, so that scale can keep position and size
        /// proportional to the parent.
        /// </summary>
        private Point initalLocation = Point.Empty;
        private Size initialSize = Size.Empty;
        private Size initialParentSize = Size.Empty;

        /// <summary>
        /// Divisors indexed by tcStep.Value: acceleration = reference speed / Levels[index]. A
        /// higher index picks a smaller entry and so gives a larger acceleration. findNearestLevel
        /// never returns index 0.
        /// </summary>
        private float[] Levels = new float[] { 0, 131.0f, 65.5f, 32.8f, 16.0f, 8.0f, 5.0f, 3.0f };

        /// <summary>
        /// Re-entrancy guard. While one handler writes the linked fields, their own ValueChanged
        /// handlers return early instead of recomputing in a loop. nupSpeed_ValueChanged sets it
        /// without checking it.
        /// </summary>
        private bool UpdatingParameters = false;

        /// <summary>
        /// Assigned only in the HandleCreated handler. Set writes into it without a null check, so
        /// the handle must exist before Set runs.
        /// </summary>
        private ControlConfiguration MyConfiguration;

        private System.Resources.ResourceManager m_ResourceManager;

        /// <summary>
        /// Loaded from the embedded beep resource in the constructor. It stays null at design time.
        /// </summary>
        private System.Media.SoundPlayer player;

        /// <summary>
        /// Kept so that ReInit can run setDevice again with the same device.
        /// </summary>
        private IDeviceObject MyDevice;

        //device object
        private ISTerminalLCD6x4Panel MyUserInterfaceService;
        /// <summary>
        /// setDevice throws if no direct-control service is found. Its concrete type picks the code
        /// path: TreadmillDirectControl is queried for ranges, and any other type is cast to
        /// Directcontrol_Service_Simulation_V1_V2 and branched on its ProtocolVersion prefix.
        /// </summary>
        private ISTreadmillDirectControl MyDirectControlService;
        private ISTreadmillUserControl MyUserControlService;

        /// <summary>
        /// countDownRunning is true from the start of a countdown until the window closes. WasSet
        /// tells the closing handler whether a speed was already sent, so it knows whether to clear
        /// the next-step preview.
        /// </summary>
        private bool countDownRunning = false;
        private bool WasSet = false;
        /// <summary>
        /// Replaced with a new timer on each countdown start. Ticks are raised on the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer MyTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// The countdown window. It is null whenever no countdown is shown.
        /// </summary>
        private pelroRix.Dialogs.DisplayCountDown MyDisplayCountdown;

        /// <summary>
        /// Lock shared by the tick, skip and closing handlers around CountDownCount and the
        /// countdown state.
        /// </summary>
        private object syncObject = new object();
        /// <summary>
        /// Set by skipping. It silences the last-seconds beeps and is cleared in Set's finally
        /// block.
        /// </summary>
        private bool countDownSkiped = false;

        /// <summary>
        /// Seconds left in the running countdown.
        /// </summary>
        private int CountDownCount;

        /// <summary>
        /// Delegate types used with Invoke and BeginInvoke to marshal calls onto the thread that
        /// owns a control or form.
        /// </summary>
        private delegate void EventHandlerDelegate(object sender, EventArgs e);
        private delegate void MySetTimeDelegate(int minutes, int seconds);
        private delegate void MyVoidDelegate();
        private delegate void VoidDelegate();

        public SpeedAndAccelerationControl()
        {
            // Must run first so every field control exists before the lines below touch them.
            InitializeComponent();

            // At design time no handle handler is attached and no sound resource is loaded.
            if (!isDesignmode())
            {
                this.HandleCreated += new EventHandler(SpeedAndAccelerationControl_HandleCreated);

                Assembly assembly = Assembly.GetExecutingAssembly();
                System.IO.Stream soundStream = assembly.GetManifestResourceStream("pelroRix.Beep.wav");
                player = new SoundPlayer(soundStream);
                player.Load();
            }
            // Fires cbSpeedUnit_ValueChanged while MinSpeed and MaxSpeed are still zero, so the
            // speed bounds mean nothing until setDevice recomputes them.
            this.cbSpeedScaleUnit.SelectedIndex = 0;


            // Localized strings. btSet_Click compares the button text with the "Abort" entry that
            // SetDisplaysEnabled writes, so both must use this same manager.
            m_ResourceManager = new System.Resources.ResourceManager("pelroRix.TextResource", System.Reflection.Assembly.GetExecutingAssembly());
        }

        private bool isDesignmode()
        {
            // LicenseManager reports design-time usage even inside the constructor, where
            // DesignMode is not yet reliable.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return true;
            }
            return false;
        }

        private void SpeedAndAccelerationControl_HandleCreated(object sender, EventArgs e)
        {

            // Runs once the window handle exists and restores the last-saved settings into the
            // fields.
            MyConfiguration = ControlConfiguration.getInstance();
            // The saved unit text maps to the combo index: "m/s" gives 1, "km/h" gives 0, "mph"
            // gives 2, and any other text gives 3. oldSpeedUnit is set before the selection
            // changes, so the SelectedIndexChanged handler converts with the same factor on both
            // sides and leaves nupSpeed's value unchanged.
            this.oldSpeedUnit = MyConfiguration.MySpeedSetting.speedUnit == "m/s" ? 1 : MyConfiguration.MySpeedSetting.speedUnit == "km/h" ? 0 : MyConfiguration.MySpeedSetting.speedUnit == "mph" ? 2 : 3;


            this.cbSpeedScaleUnit.SelectedItem = MyConfiguration.MySpeedSetting.speedUnit;
            // The saved value is written after the unit, so the unit change does not rescale it.
            this.nupSpeed.value = MyConfiguration.MySpeedSetting.speedValue;

            // Services other than TreadmillDirectControl get no countdown. Otherwise the stored
            // total seconds are split into minutes and seconds, for example 125 gives 2 and 5.
            if (MyDirectControlService != null && !(MyDirectControlService is TreadmillDirectControl))
            {
                this.tbMinutes.Value = 0;
                this.tbSeconds.Value = 0;
            }
            else
            {
                this.tbMinutes.Value = (MyConfiguration.MySpeedSetting.countDown / 60);
                this.tbSeconds.Value = MyConfiguration.MySpeedSetting.countDown - (MyConfiguration.MySpeedSetting.countDown / 60) * 60;
            }

            this.nupAccelerationValue.value = MyConfiguration.MySpeedSetting.acceleration;

            // If the restored acceleration fails the field's own check, it is recomputed from the
            // current slider position.
            if (!this.nupAccelerationValue.CorrectValue)
            {
                this.tcStep_ValueChanged(sender, e);
            }

            // The simulation service shows the reduced layout. HandleCreated runs on the UI
            // thread, so Invoke here runs the layout method synchronously.
            if (MyDirectControlService != null && !(MyDirectControlService is TreadmillDirectControl))
            {
                if (((Directcontrol_Service_Simulation_V1_V2)MyDirectControlService).ProtocolVersion.StartsWith("V1"))
                {
                    this.Invoke(new VoidDelegate(setGuiV1));
                }
                else
                {
                    this.Invoke(new VoidDelegate(setGuiV2));
                }
            }
        }

        public bool isCountdownRunning()
        {
            // Reports whether the countdown window is visible rather than reading
            // countDownRunning.
            if (MyDisplayCountdown == null)
                return false;
            else
                return MyDisplayCountdown.Visible;
        }

        #region IGaldeviaControl Members

        /// <summary>
        /// Binds the control to a device and sizes every numeric field from the device ranges. It
        /// is run again by ReInit.
        /// </summary>
        public void setDevice(IDeviceObject device)
        {
            //device object
            MyDevice = device;

            //device object
            ICollection<IServiceObject> Services = device.Services;
            // Services are matched by ServiceType. If two services have the same type, the later
            // one overwrites the earlier.
            foreach (IServiceObject o in Services)
            {
                if (o.ServiceType.Equals(TreadmillDirectControl.CodeGeneratorServiceType))
                {
                    //device object
                    this.MyDirectControlService = (ISTreadmillDirectControl)o;
                }
                else if (o.ServiceType.Equals(TreadmillUserControl.CodeGeneratorServiceType))
                {
                    //device object
                    this.MyUserControlService = (ISTreadmillUserControl)o;
                }
                else if (o.ServiceType.Equals(TerminalLCD6x4Panel.CodeGeneratorServiceType))
                {
                    //device object
                    this.MyUserInterfaceService = (ISTerminalLCD6x4Panel)o;
                }
            }

            // A direct-control service is required. The user-control and panel services are
            // optional and only wired when present.
            if (MyDirectControlService == null)
            {
                throw new Exception("Specified device hasn't serviceType (" + TreadmillDirectControl.CodeGeneratorServiceType + ")");
            }

            if (MyUserControlService != null)
            {
                MyUserControlService.ControlStatusChanged += new OnChangeTreadmillUserControlControlStatus(MyUserControlService_ControlStatusChanged);
            }

            if (MyUserInterfaceService != null)
            {
                MyUserInterfaceService.KeyStateChanged += new OnChangeTerminalLCD6x4PanelKeyState(MyUserInterfaceService_KeyStateChanged);
            }


            //device object
            if (MyDirectControlService is TreadmillDirectControl)
            {
                //device object
                MyDirectControlService.GetDriveAccelDecelRange(ref MinAccelerationIndex, ref MaxAccelerationIndex, ref MinAccelerationExact, ref MaxAccelerationExact);
                //device object
                MyDirectControlService.GetDriveSpeedRange(ref MinSpeed, ref MaxSpeed);

                // Example: MaxSpeed 5 m/s with km/h selected (factor 3.6) gives a speed maximum of
                // 18.
                this.tcStep.Minimum = MinAccelerationIndex;
                this.tcStep.Maximum = MaxAccelerationIndex;
                this.tcStep.Value = MinAccelerationIndex;
                this.nupSpeed.min = (MinSpeed * ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f));
                this.nupSpeed.max = (MaxSpeed * ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f));
            }
            else
            {
                // The layout is only switched here if the handle already exists. Otherwise the
                // HandleCreated handler does it later.
                if (this.IsHandleCreated)
                {
                    if (((Directcontrol_Service_Simulation_V1_V2)this.MyDirectControlService).ProtocolVersion.StartsWith("V1"))
                    {
                        this.Invoke(new VoidDelegate(setGuiV1));
                    }
                    else
                    {
                        this.Invoke(new VoidDelegate(setGuiV2));
                    };
                }

                // V1 uses a fixed maximum. V2 asks the service, and any exception leaves MaxSpeed
                // at its previous value. MinSpeed is not changed on this path.
                if (((Directcontrol_Service_Simulation_V1_V2)this.MyDirectControlService).ProtocolVersion.StartsWith("V1"))
                {
                    this.MaxSpeed = 7.5777783f;
                }
                else
                {
                    try
                    {
                        float maxSpeedNew = 0;
                        float minSpeedNew = 0;
                        this.MyDirectControlService.GetDriveSpeedRange(ref minSpeedNew, ref maxSpeedNew);
                        this.MaxSpeed = maxSpeedNew;
                    }
                    catch (Exception ex)
                    {
                    }
                }

                this.nupSpeed.min = (this.MinSpeed * ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f));
                this.nupSpeed.max = (this.MaxSpeed * ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f));

                // The slider is fixed to indices 1 to 3, and the exact bounds become MaxSpeed /
                // Levels[1] and MaxSpeed / Levels[3]. Example: MaxSpeed 6.55 gives 6.55 / 131 =
                // 0.05 and 6.55 / 32.8 ≈ 0.2.
                this.MinAccelerationIndex = 1;
                this.MaxAccelerationIndex = 3;
                this.MinAccelerationExact = (float)(this.MaxSpeed / this.Levels[this.MinAccelerationIndex]);
                this.MaxAccelerationExact = (float)(this.MaxSpeed / this.Levels[this.MaxAccelerationIndex]);
                this.tcStep.Minimum = MinAccelerationIndex;
                this.tcStep.Maximum = MaxAccelerationIndex;
                this.tcStep.Value = MinAccelerationIndex;
            }
            // The ramp time is speed in m/s divided by acceleration, so the shortest time uses the
            // largest acceleration. Example: 10 km/h is 2.78 m/s, and with a maximum acceleration
            // of 0.2 the minimum time is 13.9.
            this.nupAccelerationValue.min = this.MinAccelerationExact;
            this.nupAccelerationValue.max = this.MaxAccelerationExact;

            this.nupTimeValue.min = (float)(Math.Abs(this.nupSpeed.value) / ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f) / this.nupAccelerationValue.max);
            this.nupTimeValue.max = (float)(Math.Abs(this.nupSpeed.value) / ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f) / this.nupAccelerationValue.min);

            // Flips the signs if the computed time bounds come out negative.
            if (this.nupTimeValue.min < 0)
            {
                this.nupTimeValue.max *= -1;
                this.nupTimeValue.min *= -1;
            }

            // Time needed for a 1 km/h change, (1/3.6)/a. The largest acceleration gives the
            // smallest time, so min and max swap sources. Example: a = 0.5 gives 0.556.
            this.nudTimeOneUnit.min = 1 / this.nupAccelerationValue.max / 3.6;
            this.nudTimeOneUnit.max = 1 / this.nupAccelerationValue.min / 3.6;
            this.nudTimeOneUnit.value = 1 / this.nupAccelerationValue.value / 3.6;

            // The simulation service disables the countdown. Otherwise the saved countdown is
            // restored, but only if HandleCreated has already loaded MyConfiguration.
            if (this.MyDirectControlService != null && !(this.MyDirectControlService is TreadmillDirectControl))
            {
                this.tbMinutes.Value = 0;
                this.tbSeconds.Value = 0;
                this.gbCountdown.Enabled = false;
            }
            else
            {
                if (MyConfiguration != null)
                {
                    this.tbMinutes.Value = (MyConfiguration.MySpeedSetting.countDown / 60);
                    this.tbSeconds.Value = MyConfiguration.MySpeedSetting.countDown - (MyConfiguration.MySpeedSetting.countDown / 60) * 60;
                }
            }
        }

        void MyUserInterfaceService_KeyStateChanged(byte[] newValue)
        {
            // Bit 0 of the first byte ends a running countdown. The array must hold at least one
            // byte. Closing the window runs MyDisplayCountdown_FormClosing, which restores the
            // form and fields.
            if ((newValue[0] & 1) == 1)
            {
                if (countDownRunning)
                {
                    this.Invoke(new VoidDelegate(MyDisplayCountdown.Close));
                    countDownRunning = false;
                }
            }
        }


        public void ReInit()
        {
            // Needs an earlier setDevice call. With no stored device, reading device.Services
            // throws.
            this.setDevice(this.MyDevice);
        }

        #endregion

        #region IMchaElement Members

        public void afterDesignerInit()
        {
            // Needs Parent to be set. Call it once layout is final and before scale is used.
            this.initialSize = Size;
            this.initialParentSize = this.Parent.Size;
            this.initalLocation = Location;
        }

        public void scale(object sender, EventArgs e)
        {
            Control parent = (Control)sender;

            // Keeps the control's share of the parent. Example: X 50 in a 500-wide parent becomes
            // 80 when the parent is 800 wide. The +1 on width and height offsets the truncation by
            // the int cast.
            int newLocationX = (int)((float)this.initalLocation.X / (float)this.initialParentSize.Width * parent.Width);
            int newLocationY = (int)((float)this.initalLocation.Y / (float)this.initialParentSize.Height * parent.Height);
            int newWidth = (int)((float)this.initialSize.Width / (float)this.initialParentSize.Width * parent.Width + 1);
            int newHeight = (int)((float)this.initialSize.Height / (float)this.initialParentSize.Height * parent.Height + 1);

            this.Location = new Point(newLocationX, newLocationY);
            this.Size = new Size(newWidth, newHeight);
            this.Invalidate();
        }

        #endregion

        private void btSet_Click(object sender, EventArgs e)
        {
            // While a countdown runs, SetDisplaysEnabled(false) has relabelled the button to
            // Abort, so a click stops the timer and closes the window. The closing handler then
            // shows the form again.
            if (this.btSet.Text.Equals(m_ResourceManager.GetString("Abort")))
            {
                this.MyTimer.Stop();
                this.MyDisplayCountdown.Close();
                this.MyDisplayCountdown = null;
                this.SetDisplaysEnabled(true);
                return;
            }

            // If any of the three linked fields is invalid, Yes forces the acceleration to its
            // maximum and No returns focus without applying.
            if (!this.nupAccelerationValue.CorrectValue || !this.nupTimeValue.CorrectValue || !this.nudTimeOneUnit.CorrectValue)
            {
                if (System.Windows.Forms.DialogResult.Yes == MyMessageBox.Show(m_ResourceManager.GetString("InvalidAccelerationValue"), "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly))
                {
                    this.nupAccelerationValue.value = this.nupAccelerationValue.max;
                }
                else
                {
                    this.nupAccelerationValue.Focus();
                    return;
                }
            }

            // Inputs are locked before validation. checkFieldValues unlocks them again on each
            // failure it reports.
            this.SetDisplaysEnabled(false);

            int min, sec;
            float newSpeed;
            float accelerationValue;
            if (!this.checkFieldValues(tbMinutes.Text, tbSeconds.Text, nupSpeed.textBox1.Text, out min, out sec, out newSpeed, out accelerationValue))
            {
                this.SetDisplaysEnabled(true);
                return;
            }

            // A zero countdown applies at once through Set(false), which also gives the short
            // panel beep.
            if (min == 0 && sec == 0)
            {
                this.Set(false);
                return;
            }


            // Example: 1 minute 30 seconds gives CountDownCount = 90, and one tick is raised per
            // second.
            this.countDownRunning = true;
            this.MyTimer = new System.Windows.Forms.Timer();
            this.MyTimer.Interval = 1000;
            this.CountDownCount = min * 60 + sec;
            this.MyTimer.Tick += new EventHandler(MyTimer_Tick);
            this.MyDisplayCountdown = new pelroRix.Dialogs.DisplayCountDown(this.MyUserInterfaceService);
            this.MyDisplayCountdown.setSkipVisible(true);
            this.MyDisplayCountdown.setTime(min, sec);
            this.MyDisplayCountdown.Abort += new EventHandler(MyDisplayCountdown_Abort);
            // newSpeed is in m/s here, so it is turned back into the selected unit for the preview
            // text, with two decimals.
            this.MyDisplayCountdown.setDisplayText(m_ResourceManager.GetString("NextParameter") + " " + (newSpeed * ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f)).ToString("0.00") + " " + this.cbSpeedScaleUnit.Text);

            // The window reopens where the closing handler last saved it, or centred if nothing
            // has been saved yet.
            ControlConfiguration config = ControlConfiguration.getInstance();
            if (config.StopCountDownDefaultLocationAndSize == null)
            {
                this.MyDisplayCountdown.StartPosition = FormStartPosition.CenterScreen;
            }
            else
            {
                this.MyDisplayCountdown.StartPosition = FormStartPosition.Manual;
                this.MyDisplayCountdown.Location = config.StopCountDownDefaultLocationAndSize.Location;
                this.MyDisplayCountdown.Size = config.StopCountDownDefaultLocationAndSize.Size;
                if (config.StopCountDownDefaultLocationAndSize.WasMaximized)
                {
                    this.MyDisplayCountdown.WindowState = FormWindowState.Maximized;
                }
            }

            // Shows the upcoming speed through the user-control service. The closing handler
            // clears it with ShowNextStep(0, …) if no speed was set.
            if (this.MyUserControlService != null)
            {
                MyUserControlService.ShowNextStep(1, newSpeed, 0.0f, 0x00);
            }
            this.MyTimer.Start();

            // The hosting form is hidden while the countdown window is open, and the closing
            // handler shows it again.
            this.FindForm().Hide();

            this.WasSet = false;

            this.MyDisplayCountdown.Show();
            // The closing and skip handlers are attached right after Show. Abort was attached
            // before.
            this.MyDisplayCountdown.FormClosing += new FormClosingEventHandler(MyDisplayCountdown_FormClosing);
            this.MyDisplayCountdown.SkipCountDown += new EventHandler(MyDisplayCountdown_SkipCountDown);
        }

        private void MyDisplayCountdown_Abort(object sender, EventArgs e)
        {
            if ((this.MyDisplayCountdown != null))
            {
                try
                {
                    // The window may be closed from another thread, so BeginInvoke posts the close
                    // to its thread. Any exception from the close is ignored.
                    if (this.MyDisplayCountdown.InvokeRequired)
                    {
                        this.MyDisplayCountdown.BeginInvoke(new VoidDelegate(MyDisplayCountdown.Close));
                    }
                    else
                    {
                        this.MyDisplayCountdown.Close();
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        private void MyUserControlService_ControlStatusChanged(byte newValue)
        {
            // A status of 0 from the user-control service ends a running countdown, the same way
            // as the panel key.
            if (newValue == 0)
            {
                if (countDownRunning)
                {
                    this.Invoke(new VoidDelegate(MyDisplayCountdown.Close));
                    countDownRunning = false;
                }
            }
        }

        private void MyDisplayCountdown_SkipCountDown(object sender, EventArgs e)
        {
            lock (this.syncObject)
            {
                // Setting the count to 1 makes the next tick decrement it to 0 and apply the
                // speed. A count already at 0 is left alone.
                if (this.CountDownCount != 0)
                {
                    this.CountDownCount = 1;
                }
                this.countDownSkiped = true;
            }

        }

        private void MyDisplayCountdown_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs for every way the window closes: abort, the tick reaching zero, a key, a status
            // change, or the user. It saves the window layout, shows the form again and unlocks
            // the inputs.
            lock (this.syncObject)
            {
                this.MyTimer.Stop();

                CommonClasses.ControlConfiguration.getInstance().StopCountDownDefaultLocationAndSize = new CommonClasses.DefaultLocationAndSize(this.MyDisplayCountdown.Location, this.MyDisplayCountdown.Size, this.MyDisplayCountdown.WindowState == FormWindowState.Maximized);
                System.Windows.Forms.Form MyParent = this.FindForm();
                if (MyParent != null)
                {
                    MyParent.Show();
                }
                this.SetDisplaysEnabled(true);
                this.MyDisplayCountdown = null;
                this.countDownRunning = false;

                // No speed was sent, so the next-step preview is cleared. MyUserControlService may
                // be null, and any exception here is ignored.
                if (!WasSet)
                {
                    try
                    {
                        MyUserControlService.ShowNextStep(0, 0, 0, 0x00);
                    }
                    catch (Exception)
                    { }
                    WasSet = false;
                }

            }
        }

        private void MyTimer_Tick(object sender, EventArgs e)
        {
            // The count is decremented before the display update, so a 90-second countdown shows
            // 89 on the first tick.
            lock (this.syncObject)
            {
                this.CountDownCount--;
                this.MyDisplayCountdown.Invoke(new MySetTimeDelegate(this.MyDisplayCountdown.setTime), new object[] { (this.CountDownCount / 60), (this.CountDownCount % 60) });
                // Beeps run on every tick where the count is 5 or less, including 0. A 10-second
                // countdown therefore beeps six times unless it was skipped.
                if (this.CountDownCount <= 5 && !countDownSkiped)
                {
                    CommonClasses.Configuration config = CommonClasses.Configuration.getInstance();
                    if (config != null && config.PlayBuzzerSound)
                    {
                        player.Play();
                    }

                    if (MyUserInterfaceService != null)
                    {
                        try
                        {
                            MyUserInterfaceService.Beep(20);
                        }
                        catch (Exception ex)
                        {
                            // If the panel beep fails, the countdown is dropped. WasSet is set
                            // first so the closing handler does not call ShowNextStep. That
                            // handler takes the same lock on this same thread, and C# locks are
                            // reentrant.
                            this.MyTimer.Stop();
                            this.Show();
                            MyMessageBox.Show(this.m_ResourceManager.GetString("ErrorSettingData"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            WasSet = true;

                            this.MyDisplayCountdown.Invoke(new MyVoidDelegate(MyDisplayCountdown.Close));
                            this.MyDisplayCountdown = null;
                            this.SetDisplaysEnabled(true);

                            System.Windows.Forms.Form form = this.FindForm();
                            form.Invoke(new MyVoidDelegate(form.Close));
                            return;
                        }
                    }
                }
                // At zero, WasSet is set before the close for the same reason. Set(true) then
                // sends the speed without the extra short beep.
                if (this.CountDownCount == 0)
                {
                    this.MyTimer.Stop();
                    this.Show();
                    WasSet = true;
                    this.MyDisplayCountdown.Invoke(new MyVoidDelegate(MyDisplayCountdown.Close));
                    this.MyDisplayCountdown = null;
                    this.SetDisplaysEnabled(true);
                    this.Set(true);
                }
            }
        }

        /// <summary>
        /// Applies the fields: clears the preview, closes any countdown window, validates, saves
        /// the settings and sends the speed. On success it closes the hosting form.
        /// </summary>
        private void Set(bool countDownBefore)
        {
            int min, sec;
            float newSpeed;
            float accelerationValue;
            try
            {
                if (this.MyUserControlService != null)
                {
                    MyUserControlService.ShowNextStep(0, 0, 0, 0x00);
                }

                if (MyDisplayCountdown != null)
                {
                    MyDisplayCountdown.Close();
                    MyDisplayCountdown = null;
                }

                this.SetDisplaysEnabled(false);
                // Validation reports its own errors. An early return still runs the finally block
                // below.
                if (!this.checkFieldValues(tbMinutes.Text, tbSeconds.Text, nupSpeed.textBox1.Text, out min, out sec, out newSpeed, out accelerationValue))
                {
                    this.SetDisplaysEnabled(true);
                    return;
                }

                this.MyConfiguration.MySpeedSetting.acceleration = (float)this.nupAccelerationValue.value;

                // The countdown is saved only for non-simulation services. It is read from the
                // numeric controls' Value, not from the parsed text.
                if (MyDirectControlService == null || (MyDirectControlService is TreadmillDirectControl))
                {
                    this.MyConfiguration.MySpeedSetting.countDown = (int)this.tbMinutes.Value * 60 + (int)this.tbSeconds.Value;
                }
                this.MyConfiguration.MySpeedSetting.speedValue = (float)this.nupSpeed.value;
                this.MyConfiguration.MySpeedSetting.speedUnit = this.cbSpeedScaleUnit.Text;
                this.MyConfiguration.save(); 

                // The simulation service gets the slider index as its step and an acceleration of
                // 0. Any other service gets step 0 and the exact acceleration from validation.
                if (this.MyDirectControlService is Directcontrol_Service_Simulation_V1_V2)
                {
                    this.MyDirectControlService.SetDriveSpeed(newSpeed, (byte)this.tcStep.Value, 0.0f);
                }
                else
                {

                    this.MyDirectControlService.SetDriveSpeed(newSpeed, 0x00, accelerationValue);
                }

                // The short panel beep confirms an immediate apply. After a countdown, the
                // last-seconds beeps have already played.
                if (this.MyUserInterfaceService != null && !countDownBefore)
                {
                    MyUserInterfaceService.Beep(10);
                }
            }
            catch (Exception ex)
            {
                // Any device or configuration error shows a message and leaves the form open with
                // inputs unlocked.
                MyMessageBox.Show(this.m_ResourceManager.GetString("ErrorSettingData"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                this.SetDisplaysEnabled(true);
                return;
            }
            finally
            {
                this.countDownSkiped = false;
            }
            this.SetDisplaysEnabled(true);

            System.Windows.Forms.Form form = this.FindForm();
            // Closing goes through Invoke on the form.
            form.Invoke(new MyVoidDelegate(form.Close));
        }

        private void SetDisplaysEnabled(bool enabled)
        {
            // Also swaps the button text between Apply and Abort, which btSet_Click checks to tell
            // the two modes apart.
            this.nupAccelerationValue.Enabled = enabled;
            this.tbMinutes.Enabled = this.tbSeconds.Enabled = enabled;
            this.nupSpeed.Enabled = this.cbSpeedScaleUnit.Enabled = enabled;
            this.tcStep.Enabled = enabled;
            this.btSet.Text = (enabled ? this.m_ResourceManager.GetString("Apply") : this.m_ResourceManager.GetString("Abort"));
        }

        public void BringCountDownWindowToFront()
        {
            if (this.MyDisplayCountdown != null)
            {
                // TopMost keeps the countdown window above other windows once it is shown again.
                this.MyDisplayCountdown.TopMost = true;
                this.MyDisplayCountdown.Show();
            }
        }

        private void setGuiV2()
        {
            // Protocol V2 hides the exact acceleration, ramp time and time-per-unit inputs with
            // their labels, and disables the countdown, leaving the step slider and speed.
            nupAccelerationValue.Visible = false;
            nupTimeValue.Visible = false;
            nudTimeOneUnit.Visible = false;

            this.label4.Visible = this.label5.Visible = this.label6.Visible = this.label7.Visible = this.label8.Visible = this.label9.Visible = false;
            this.gbCountdown.Enabled = false;
        }

        private void setGuiV1()
        {
            // Protocol V1 gets the same reduced layout as V2.
            nupAccelerationValue.Visible = false;
            nupTimeValue.Visible = false;
            nudTimeOneUnit.Visible = false;

            this.label4.Visible = this.label5.Visible = this.label6.Visible = this.label7.Visible = this.label8.Visible = this.label9.Visible = false;
            this.gbCountdown.Enabled = false;
        }

        private void tcStep_ValueChanged(object sender, EventArgs e)
        {

            // The reference speed is MaxSpeed, or |MinSpeed| when MaxSpeed is 0. Acceleration is
            // reference / Levels[index], and time is Levels[index] / reference × speed in m/s.
            // Example: reference 6.55, index 2 and 3.6 km/h (1 m/s) give acceleration 0.1, time 10
            // and time-per-unit 2.78.
            if (this.UpdatingParameters) { return; }
            this.UpdatingParameters = true;
            nupAccelerationValue.SetValueToNearestAllowed((float)((this.MaxSpeed == 0) ? Math.Abs(MinSpeed) : this.MaxSpeed) / this.Levels[tcStep.Value]);
            nupTimeValue.SetValueToNearestAllowed((float)(Math.Abs(this.Levels[tcStep.Value] / ((this.MaxSpeed == 0) ? Math.Abs(MinSpeed) : MaxSpeed) * (this.nupSpeed.value / ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f)))));
            this.nudTimeOneUnit.min = 1 / this.nupAccelerationValue.max / 3.6;
            this.nudTimeOneUnit.max = 1 / this.nupAccelerationValue.min / 3.6;
            this.nudTimeOneUnit.value = 1 / this.nupAccelerationValue.value / 3.6;
            this.UpdatingParameters = false;
        }

        private void tbTime_TextChanged(object sender, EventArgs e)
        {
            if (this.UpdatingParameters) { return; }
            // Turns the typed ramp time back into a Levels-scale value: time / speed in m/s ×
            // reference. Example: 10 at 1 m/s with reference 6.55 gives 65.5, so index 2 and
            // acceleration 0.1. The flag is raised only after this read.
            float newTime = (float)(this.nupTimeValue.value / (Math.Abs(this.nupSpeed.value) / ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f)) * ((this.MaxSpeed == 0) ? Math.Abs(MinSpeed) : this.MaxSpeed));

            this.UpdatingParameters = true;
            tcStep.Value = findNearestLevel(newTime);
            nupAccelerationValue.SetValueToNearestAllowed((float)((this.MaxSpeed == 0) ? Math.Abs(this.MinSpeed) : this.MaxSpeed) / newTime);
            this.nudTimeOneUnit.min = 1 / this.nupAccelerationValue.max / 3.6;
            this.nudTimeOneUnit.max = 1 / this.nupAccelerationValue.min / 3.6;
            this.nudTimeOneUnit.value = 1 / this.nupAccelerationValue.value / 3.6;
            this.UpdatingParameters = false;
        }

        private int findNearestLevel(float time)
        {
            // Returns the last index whose entry is not below time, or 1 if the first entry is
            // already below it. Traces: 65.5 gives 2, 40 gives 2, 200 gives 1, and 1 gives 7. The
            // result is always between 1 and 7.
            int i = 1;
            for (; i < Levels.Length; i++)
            {
                if (Levels[i] < time)
                {
                    break;
                }
            }

            if (i > 1)
            {
                i--;
            }
            return i;
        }

        private void nupAccelerationValue_ValueChanged(object sender, EventArgs e)
        {
            // Ramp time = speed in m/s / acceleration, and the slider is then set from that time.
            // Example: 1 m/s at 0.1 gives 10, then 65.5, then index 2.
            if (this.UpdatingParameters) { return; }
            float newAcceleration = (float)this.nupAccelerationValue.value;
            UpdatingParameters = true;
            nupTimeValue.SetValueToNearestAllowed(Math.Abs((float)(this.nupSpeed.value / ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f) / (float)newAcceleration)));
            this.tcStep.Value = findNearestLevel((float)(this.nupTimeValue.value / (Math.Abs(this.nupSpeed.value) / ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f)) * ((this.MaxSpeed == 0) ? Math.Abs(MinSpeed) : this.MaxSpeed)));
            this.nudTimeOneUnit.min = 1 / this.nupAccelerationValue.max / 3.6;
            this.nudTimeOneUnit.max = 1 / this.nupAccelerationValue.min / 3.6;
            this.nudTimeOneUnit.value = 1 / this.nupAccelerationValue.value / 3.6;
            UpdatingParameters = false;
        }

        /// <summary>
        /// Parses the inputs, converts the speed to m/s and checks it against the range. It reports
        /// each failure in a message box, unlocks the inputs and returns false. Any exception also
        /// returns false.
        /// </summary>
        private bool checkFieldValues(string inMinutes, string inSeconds, string inSpeed, out int mins, out int secs, out float newSpeedValue, out float accelerationValue)
        {
            mins = 0;
            secs = 0;
            newSpeedValue = 0;
            accelerationValue = 0;
            try
            {
                //Check minutes param
                if (!int.TryParse(inMinutes, out mins))
                {
                    CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("InvalidNumber"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    this.SetDisplaysEnabled(true);
                    this.tbMinutes.Focus();
                    return false;
                }

                //check seconds param
                if (!int.TryParse(inSeconds, out secs))
                {
                    CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("InvalidNumber"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    this.tbSeconds.Focus();
                    this.SetDisplaysEnabled(true);
                    return false;
                }

                float speedRangeMin = 0;
                float speedRangeMax = 0;

                // The speed text is parsed with the UI culture's number format, so the decimal
                // separator follows the displayed language. Minutes and seconds use int.TryParse's
                // default culture.
                NumberFormatInfo provider = new CultureInfo(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag, false).NumberFormat;

                //Check speed param
                if (!float.TryParse(inSpeed, NumberStyles.Number, provider, out newSpeedValue))
                {
                    CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("InvalidNumber"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    this.nupSpeed.Focus();
                    this.SetDisplaysEnabled(true);
                    return false;
                }

                // The conversion is chosen by the unit text. Text that matches none of these, such
                // as m/s, is taken as already in m/s.
                if (this.cbSpeedScaleUnit.Text.Equals("km/h"))
                {
                    newSpeedValue = (float)(newSpeedValue / 3.6);
                }
                else if (this.cbSpeedScaleUnit.Text.Equals("mph"))
                {
                    newSpeedValue = (float)(newSpeedValue * 0.44704);
                }
                else if (this.cbSpeedScaleUnit.Text.Equals("m/min"))
                {
                    newSpeedValue = (float)(newSpeedValue / 60);
                }

                // TreadmillDirectControl and V2 services are checked against the range the device
                // reports, and a NaN minimum counts as 0. Other services only get a fixed upper
                // limit.
                if (MyDirectControlService is TreadmillDirectControl || (MyDirectControlService is Directcontrol_Service_Simulation_V1_V2 && ((Directcontrol_Service_Simulation_V1_V2)MyDirectControlService).ProtocolVersion.StartsWith("V2")))
                {
                    //device object
                    MyDirectControlService.GetDriveSpeedRange(ref speedRangeMin, ref speedRangeMax);
                    if (Math.Round(newSpeedValue, 2) > Math.Round(speedRangeMax, 2) || Math.Round(newSpeedValue, 2) < ((float.NaN.Equals(speedRangeMin) ? 0 : Math.Round(speedRangeMin, 2))))
                    {
                        CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("InvalidSpeedValue") + " " + (speedRangeMin.Equals(float.NaN) ? "0" : speedRangeMin.ToString("F2")) + " - " + speedRangeMax.ToString("F2") + " m/s",
                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        this.nupSpeed.Focus();
                        this.SetDisplaysEnabled(true);
                        return false;
                    }
                }
                else
                {
                    speedRangeMax = 7.5777783f;
                    if (Math.Round(newSpeedValue, 2) > Math.Round(speedRangeMax, 2))
                    {
                        CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("InvalidSpeedValue") + " 0 - " + speedRangeMax.ToString("F2") + " m/s.",
                           "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        this.nupSpeed.Focus();
                        this.SetDisplaysEnabled(true);
                        return false;
                    }
                }

                // A value equal to the maximum at two decimals is snapped to the exact maximum.
                // Example: 18 km/h / 3.6 may fall just off 5 m/s, and this passes exactly 5.
                if (Math.Round(newSpeedValue, 2) == Math.Round(speedRangeMax, 2))
                {
                    newSpeedValue = speedRangeMax;
                }

                //device object
                byte accelerationStepMin = 0;
                byte accelerationStepMax = 0;
                float accelerationRangeMin = 0;
                float accelerationRangeMax = 0;
                // Non-device services use fixed limits of 0 to 65535.
                if (MyDirectControlService is TreadmillDirectControl)
                {
                    //device object
                    MyDirectControlService.GetDriveAccelDecelRange(ref accelerationStepMin, ref accelerationStepMax, ref accelerationRangeMin, ref accelerationRangeMax);
                }
                else
                {
                    accelerationStepMin = 0;
                    accelerationStepMax = 0x05;
                    accelerationRangeMin = 0.00f;
                    accelerationRangeMax = 65535.00f;
                }

                accelerationValue = (float)this.nupAccelerationValue.value;
                if (accelerationValue < accelerationRangeMin || accelerationValue > accelerationRangeMax)
                {
                    // Yes writes the range maximum into the field and validation continues. No
                    // returns focus and fails.
                    if (System.Windows.Forms.DialogResult.Yes == MyMessageBox.Show(this.m_ResourceManager.GetString("InvalidAccelerationValue"), "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly))
                    {
                        this.nupAccelerationValue.value = accelerationRangeMax;
                    }
                    else
                    {
                        this.nupAccelerationValue.Focus();
                        this.SetDisplaysEnabled(true);
                        return false;
                    }
                }


                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        private void cbSpeedUnit_ValueChanged(object sender, EventArgs e)
        {
            // The current value goes back to m/s with the old unit's factor, then forward with the
            // new one. Example: 10 km/h gives 2.78 m/s, then 6.21 mph. The bounds are rescaled
            // before the value is written, so it fits the new range.
            float speedOldM_S = (float)(this.nupSpeed.value / ((oldSpeedUnit == 0) ? 3.6 : (oldSpeedUnit == 1) ? 1.0f : (oldSpeedUnit == 2) ? 2.2369363f : 60.0f));

            this.nupSpeed.min = (this.MinSpeed * ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f));
            this.nupSpeed.max = (this.MaxSpeed * ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f));

            this.nupSpeed.value = (speedOldM_S * ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f));

            // The combo index must follow the order km/h, m/s, mph, m/min, which the index-based
            // factors and checkFieldValues' text checks both assume.
            oldSpeedUnit = this.cbSpeedScaleUnit.SelectedIndex;
        }

        private void nupSpeed_ValueChanged(object sender, EventArgs e)
        {
            // Keeps the acceleration fixed and recomputes the ramp-time bounds and value for the
            // new speed. The flag stops nupTimeValue's handler from moving the slider. Example:
            // 7.2 km/h (2 m/s) at 0.1 gives 20.
            UpdatingParameters = true;

            this.nupTimeValue.min = (float)(Math.Abs(this.nupSpeed.value) / ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f) / this.nupAccelerationValue.max);
            this.nupTimeValue.max = (float)(Math.Abs(this.nupSpeed.value) / ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f) / this.nupAccelerationValue.min);

            if (this.nupTimeValue.min < 0)
            {
                this.nupTimeValue.max *= -1;
                this.nupTimeValue.min *= -1;
            }

            nupTimeValue.SetValueToNearestAllowed(Math.Abs((float)(this.nupSpeed.value / ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f) / this.nupAccelerationValue.value)));
            UpdatingParameters = false;
        }

        private void nudTimeOneUnit_ValueChanged(object sender, EventArgs e)
        {
            if (this.UpdatingParameters) { return; }
            // Inverse of the time-per-unit formula: a = 1/3.6/t. Example: 2.78 gives 0.1. The ramp
            // time and the slider then follow from that acceleration.
            float newAcceleration = (float)(1 / 3.6f / this.nudTimeOneUnit.value);
            this.UpdatingParameters = true;
            this.nupAccelerationValue.SetValueToNearestAllowed((float)newAcceleration);
            this.nupTimeValue.SetValueToNearestAllowed(Math.Abs((float)(this.nupSpeed.value / ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f) / (float)newAcceleration)));

            // Unlike the other handlers, this scales by MaxSpeed only, with no fallback to
            // |MinSpeed|.
            float time = (float)(this.nupTimeValue.value / (Math.Abs(this.nupSpeed.value) / ((this.cbSpeedScaleUnit.SelectedIndex == 0) ? 3.6 : (this.cbSpeedScaleUnit.SelectedIndex == 1) ? 1.0f : (this.cbSpeedScaleUnit.SelectedIndex == 2) ? 2.2369363f : 60.0f)) * this.MaxSpeed);
            this.tcStep.Value = findNearestLevel(time);
            this.UpdatingParameters = false;
        }
    }
}
