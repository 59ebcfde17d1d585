/*
 * Shows a dialog where the user picks a profile number and three scale values, then asks the
 * treadmill user-control service to start that profile. setService stores the services, reads the
 * profile list size and starts a worker thread that fills cbNumber with the selectable profile
 * numbers, moving each add onto the UI thread through Invoke. On OK, btOk_Click checks the lock
 * mask, walks the profile list again to confirm that the chosen number is selectable, parses the
 * scale boxes and calls StartProfile. Every failure shows a message box with text from the
 * embedded resources. setService must run before OK is pressed, since the service fields start out
 * null.
 */
using System;
using System.Windows.Forms;
using XDOP.schemas_galdevia_org.service;
using System.Threading;
using System.Resources;
using System.Reflection;
using System.Drawing;

using CommonClasses;

namespace pelroRix
{

    // the following Class implements a Dialogbox where the User is asked for a profile number to start
    // a profile from the profile-dll .

    internal class StartProfile : Form
    {
        private System.ComponentModel.IContainer components;
        private Label label1;
        private Label label3;
        private Button btOk;
        private Button btCancel;
        private GroupBox groupBox1;
        private Label label5;
        /// <summary>
        /// The three scale boxes are drop-down lists whose six items come from the form resources;
        /// on OK their text is parsed as a byte.
        /// </summary>
        private ComboBox cbScaleIntervall;
        private ComboBox cbScaleGrade;
        private ComboBox cbScaleSpeed;
        private Label label7;
        private Label label6;
        private Label label4;
        private Label label2;
        private ComboBox cbNumber;

        // Delegate to add Text after an Thread is finished
        private delegate void StringDelegate(string text);

        // Delegate to call a void Member function without any parameters
        private delegate void VoidDelegate();

        /// <summary>
        /// Strings for all message boxes come from the embedded "pelroRix.TextResource", and a
        /// missing key makes GetString return null.
        /// </summary>
        private ResourceManager m_ResourceManager;

        // Services needed along the way
        ISTreadmillUserControl MyService;
        ISTerminalLCD6x4Panel MyServiceTerminal;
        ISTreadmillOptions MyServiceOptions;
        ISTreadmillGeneralConfig MyServiceGeneralConfig;

        // Constructor
        public StartProfile ()
        {
            InitializeComponent ();
            // Strings are looked up only when a message box is shown, so a missing resource turns
            // up only then, as a null text.
            m_ResourceManager = new ResourceManager("pelroRix.TextResource", Assembly.GetExecutingAssembly());
            // This runs after InitializeComponent because setting SelectedIndex to 2, the third of
            // six items, throws if the lists are still empty.
            cbScaleGrade.SelectedIndex = cbScaleIntervall.SelectedIndex = cbScaleSpeed.SelectedIndex = 2;
        }
        
        // save the services
        public void setService(ISTreadmillUserControl service, ISTreadmillOptions serviceOptions,ISTerminalLCD6x4Panel serviceTerminal,ISTreadmillGeneralConfig serviceGeneralConfig)
        {
            MyServiceGeneralConfig = serviceGeneralConfig;
            MyServiceOptions = serviceOptions;
            MyServiceTerminal = serviceTerminal;
            MyService = service;

            // get the amount of profiles in one workout
            byte Size = 0;
            // The service fills Size by reference; if this call throws, setService leaves before
            // the worker thread starts.
            MyService.GetProfListSize (ref Size);

            // empty the Combobox
            cbNumber.Items.Clear ();

            // create a thread to add the available protilenumbers to the combolist
            Thread addingThread = new Thread(new ParameterizedThreadStart (GetAllowedProfiles));
            // The byte is boxed as the thread argument, and cbNumber fills asynchronously, so it
            // can still be empty just after setService returns.
            addingThread.Start(Size);
        }

        // add all selectable profiles to the combobox and select the first one
        private void GetAllowedProfiles(object size)
        {
            byte i;
            // The unboxing cast must name byte exactly, matching the boxed value passed to Start.
            byte Size = (byte)size;
            
            // declearion of variables for the service functions,
            // not used in this function, but necessary for ServiceCall
            byte Calories = 0;
            byte ProfileNumber = 0;
            bool Selectable = false;
            for (i = 0; i < Size; i++)
            {
                // allowed profiles will be written to the combobox
                MyService.GetProfListEntry (i,ref ProfileNumber,ref Calories,ref Selectable );
                // Only selectable entries are listed; entries (3, selectable), (5, not), (7,
                // selectable) give the items "3" and "7".
                if (Selectable)
                {
                    // thread saveness
                    if (this.InvokeRequired)
                    {
                        StringDelegate sd = new StringDelegate(addProfile);
                        // Invoke blocks the worker until the UI thread has added the item, so
                        // items keep the service's list order.
                        this.Invoke(sd, new object[] { ProfileNumber.ToString() });
                    }
                    else
                    {
                        cbNumber.Items.Add (ProfileNumber.ToString ());
                    }
                }
            }

            // thread saveness
            if (this.InvokeRequired)
            {
                // This runs after every add has finished, so the first listed profile is selected;
                // an empty list leaves nothing selected.
                this.Invoke(new VoidDelegate(selectfirstProfile));
            }
            else
            {
                if (cbNumber.Items.Count > 0)
                {
                    // Same work as selectfirstProfile for the case where this method already runs
                    // on the UI thread.
                    cbNumber.SelectedIndex = 0;
                }
            }
        }

        // select first profile in the list
        private void selectfirstProfile ()
        {
            // Called through Invoke so the selection change happens on the thread that owns
            // cbNumber.
            if (cbNumber.Items.Count > 0)
            {
                cbNumber.SelectedIndex = 0;
            }
        }

        // add a profile to the combobox
        private void addProfile (string profileText)
        {
            // Called through Invoke from the worker thread; the text is built on the worker before
            // marshalling.
            cbNumber.Items.Add (profileText);
        }

        // user pressed cancel, colse this dialog
        private void btCancel_Click(object sender, EventArgs e)
        {
            // btCancel also carries DialogResult.Cancel, so a ShowDialog caller sees Cancel.
            this.Close();
        }

        // user pressed OK, start the chosen profile
        private void btOk_Click(object sender, EventArgs e)
        {
            // no double click, disbale the bottons
            btOk.Enabled = btCancel.Enabled = false;

            // Set CursorType to wait, since call might be slow for real MCUs
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // check whether mode is allowed not locked or on socket
                byte[] lockMask = new byte[0];
                // The service replaces the array; only its first byte is read, and an empty result
                // makes lockMask[0] throw, which the catch below reports. The start is refused if
                // bit 32 is set or all four low bits are set: 0x0F is refused, 0x07 passes.
                MyServiceGeneralConfig.GetLockMask(ref lockMask);

                if ((lockMask[0] & 32) == 32 || 
                    (lockMask[0] & 15) == 15)
                {
                    MyMessageBox.Show(m_ResourceManager.GetString("ModeNotPermitted"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly );
                    btOk.Enabled = true;
                    this.Cursor = Cursors.Default;
                    // This return runs inside try, so finally still resets the cursor and
                    // re-enables both buttons, and Close at the end is skipped, leaving the dialog
                    // open.
                    return;
                }

                // get the amount of profiles in one workout
                byte Size = 0;
                MyService.GetProfListSize (ref Size);
                
                byte i = 0;
                // declearion of variables for the service functions
                byte Calories = 0;
                byte ProfileNumber = 0;
                bool Selectable = false;

                // get the value of the chosen profile
                byte Number = byte.Parse(cbNumber.Text);

                // loop once through the menue profiles
                bool Found = false;
                // The first entry with a matching number decides; if it is not selectable, the
                // error is shown even when a later entry with the same number would be. An empty
                // cbNumber.Text makes byte.Parse throw before the walk, which the catch reports.
                for (i = 0; i < Size; i++)
                {
                    // get one profile
                    MyService.GetProfListEntry (i,ref ProfileNumber,ref Calories,ref Selectable );

                    // if the valueis equal to the value of the chosen profile
                    if (ProfileNumber == Number)
                    {
                        if (Selectable)
                        {
                            Found = true;
                            break;
                        }
                        else
                        {
                            // it is not Selectable
                            MyMessageBox.Show(m_ResourceManager.GetString ("ModeNotPermitted"), m_ResourceManager.GetString ("Error"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            btOk.Enabled = true;
                            this.Cursor = Cursors.Default;
                            return;
                        }
                    }
                }

                // check whether profile is selectable
                if (Found==false)
                {
                    // error message
                    MyMessageBox.Show(m_ResourceManager.GetString("ModeNotPermitted"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    // Reached when no entry has the chosen number, for example when the service
                    // list changed after the combo box was filled.
                    btOk.Enabled = true;
                    this.Cursor = Cursors.Default;
                    return;
                }

                // All three parses run even after one fails, so each bad field shows its own
                // message and focus ends on the last failing box.
                bool NumbersOkay = true;
                byte ScaleSpeed;
                byte ScaleGrade;
                byte ScaleInterval;

                // parse the combobox texts to byte
                if (!byte.TryParse ( cbScaleSpeed.Text ,out ScaleSpeed))
                {
                    // error message
                    MyMessageBox.Show(m_ResourceManager.GetString("SpeedScaleNotPermitted"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    cbScaleSpeed.Focus ();
                    NumbersOkay = false;
                }

                // parse the combobox texts to byte
                if (!byte.TryParse(cbScaleGrade.Text, out ScaleGrade))
                {
                    // error message
                    MyMessageBox.Show(m_ResourceManager.GetString("GradeScaleNotPermitted"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    cbScaleGrade.Focus();
                    NumbersOkay = false;
                }

                // parse the combobox texts to byte
                if (!byte.TryParse(cbScaleIntervall.Text, out ScaleInterval))
                {
                    // error message
                    MyMessageBox.Show(m_ResourceManager.GetString("IntervalScaleNotPermitted"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    cbScaleIntervall.Focus();
                    NumbersOkay = false;
                }

                // if all values are reasonable, start the profile and close the dialog
                if (NumbersOkay)
                {
                    // cbNumber is parsed again here and yields the same value as Number above.
                    MyService.StartProfile(byte.Parse(cbNumber.Text), ScaleSpeed, ScaleGrade, ScaleInterval);
                }
            }
            catch (Exception )
            {
                // error message
                MyMessageBox.Show (m_ResourceManager.GetString ("ErrorProfileMode"), m_ResourceManager.GetString ("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);  
                // Keeps the dialog open after a service or parse exception; finally runs before
                // the return and restores the buttons.
                return;
            }
            finally
            {
                // Set CursorType to default
                this.Cursor = Cursors.Default;

                // release disable of buttons
                btOk.Enabled = btCancel.Enabled = true;
            }

            // Reached after a successful start and also when a scale value failed to parse; only
            // the early returns and the catch keep the dialog open.
            this.Close ();

        }

        protected override void Dispose(bool disposing)
        {
            // Only the disposing path releases the designer container; base.Dispose then releases
            // the form and its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text, positions and the scale items are applied from the StartProfile resources. Setting
        /// AcceptButton and CancelButton makes Enter run btOk_Click and Escape run btCancel_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartProfile));
            this.label1 = new Label();
            this.label3 = new Label();
            this.btOk = new Button();
            this.btCancel = new Button();
            this.groupBox1 = new GroupBox();
            this.cbNumber = new ComboBox();
            this.cbScaleIntervall = new ComboBox();
            this.cbScaleGrade = new ComboBox();
            this.cbScaleSpeed = new ComboBox();
            this.label4 = new Label();
            this.label7 = new Label();
            this.label6 = new Label();
            this.label2 = new Label();
            this.label5 = new Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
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
            // btOk
            // 
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.Name = "btOk";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new EventHandler(this.btOk_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new EventHandler(this.btCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbNumber);
            this.groupBox1.Controls.Add(this.cbScaleIntervall);
            this.groupBox1.Controls.Add(this.cbScaleGrade);
            this.groupBox1.Controls.Add(this.cbScaleSpeed);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label3);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // cbNumber
            // 
            this.cbNumber.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbNumber.FormattingEnabled = true;
            resources.ApplyResources(this.cbNumber, "cbNumber");
            this.cbNumber.Name = "cbNumber";
            // 
            // cbScaleIntervall
            // 
            this.cbScaleIntervall.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbScaleIntervall.FormattingEnabled = true;
            this.cbScaleIntervall.Items.AddRange(new object[] {
            resources.GetString("cbScaleIntervall.Items"),
            resources.GetString("cbScaleIntervall.Items1"),
            resources.GetString("cbScaleIntervall.Items2"),
            resources.GetString("cbScaleIntervall.Items3"),
            resources.GetString("cbScaleIntervall.Items4"),
            resources.GetString("cbScaleIntervall.Items5")});
            resources.ApplyResources(this.cbScaleIntervall, "cbScaleIntervall");
            this.cbScaleIntervall.Name = "cbScaleIntervall";
            // 
            // cbScaleGrade
            // 
            this.cbScaleGrade.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbScaleGrade.FormattingEnabled = true;
            this.cbScaleGrade.Items.AddRange(new object[] {
            resources.GetString("cbScaleGrade.Items"),
            resources.GetString("cbScaleGrade.Items1"),
            resources.GetString("cbScaleGrade.Items2"),
            resources.GetString("cbScaleGrade.Items3"),
            resources.GetString("cbScaleGrade.Items4"),
            resources.GetString("cbScaleGrade.Items5")});
            resources.ApplyResources(this.cbScaleGrade, "cbScaleGrade");
            this.cbScaleGrade.Name = "cbScaleGrade";
            // 
            // cbScaleSpeed
            // 
            this.cbScaleSpeed.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbScaleSpeed.FormattingEnabled = true;
            this.cbScaleSpeed.Items.AddRange(new object[] {
            resources.GetString("cbScaleSpeed.Items"),
            resources.GetString("cbScaleSpeed.Items1"),
            resources.GetString("cbScaleSpeed.Items2"),
            resources.GetString("cbScaleSpeed.Items3"),
            resources.GetString("cbScaleSpeed.Items4"),
            resources.GetString("cbScaleSpeed.Items5")});
            resources.ApplyResources(this.cbScaleSpeed, "cbScaleSpeed");
            this.cbScaleSpeed.Name = "cbScaleSpeed";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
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
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // StartProfile
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StartProfile";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
