/*
 * Shows a form where the user picks a test the connected device allows and enters its arguments,
 * then starts that test through the service interfaces. setService must run first: it stores the
 * five services, starts a worker thread that fills the test list through Invoke, sets the unit
 * combos and speed limits, and loads the user's profile into the UKK fields. Each list entry's
 * two-digit prefix drives both cbTestName_SelectedIndexChanged, which shows one argument panel,
 * and btStart_Click. btStart_Click checks the lock mask and the device list again, converts the
 * displayed speeds back by the unit factor, calls the matching start method and closes the form.
 */
namespace pelroRix.Leds
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Resources;

    using GeneralSources.ListView;
    using CommonClasses;

    using XDOP.schemas_galdevia_org.service;

    /// <summary>
    /// form to get the arguments of this test
    /// </summary>
    internal class StartTest : Form
    {
        /// <summary>
        /// Has the same parameters as setService.
        /// </summary>
        internal delegate void SetServiceDelegate(ISTreadmillUserControl service, ISTreadmillDirectControl serviceDirectContol, ISTreadmillOptions serviceOptions, ISTerminalLCD6x4Panel serviceTerminal, ISTreadmillGeneralConfig serviceGeneralConfig);
        /// <summary>
        /// Used with Invoke to run UI updates from the worker thread.
        /// </summary>
        private delegate void StringDelegate(string text);
        /// <summary>
        /// Marshals the parameterless UI updates clearTests, selectfirstTest and SetInitDone onto
        /// the UI thread.
        /// </summary>
        private delegate void VoidDelegate();

        /// <summary>
        /// The five service references are null until setService stores them. GetAllowedTests,
        /// SetInputLimits and btStart_Click all call through them, so setService must come before
        /// any of these.
        /// </summary>
        private ISTreadmillUserControl MyServiceUsercontrol;
        private ISTreadmillDirectControl MyServiceDirectControl;
        private ISTreadmillOptions MyServiceOptions;
        private ISTerminalLCD6x4Panel MyServiceTerminal;
        private ISTreadmillGeneralConfig MyServiceGeneralConfig;

        /// <summary>
        /// Set in the constructor and read only for the message box texts in btStart_Click.
        /// </summary>
        private System.Resources.ResourceManager m_ResourceManager;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btStart;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Holds entries formatted as two-digit mode, " - ", name. No DropDownStyle is set, so the
        /// combo keeps the editable default, and btStart_Click works from Text rather than from the
        /// selected item.
        /// </summary>
        private System.Windows.Forms.ComboBox cbTestName;
        /// <summary>
        /// The four argument panels sit in groupBox2, and cbTestName_SelectedIndexChanged shows at
        /// most one of them at a time.
        /// </summary>
        private System.Windows.Forms.Panel pConconiArgs;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel pRampArgs;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel pStepper;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Panel pUKKArgs;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
        /// <summary>
        /// Each speed input has a unit combo beside it. The combo's index picks the factor 3.6 for
        /// index 0, 1 for index 1 and 2.2369363 otherwise, both in SetInputLimits and when
        /// btStart_Click sends the value.
        /// </summary>
        private System.Windows.Forms.ComboBox cbConconiSpeedIncrementUnit;
        private MyOwnNumericUpAndDown nupConconiSpeedIncrement;
        private System.Windows.Forms.ComboBox cbConconiStartSpeedUnit;
        private MyOwnNumericUpAndDown NupConconiStartSpeed;
        /// <summary>
        /// Allows 0 to 9999, default 200, and is cast to UInt16 when the Conconi test starts, so
        /// the whole range fits.
        /// </summary>
        private System.Windows.Forms.NumericUpDown tbConconiMeter;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.ComboBox cbRampEndSpeedUnit;
        private MyOwnNumericUpAndDown nupRampEndSpeed;
        private System.Windows.Forms.NumericUpDown nupRampMinutes;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.NumericUpDown nupRampSeconds;
        private System.Windows.Forms.Label label21;
        private MyOwnNumericUpAndDown nupStepperAcceleraion;
        private System.Windows.Forms.ComboBox cbStepperSpeedIncrementUnit;
        private MyOwnNumericUpAndDown nupStepperSpeedIncrement;
        private System.Windows.Forms.ComboBox cbStepperStartSpeedUnit;
        private MyOwnNumericUpAndDown nupStepperStartSpeed;
        private System.Windows.Forms.NumericUpDown nupStepperIntervalMinutes;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.NumericUpDown nupStepperIntervalSeconds;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.NumericUpDown nupStepperPauseMinutes;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.NumericUpDown nupStepperPauseSeconds;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.ComboBox cbUKKSex;
        private MyOwnNumericUpAndDown nupUKKSize;
        private MyOwnNumericUpAndDown nupUKKWeight;
        private MyOwnNumericUpAndDown nupUKKAge;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Hidden by SetInitDone once the worker thread has filled the test list.
        /// </summary>
        private System.Windows.Forms.Label lbPleaseWait;

        /// <summary>
        /// The list fill runs alongside the rest of this method and ends in SetInitDone. Any
        /// exception from the service calls here reaches the caller.
        /// </summary>
        public void setService(ISTreadmillUserControl service, ISTreadmillDirectControl serviceDirectContol, ISTreadmillOptions serviceOptions, ISTerminalLCD6x4Panel serviceTerminal, ISTreadmillGeneralConfig serviceGeneralConfig)
        {
            // The cursor is set only while the handle exists and the form is not disposed.
            if (this.IsHandleCreated && !(this.IsDisposed)) this.Cursor = Cursors.WaitCursor;
            try
            {
                this.MyServiceGeneralConfig = serviceGeneralConfig;
                this.MyServiceTerminal = serviceTerminal;
                this.MyServiceUsercontrol = service;
                this.MyServiceDirectControl = serviceDirectContol;
                this.MyServiceOptions = serviceOptions;
                // The test list is fetched on a worker thread. GetAllowedTests passes each change
                // to the combo through Invoke, so the handle is made before it starts.
                if (!this.IsHandleCreated) this.CreateHandle();
                // setService goes on without waiting for this thread. Its Invoke calls can only
                // run once the UI thread handles messages again.
                System.Threading.Thread ListThread = new System.Threading.Thread(new System.Threading.ThreadStart(GetAllowedTests));
                ListThread.Start();

                // init values
                this.cbConconiStartSpeedUnit.SelectedIndex = this.cbConconiSpeedIncrementUnit.SelectedIndex = this.cbRampEndSpeedUnit.SelectedIndex = this.cbStepperSpeedIncrementUnit.SelectedIndex = this.cbStepperStartSpeedUnit.SelectedIndex = 0;
                this.cbUKKSex.SelectedIndex = 0;
                // Limits are computed once here for index 0, and after that only through
                // Unit_SelectedIndexChanged.
                SetInputLimits();
                this.cbConconiStartSpeedUnit.SelectedIndexChanged += new EventHandler(Unit_SelectedIndexChanged);
                this.cbConconiSpeedIncrementUnit.SelectedIndexChanged += new EventHandler(Unit_SelectedIndexChanged);
                this.cbRampEndSpeedUnit.SelectedIndexChanged += new EventHandler(Unit_SelectedIndexChanged);
                this.cbStepperSpeedIncrementUnit.SelectedIndexChanged += new EventHandler(Unit_SelectedIndexChanged);
                this.cbStepperStartSpeedUnit.SelectedIndexChanged += new EventHandler(Unit_SelectedIndexChanged);

                // now get the profile of the user
                char sex = ' ';
                // The zero and blank start values are passed by ref and overwritten by
                // GetPersonData. If it throws, the catch below runs and the UKK fields keep their
                // designer defaults.
                byte Age = 0;
                byte Weight = 0;
                byte Size = 0;
                // GetPersonData fills the ref values. Any sex other than 'M' or 'm', including the
                // initial blank, selects the second entry.
                this.MyServiceUsercontrol.GetPersonData(ref sex, ref Age, ref Weight, ref Size);
                this.nupUKKAge.value = Age;
                this.nupUKKSize.value = Size;
                this.nupUKKWeight.value = Weight;
                if (sex == 'M' || sex == 'm') cbUKKSex.SelectedIndex = 0;
                else cbUKKSex.SelectedIndex = 1;
            }
            catch (Exception ex)
            {
                // The wait cursor is reset before rethrowing, so a failing service call doesn't
                // leave it showing.
                this.Cursor = Cursors.Default;
                // Services stored before the failure stay stored, and the list thread keeps
                // running if it was already started.
                throw ex;
            }
            // Reached only when every step above succeeded.
            this.Cursor = System.Windows.Forms.Cursors.Default;
        }
        #region set limits

        /// <summary>
        /// Any unit change recomputes all speed limits, since each limit depends on its combo's
        /// current unit.
        /// </summary>
        private void Unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetInputLimits();
        }

        #endregion

        /// <summary>
        /// put this form to front of user desktop
        /// </summary>
        public void BringMeToFront()
        {
            // Turning TopMost on and then back to its old value raises the window without leaving
            // it topmost.
            bool enabled = TopMost;
            TopMost = true;
            TopMost = enabled;
            return;
        }

        /// <summary>
        /// get the tests which are stored on the MCU program memory
        /// </summary>
        private void GetAllowedTests()
        {
            // Runs on the worker thread started in setService. Only permitted tests are listed,
            // and an entry whose read throws is left out without notice.
            byte Listlength = 0;
            // A failing size call counts as an empty list: the combo is only cleared, no entry is
            // selected, and SetInitDone still enables the form.
            try { this.MyServiceUsercontrol.GetTestListSize(ref Listlength); }
            catch (Exception) { Listlength = 0; }
            // The counter is a byte like Listlength, so at most 255 entries are read.
            byte i = 0;
            byte permission = 0;
            byte usercontrolmode = 0;
            string profileName = "";
            bool permitted = false;
            {
                // The combo is cleared first, so a repeated fill doesn't leave old entries next to
                // new ones.
                if (this.InvokeRequired)
                {
                    VoidDelegate mydel = new VoidDelegate(clearTests);
                    this.Invoke(mydel);
                }
                else this.cbTestName.Items.Clear();
                for (; i < Listlength; i++)
                {
                    try
                    {
                        // The ref variables are reused for every index. Because the whole body is
                        // in the try, a throwing read skips only that index.
                        this.MyServiceUsercontrol.GetTestListEntry(i, ref profileName, ref usercontrolmode, ref permission, ref permitted);
                        if (permitted)
                        {
                            if (this.InvokeRequired && !(this.IsDisposed))
                            {
                                StringDelegate mydel = new StringDelegate(addTest);
                                // Each entry is the mode as two digits, then " - ", then the name.
                                // For example, mode 3 named "Conconi" gives "03 - Conconi".
                                // btStart_Click parses the number before the dash. Both handlers
                                // also choose the argument panel and the start call from the first
                                // two characters, so this format must stay in step with them.
                                this.Invoke(mydel, usercontrolmode.ToString("00") + " - " + profileName);
                            }
                            else this.cbTestName.Items.Add(usercontrolmode.ToString("00") + " - " + profileName);
                        }
                    }
                    catch (Exception) { /* don't care */ }
                }
                // Selecting index 0 raises SelectedIndexChanged on the UI thread, which shows the
                // first test's argument panel.
                try
                {
                    if (this.InvokeRequired && !(this.IsDisposed))
                    {
                        VoidDelegate mydel = new VoidDelegate(selectfirstTest);
                        this.Invoke(mydel);
                    }
                    else if (cbTestName.Items.Count > 0) cbTestName.SelectedIndex = 0;
                }
                catch (Exception) { /* don't care */ }
                // SetInitDone runs last, so Start becomes usable only after the list and its first
                // selection are in place.
                if (this.InvokeRequired && !(this.IsDisposed))
                {
                    VoidDelegate mydel = new VoidDelegate(SetInitDone);
                    this.Invoke(mydel);
                }
                else SetInitDone();
            }
        }

        /// <summary>
        /// Runs once the list is filled. From this point Start and the test list can be used.
        /// </summary>
        private void SetInitDone()
        {
            this.lbPleaseWait.Visible = false;
            this.btStart.Enabled = true;
            this.cbTestName.Enabled = true;
            // Focus goes to the list, so the user can pick a test with the keyboard right away.
            this.cbTestName.Focus();
        }

        /// <summary>
        /// Runs on the UI thread through Invoke from GetAllowedTests, once for each permitted
        /// entry.
        /// </summary>
        private void addTest(string profileText)
        {
            this.cbTestName.Items.Add(profileText);
        }

        private void clearTests()
        {
            this.cbTestName.Items.Clear();
        }

        private void selectfirstTest()
        {
            // With an empty list nothing is selected, so SelectedIndexChanged doesn't fire and no
            // argument panel appears.
            if (this.cbTestName.Items.Count > 0) this.cbTestName.SelectedIndex = 0;
        }

        /// <summary>
        /// Reads the drive's speed range and scales both ends by each combo's factor. For example,
        /// vmin 0.5 and vmax 6 at index 0 give limits 1.8 to 21.6, and at index 1 give 0.5 to 6.
        /// Only min and max are assigned here; the shown code doesn't rescale a value already
        /// entered.
        /// </summary>
        private void SetInputLimits()
        {
            // get limits
            Byte pmin = 0, pmax = 0;
            float Amin = 0, Amax = 0, vmin = 0, vmax = 0;
            // GET DECELL RANGE
            this.MyServiceDirectControl.GetDriveAccelDecelRange(ref pmin, ref pmax, ref Amin, ref Amax);
            // GET SPEEDRANGE
            this.MyServiceDirectControl.GetDriveSpeedRange(ref vmin, ref vmax);
            // set limits
            // conconi speeds
            this.nupConconiSpeedIncrement.min = vmin * (this.cbConconiSpeedIncrementUnit.SelectedIndex == 0 ? 3.6 : this.cbConconiSpeedIncrementUnit.SelectedIndex == 1 ? 1 : 2.2369363f);
            this.nupConconiSpeedIncrement.max = vmax * (this.cbConconiSpeedIncrementUnit.SelectedIndex == 0 ? 3.6 : this.cbConconiSpeedIncrementUnit.SelectedIndex == 1 ? 1 : 2.2369363f);
            this.NupConconiStartSpeed.min = vmin * (this.cbConconiStartSpeedUnit.SelectedIndex == 0 ? 3.6 : this.cbConconiStartSpeedUnit.SelectedIndex == 1 ? 1 : 2.2369363f);
            this.NupConconiStartSpeed.max = vmax * (this.cbConconiStartSpeedUnit.SelectedIndex == 0 ? 3.6 : this.cbConconiStartSpeedUnit.SelectedIndex == 1 ? 1 : 2.2369363f);
            // ramp speed 
            this.nupRampEndSpeed.min = vmin * (this.cbRampEndSpeedUnit.SelectedIndex == 0 ? 3.6 : this.cbRampEndSpeedUnit.SelectedIndex == 1 ? 1 : 2.2369363f);
            this.nupRampEndSpeed.max = vmax * (this.cbRampEndSpeedUnit.SelectedIndex == 0 ? 3.6 : this.cbRampEndSpeedUnit.SelectedIndex == 1 ? 1 : 2.2369363f);
            // stepper limits
            this.nupStepperStartSpeed.min = vmin * (this.cbStepperStartSpeedUnit.SelectedIndex == 0 ? 3.6 : this.cbStepperStartSpeedUnit.SelectedIndex == 1 ? 1 : 2.2369363f);
            this.nupStepperSpeedIncrement.min = vmin * (this.cbStepperSpeedIncrementUnit.SelectedIndex == 0 ? 3.6 : this.cbStepperSpeedIncrementUnit.SelectedIndex == 1 ? 1 : 2.2369363f);
            this.nupStepperStartSpeed.max = vmax * (this.cbStepperStartSpeedUnit.SelectedIndex == 0 ? 3.6 : this.cbStepperStartSpeedUnit.SelectedIndex == 1 ? 1 : 2.2369363f);
            this.nupStepperSpeedIncrement.max = vmax * (this.cbStepperSpeedIncrementUnit.SelectedIndex == 0 ? 3.6 : this.cbStepperSpeedIncrementUnit.SelectedIndex == 1 ? 1 : 2.2369363f);
            // Acceleration limits come from the drive's byte range pmin..pmax and replace the
            // designer's 1..100.
            this.nupStepperAcceleraion.min = pmin;
            this.nupStepperAcceleraion.max = pmax;
        }

        /// <summary>
        /// The form is only usable after setService has also been called.
        /// </summary>
        public StartTest()
        {
            this.InitializeComponent();
           
            // Message texts for the dialogs come from the pelroRix.TextResource resources of this
            // assembly.
            this.m_ResourceManager = new System.Resources.ResourceManager("pelroRix.TextResource", System.Reflection.Assembly.GetExecutingAssembly());
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            // btCancel is also the form's CancelButton, with DialogResult Cancel, so Escape takes
            // this path too.
            this.Close();
        }

        /// <summary>
        /// The steps run in this order: lock mask check, parse the mode from the text, check that
        /// mode against the device's list again, start the test chosen by prefix, then close. Every
        /// failure ends with a message and the form still open.
        /// </summary>
        private void btStart_Click(object sender, EventArgs e)
        {
            try
            {
                // Start is disabled during the checks so a second click can't start another run.
                // Every return path and the catch enable it again and reset the cursor.
                this.btStart.Enabled = false;
                this.Cursor = Cursors.WaitCursor;
                // The empty array is replaced through ref by GetLockMask. If it comes back empty,
                // reading mask[0] throws and the catch shows ErrorTestMode.
                byte[] mask = new byte[0];
                this.MyServiceGeneralConfig.GetLockMask(ref mask);
                // check if it is possible to run the test here
                if ((mask[0] & 0x80) == 0x80 || ((mask[0] & 0x0F) == 0x0F))
                {
                    MyMessageBox.Show(this.m_ResourceManager.GetString("ModeNotPermitted"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    this.btStart.Enabled = true;
                    this.Cursor = Cursors.Default;
                    return;
                }
                // For "03 - Conconi" the substring is "03 ", which byte.Parse accepts with its
                // trailing space, giving 3. Text without a dash makes Substring throw, which ends
                // in the ErrorTestMode message.
                byte profile = byte.Parse(this.cbTestName.Text.Substring(0, this.cbTestName.Text.IndexOf("-")));
                //now check if the profile is in the list
                byte Listlength = 0;
                // Unlike GetAllowedTests, a failing size call here is not caught locally, so it
                // reaches the outer catch.
                this.MyServiceUsercontrol.GetTestListSize(ref Listlength);
                byte i = 0;
                byte permission = 0;
                byte usercontrolmode = 0;
                string profileName = "";
                bool permitted = false;
                bool profilepermitted = false;
                // The first entry whose mode equals the parsed profile decides the result:
                // permitted means go on, not permitted means a message and return. Entries whose
                // read throws are skipped.
                for (; i < Listlength; i++)
                {
                    try
                    {
                        this.MyServiceUsercontrol.GetTestListEntry(i, ref profileName, ref usercontrolmode, ref permission, ref permitted);
                        if (usercontrolmode == profile)
                        {
                            if (permitted)
                            {
                                profilepermitted = true;
                                break;
                            }
                            else
                            {
                                MyMessageBox.Show(this.m_ResourceManager.GetString("ModeNotPermitted"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                this.btStart.Enabled = true;
                                this.Cursor = Cursors.Default;
                                return;
                            }
                        }
                    }
                    catch (Exception) { /* don't care */ }
                }
                // Reached when no entry matched, including when every read failed or the list was
                // empty.
                if (!profilepermitted)
                {
                    MyMessageBox.Show(this.m_ResourceManager.GetString("ModeNotPermitted"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    this.btStart.Enabled = true;
                    this.Cursor = Cursors.Default;
                    return;
                }
                // send the service to the test mode
                if (this.cbTestName.Text.StartsWith("03")) // conconi 
                {
                    // Displayed speeds are divided by their unit factor before sending. So 8 at
                    // index 0 sends about 2.22, and 8 at index 1 sends 8.
                    this.MyServiceUsercontrol.StartTestConconi((float)(this.NupConconiStartSpeed.value / (this.cbConconiStartSpeedUnit.SelectedIndex == 0 ? 3.6 : this.cbConconiStartSpeedUnit.SelectedIndex == 1 ? 1 : 2.2369363f)), (UInt16)this.tbConconiMeter.Value, (float)(nupConconiSpeedIncrement.value / (this.cbConconiSpeedIncrementUnit.SelectedIndex == 0 ? 3.6 : this.cbConconiSpeedIncrementUnit.SelectedIndex == 1 ? 1 : 2.2369363f)));
                }
                else
                    if (this.cbTestName.Text.StartsWith("07")) //cooper 12 min 
                {
                    // The 07 and 11 tests take no arguments, which matches that
                    // cbTestName_SelectedIndexChanged shows no panel for them.
                    this.MyServiceUsercontrol.StartTestCooper();
                }
                else
                        if (this.cbTestName.Text.StartsWith("11")) //gardner 
                {
                    this.MyServiceUsercontrol.StartTestGardner();
                }
                else
                            if (this.cbTestName.Text.StartsWith("10")) // ramp 
                {
                    // Ramp time goes as whole seconds in a byte. The controls allow at most 3
                    // minutes and 60 seconds, and 3 * 60 + 60 = 240 fits.
                    this.MyServiceUsercontrol.StartTestRamp((float)(this.nupRampEndSpeed.value / (this.cbRampEndSpeedUnit.SelectedIndex == 0 ? 3.6 : this.cbRampEndSpeedUnit.SelectedIndex == 1 ? 1 : 2.2369363f)), (byte)(this.nupRampMinutes.Value * 60 + this.nupRampSeconds.Value));
                }
                else
                                if (this.cbTestName.Text.StartsWith("02")) // stepper 
                {
                    // Interval and pause go as seconds in UInt16. For example, the defaults 3 min
                    // 0 s and 0 min 30 s give 180 and 30.
                    this.MyServiceUsercontrol.StartTestStepper((float)(this.nupStepperStartSpeed.value / (this.cbStepperStartSpeedUnit.SelectedIndex == 0 ? 3.6 : this.cbStepperStartSpeedUnit.SelectedIndex == 1 ? 1 : 2.2369363f)), (UInt16)(this.nupStepperIntervalMinutes.Value * 60 + this.nupStepperIntervalSeconds.Value), (float)(this.nupStepperSpeedIncrement.value / (this.cbStepperSpeedIncrementUnit.SelectedIndex == 0 ? 3.6 : this.cbStepperSpeedIncrementUnit.SelectedIndex == 1 ? 1 : 2.2369363f)), (byte)this.nupStepperAcceleraion.value, (UInt16)(this.nupStepperPauseMinutes.Value * 60 + this.nupStepperPauseSeconds.Value));
                }
                else
                                    if (this.cbTestName.Text.StartsWith("01")) // UKK 
                {
                    // Index 0 of the sex combo sends 'M' and any other index sends 'F', matching
                    // how setService fills the combo.
                    this.MyServiceUsercontrol.StartTestUKK(this.cbUKKSex.SelectedIndex == 0 ? 'M' : 'F', (Byte)this.nupUKKAge.value, (Byte)this.nupUKKWeight.value, (Byte)this.nupUKKSize.value);
                }
                else // all other profiles 
                {
                    // Parses the same number again as above. Any prefix not handled earlier goes
                    // here, so "05 - X" would start profile 5.
                    profile = byte.Parse(this.cbTestName.Text.Substring(0, this.cbTestName.Text.IndexOf("-")));
                    this.MyServiceUsercontrol.StartTestProfile(profile);
                }
                // The form closes only after the start call returns. On an exception it stays open
                // with Start enabled again.
                this.btStart.Enabled = true;
                this.Cursor = Cursors.Default;
                this.Close();
            }
            catch (Exception)
            {
                // Covers parse failures, list reads outside the loop and failing start calls. This
                // message uses the Hand icon, while the permission messages use Asterisk.
                MyMessageBox.Show(this.m_ResourceManager.GetString("ErrorTestMode"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                this.btStart.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Raised both by the user and by selectfirstTest through Invoke, so it always runs on the
        /// UI thread. It works from Text, so a typed prefix also switches the panel.
        /// </summary>
        private void cbTestName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All argument panels are hidden first and at most one is shown again. Tests without
            // arguments, such as 07 and 11, show none. The prefixes must match those in
            // btStart_Click.
            this.pConconiArgs.Visible = false;
            this.pUKKArgs.Visible = false;
            this.pStepper.Visible = false;
            this.pUKKArgs.Visible = false;
            this.pRampArgs.Visible = false;
            if (this.cbTestName.Text.StartsWith("03")) // conconi 
                this.pConconiArgs.Visible = true;
            if (this.cbTestName.Text.StartsWith("10")) // ramp 
                this.pRampArgs.Visible = true;
            if (this.cbTestName.Text.StartsWith("02")) // stepper 
                this.pStepper.Visible = true;
            if (this.cbTestName.Text.StartsWith("01")) // UKK 
                this.pUKKArgs.Visible = true;
        }

        /// <summary>
        /// Disposes components when disposing is true and components is not null, then lets the
        /// base form release the rest.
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
        /// Texts and positions come from the resources under typeof(StartTest). Start is the
        /// AcceptButton, so Enter triggers btStart_Click. The designer limits for the speed fields
        /// and the acceleration field are later replaced by SetInputLimits. The UKK limits stay as
        /// set here: age 10 to 120, weight 10 to 350 and size 50 to 250.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartTest));
            this.btStart = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lbPleaseWait = new System.Windows.Forms.Label();
            this.pRampArgs = new System.Windows.Forms.Panel();
            this.cbRampEndSpeedUnit = new System.Windows.Forms.ComboBox();
            this.nupRampEndSpeed = new MyOwnNumericUpAndDown();
            this.nupRampMinutes = new System.Windows.Forms.NumericUpDown();
            this.label20 = new System.Windows.Forms.Label();
            this.nupRampSeconds = new System.Windows.Forms.NumericUpDown();
            this.label21 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.pStepper = new System.Windows.Forms.Panel();
            this.nupStepperAcceleraion = new MyOwnNumericUpAndDown();
            this.cbStepperSpeedIncrementUnit = new System.Windows.Forms.ComboBox();
            this.nupStepperSpeedIncrement = new MyOwnNumericUpAndDown();
            this.cbStepperStartSpeedUnit = new System.Windows.Forms.ComboBox();
            this.nupStepperStartSpeed = new MyOwnNumericUpAndDown();
            this.nupStepperIntervalMinutes = new System.Windows.Forms.NumericUpDown();
            this.label24 = new System.Windows.Forms.Label();
            this.nupStepperIntervalSeconds = new System.Windows.Forms.NumericUpDown();
            this.label25 = new System.Windows.Forms.Label();
            this.nupStepperPauseMinutes = new System.Windows.Forms.NumericUpDown();
            this.label22 = new System.Windows.Forms.Label();
            this.nupStepperPauseSeconds = new System.Windows.Forms.NumericUpDown();
            this.label23 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.pConconiArgs = new System.Windows.Forms.Panel();
            this.tbConconiMeter = new System.Windows.Forms.NumericUpDown();
            this.label18 = new System.Windows.Forms.Label();
            this.cbConconiSpeedIncrementUnit = new System.Windows.Forms.ComboBox();
            this.nupConconiSpeedIncrement = new MyOwnNumericUpAndDown();
            this.cbConconiStartSpeedUnit = new System.Windows.Forms.ComboBox();
            this.NupConconiStartSpeed = new MyOwnNumericUpAndDown();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.pUKKArgs = new System.Windows.Forms.Panel();
            this.label19 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbUKKSex = new System.Windows.Forms.ComboBox();
            this.nupUKKSize = new MyOwnNumericUpAndDown();
            this.nupUKKWeight = new MyOwnNumericUpAndDown();
            this.nupUKKAge = new MyOwnNumericUpAndDown();
            this.label17 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbTestName = new System.Windows.Forms.ComboBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.pRampArgs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nupRampMinutes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupRampSeconds)).BeginInit();
            this.pStepper.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nupStepperIntervalMinutes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupStepperIntervalSeconds)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupStepperPauseMinutes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupStepperPauseSeconds)).BeginInit();
            this.pConconiArgs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbConconiMeter)).BeginInit();
            this.pUKKArgs.SuspendLayout();
            this.SuspendLayout();
            // 
            // btStart
            // 
            this.btStart.AccessibleDescription = null;
            this.btStart.AccessibleName = null;
            resources.ApplyResources(this.btStart, "btStart");
            this.btStart.BackgroundImage = null;
            this.btStart.Font = null;
            this.btStart.Name = "btStart";
            this.btStart.UseVisualStyleBackColor = true;
            this.btStart.Click += new System.EventHandler(this.btStart_Click);
            // 
            // btCancel
            // 
            this.btCancel.AccessibleDescription = null;
            this.btCancel.AccessibleName = null;
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.BackgroundImage = null;
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Font = null;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = null;
            this.groupBox1.AccessibleName = null;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.cbTestName);
            this.groupBox1.Font = null;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            this.groupBox2.AccessibleDescription = null;
            this.groupBox2.AccessibleName = null;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox2.BackgroundImage = null;
            this.groupBox2.Controls.Add(this.lbPleaseWait);
            this.groupBox2.Controls.Add(this.pRampArgs);
            this.groupBox2.Controls.Add(this.pStepper);
            this.groupBox2.Controls.Add(this.pConconiArgs);
            this.groupBox2.Controls.Add(this.pUKKArgs);
            this.groupBox2.Font = null;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            this.groupBox2.UseCompatibleTextRendering = true;
            // 
            // lbPleaseWait
            // 
            this.lbPleaseWait.AccessibleDescription = null;
            this.lbPleaseWait.AccessibleName = null;
            resources.ApplyResources(this.lbPleaseWait, "lbPleaseWait");
            this.lbPleaseWait.Font = null;
            this.lbPleaseWait.Name = "lbPleaseWait";
            // 
            // pRampArgs
            // 
            this.pRampArgs.AccessibleDescription = null;
            this.pRampArgs.AccessibleName = null;
            resources.ApplyResources(this.pRampArgs, "pRampArgs");
            this.pRampArgs.BackColor = System.Drawing.SystemColors.Control;
            this.pRampArgs.BackgroundImage = null;
            this.pRampArgs.Controls.Add(this.cbRampEndSpeedUnit);
            this.pRampArgs.Controls.Add(this.nupRampEndSpeed);
            this.pRampArgs.Controls.Add(this.nupRampMinutes);
            this.pRampArgs.Controls.Add(this.label20);
            this.pRampArgs.Controls.Add(this.nupRampSeconds);
            this.pRampArgs.Controls.Add(this.label21);
            this.pRampArgs.Controls.Add(this.label8);
            this.pRampArgs.Controls.Add(this.label7);
            this.pRampArgs.Font = null;
            this.pRampArgs.Name = "pRampArgs";
            // 
            // cbRampEndSpeedUnit
            // 
            this.cbRampEndSpeedUnit.AccessibleDescription = null;
            this.cbRampEndSpeedUnit.AccessibleName = null;
            resources.ApplyResources(this.cbRampEndSpeedUnit, "cbRampEndSpeedUnit");
            this.cbRampEndSpeedUnit.BackgroundImage = null;
            this.cbRampEndSpeedUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRampEndSpeedUnit.Font = null;
            this.cbRampEndSpeedUnit.FormattingEnabled = true;
            this.cbRampEndSpeedUnit.Items.AddRange(new object[] {
            resources.GetString("cbRampEndSpeedUnit.Items"),
            resources.GetString("cbRampEndSpeedUnit.Items1"),
            resources.GetString("cbRampEndSpeedUnit.Items2")});
            this.cbRampEndSpeedUnit.Name = "cbRampEndSpeedUnit";
            // 
            // nupRampEndSpeed
            // 
            this.nupRampEndSpeed.AccessibleDescription = null;
            this.nupRampEndSpeed.AccessibleName = null;
            resources.ApplyResources(this.nupRampEndSpeed, "nupRampEndSpeed");
            this.nupRampEndSpeed.BackColor = System.Drawing.Color.White;
            this.nupRampEndSpeed.BackgroundImage = null;
            this.nupRampEndSpeed.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupRampEndSpeed.DecimalDigits = 2;
            this.nupRampEndSpeed.Font = null;
            this.nupRampEndSpeed.max = 22D;
            this.nupRampEndSpeed.min = 0D;
            this.nupRampEndSpeed.MyOwnEnabled = true;
            this.nupRampEndSpeed.Name = "nupRampEndSpeed";
            this.nupRampEndSpeed.ReadOnly = false;
            this.nupRampEndSpeed.Step = 1D;
            this.nupRampEndSpeed.value = 10D;
            // 
            // nupRampMinutes
            // 
            this.nupRampMinutes.AccessibleDescription = null;
            this.nupRampMinutes.AccessibleName = null;
            resources.ApplyResources(this.nupRampMinutes, "nupRampMinutes");
            this.nupRampMinutes.Font = null;
            this.nupRampMinutes.Maximum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.nupRampMinutes.Name = "nupRampMinutes";
            // 
            // label20
            // 
            this.label20.AccessibleDescription = null;
            this.label20.AccessibleName = null;
            resources.ApplyResources(this.label20, "label20");
            this.label20.Font = null;
            this.label20.Name = "label20";
            // 
            // nupRampSeconds
            // 
            this.nupRampSeconds.AccessibleDescription = null;
            this.nupRampSeconds.AccessibleName = null;
            resources.ApplyResources(this.nupRampSeconds, "nupRampSeconds");
            this.nupRampSeconds.Font = null;
            this.nupRampSeconds.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.nupRampSeconds.Name = "nupRampSeconds";
            this.nupRampSeconds.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // label21
            // 
            this.label21.AccessibleDescription = null;
            this.label21.AccessibleName = null;
            resources.ApplyResources(this.label21, "label21");
            this.label21.Font = null;
            this.label21.Name = "label21";
            // 
            // label8
            // 
            this.label8.AccessibleDescription = null;
            this.label8.AccessibleName = null;
            resources.ApplyResources(this.label8, "label8");
            this.label8.Font = null;
            this.label8.Name = "label8";
            // 
            // label7
            // 
            this.label7.AccessibleDescription = null;
            this.label7.AccessibleName = null;
            resources.ApplyResources(this.label7, "label7");
            this.label7.Font = null;
            this.label7.Name = "label7";
            // 
            // pStepper
            // 
            this.pStepper.AccessibleDescription = null;
            this.pStepper.AccessibleName = null;
            resources.ApplyResources(this.pStepper, "pStepper");
            this.pStepper.BackColor = System.Drawing.SystemColors.Control;
            this.pStepper.BackgroundImage = null;
            this.pStepper.Controls.Add(this.nupStepperAcceleraion);
            this.pStepper.Controls.Add(this.cbStepperSpeedIncrementUnit);
            this.pStepper.Controls.Add(this.nupStepperSpeedIncrement);
            this.pStepper.Controls.Add(this.cbStepperStartSpeedUnit);
            this.pStepper.Controls.Add(this.nupStepperStartSpeed);
            this.pStepper.Controls.Add(this.nupStepperIntervalMinutes);
            this.pStepper.Controls.Add(this.label24);
            this.pStepper.Controls.Add(this.nupStepperIntervalSeconds);
            this.pStepper.Controls.Add(this.label25);
            this.pStepper.Controls.Add(this.nupStepperPauseMinutes);
            this.pStepper.Controls.Add(this.label22);
            this.pStepper.Controls.Add(this.nupStepperPauseSeconds);
            this.pStepper.Controls.Add(this.label23);
            this.pStepper.Controls.Add(this.label13);
            this.pStepper.Controls.Add(this.label12);
            this.pStepper.Controls.Add(this.label11);
            this.pStepper.Controls.Add(this.label9);
            this.pStepper.Controls.Add(this.label10);
            this.pStepper.Font = null;
            this.pStepper.Name = "pStepper";
            // 
            // nupStepperAcceleraion
            // 
            this.nupStepperAcceleraion.AccessibleDescription = null;
            this.nupStepperAcceleraion.AccessibleName = null;
            resources.ApplyResources(this.nupStepperAcceleraion, "nupStepperAcceleraion");
            this.nupStepperAcceleraion.BackColor = System.Drawing.Color.White;
            this.nupStepperAcceleraion.BackgroundImage = null;
            this.nupStepperAcceleraion.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupStepperAcceleraion.DecimalDigits = 0;
            this.nupStepperAcceleraion.Font = null;
            this.nupStepperAcceleraion.max = 100D;
            this.nupStepperAcceleraion.min = 1D;
            this.nupStepperAcceleraion.MyOwnEnabled = true;
            this.nupStepperAcceleraion.Name = "nupStepperAcceleraion";
            this.nupStepperAcceleraion.ReadOnly = false;
            this.nupStepperAcceleraion.Step = 1D;
            this.nupStepperAcceleraion.value = 4D;
            // 
            // cbStepperSpeedIncrementUnit
            // 
            this.cbStepperSpeedIncrementUnit.AccessibleDescription = null;
            this.cbStepperSpeedIncrementUnit.AccessibleName = null;
            resources.ApplyResources(this.cbStepperSpeedIncrementUnit, "cbStepperSpeedIncrementUnit");
            this.cbStepperSpeedIncrementUnit.BackgroundImage = null;
            this.cbStepperSpeedIncrementUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbStepperSpeedIncrementUnit.Font = null;
            this.cbStepperSpeedIncrementUnit.FormattingEnabled = true;
            this.cbStepperSpeedIncrementUnit.Items.AddRange(new object[] {
            resources.GetString("cbStepperSpeedIncrementUnit.Items"),
            resources.GetString("cbStepperSpeedIncrementUnit.Items1"),
            resources.GetString("cbStepperSpeedIncrementUnit.Items2")});
            this.cbStepperSpeedIncrementUnit.Name = "cbStepperSpeedIncrementUnit";
            // 
            // nupStepperSpeedIncrement
            // 
            this.nupStepperSpeedIncrement.AccessibleDescription = null;
            this.nupStepperSpeedIncrement.AccessibleName = null;
            resources.ApplyResources(this.nupStepperSpeedIncrement, "nupStepperSpeedIncrement");
            this.nupStepperSpeedIncrement.BackColor = System.Drawing.Color.White;
            this.nupStepperSpeedIncrement.BackgroundImage = null;
            this.nupStepperSpeedIncrement.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupStepperSpeedIncrement.DecimalDigits = 2;
            this.nupStepperSpeedIncrement.Font = null;
            this.nupStepperSpeedIncrement.max = 22D;
            this.nupStepperSpeedIncrement.min = 0D;
            this.nupStepperSpeedIncrement.MyOwnEnabled = true;
            this.nupStepperSpeedIncrement.Name = "nupStepperSpeedIncrement";
            this.nupStepperSpeedIncrement.ReadOnly = false;
            this.nupStepperSpeedIncrement.Step = 1D;
            this.nupStepperSpeedIncrement.value = 2D;
            // 
            // cbStepperStartSpeedUnit
            // 
            this.cbStepperStartSpeedUnit.AccessibleDescription = null;
            this.cbStepperStartSpeedUnit.AccessibleName = null;
            resources.ApplyResources(this.cbStepperStartSpeedUnit, "cbStepperStartSpeedUnit");
            this.cbStepperStartSpeedUnit.BackgroundImage = null;
            this.cbStepperStartSpeedUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbStepperStartSpeedUnit.Font = null;
            this.cbStepperStartSpeedUnit.FormattingEnabled = true;
            this.cbStepperStartSpeedUnit.Items.AddRange(new object[] {
            resources.GetString("cbStepperStartSpeedUnit.Items"),
            resources.GetString("cbStepperStartSpeedUnit.Items1"),
            resources.GetString("cbStepperStartSpeedUnit.Items2")});
            this.cbStepperStartSpeedUnit.Name = "cbStepperStartSpeedUnit";
            // 
            // nupStepperStartSpeed
            // 
            this.nupStepperStartSpeed.AccessibleDescription = null;
            this.nupStepperStartSpeed.AccessibleName = null;
            resources.ApplyResources(this.nupStepperStartSpeed, "nupStepperStartSpeed");
            this.nupStepperStartSpeed.BackColor = System.Drawing.Color.White;
            this.nupStepperStartSpeed.BackgroundImage = null;
            this.nupStepperStartSpeed.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupStepperStartSpeed.DecimalDigits = 2;
            this.nupStepperStartSpeed.Font = null;
            this.nupStepperStartSpeed.max = 22D;
            this.nupStepperStartSpeed.min = 0D;
            this.nupStepperStartSpeed.MyOwnEnabled = true;
            this.nupStepperStartSpeed.Name = "nupStepperStartSpeed";
            this.nupStepperStartSpeed.ReadOnly = false;
            this.nupStepperStartSpeed.Step = 1D;
            this.nupStepperStartSpeed.value = 8D;
            // 
            // nupStepperIntervalMinutes
            // 
            this.nupStepperIntervalMinutes.AccessibleDescription = null;
            this.nupStepperIntervalMinutes.AccessibleName = null;
            resources.ApplyResources(this.nupStepperIntervalMinutes, "nupStepperIntervalMinutes");
            this.nupStepperIntervalMinutes.Font = null;
            this.nupStepperIntervalMinutes.Name = "nupStepperIntervalMinutes";
            this.nupStepperIntervalMinutes.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // label24
            // 
            this.label24.AccessibleDescription = null;
            this.label24.AccessibleName = null;
            resources.ApplyResources(this.label24, "label24");
            this.label24.Font = null;
            this.label24.Name = "label24";
            // 
            // nupStepperIntervalSeconds
            // 
            this.nupStepperIntervalSeconds.AccessibleDescription = null;
            this.nupStepperIntervalSeconds.AccessibleName = null;
            resources.ApplyResources(this.nupStepperIntervalSeconds, "nupStepperIntervalSeconds");
            this.nupStepperIntervalSeconds.Font = null;
            this.nupStepperIntervalSeconds.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.nupStepperIntervalSeconds.Name = "nupStepperIntervalSeconds";
            // 
            // label25
            // 
            this.label25.AccessibleDescription = null;
            this.label25.AccessibleName = null;
            resources.ApplyResources(this.label25, "label25");
            this.label25.Font = null;
            this.label25.Name = "label25";
            // 
            // nupStepperPauseMinutes
            // 
            this.nupStepperPauseMinutes.AccessibleDescription = null;
            this.nupStepperPauseMinutes.AccessibleName = null;
            resources.ApplyResources(this.nupStepperPauseMinutes, "nupStepperPauseMinutes");
            this.nupStepperPauseMinutes.Font = null;
            this.nupStepperPauseMinutes.Name = "nupStepperPauseMinutes";
            // 
            // label22
            // 
            this.label22.AccessibleDescription = null;
            this.label22.AccessibleName = null;
            resources.ApplyResources(this.label22, "label22");
            this.label22.Font = null;
            this.label22.Name = "label22";
            // 
            // nupStepperPauseSeconds
            // 
            this.nupStepperPauseSeconds.AccessibleDescription = null;
            this.nupStepperPauseSeconds.AccessibleName = null;
            resources.ApplyResources(this.nupStepperPauseSeconds, "nupStepperPauseSeconds");
            this.nupStepperPauseSeconds.Font = null;
            this.nupStepperPauseSeconds.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.nupStepperPauseSeconds.Name = "nupStepperPauseSeconds";
            this.nupStepperPauseSeconds.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // label23
            // 
            this.label23.AccessibleDescription = null;
            this.label23.AccessibleName = null;
            resources.ApplyResources(this.label23, "label23");
            this.label23.Font = null;
            this.label23.Name = "label23";
            // 
            // label13
            // 
            this.label13.AccessibleDescription = null;
            this.label13.AccessibleName = null;
            resources.ApplyResources(this.label13, "label13");
            this.label13.Font = null;
            this.label13.Name = "label13";
            // 
            // label12
            // 
            this.label12.AccessibleDescription = null;
            this.label12.AccessibleName = null;
            resources.ApplyResources(this.label12, "label12");
            this.label12.Font = null;
            this.label12.Name = "label12";
            // 
            // label11
            // 
            this.label11.AccessibleDescription = null;
            this.label11.AccessibleName = null;
            resources.ApplyResources(this.label11, "label11");
            this.label11.Font = null;
            this.label11.Name = "label11";
            // 
            // label9
            // 
            this.label9.AccessibleDescription = null;
            this.label9.AccessibleName = null;
            resources.ApplyResources(this.label9, "label9");
            this.label9.Font = null;
            this.label9.Name = "label9";
            // 
            // label10
            // 
            this.label10.AccessibleDescription = null;
            this.label10.AccessibleName = null;
            resources.ApplyResources(this.label10, "label10");
            this.label10.Font = null;
            this.label10.Name = "label10";
            // 
            // pConconiArgs
            // 
            this.pConconiArgs.AccessibleDescription = null;
            this.pConconiArgs.AccessibleName = null;
            resources.ApplyResources(this.pConconiArgs, "pConconiArgs");
            this.pConconiArgs.BackColor = System.Drawing.SystemColors.Control;
            this.pConconiArgs.BackgroundImage = null;
            this.pConconiArgs.Controls.Add(this.tbConconiMeter);
            this.pConconiArgs.Controls.Add(this.label18);
            this.pConconiArgs.Controls.Add(this.cbConconiSpeedIncrementUnit);
            this.pConconiArgs.Controls.Add(this.nupConconiSpeedIncrement);
            this.pConconiArgs.Controls.Add(this.cbConconiStartSpeedUnit);
            this.pConconiArgs.Controls.Add(this.NupConconiStartSpeed);
            this.pConconiArgs.Controls.Add(this.label6);
            this.pConconiArgs.Controls.Add(this.label5);
            this.pConconiArgs.Controls.Add(this.label4);
            this.pConconiArgs.Font = null;
            this.pConconiArgs.Name = "pConconiArgs";
            // 
            // tbConconiMeter
            // 
            this.tbConconiMeter.AccessibleDescription = null;
            this.tbConconiMeter.AccessibleName = null;
            resources.ApplyResources(this.tbConconiMeter, "tbConconiMeter");
            this.tbConconiMeter.Font = null;
            this.tbConconiMeter.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.tbConconiMeter.Name = "tbConconiMeter";
            this.tbConconiMeter.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            // 
            // label18
            // 
            this.label18.AccessibleDescription = null;
            this.label18.AccessibleName = null;
            resources.ApplyResources(this.label18, "label18");
            this.label18.Font = null;
            this.label18.Name = "label18";
            // 
            // cbConconiSpeedIncrementUnit
            // 
            this.cbConconiSpeedIncrementUnit.AccessibleDescription = null;
            this.cbConconiSpeedIncrementUnit.AccessibleName = null;
            resources.ApplyResources(this.cbConconiSpeedIncrementUnit, "cbConconiSpeedIncrementUnit");
            this.cbConconiSpeedIncrementUnit.BackgroundImage = null;
            this.cbConconiSpeedIncrementUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbConconiSpeedIncrementUnit.Font = null;
            this.cbConconiSpeedIncrementUnit.FormattingEnabled = true;
            this.cbConconiSpeedIncrementUnit.Items.AddRange(new object[] {
            resources.GetString("cbConconiSpeedIncrementUnit.Items"),
            resources.GetString("cbConconiSpeedIncrementUnit.Items1"),
            resources.GetString("cbConconiSpeedIncrementUnit.Items2")});
            this.cbConconiSpeedIncrementUnit.Name = "cbConconiSpeedIncrementUnit";
            // 
            // nupConconiSpeedIncrement
            // 
            this.nupConconiSpeedIncrement.AccessibleDescription = null;
            this.nupConconiSpeedIncrement.AccessibleName = null;
            resources.ApplyResources(this.nupConconiSpeedIncrement, "nupConconiSpeedIncrement");
            this.nupConconiSpeedIncrement.BackColor = System.Drawing.Color.White;
            this.nupConconiSpeedIncrement.BackgroundImage = null;
            this.nupConconiSpeedIncrement.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupConconiSpeedIncrement.DecimalDigits = 2;
            this.nupConconiSpeedIncrement.Font = null;
            this.nupConconiSpeedIncrement.max = 22D;
            this.nupConconiSpeedIncrement.min = 0D;
            this.nupConconiSpeedIncrement.MyOwnEnabled = true;
            this.nupConconiSpeedIncrement.Name = "nupConconiSpeedIncrement";
            this.nupConconiSpeedIncrement.ReadOnly = false;
            this.nupConconiSpeedIncrement.Step = 1D;
            this.nupConconiSpeedIncrement.value = 2D;
            // 
            // cbConconiStartSpeedUnit
            // 
            this.cbConconiStartSpeedUnit.AccessibleDescription = null;
            this.cbConconiStartSpeedUnit.AccessibleName = null;
            resources.ApplyResources(this.cbConconiStartSpeedUnit, "cbConconiStartSpeedUnit");
            this.cbConconiStartSpeedUnit.BackgroundImage = null;
            this.cbConconiStartSpeedUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbConconiStartSpeedUnit.Font = null;
            this.cbConconiStartSpeedUnit.FormattingEnabled = true;
            this.cbConconiStartSpeedUnit.Items.AddRange(new object[] {
            resources.GetString("cbConconiStartSpeedUnit.Items"),
            resources.GetString("cbConconiStartSpeedUnit.Items1"),
            resources.GetString("cbConconiStartSpeedUnit.Items2")});
            this.cbConconiStartSpeedUnit.Name = "cbConconiStartSpeedUnit";
            // 
            // NupConconiStartSpeed
            // 
            this.NupConconiStartSpeed.AccessibleDescription = null;
            this.NupConconiStartSpeed.AccessibleName = null;
            resources.ApplyResources(this.NupConconiStartSpeed, "NupConconiStartSpeed");
            this.NupConconiStartSpeed.BackColor = System.Drawing.Color.White;
            this.NupConconiStartSpeed.BackgroundImage = null;
            this.NupConconiStartSpeed.CorrectValueBackColor = System.Drawing.Color.White;
            this.NupConconiStartSpeed.DecimalDigits = 2;
            this.NupConconiStartSpeed.Font = null;
            this.NupConconiStartSpeed.max = 22D;
            this.NupConconiStartSpeed.min = 0D;
            this.NupConconiStartSpeed.MyOwnEnabled = true;
            this.NupConconiStartSpeed.Name = "NupConconiStartSpeed";
            this.NupConconiStartSpeed.ReadOnly = false;
            this.NupConconiStartSpeed.Step = 1D;
            this.NupConconiStartSpeed.value = 8D;
            // 
            // label6
            // 
            this.label6.AccessibleDescription = null;
            this.label6.AccessibleName = null;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Font = null;
            this.label6.Name = "label6";
            // 
            // label5
            // 
            this.label5.AccessibleDescription = null;
            this.label5.AccessibleName = null;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Font = null;
            this.label5.Name = "label5";
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Font = null;
            this.label4.Name = "label4";
            // 
            // pUKKArgs
            // 
            this.pUKKArgs.AccessibleDescription = null;
            this.pUKKArgs.AccessibleName = null;
            resources.ApplyResources(this.pUKKArgs, "pUKKArgs");
            this.pUKKArgs.BackColor = System.Drawing.SystemColors.Control;
            this.pUKKArgs.BackgroundImage = null;
            this.pUKKArgs.Controls.Add(this.label19);
            this.pUKKArgs.Controls.Add(this.label3);
            this.pUKKArgs.Controls.Add(this.cbUKKSex);
            this.pUKKArgs.Controls.Add(this.nupUKKSize);
            this.pUKKArgs.Controls.Add(this.nupUKKWeight);
            this.pUKKArgs.Controls.Add(this.nupUKKAge);
            this.pUKKArgs.Controls.Add(this.label17);
            this.pUKKArgs.Controls.Add(this.label14);
            this.pUKKArgs.Controls.Add(this.label15);
            this.pUKKArgs.Controls.Add(this.label16);
            this.pUKKArgs.Font = null;
            this.pUKKArgs.Name = "pUKKArgs";
            // 
            // label19
            // 
            this.label19.AccessibleDescription = null;
            this.label19.AccessibleName = null;
            resources.ApplyResources(this.label19, "label19");
            this.label19.Font = null;
            this.label19.Name = "label19";
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Font = null;
            this.label3.Name = "label3";
            // 
            // cbUKKSex
            // 
            this.cbUKKSex.AccessibleDescription = null;
            this.cbUKKSex.AccessibleName = null;
            resources.ApplyResources(this.cbUKKSex, "cbUKKSex");
            this.cbUKKSex.BackgroundImage = null;
            this.cbUKKSex.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbUKKSex.Font = null;
            this.cbUKKSex.FormattingEnabled = true;
            this.cbUKKSex.Items.AddRange(new object[] {
            resources.GetString("cbUKKSex.Items"),
            resources.GetString("cbUKKSex.Items1")});
            this.cbUKKSex.Name = "cbUKKSex";
            // 
            // nupUKKSize
            // 
            this.nupUKKSize.AccessibleDescription = null;
            this.nupUKKSize.AccessibleName = null;
            resources.ApplyResources(this.nupUKKSize, "nupUKKSize");
            this.nupUKKSize.BackColor = System.Drawing.Color.White;
            this.nupUKKSize.BackgroundImage = null;
            this.nupUKKSize.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupUKKSize.DecimalDigits = 0;
            this.nupUKKSize.Font = null;
            this.nupUKKSize.max = 250D;
            this.nupUKKSize.min = 50D;
            this.nupUKKSize.MyOwnEnabled = true;
            this.nupUKKSize.Name = "nupUKKSize";
            this.nupUKKSize.ReadOnly = false;
            this.nupUKKSize.Step = 1D;
            this.nupUKKSize.value = 165D;
            // 
            // nupUKKWeight
            // 
            this.nupUKKWeight.AccessibleDescription = null;
            this.nupUKKWeight.AccessibleName = null;
            resources.ApplyResources(this.nupUKKWeight, "nupUKKWeight");
            this.nupUKKWeight.BackColor = System.Drawing.Color.White;
            this.nupUKKWeight.BackgroundImage = null;
            this.nupUKKWeight.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupUKKWeight.DecimalDigits = 0;
            this.nupUKKWeight.Font = null;
            this.nupUKKWeight.max = 350D;
            this.nupUKKWeight.min = 10D;
            this.nupUKKWeight.MyOwnEnabled = true;
            this.nupUKKWeight.Name = "nupUKKWeight";
            this.nupUKKWeight.ReadOnly = false;
            this.nupUKKWeight.Step = 1D;
            this.nupUKKWeight.value = 60D;
            // 
            // nupUKKAge
            // 
            this.nupUKKAge.AccessibleDescription = null;
            this.nupUKKAge.AccessibleName = null;
            resources.ApplyResources(this.nupUKKAge, "nupUKKAge");
            this.nupUKKAge.BackColor = System.Drawing.Color.White;
            this.nupUKKAge.BackgroundImage = null;
            this.nupUKKAge.CorrectValueBackColor = System.Drawing.Color.White;
            this.nupUKKAge.DecimalDigits = 0;
            this.nupUKKAge.Font = null;
            this.nupUKKAge.max = 120D;
            this.nupUKKAge.min = 10D;
            this.nupUKKAge.MyOwnEnabled = true;
            this.nupUKKAge.Name = "nupUKKAge";
            this.nupUKKAge.ReadOnly = false;
            this.nupUKKAge.Step = 1D;
            this.nupUKKAge.value = 35D;
            // 
            // label17
            // 
            this.label17.AccessibleDescription = null;
            this.label17.AccessibleName = null;
            resources.ApplyResources(this.label17, "label17");
            this.label17.Font = null;
            this.label17.Name = "label17";
            // 
            // label14
            // 
            this.label14.AccessibleDescription = null;
            this.label14.AccessibleName = null;
            resources.ApplyResources(this.label14, "label14");
            this.label14.Font = null;
            this.label14.Name = "label14";
            // 
            // label15
            // 
            this.label15.AccessibleDescription = null;
            this.label15.AccessibleName = null;
            resources.ApplyResources(this.label15, "label15");
            this.label15.Font = null;
            this.label15.Name = "label15";
            // 
            // label16
            // 
            this.label16.AccessibleDescription = null;
            this.label16.AccessibleName = null;
            resources.ApplyResources(this.label16, "label16");
            this.label16.Font = null;
            this.label16.Name = "label16";
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            // 
            // cbTestName
            // 
            this.cbTestName.AccessibleDescription = null;
            this.cbTestName.AccessibleName = null;
            resources.ApplyResources(this.cbTestName, "cbTestName");
            this.cbTestName.BackgroundImage = null;
            this.cbTestName.Font = null;
            this.cbTestName.FormattingEnabled = true;
            this.cbTestName.Name = "cbTestName";
            this.cbTestName.SelectedIndexChanged += new System.EventHandler(this.cbTestName_SelectedIndexChanged);
            // 
            // StartTest
            // 
            this.AcceptButton = this.btStart;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btStart);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StartTest";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.pRampArgs.ResumeLayout(false);
            this.pRampArgs.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nupRampMinutes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupRampSeconds)).EndInit();
            this.pStepper.ResumeLayout(false);
            this.pStepper.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nupStepperIntervalMinutes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupStepperIntervalSeconds)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupStepperPauseMinutes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupStepperPauseSeconds)).EndInit();
            this.pConconiArgs.ResumeLayout(false);
            this.pConconiArgs.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbConconiMeter)).EndInit();
            this.pUKKArgs.ResumeLayout(false);
            this.pUKKArgs.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
