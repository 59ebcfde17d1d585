/*
 * A WinForms control that lets an operator enter a treadmill elevation in percent or degrees, plus
 * an optional countdown. It checks the value against the device's grade range, saves it to the
 * shared configuration and sends it to the direct-control service. setDevice must bind the device
 * services first, and it throws if no direct-control service is found. btSet_Click validates the
 * input through checkValues, saves the settings, then either calls set at once or starts a
 * one-second timer that drives a DisplayCountDown window. MyTimer_Tick and the skip handler share
 * CountDownCount and countDownSkiped under lockObjectTimer. When the count reaches zero, set sends
 * the grade and closes the host form; any other way of closing the countdown window restores the
 * host form without sending anything.
 */
namespace pelroRix
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Media;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;
    using log4net;
    using CodeGenerator;
    using CommonClasses;
    using pelroRix.Dialogs;
    using GeneralSources.ListView;
    using GeneralSources.Logging;
    using XDOP.schemas_galdevia_org.service;

    public class ElevationControl : UserControl, IGaldeviaControl
    {
        private delegate void MySetTimeDelegate(int a, int b);
        private delegate void MyVoidDelegate();
        private IContainer components;
        private System.Windows.Forms.Timer MyTimer = new System.Windows.Forms.Timer();
        private GroupBox gbSettings;
        private ComboBox cbElevationUnit;
        private ResourceManager m_ResourceManager;
        private SoundPlayer player;
        /// <summary>
        /// Seconds left in the running countdown. MyTimer_Tick decrements it, and the skip handler
        /// forces it to 1 so the next tick finishes the countdown.
        /// </summary>
        private int CountDownCount;
        /// <summary>
        /// Device elevation range in percent, defaulting to 0..100 until setDevice or checkValues
        /// reads the real range. The unit switch converts these bounds to degrees when needed.
        /// </summary>
        private double MyMaximumElevationValueInPercent = 100;
        private double MyMinimumElevationValueInPercent;
        /// <summary>
        /// Guards CountDownCount and countDownSkiped, which are shared by the timer tick and the
        /// skip handler.
        /// </summary>
        private object lockObjectTimer = new object();
        private ILog log;
        private GroupBox groupBox1;
        private GroupBox gbCountdown;
        private NumericUpDown tbMinutes;
        private Label label3;
        private NumericUpDown tbSeconds;
        private Label label2;
        public Button btSet;
        private MyOwnNumericUpAndDown nupElevationValue;
        /// <summary>
        /// Placement captured by afterDesignerInit. scale uses it as the reference for proportional
        /// resizing.
        /// </summary>
        private Point initalLocation = Point.Empty;
        private Size initialSize = Size.Empty;
        private Size initialParentSize = Size.Empty;
        private ISTerminalLCD6x4Panel MyUserInterfaceService;
        private ISTreadmillDirectControl MyDirectControlService;
        private ISTreadmillUserControl MyUserControlService;
        private ControlConfiguration MyConfiguration;
        private DisplayCountDown MyDisplayCountdown;
        /// <summary>
        /// Set when the user skips, so the final tick does not beep.
        /// </summary>
        private bool countDownSkiped;
        /// <summary>
        /// True from the start of a countdown until its window closes. The device event handlers
        /// only close the window while this is set.
        /// </summary>
        private bool countDownRunning;
        /// <summary>
        /// Remembers which unit the numeric field currently holds, so
        /// cbElevationUnit_SelectedIndexChanged converts only on a real switch between percent and
        /// degrees.
        /// </summary>
        private bool oldElevationValueWasPercent = true;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ElevationControl));
            this.btSet = new System.Windows.Forms.Button();
            this.gbSettings = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.nupElevationValue = new GeneralSources.ListView.MyOwnNumericUpAndDown();
            this.cbElevationUnit = new System.Windows.Forms.ComboBox();
            this.gbCountdown = new System.Windows.Forms.GroupBox();
            this.tbMinutes = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.tbSeconds = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.gbSettings.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.gbCountdown.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbMinutes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbSeconds)).BeginInit();
            this.SuspendLayout();
            // 
            // btSet
            // 
            resources.ApplyResources(this.btSet, "btSet");
            this.btSet.Name = "btSet";
            this.btSet.UseVisualStyleBackColor = true;
            this.btSet.Click += new System.EventHandler(this.btSet_Click);
            // 
            // gbSettings
            // 
            this.gbSettings.Controls.Add(this.groupBox1);
            this.gbSettings.Controls.Add(this.gbCountdown);
            this.gbSettings.Controls.Add(this.btSet);
            resources.ApplyResources(this.gbSettings, "gbSettings");
            this.gbSettings.Name = "gbSettings";
            this.gbSettings.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.nupElevationValue);
            this.groupBox1.Controls.Add(this.cbElevationUnit);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // nupElevationValue
            // 
            this.nupElevationValue.BackColor = Color.White;
            this.nupElevationValue.CorrectValueBackColor = Color.White;
            this.nupElevationValue.DecimalDigits = 1;
            resources.ApplyResources(this.nupElevationValue, "nupElevationValue");
            this.nupElevationValue.max = ((double)(100));
            this.nupElevationValue.min = ((double)(0));
            this.nupElevationValue.MyOwnEnabled = true;
            this.nupElevationValue.Name = "nupElevationValue";
            this.nupElevationValue.ReadOnly = false;
            this.nupElevationValue.Step = ((double)(1));
            this.nupElevationValue.value = 10D;
            // 
            // cbElevationUnit
            // 
            this.cbElevationUnit.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbElevationUnit.FormattingEnabled = true;
            this.cbElevationUnit.Items.AddRange(new object[] {
            resources.GetString("cbElevationUnit.Items"),
            resources.GetString("cbElevationUnit.Items1")});
            resources.ApplyResources(this.cbElevationUnit, "cbElevationUnit");
            this.cbElevationUnit.Name = "cbElevationUnit";
            this.cbElevationUnit.SelectedIndexChanged += new System.EventHandler(this.cbElevationUnit_SelectedIndexChanged);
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
            // ElevationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbSettings);
            this.Name = "ElevationControl";
            this.gbSettings.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.gbCountdown.ResumeLayout(false);
            this.gbCountdown.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbMinutes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbSeconds)).EndInit();
            this.ResumeLayout(false);

        }

        public ElevationControl()
        {
            // Builds the designer layout first. Runtime setup (logging, resources, beep sound,
            // saved settings) is skipped in the designer.
            this.InitializeComponent();
            if (!this.isDesignmode())
            {
                LoggerConfig.configLogger(CommonFunctions.LoggerPath);
                this.log = Logger.GetLogger(typeof(ElevationControl));
                // Selecting index 0 (percent) fires the unit handler. Because
                // oldElevationValueWasPercent starts true, no conversion happens here.
                this.cbElevationUnit.SelectedIndex = 0;
                this.m_ResourceManager = new ResourceManager("pelroRix.TextResource", Assembly.GetExecutingAssembly());
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                Stream manifestResourceStream = executingAssembly.GetManifestResourceStream("pelroRix.Beep.wav");
                this.player = new SoundPlayer(manifestResourceStream);
                // Loads the embedded Beep.wav once, so the countdown ticks can replay it without
                // reloading.
                this.player.Load();
                this.MyConfiguration = ControlConfiguration.getInstance();
                // No shown code assigns MyDirectControlService before this point, so this branch
                // sees null and loads the saved countdown. setDevice makes the same choice again
                // once the services are known.
                if ((this.MyDirectControlService != null) && !(this.MyDirectControlService is TreadmillDirectControl))
                {
                    this.tbMinutes.Value = new decimal(0);
                    this.tbSeconds.Value = new decimal(0);
                    this.gbCountdown.Enabled = false;
                }
                else
                {
                    // The saved countdown is held in seconds and split here. For example, 95
                    // becomes 1 minute and 35 seconds.
                    this.tbMinutes.Value = this.MyConfiguration.MyElevationSetting.countDown / 60;
                    this.tbSeconds.Value = this.MyConfiguration.MyElevationSetting.countDown % 60;
                }
                this.nupElevationValue.min = 0.0;
                this.nupElevationValue.max = 100.0;
                // The saved elevation is always in percent, because btSet_Click converts degrees
                // before storing.
                this.nupElevationValue.value = (double)this.MyConfiguration.MyElevationSetting.elevationValue;
                // If the saved unit text matches the degrees item, the selection change converts
                // the value. For example, a stored 10 % becomes atan(0.1) ≈ 5.7°.
                this.cbElevationUnit.SelectedItem = this.MyConfiguration.MyElevationSetting.elevationUnit;
            }
        }

        /// <summary>
        /// Returns true only while the control is hosted by the forms designer.
        /// </summary>
        private bool isDesignmode()
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs once per second on the UI thread. It updates the countdown display, beeps during
        /// the last seconds and applies the elevation when the count hits zero.
        /// </summary>
        private void MyTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                object obj2;
                Monitor.Enter(obj2 = this.lockObjectTimer);
                try
                {
                    this.CountDownCount--;
                    this.MyDisplayCountdown.Invoke(new MySetTimeDelegate(this.MyDisplayCountdown.setTime), new object[] { this.CountDownCount / 60, this.CountDownCount % 60 });
                    // Checked after the decrement, so the counts 5, 4, 3, 2, 1 and 0 each beep:
                    // six beeps in all, unless the countdown was skipped.
                    if ((this.CountDownCount <= 5) && !this.countDownSkiped)
                    {
                        Configuration configuration = Configuration.getInstance();
                        if ((configuration != null) && configuration.PlayBuzzerSound)
                        {
                            this.player.Play();
                        }
                        if (this.MyUserInterfaceService != null)
                        {
                            this.MyUserInterfaceService.Beep(20);
                        }
                    }
                    // At zero the timer stops and the countdown window closes, which runs its
                    // FormClosing cleanup. set(true) then sends the grade, and the true argument
                    // suppresses set's confirmation beep.
                    if (this.CountDownCount == 0)
                    {
                        this.MyTimer.Stop();
                        base.Show();
                        this.MyDisplayCountdown.Invoke(new MyVoidDelegate(this.MyDisplayCountdown.Close));
                        this.MyDisplayCountdown = null;
                        this.btSet.Enabled = true;
                        this.set(true);
                    }
                }
                finally
                {
                    Monitor.Exit(obj2);
                }
            }
            catch (Exception exception)
            {
                // Any failure during a tick is logged and reported. The timer keeps running unless
                // the zero branch already stopped it.
                this.log.Error("Error elevation count down", exception);
                MyMessageBox.Show(this.m_ResourceManager.GetString("ErrorSetElevation"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Device callback. A control status of 0 during a countdown closes the window through the
        /// UI thread, which cancels the pending elevation without sending it.
        /// </summary>
        private void MyUserControlService_ControlStatusChanged(byte newValue)
        {
            if ((newValue == 0) && this.countDownRunning)
            {
                base.Invoke(new VoidDelegate(this.MyDisplayCountdown.Close), null);
                this.countDownRunning = false;
            }
        }

        /// <summary>
        /// Closes the running countdown when the lowest bit of the first key-state byte is set. As
        /// with a status change, this cancels rather than applies the elevation.
        /// </summary>
        private void MyUserInterfaceService_KeyStateChanged(byte[] newValue)
        {
            if (((newValue[0] & 1) == 1) && this.countDownRunning)
            {
                base.Invoke(new VoidDelegate(this.MyDisplayCountdown.Close), null);
                this.countDownRunning = false;
            }
        }

        /// <summary>
        /// Must be called after the control has a parent, because Parent is dereferenced. It
        /// records the reference sizes that scale divides by.
        /// </summary>
        public void afterDesignerInit()
        {
            this.initialSize = base.Size;
            this.initialParentSize = base.Parent.Size;
            this.initalLocation = base.Location;
        }

        /// <summary>
        /// Degrees to percent grade, tan(angle)·100. For example, 45° gives 100 %.
        /// </summary>
        private double ConvertGradeToPercent(double doubleValue)
        {
            return (Math.Tan((doubleValue * Math.PI) / 180.0) * 100.0);
        }

        /// <summary>
        /// Percent grade to degrees, atan(p/100). For example, 100 % gives 45°.
        /// </summary>
        private double ConvertPercentToGrade(double doubleValue)
        {
            return ((Math.Atan(doubleValue / 100.0) * 180.0) / Math.PI);
        }

        /// <summary>
        /// Validates the form and returns, through out parameters, the elevation in percent and the
        /// countdown parts. Each failure shows a message, re-enables btSet, focuses the offending
        /// field and returns false.
        /// </summary>
        private bool checkValues(out double value, out int mins, out int secs)
        {
            value = 0.0;
            mins = 0;
            secs = 0;
            try
            {
                if (!this.nupElevationValue.CorrectValue)
                {
                    MyMessageBox.Show(this.m_ResourceManager.GetString("InvalidElevationValue") + " " + this.nupElevationValue.min.ToString("F2") + " - " + this.nupElevationValue.max.ToString("F2") + ((this.cbElevationUnit.SelectedIndex == 0) ? " %" : " °"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    this.btSet.Enabled = true;
                    this.nupElevationValue.Focus();
                    return false;
                }
                // Minutes and seconds are parsed from the controls' text rather than read from
                // Value, so text typed but not yet committed is checked too.
                if (!int.TryParse(this.tbMinutes.Text, out mins))
                {
                    MyMessageBox.Show(this.m_ResourceManager.GetString("InvalidNumber"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    this.btSet.Enabled = true;
                    this.tbMinutes.Focus();
                    return false;
                }
                if (!int.TryParse(this.tbSeconds.Text, out secs))
                {
                    MyMessageBox.Show(this.m_ResourceManager.GetString("InvalidNumber"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    this.tbMinutes.Focus();
                    this.btSet.Enabled = true;
                    return false;
                }
                CultureInfo provider = new CultureInfo(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag, false);
                NumberFormatInfo numberFormat = provider.NumberFormat;
                // Index 1 is degrees, converted to percent for the range check. For example, 5°
                // gives tan(0.0873)·100 ≈ 8.75 %.
                if (this.cbElevationUnit.SelectedIndex == 1)
                {
                    value = Math.Tan((this.nupElevationValue.value * Math.PI) / 180.0) * 100.0;
                }
                else
                {
                    value = this.nupElevationValue.value;
                }
                // For a TreadmillDirectControl, the live range is read from the device and cached
                // in the percent bounds that the unit switch later uses.
                if (this.MyDirectControlService is TreadmillDirectControl)
                {
                    float minElevatorGrade = 0f;
                    float maxElevatorGrade = 0f;
                    TreadmillDirectControl myDirectControlService = this.MyDirectControlService as TreadmillDirectControl;
                    myDirectControlService.GetElevatorGradeRange(ref minElevatorGrade, ref maxElevatorGrade);
                    this.MyMinimumElevationValueInPercent = minElevatorGrade;
                    this.MyMaximumElevationValueInPercent = maxElevatorGrade;
                    if ((value < minElevatorGrade) || (value > maxElevatorGrade))
                    {
                        MyMessageBox.Show(this.m_ResourceManager.GetString("InvalidElevationValue") + " " + minElevatorGrade.ToString("F2") + " - " + maxElevatorGrade.ToString("F2") + " %, " + this.m_ResourceManager.GetString("CurrentValueWas") + " " + value.ToString() + " %", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        this.nupElevationValue.Focus();
                        this.btSet.Enabled = true;
                        return false;
                    }
                }
                else
                {
                    // Any other direct-control service is checked against a fixed 0–99 % range.
                    float minElevation = 0f;
                    float maxElevation = 99f;
                    if ((value < minElevation) || (value > maxElevation))
                    {
                        MyMessageBox.Show(this.m_ResourceManager.GetString("InvalidElevationValue") + " " + minElevation.ToString("F2") + " - " + maxElevation.ToString("F2") + " %, " + this.m_ResourceManager.GetString("CurrentValueWas") + " " + value.ToString() + " %", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        this.nupElevationValue.Focus();
                        this.btSet.Enabled = true;
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Repositions and resizes this control in proportion to the sender's new size. For
        /// example, initial X 50 in a 500-wide parent becomes X 80 in an 800-wide parent, and the
        /// width is 100/500·800 + 1 = 161. The +1 is added before truncation to int.
        /// </summary>
        public void scale(object sender, EventArgs e)
        {
            int x = (int)((((float)this.initalLocation.X) / ((float)this.initialParentSize.Width)) * ((Control)sender).Width);
            int y = (int)((((float)this.initalLocation.Y) / ((float)this.initialParentSize.Height)) * ((Control)sender).Height);
            int width = (int)((((float)this.initialSize.Width) / ((float)this.initialParentSize.Width)) * ((Control)sender).Width + 1);
            int height = (int)((((float)this.initialSize.Height) / ((float)this.initialParentSize.Height)) * ((Control)sender).Height + 1);
            base.Location = new Point(x, y);
            base.Size = new Size(width, height);
            base.Invalidate();
        }

        /// <summary>
        /// Sends the elevation to the device and closes the host form. It first clears the
        /// next-step display and re-validates. It relies on setDevice having bound
        /// MyDirectControlService, and does nothing further if validation fails.
        /// </summary>
        private void set(bool countDownBefore)
        {
            double value;
            if (this.MyUserControlService != null)
            {
                this.MyUserControlService.ShowNextStep(0, 0f, 0f, 0);
            }
            int num;
            int num2;
            if (this.checkValues(out value, out num, out num2))
            {
                this.countDownSkiped = false;
                this.MyDirectControlService.SetElevatorGrade((float)value );
                
                // The short confirmation beep plays only for an immediate set, since a countdown
                // has already beeped.
                if ((this.MyUserInterfaceService != null) && !countDownBefore)
                {
                    this.MyUserInterfaceService.Beep(10);
                }
                Form form = base.FindForm();
                // Closes the host form through Invoke so the close runs on the form's own thread.
                form.Invoke(new MyVoidDelegate(form.Close));
            }
        }

        /// <summary>
        /// Runs however the countdown window closes: by timer, abort, skip, key or status change.
        /// It stops the timer, stores the window placement for the next countdown, restores the
        /// host form and resets the countdown state.
        /// </summary>
        private void MyDisplayCountdown_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.MyTimer.Stop();
            ControlConfiguration.getInstance().StopCountDownDefaultLocationAndSize = new DefaultLocationAndSize(this.MyDisplayCountdown.Location, this.MyDisplayCountdown.Size, this.MyDisplayCountdown.WindowState == FormWindowState.Maximized);
            // Failures while clearing the display or re-showing the form are ignored, so the
            // remaining cleanup still runs.
            try
            {
                if (this.MyUserControlService != null)
                {
                    this.MyUserControlService.ShowNextStep(0, 0f, 0f, 0);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                if (base.FindForm() != null)
                {
                    base.FindForm().Show();
                }
            }
            catch (Exception)
            {
            }
            this.btSet.Enabled = true;
            this.MyDisplayCountdown = null;
            this.countDownRunning = false;
        }

        /// <summary>
        /// Handles both starting a countdown or immediate set, and aborting when the button text
        /// equals the localized Abort string.
        /// </summary>
        private void btSet_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.btSet.Text.Equals(this.m_ResourceManager.GetString("Abort")))
                {
                    this.MyTimer.Stop();
                    this.MyDisplayCountdown.Close();
                    this.MyDisplayCountdown = null;
                    this.btSet.Enabled = true;
                }
                else
                {
                    // Disabled while processing to block a second click. Every failure path below
                    // turns it back on.
                    this.btSet.Enabled = false;
                    int mins;
                    int secs;
                    double myValue;
                    if (this.checkValues(out myValue, out mins, out secs))
                    {
                        // The countdown is saved only when no direct-control service is bound or
                        // it is a TreadmillDirectControl, matching the cases where the countdown
                        // box is enabled.
                        if ((this.MyDirectControlService == null) || (this.MyDirectControlService is TreadmillDirectControl))
                        {
                            // Stored as total seconds. For example, 2 min 15 s is saved as 135.
                            this.MyConfiguration.MyElevationSetting.countDown = ((int)this.tbMinutes.Value) * 60;
                            this.MyConfiguration.MyElevationSetting.countDown += (int)this.tbSeconds.Value;
                        }
                        // The elevation is always saved in percent, converting from degrees when
                        // index 1 is selected.
                        this.MyConfiguration.MyElevationSetting.elevationValue = (float)((this.cbElevationUnit.SelectedIndex == 0) ? (float)this.nupElevationValue.value : (Math.Tan((this.nupElevationValue.value * Math.PI) / 180.0) * 100.0));
                        this.MyConfiguration.MyElevationSetting.elevationUnit = this.cbElevationUnit.Text;
                        this.MyConfiguration.save();
                        // A zero countdown applies the elevation right away.
                        if ((mins == 0) && (secs == 0))
                        {
                            this.set(false);
                        }
                        else
                        {
                            this.countDownRunning = true;
                            // Each countdown gets a fresh timer with a 1000 ms interval, handled
                            // by MyTimer_Tick.
                            this.MyTimer = new System.Windows.Forms.Timer();
                            this.MyTimer.Interval = 0x3e8;
                            this.CountDownCount = (mins * 60) + secs;
                            this.MyTimer.Tick += new EventHandler(this.MyTimer_Tick);
                            this.MyDisplayCountdown = new DisplayCountDown(this.MyUserInterfaceService);
                            this.MyDisplayCountdown.setSkipVisible(true);
                            this.MyDisplayCountdown.setTime(mins, secs);
                            this.MyDisplayCountdown.Abort += new EventHandler(this.MyDisplayCountdown_Abort);
                            this.MyDisplayCountdown.setTitle("New elevation count down");
                            ControlConfiguration inst = ControlConfiguration.getInstance();
                            // Reuses the placement saved by the last countdown's FormClosing.
                            // Without a saved placement, the window is centred.
                            if (inst.StopCountDownDefaultLocationAndSize == null)
                            {
                                this.MyDisplayCountdown.StartPosition = FormStartPosition.CenterScreen;
                            }
                            else
                            {
                                this.MyDisplayCountdown.StartPosition = FormStartPosition.Manual;
                                this.MyDisplayCountdown.Location = inst.StopCountDownDefaultLocationAndSize.Location;
                                this.MyDisplayCountdown.Size = inst.StopCountDownDefaultLocationAndSize.Size;
                                if (inst.StopCountDownDefaultLocationAndSize.WasMaximized)
                                {
                                    this.MyDisplayCountdown.WindowState = FormWindowState.Maximized;
                                }
                            }
                            // myValue is in percent, so when degrees is selected it is converted
                            // back for display.
                            this.MyDisplayCountdown.setDisplayText(this.m_ResourceManager.GetString("NextParameter") + " " + ((this.cbElevationUnit.SelectedIndex == 0) ? myValue.ToString("0.0") : this.ConvertPercentToGrade(myValue).ToString("0.0")) + " " + this.cbElevationUnit.Text);
                            this.MyTimer.Start();
                            // The host form stays hidden until FormClosing shows it again or set
                            // closes it.
                            base.FindForm().Hide();
                            this.MyDisplayCountdown.Show();
                            if (this.MyUserControlService != null)
                            {
                                // Tells the user-control service about the pending elevation,
                                // passing the percent value.
                                this.MyUserControlService.ShowNextStep(2, 0f, (float)myValue, 0);
                            }
                            // Closing and skip handlers are attached after Show. The Abort handler
                            // was attached earlier.
                            this.MyDisplayCountdown.FormClosing += new FormClosingEventHandler(this.MyDisplayCountdown_FormClosing);
                            this.MyDisplayCountdown.SkipCountDown += new EventHandler(this.MyDisplayCountdown_SkipCountDown);
                        }
                    }
                    else
                    {
                        this.btSet.Enabled = true;
                    }
                }
            }
            catch (Exception exception)
            {
                this.log.Error("Error Invoke DirectControl.SetElevatorGrade: " + exception.Message + ", " + exception.StackTrace);
                MyMessageBox.Show(this.m_ResourceManager.GetString("ErrorSetElevation"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                this.btSet.Enabled = true;
            }
        }

        /// <summary>
        /// Closes the countdown window on its own thread if needed. FormClosing then does the
        /// cleanup.
        /// </summary>
        private void MyDisplayCountdown_Abort(object sender, EventArgs e)
        {
            if (this.MyDisplayCountdown != null)
            {
                try
                {
                    if (this.MyDisplayCountdown.InvokeRequired)
                    {
                        this.MyDisplayCountdown.BeginInvoke(new VoidDelegate(this.MyDisplayCountdown.Close));
                    }
                    else
                    {
                        this.MyDisplayCountdown.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Makes the next tick the last one: forcing the count to 1 lets the following tick reach 0
        /// and apply the elevation. Taking the lock keeps this from racing a tick in progress.
        /// </summary>
        private void MyDisplayCountdown_SkipCountDown(object sender, EventArgs e)
        {
            object obj2;
            Monitor.Enter(obj2 = this.lockObjectTimer);
            try
            {
                if (this.CountDownCount != 0)
                {
                    this.CountDownCount = 1;
                }
                this.countDownSkiped = true;
            }
            finally
            {
                Monitor.Exit(obj2);
            }
        }

        /// <summary>
        /// Converts the numeric field's value and bounds only when the unit actually changes. For
        /// example, a 0–15 % range becomes 0–8.53°, and 8.53° converts back to 15 %.
        /// </summary>
        private void cbElevationUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.cbElevationUnit.SelectedIndex == 0)
            {
                if (!this.oldElevationValueWasPercent)
                {
                    double elevationGradeValue = this.nupElevationValue.value;
                    this.nupElevationValue.min = this.MyMinimumElevationValueInPercent;
                    this.nupElevationValue.max = this.MyMaximumElevationValueInPercent;
                    this.nupElevationValue.value = Math.Tan((elevationGradeValue * Math.PI) / 180.0) * 100;
                }
                this.oldElevationValueWasPercent = true;
            }
            else if (this.cbElevationUnit.SelectedIndex == 1)
            {
                if (this.oldElevationValueWasPercent)
                {
                    double elevationPercentValue = this.nupElevationValue.value;
                    this.nupElevationValue.min = Math.Atan(this.MyMinimumElevationValueInPercent / 100.0) * 180.0 / Math.PI;
                    this.nupElevationValue.max = Math.Atan(this.MyMaximumElevationValueInPercent / 100.0) * 180.0 / Math.PI;
                    this.nupElevationValue.value = Math.Atan(elevationPercentValue / 100.0) * 180.0 / Math.PI;
                }
                this.oldElevationValueWasPercent = false;
            }
        }

        /// <summary>
        /// Binds the device's direct-control, user-control and panel services by their service
        /// type, and subscribes to the events that can cancel a countdown. It must be called before
        /// any set, and it throws if the device has no direct-control service.
        /// </summary>
        public void setDevice(IDeviceObject device)
        {
            ICollection<IServiceObject> services = device.Services;
            foreach (IServiceObject obj2 in services)
            {
                if (obj2.ServiceType.Equals(TreadmillDirectControl.CodeGeneratorServiceType))
                {
                    this.MyDirectControlService = (ISTreadmillDirectControl)obj2;
                }
                else if (obj2.ServiceType.Equals(TreadmillUserControl.CodeGeneratorServiceType))
                {
                    this.MyUserControlService = (ISTreadmillUserControl)obj2;
                }
                    else if (obj2.ServiceType.Equals(TerminalLCD6x4Panel.CodeGeneratorServiceType))
                {
                    this.MyUserInterfaceService = (ISTerminalLCD6x4Panel)obj2;
                }
            }
            if (this.MyUserControlService != null)
            {
                this.MyUserControlService.ControlStatusChanged += new OnChangeTreadmillUserControlControlStatus(this.MyUserControlService_ControlStatusChanged);
            }
            // The check comes after the user-control subscription, so that handler is already
            // attached when this throws.
            if (this.MyDirectControlService == null)
            {
                throw new Exception("Specified device hasn't serviceType (" + TreadmillDirectControl.CodeGeneratorServiceType + ")");
            }
            if (this.MyUserInterfaceService != null)
            {
                this.MyUserInterfaceService.KeyStateChanged += new OnChangeTerminalLCD6x4PanelKeyState(this.MyUserInterfaceService_KeyStateChanged);
            }
            
            
            
            {

                // Sets the numeric field bounds and the cached percent range together: the
                // device's reported range for a TreadmillDirectControl, otherwise a fixed 0–99 %.
                if (this.MyDirectControlService is TreadmillDirectControl)
                {
                    float minElevatorGrade = 0f;
                    float maxElevatorGrade = 0f;
                    TreadmillDirectControl myDirectControlService = (TreadmillDirectControl)this.MyDirectControlService;
                    myDirectControlService.GetElevatorGradeRange(ref minElevatorGrade, ref maxElevatorGrade);
                    this.nupElevationValue.min = this.MyMinimumElevationValueInPercent = minElevatorGrade;
                    this.nupElevationValue.max = this.MyMaximumElevationValueInPercent = maxElevatorGrade;
                }
                else
                {
                    float minElevation = 0f;
                    float maxElevation = 99f;
                    this.nupElevationValue.min = this.MyMinimumElevationValueInPercent = minElevation;
                    this.nupElevationValue.max = this.MyMaximumElevationValueInPercent = maxElevation;
                }
                // Countdowns are disabled for direct-control services other than
                // TreadmillDirectControl. Otherwise the saved countdown is loaded again now that
                // the service type is known.
                if ((this.MyDirectControlService != null) && !(this.MyDirectControlService is TreadmillDirectControl))
                {


                    this.tbMinutes.Value = new decimal(0);
                    this.tbSeconds.Value = new decimal(0);
                    this.gbCountdown.Enabled = false;
                }
                else if (this.MyConfiguration != null)
                {
                    this.tbMinutes.Value = this.MyConfiguration.MyElevationSetting.countDown / 60;
                    this.tbSeconds.Value = this.MyConfiguration.MyElevationSetting.countDown % 60;
                }
            }




            
        }
    }
}
