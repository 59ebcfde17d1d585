/*
 * Shows a settings dialog for start-up behaviour, the buzzer sound and keeping windows on top,
 * acting as the view of a DkGeneralSettings object that holds the working values. Control events
 * hand each new value to that object, and Update copies values it is told about back into the
 * matching control. Apply and OK write the working values into the Configuration through
 * ApplySettingsToConfiguration and then raise ConfigChanged, while Cancel only closes the form.
 * The constructor registers the form as observer and pushes every current value through Update
 * once, so the controls start out matching the configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GeneralSources.Observer.Complex;
using GeneralSources.Com;

using CommonClasses;
namespace WelreDor.GuiElements
{
    /// <summary>
    /// Observer der Klasse DkGeneralSettings
    /// </summary>
    public class GeneralSettings : Form, IGuiObserver
    {
        /// <summary>
        /// Meine Dialog-Komponente
        /// </summary>
        private DkGeneralSettings MyDk;

        private IContainer components;
        private Button btApply;
        private Button btOK;
        private Button btCancel;
        private GroupBox gbStartup;
        private Button btSelectConnectionFile;
        private TextBox tbConnectionFile;
        private CheckBox cbAutoConnect;
        private GroupBox gbBuzzer;
        private CheckBox cbPlayBuzzerSound;
        private RadioButton rbAutomaticSearch;
        private RadioButton rbLastConnection;
        private RadioButton rbFile;
        private GroupBox gbWindows;
        private CheckBox cbWindowsOnTop;
        private Panel panel1;

        /// <summary>
        /// Raised after settings have been written to the configuration; with no subscriber it is
        /// null and is skipped.
        /// </summary>
        public event VoidDelegate ConfigChanged;

        /// <summary>
        /// Konstruktor der Klasse GeneralSettings.
        /// </summary>
        /// <param name="configuration">Datenquelle fuer alle relevanten Informationen.</param>
        public GeneralSettings(Configuration configuration)
        {
            InitializeComponent();

            MyDk = new DkGeneralSettings(configuration);
            MyDk.AddObserver(this);
            // Each current value is passed as the update reason, so the matching branch of Update
            // sets its control; handlers wired in InitializeComponent are already attached, so
            // these assignments can raise CheckedChanged or TextChanged back into MyDk.
            Update(MyDk, MyDk.ConnectionFile);
            Update(MyDk, MyDk.AutoConnect);
            Update(MyDk, MyDk.PlayBuzzerSound);
            Update(MyDk, MyDk.StartUpAction);
            Update(MyDk, MyDk.WindowsAlwaysOnTop);
            // Attached only after the initial Update calls, so setting cbAutoConnect from the
            // configuration does not call AutoConnectChanged.
            cbAutoConnect.CheckedChanged += new EventHandler(cbAutoConnect_CheckedChanged);

            List<String> myList = ComPortLister.ListComPorts();
            myList.Sort();
        }


        /// <summary>
        /// Wird aufgerufen, wenn der Benutzer den Button drueckt, um eine neue Datei anzugeben.
        /// Zeit der Datei wird ueber eine Form ermittelt, die anschliessend angezeigt wird.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btSelectConnectionFile_Click(object sender, EventArgs e)
        {
            // Choosing the file is left to MyDk; the text box shows the new path only when Update
            // is called with that value.
            MyDk.OpenConnectionFile();
        }

        /// <summary>
        /// Wird von der Dialog-Komponente aufgerufen, wenn sich ein Wert oder der Status geaendert hat.
        /// </summary>
        public void Update(GeneralSources.Observer.Complex.Subject subject, Object updateReason)
        {
            // Initialisierung alle Elemente entsprechend Einstellungen der .Config-Datei
            if (updateReason.Equals("Statuschanged"))
            {
                // "Statuschanged" reports a status change rather than a value; Apply is enabled
                // only while the status is modified.
                btApply.Enabled = (MyDk.GuiStatus == DkGeneralSettings.GuiStatusFlag.modified);
            }

            // Reasons are matched by value through Equals, not by which property changed, so a
            // boxed true matches every bool property that is currently true and refreshes each of
            // those controls; a null reason throws at the first Equals call.
            if (updateReason.Equals(MyDk.WindowsAlwaysOnTop))
            {
                cbWindowsOnTop.Checked = MyDk.WindowsAlwaysOnTop;
            }

            if (updateReason.Equals(MyDk.StartUpAction))
            {
                // A StartUpAction outside these three values leaves the radio buttons as they are;
                // checking one button unchecks the others because all three sit in panel1.
                if (MyDk.StartUpAction == Configuration.eStartUpAction.LastConnection)
                {
                    rbLastConnection.Checked = true;
                }
                else if (MyDk.StartUpAction == Configuration.eStartUpAction.ConnectionFile)
                {
                    rbFile.Checked = true;
                }
                else if (MyDk.StartUpAction == Configuration.eStartUpAction.AutoSearch)
                {
                    rbAutomaticSearch.Checked = true;
                }
            }

            if (updateReason.Equals(MyDk.PlayBuzzerSound))
            {
                cbPlayBuzzerSound.Checked = MyDk.PlayBuzzerSound;
            }

            if (updateReason.Equals(MyDk.ConnectionFile))
            {
                tbConnectionFile.Text = MyDk.ConnectionFile;
            }

            if (updateReason.Equals(MyDk.AutoConnect))
            {
                cbAutoConnect.Checked = MyDk.AutoConnect;
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Benutzer den Button Apply drueckt.
        /// Setzt die Einstellungen im Controller-Modul.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btApply_Click(object sender, EventArgs e)
        {
            // Writes the working values into the Configuration before ConfigChanged is raised, so
            // listeners read the new values.
            MyDk.ApplySettingsToConfiguration();
            // Apply stays disabled until a "Statuschanged" update reports the modified status
            // again.
            btApply.Enabled = false;
            if (ConfigChanged != null)
            {
                ConfigChanged();
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Benutzer den Button OK drueckt.
        /// Setzt die Einstellungen im Controller-Modul.
        /// Schliesst die Form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btOK_Click(object sender, EventArgs e)
        {
            // Reuses the Apply handler, so settings are written and ConfigChanged raised before
            // the form closes.
            btApply_Click(sender, e);
            Close();
            if (ConfigChanged != null)
            {
                ConfigChanged();
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Benutzer den Button Cancel drueckt.
        /// Schliesst die Form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btCancel_Click(object sender, EventArgs e)
        {
            // Closes without calling ApplySettingsToConfiguration, so the Configuration keeps its
            // previous values.
            Close();
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Benutzer die Checkbox cbAutoconnect geaendert hat.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbAutoConnect_CheckedChanged(object sender, EventArgs e)
        {
            MyDk.AutoConnectChanged(cbAutoConnect.Checked);
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Benutzer die Checkbox cbPlayBuzzerSound geandert hat.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbPlayBuzzerSound_CheckedChanged(object sender, EventArgs e)
        {
            MyDk.PlayBuzzerSoundChanged(cbPlayBuzzerSound.Checked);
        }

        /// <summary>
        /// Wird aufgerufen, wenn sich der Text der Textbox ConnectionFile aendert.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbConnectionFile_TextChanged(object sender, EventArgs e)
        {
            // Runs on every text change, including each keystroke and the assignment in Update, so
            // MyDk holds the box's current text.
            MyDk.ConnectionFile = tbConnectionFile.Text;
        }

        /// <summary>
        /// Wird aufgerufen, wenn sich die Radiobuttons des Startup Settings aendern.
        /// </summary>
        private void rbstartup_CheckedChanged(object sender, EventArgs e)
        {
            // All three start-up radio buttons share this handler, and switching raises
            // CheckedChanged for both the button being unchecked and the one being checked; MyDk
            // gets the sender to tell which button fired.
            MyDk.StartUpActionChanged(sender);
        }

        /// <summary>
        /// Wird aufgerufen, wenn sich die Checkbox cbWindowsOnTop aendert.
        /// </summary>
        private void cbWindowsOnTop_CheckedChanged(object sender, EventArgs e)
        {
            MyDk.WindowsAlwaysOnTopChanged(cbWindowsOnTop.Checked);
        }

        /// <summary>
        /// Disposes the designer component container only on explicit disposal, then the form
        /// itself.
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
        /// Texts, positions and sizes come from the form's resources via ApplyResources;
        /// AcceptButton is Apply, so Enter applies without closing, and Escape triggers Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GeneralSettings));
            this.btApply = new Button();
            this.btOK = new Button();
            this.btCancel = new Button();
            this.gbStartup = new GroupBox();
            this.tbConnectionFile = new TextBox();
            this.panel1 = new Panel();
            this.rbFile = new RadioButton();
            this.rbAutomaticSearch = new RadioButton();
            this.rbLastConnection = new RadioButton();
            this.cbAutoConnect = new CheckBox();
            this.btSelectConnectionFile = new Button();
            this.gbBuzzer = new GroupBox();
            this.cbPlayBuzzerSound = new CheckBox();
            this.gbWindows = new GroupBox();
            this.cbWindowsOnTop = new CheckBox();
            this.gbStartup.SuspendLayout();
            this.panel1.SuspendLayout();
            this.gbBuzzer.SuspendLayout();
            this.gbWindows.SuspendLayout();
            this.SuspendLayout();
            // 
            // btApply
            // 
            resources.ApplyResources(this.btApply, "btApply");
            this.btApply.Name = "btApply";
            this.btApply.UseVisualStyleBackColor = true;
            this.btApply.Click += new EventHandler(this.btApply_Click);
            // 
            // btOK
            // 
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new EventHandler(this.btCancel_Click);
            // 
            // gbStartup
            // 
            resources.ApplyResources(this.gbStartup, "gbStartup");
            this.gbStartup.Controls.Add(this.tbConnectionFile);
            this.gbStartup.Controls.Add(this.panel1);
            this.gbStartup.Controls.Add(this.cbAutoConnect);
            this.gbStartup.Controls.Add(this.btSelectConnectionFile);
            this.gbStartup.Name = "gbStartup";
            this.gbStartup.TabStop = false;
            // 
            // tbConnectionFile
            // 
            resources.ApplyResources(this.tbConnectionFile, "tbConnectionFile");
            this.tbConnectionFile.Name = "tbConnectionFile";
            this.tbConnectionFile.TextChanged += new EventHandler(this.tbConnectionFile_TextChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.rbFile);
            this.panel1.Controls.Add(this.rbAutomaticSearch);
            this.panel1.Controls.Add(this.rbLastConnection);
            this.panel1.Name = "panel1";
            // 
            // rbFile
            // 
            resources.ApplyResources(this.rbFile, "rbFile");
            this.rbFile.Name = "rbFile";
            this.rbFile.TabStop = true;
            this.rbFile.UseVisualStyleBackColor = true;
            this.rbFile.CheckedChanged += new EventHandler(this.rbstartup_CheckedChanged);
            // 
            // rbAutomaticSearch
            // 
            resources.ApplyResources(this.rbAutomaticSearch, "rbAutomaticSearch");
            this.rbAutomaticSearch.Name = "rbAutomaticSearch";
            this.rbAutomaticSearch.TabStop = true;
            this.rbAutomaticSearch.UseVisualStyleBackColor = true;
            this.rbAutomaticSearch.CheckedChanged += new EventHandler(this.rbstartup_CheckedChanged);
            // 
            // rbLastConnection
            // 
            resources.ApplyResources(this.rbLastConnection, "rbLastConnection");
            this.rbLastConnection.Name = "rbLastConnection";
            this.rbLastConnection.TabStop = true;
            this.rbLastConnection.UseVisualStyleBackColor = true;
            this.rbLastConnection.CheckedChanged += new EventHandler(this.rbstartup_CheckedChanged);
            // 
            // cbAutoConnect
            // 
            resources.ApplyResources(this.cbAutoConnect, "cbAutoConnect");
            this.cbAutoConnect.Name = "cbAutoConnect";
            this.cbAutoConnect.UseVisualStyleBackColor = true;
            // 
            // btSelectConnectionFile
            // 
            resources.ApplyResources(this.btSelectConnectionFile, "btSelectConnectionFile");
            this.btSelectConnectionFile.Name = "btSelectConnectionFile";
            this.btSelectConnectionFile.UseVisualStyleBackColor = true;
            this.btSelectConnectionFile.Click += new EventHandler(this.btSelectConnectionFile_Click);
            // 
            // gbBuzzer
            // 
            resources.ApplyResources(this.gbBuzzer, "gbBuzzer");
            this.gbBuzzer.Controls.Add(this.cbPlayBuzzerSound);
            this.gbBuzzer.Name = "gbBuzzer";
            this.gbBuzzer.TabStop = false;
            // 
            // cbPlayBuzzerSound
            // 
            resources.ApplyResources(this.cbPlayBuzzerSound, "cbPlayBuzzerSound");
            this.cbPlayBuzzerSound.Name = "cbPlayBuzzerSound";
            this.cbPlayBuzzerSound.UseVisualStyleBackColor = true;
            this.cbPlayBuzzerSound.CheckedChanged += new EventHandler(this.cbPlayBuzzerSound_CheckedChanged);
            // 
            // gbWindows
            // 
            resources.ApplyResources(this.gbWindows, "gbWindows");
            this.gbWindows.Controls.Add(this.cbWindowsOnTop);
            this.gbWindows.Name = "gbWindows";
            this.gbWindows.TabStop = false;
            // 
            // cbWindowsOnTop
            // 
            resources.ApplyResources(this.cbWindowsOnTop, "cbWindowsOnTop");
            this.cbWindowsOnTop.Name = "cbWindowsOnTop";
            this.cbWindowsOnTop.UseVisualStyleBackColor = true;
            this.cbWindowsOnTop.CheckedChanged += new EventHandler(this.cbWindowsOnTop_CheckedChanged);
            // 
            // GeneralSettings
            // 
            this.AcceptButton = this.btApply;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.gbWindows);
            this.Controls.Add(this.gbBuzzer);
            this.Controls.Add(this.gbStartup);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btApply);
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.Name = "GeneralSettings";
            this.gbStartup.ResumeLayout(false);
            this.gbStartup.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.gbBuzzer.ResumeLayout(false);
            this.gbBuzzer.PerformLayout();
            this.gbWindows.ResumeLayout(false);
            this.gbWindows.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
