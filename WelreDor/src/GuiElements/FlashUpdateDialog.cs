/*
 * Lets a user pick a .bin file, check a key typed into the dialog, and hand the device and file to
 * a ProgramForm that programs the device. The dialog is an observer of a FlashUpdateDialogCore,
 * which holds the device, the file's data and the services; the dialog's Update method copies the
 * versions from the core into read-only text boxes. The program button is enabled once a file
 * software version is shown. While ProgramForm runs, this dialog is disabled. ProgramForm calls
 * endProgramming when it finishes, which re-enables the dialog, marks success with
 * DialogResult.Yes and closes it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using CodeGenerator;


namespace WelreDor.GuiElements
{
	/// <summary>
	/// Summary description for FlashUpdateDialog.
	/// </summary>
	public class FlashUpdateDialog : System.Windows.Forms.Form, GeneralSources.Observer.Complex.IGuiObserver, GeneralSources.Observer.Complex.IObserver
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox gbFile;
		private System.Windows.Forms.TextBox tbFileName;
		private System.Windows.Forms.Label lbFile;
		private System.Windows.Forms.Button btBrowseFile;
		private System.Windows.Forms.TextBox tbFileSoftWareVersion;
		private System.Windows.Forms.Label lbFileProductId;
		private System.Windows.Forms.GroupBox gbDeviceInfo;
		private System.Windows.Forms.TextBox tbCurrentSoftwareVersion;
		private System.Windows.Forms.Label lbCurrentProductID;
		private System.Windows.Forms.Button btProgramDevice;
		private System.Windows.Forms.TextBox tbUpdateKey;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonInfoKey;

        /// <summary>
        /// Source of every localized message and title, read from the "WelreDor.TextResource"
        /// resources of this assembly.
        /// </summary>
        private System.Resources.ResourceManager m_ResourceManager;
        private FlashUpdateDialogCore MyCore;
        /// <summary>
        /// Stays null until setFailsafeComponent is called, and is passed unchanged to each
        /// ProgramForm created in btProgramDevice_Click.
        /// </summary>
        private pelroRix.FailSafeComponent MyFailsafeComponent;

        public FlashUpdateDialog()
		{
            InitializeComponent();
            // The default result is OK; endProgramming changes it to Yes only after a successful
            // update.
            this.DialogResult = DialogResult.OK;
            m_ResourceManager = new System.Resources.ResourceManager("WelreDor.TextResource", System.Reflection.Assembly.GetExecutingAssembly());
            MyCore = new FlashUpdateDialogCore();

            // Registering before any notification lets the core's updates reach this dialog's
            // Update method.
            MyCore.AddObserver(this);

            // The device version is requested only once the window handle exists, when the text
            // boxes can be filled.
            this.HandleCreated += new System.EventHandler(FlashUpdateDialog_HandleCreated);

        }

        private void FlashUpdateDialog_HandleCreated(object sender, System.EventArgs e)
        {
            // Asks the core to notify its observers with the device reason, so Update can copy the
            // core's current software version into the device box.
            MyCore.UpdateObservers("UPDATEDEVICE");
        }



        /// <summary>
        /// Hands the device to the core; the dialog itself keeps no reference to it.
        /// </summary>
        public void SetDevice(IDeviceObject device)
        {
            MyCore.setDevice(device);
        }

        public bool SelectFile()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = m_ResourceManager.GetString("OpenFile");
            fileDialog.CheckFileExists = true;
            fileDialog.Filter = "bin files (*.bin)|*.bin";
            fileDialog.FilterIndex = 1;
            fileDialog.Multiselect = false;
            fileDialog.Title = m_ResourceManager.GetString("SelectFile");
            fileDialog.RestoreDirectory = true;
            // Cancelling the picker returns false and leaves the current file name untouched.
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                string sb;
                // The core checks the file against this application's version; on failure sb holds
                // the reason, which is appended to the message.
                if (!MyCore.verifyFile(fileDialog.FileName, Application.ProductVersion, out sb))
                {
                    CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("FileNotValid") + Environment.NewLine + sb,
                                                    m_ResourceManager.GetString("Error"),
                                                        MessageBoxButtons.OK,
                                                        MessageBoxIcon.Error,
                                                        MessageBoxDefaultButton.Button1,
                                                        MessageBoxOptions.DefaultDesktopOnly);
                    return false;
                }
                // The path is shown only after the file has passed the check, so the box never
                // names a rejected file.
                tbFileName.Text = fileDialog.FileName;
                return true;
            }
            return false;
        }

        public void Update(GeneralSources.Observer.Complex.Subject subject, object updateReason)
        {
            // The reason is compared against these exact strings; any other reason changes neither
            // version box.
            if (updateReason.Equals("UDPATEFILE"))
            {
                tbFileSoftWareVersion.Text = MyCore.FileSoftWareVersion;
            }
            else if (updateReason.Equals("UPDATEDEVICE"))
            {
                tbCurrentSoftwareVersion.Text = MyCore.SWVersion;
            }
            // Runs for every reason, so the program button is enabled whenever a file version is
            // shown. Nothing in this method disables it again.
            if (tbFileSoftWareVersion.Text != "")
            {
                btProgramDevice.Enabled = true;
            }
        }


        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlashUpdateDialog));
            this.gbFile = new System.Windows.Forms.GroupBox();
            this.buttonInfoKey = new System.Windows.Forms.Button();
            this.tbUpdateKey = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tbFileName = new System.Windows.Forms.TextBox();
            this.lbFile = new System.Windows.Forms.Label();
            this.btBrowseFile = new System.Windows.Forms.Button();
            this.tbFileSoftWareVersion = new System.Windows.Forms.TextBox();
            this.lbFileProductId = new System.Windows.Forms.Label();
            this.gbDeviceInfo = new System.Windows.Forms.GroupBox();
            this.tbCurrentSoftwareVersion = new System.Windows.Forms.TextBox();
            this.lbCurrentProductID = new System.Windows.Forms.Label();
            this.btProgramDevice = new System.Windows.Forms.Button();
            this.gbFile.SuspendLayout();
            this.gbDeviceInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbFile
            // 
            this.gbFile.AccessibleDescription = null;
            this.gbFile.AccessibleName = null;
            resources.ApplyResources(this.gbFile, "gbFile");
            this.gbFile.BackgroundImage = null;
            this.gbFile.Controls.Add(this.buttonInfoKey);
            this.gbFile.Controls.Add(this.tbUpdateKey);
            this.gbFile.Controls.Add(this.label1);
            this.gbFile.Controls.Add(this.tbFileName);
            this.gbFile.Controls.Add(this.lbFile);
            this.gbFile.Controls.Add(this.btBrowseFile);
            this.gbFile.Controls.Add(this.tbFileSoftWareVersion);
            this.gbFile.Controls.Add(this.lbFileProductId);
            this.gbFile.Font = null;
            this.gbFile.Name = "gbFile";
            this.gbFile.TabStop = false;
            // 
            // buttonInfoKey
            // 
            this.buttonInfoKey.AccessibleDescription = null;
            this.buttonInfoKey.AccessibleName = null;
            resources.ApplyResources(this.buttonInfoKey, "buttonInfoKey");
            this.buttonInfoKey.Font = null;
            this.buttonInfoKey.Name = "buttonInfoKey";
            this.buttonInfoKey.UseVisualStyleBackColor = true;
            this.buttonInfoKey.Click += new System.EventHandler(this.buttonInfoKey_Click);
            // 
            // tbUpdateKey
            // 
            this.tbUpdateKey.AccessibleDescription = null;
            this.tbUpdateKey.AccessibleName = null;
            resources.ApplyResources(this.tbUpdateKey, "tbUpdateKey");
            this.tbUpdateKey.BackgroundImage = null;
            this.tbUpdateKey.Font = null;
            this.tbUpdateKey.Name = "tbUpdateKey";
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            // 
            // tbFileName
            // 
            this.tbFileName.AccessibleDescription = null;
            this.tbFileName.AccessibleName = null;
            resources.ApplyResources(this.tbFileName, "tbFileName");
            this.tbFileName.BackgroundImage = null;
            this.tbFileName.Font = null;
            this.tbFileName.Name = "tbFileName";
            this.tbFileName.ReadOnly = true;
            // 
            // lbFile
            // 
            this.lbFile.AccessibleDescription = null;
            this.lbFile.AccessibleName = null;
            resources.ApplyResources(this.lbFile, "lbFile");
            this.lbFile.Font = null;
            this.lbFile.Name = "lbFile";
            // 
            // btBrowseFile
            // 
            this.btBrowseFile.AccessibleDescription = null;
            this.btBrowseFile.AccessibleName = null;
            resources.ApplyResources(this.btBrowseFile, "btBrowseFile");
            this.btBrowseFile.BackgroundImage = null;
            this.btBrowseFile.Font = null;
            this.btBrowseFile.Name = "btBrowseFile";
            this.btBrowseFile.Click += new System.EventHandler(this.btBrowseFile_Click);
            // 
            // tbFileSoftWareVersion
            // 
            this.tbFileSoftWareVersion.AccessibleDescription = null;
            this.tbFileSoftWareVersion.AccessibleName = null;
            resources.ApplyResources(this.tbFileSoftWareVersion, "tbFileSoftWareVersion");
            this.tbFileSoftWareVersion.BackgroundImage = null;
            this.tbFileSoftWareVersion.Font = null;
            this.tbFileSoftWareVersion.Name = "tbFileSoftWareVersion";
            this.tbFileSoftWareVersion.ReadOnly = true;
            // 
            // lbFileProductId
            // 
            this.lbFileProductId.AccessibleDescription = null;
            this.lbFileProductId.AccessibleName = null;
            resources.ApplyResources(this.lbFileProductId, "lbFileProductId");
            this.lbFileProductId.Font = null;
            this.lbFileProductId.Name = "lbFileProductId";
            // 
            // gbDeviceInfo
            // 
            this.gbDeviceInfo.AccessibleDescription = null;
            this.gbDeviceInfo.AccessibleName = null;
            resources.ApplyResources(this.gbDeviceInfo, "gbDeviceInfo");
            this.gbDeviceInfo.BackgroundImage = null;
            this.gbDeviceInfo.Controls.Add(this.tbCurrentSoftwareVersion);
            this.gbDeviceInfo.Controls.Add(this.lbCurrentProductID);
            this.gbDeviceInfo.Font = null;
            this.gbDeviceInfo.Name = "gbDeviceInfo";
            this.gbDeviceInfo.TabStop = false;
            // 
            // tbCurrentSoftwareVersion
            // 
            this.tbCurrentSoftwareVersion.AccessibleDescription = null;
            this.tbCurrentSoftwareVersion.AccessibleName = null;
            resources.ApplyResources(this.tbCurrentSoftwareVersion, "tbCurrentSoftwareVersion");
            this.tbCurrentSoftwareVersion.BackgroundImage = null;
            this.tbCurrentSoftwareVersion.Font = null;
            this.tbCurrentSoftwareVersion.Name = "tbCurrentSoftwareVersion";
            this.tbCurrentSoftwareVersion.ReadOnly = true;
            // 
            // lbCurrentProductID
            // 
            this.lbCurrentProductID.AccessibleDescription = null;
            this.lbCurrentProductID.AccessibleName = null;
            resources.ApplyResources(this.lbCurrentProductID, "lbCurrentProductID");
            this.lbCurrentProductID.Font = null;
            this.lbCurrentProductID.Name = "lbCurrentProductID";
            // 
            // btProgramDevice
            // 
            this.btProgramDevice.AccessibleDescription = null;
            this.btProgramDevice.AccessibleName = null;
            resources.ApplyResources(this.btProgramDevice, "btProgramDevice");
            this.btProgramDevice.BackgroundImage = null;
            this.btProgramDevice.Font = null;
            this.btProgramDevice.Name = "btProgramDevice";
            this.btProgramDevice.Click += new System.EventHandler(this.btProgramDevice_Click);
            // 
            // FlashUpdateDialog
            // 
            this.AcceptButton = this.btProgramDevice;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.btProgramDevice);
            this.Controls.Add(this.gbDeviceInfo);
            this.Controls.Add(this.gbFile);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FlashUpdateDialog";
            this.Load += new System.EventHandler(this.FlashUpdateDialog_Load);
            this.gbFile.ResumeLayout(false);
            this.gbFile.PerformLayout();
            this.gbDeviceInfo.ResumeLayout(false);
            this.gbDeviceInfo.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Returns nothing to the caller; on failure SelectFile has already informed the user.
        /// </summary>
        private void btBrowseFile_Click(object sender, System.EventArgs e)
        {
            SelectFile();
        }

        /// <summary>
        /// Must be called before the program button is used, or ProgramForm receives null.
        /// </summary>
        public void setFailsafeComponent(pelroRix.FailSafeComponent failsafe)
        {
            MyFailsafeComponent = failsafe;
        }

        private void btProgramDevice_Click(object sender, System.EventArgs e)
        {
            string swVersion;
            string masterKey, masterKeyLast;
            string serialKey, serialKeyLast;
            char os, pHead, pType;
            uint serialNumber;
            

            try
            {
                swVersion = MyCore.FileSoftWareVersion;
                masterKey = CommonClasses.CommonFunctions.GetMasterKey(swVersion, true);
                masterKeyLast = CommonClasses.CommonFunctions.GetMasterKey(swVersion, false);

                // Master keys come from the file's software version alone and are tried first.
                // Reading the device serial number only happens when neither master key matches.
                if ((tbUpdateKey.Text.Equals(masterKey) == false) && (tbUpdateKey.Text.Equals(masterKeyLast) == false))
                {
                    os = ' ';
                    pHead = ' ';
                    pType = ' ';
                    // Start values for the by-ref call below; GetSerialNumber fills in the
                    // device's actual values.
                    serialNumber = 1;
                    MyCore.MyGeneralConfigService.GetSerialNumber(ref os, ref pHead, ref pType, ref serialNumber);
                    serialKey = CommonClasses.CommonFunctions.getSerialKey(os, pHead, pType, serialNumber, swVersion, true);
                    serialKeyLast = CommonClasses.CommonFunctions.getSerialKey(os, pHead, pType, serialNumber, swVersion, false);

                    // The key is accepted if it equals any one of four strings: two master keys or
                    // two serial keys. The serial keys are built from the device serial parts plus
                    // the file's software version.
                    if ((tbUpdateKey.Text.Equals(serialKey) == false) && (tbUpdateKey.Text.Equals(serialKeyLast) == false))
                    {
                        CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("FirmwareUpdateWrongKey"),
                                                       m_ResourceManager.GetString("Error"),
                                                        MessageBoxButtons.OK,
                                                        MessageBoxIcon.Error,
                                                        MessageBoxDefaultButton.Button1,
                                                        MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }
                }
            }
            catch (Exception)
            {
                CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("FirmwareUpdateWrongKey"),
                                                       m_ResourceManager.GetString("Error"),
                                                        MessageBoxButtons.OK,
                                                        MessageBoxIcon.Error,
                                                        MessageBoxDefaultButton.Button1,
                                                        MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            ProgramForm form;
            try
            { 
                form = new ProgramForm(MyCore.device, MyCore.MyFlashUpdateService, MyCore.MyPages, new ProgramForm.DelegateEndProccessing(endProgramming));
                form.setFailsafeComponent(MyFailsafeComponent);
            }
            catch (System.Exception )
            {
                CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("ErrorGeneral"),
                                                    m_ResourceManager.GetString("Error"),
                                                    MessageBoxButtons.OK,
                                                    MessageBoxIcon.Error,
                                                    MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.DefaultDesktopOnly);
                tbFileName.Focus();
                return ;
            }

            // ProgramForm is shown modeless, so this dialog is disabled to block further input. It
            // is re-enabled only by endProgramming.
            btProgramDevice.Enabled = false;
            form.Show();
            Enabled = false;
            form.Program(MyCore.FileSoftWareVersion, MyCore.FiledefaultType, MyCore.FileDefaultSubType);
 
        }

        /// <summary>
        /// Callback given to ProgramForm. Close goes through Invoke so it runs on the thread that
        /// owns this form's handle, which lets the callback arrive from another thread.
        /// </summary>
        internal void endProgramming(bool updateDone)
        {
            Enabled = true;
            if ((updateDone == true)) 
            {
                this.DialogResult = DialogResult.Yes;
            }
            this.Invoke (new VoidDelegate(Close));
        }

        private void FlashUpdateDialog_Load(object sender, System.EventArgs e)
        {
       
        }

        /// <summary>
        /// Only shows a localized help text about the update key; it changes no state.
        /// </summary>
        private void buttonInfoKey_Click(object sender, EventArgs e)
        {
            CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("UpdateKeyInformation"),
                                                   m_ResourceManager.GetString("Information"),
                                                   MessageBoxButtons.OK,
                                                   MessageBoxIcon.Information,
                                                   MessageBoxDefaultButton.Button1,
                                                   MessageBoxOptions.DefaultDesktopOnly);
        }

        /// <summary>
        /// Parameterless delegate used to pass Close to Invoke in endProgramming.
        /// </summary>
        public delegate void VoidDelegate();
     }
}
