/*
 * Keeps a working copy of the general settings, copied from a Configuration on construction, so
 * that edits in the dialog do not reach the configuration until ApplySettingsToConfiguration
 * writes and saves them. Every setter and Changed method ignores a value equal to the current one
 * and otherwise stores it and calls SetModified, which marks GuiStatus as modified and sends
 * "Statuschanged". Applying resets GuiStatus to unmodified and notifies again, so a listener can
 * enable or disable an apply button from the two states. OpenConnectionFile also sends the chosen
 * path itself.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using GeneralSources.Observer.Complex;
using CommonClasses;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// Dialog component of GeneralSettings: holds the edited settings until they are applied to the
    /// configuration. Observers get "Statuschanged" when GuiStatus changes and the new value itself
    /// when a value was set here.
    /// </summary>
    public class DkGeneralSettings : Subject
    {
        /// <summary>
        /// Only two states; a value changed back to its saved one still leaves the status modified.
        /// </summary>
        public enum GuiStatusFlag { unmodified, modified }

        private Configuration MyConfiguration;
        /// <summary>
        /// Starts unmodified because the copies equal the configuration at this point.
        /// </summary>
        private GuiStatusFlag MyGuiStatus = GuiStatusFlag.unmodified;
        private string MyConnectionFile;
        private bool MyAutoConnect, MyPlayBuzzerSound, MyWindowsAlwaysOnTop;
        private Configuration.eStartUpAction MyStartUpAction;

        public DkGeneralSettings(Configuration configuration)
        {
            MyConfiguration = configuration;
            // Never null: GeneralSettings compares its notifications with this value.
            MyConnectionFile = configuration.ConnectionFile == null ? "" : configuration.ConnectionFile;
            MyAutoConnect = configuration.Autoconnect;
            MyPlayBuzzerSound = configuration.PlayBuzzerSound;
            MyWindowsAlwaysOnTop = configuration.WindowsAlwaysOnTop;
            MyStartUpAction = configuration.StartUpAction;
        }

        public GuiStatusFlag GuiStatus { get { return MyGuiStatus; } }
        public bool AutoConnect { get { return MyAutoConnect; } }
        public bool PlayBuzzerSound { get { return MyPlayBuzzerSound; } }
        public bool WindowsAlwaysOnTop { get { return MyWindowsAlwaysOnTop; } }
        public Configuration.eStartUpAction StartUpAction { get { return MyStartUpAction; } }

        public string ConnectionFile
        {
            get { return MyConnectionFile; }
            set
            {
                // Equal values return early, so setting the same file twice neither marks the
                // settings modified nor notifies.
                if (value == MyConnectionFile) return;
                MyConnectionFile = value;
                SetModified();
            }
        }

        public void AutoConnectChanged(bool value)
        {
            // Example: with autoconnect true, a call with true returns here; a call with false
            // stores it and notifies "Statuschanged".
            if (value == MyAutoConnect) return;
            MyAutoConnect = value;
            SetModified();
        }

        public void PlayBuzzerSoundChanged(bool value)
        {
            if (value == MyPlayBuzzerSound) return;
            MyPlayBuzzerSound = value;
            SetModified();
        }

        public void WindowsAlwaysOnTopChanged(bool value)
        {
            if (value == MyWindowsAlwaysOnTop) return;
            MyWindowsAlwaysOnTop = value;
            SetModified();
        }

        /// <summary>
        /// Called with the radio button that changed; only the checked one counts.
        /// </summary>
        public void StartUpActionChanged(object sender)
        {
            // The cast throws if sender is not a RadioButton.
            RadioButton rb = (RadioButton)sender;
            // Unchecking a button also raises a change event; only the newly checked one is
            // handled, so a switch between two buttons counts once.
            if (!rb.Checked) return;
            // Starting from the current value means a button with any other name leaves the action
            // unchanged and returns at the next check.
            Configuration.eStartUpAction action = MyStartUpAction;
            if (rb.Name == "rbFile") action = Configuration.eStartUpAction.ConnectionFile;
            else if (rb.Name == "rbLastConnection") action = Configuration.eStartUpAction.LastConnection;
            else if (rb.Name == "rbAutomaticSearch") action = Configuration.eStartUpAction.AutoSearch;
            if (action == MyStartUpAction) return;
            MyStartUpAction = action;
            SetModified();
        }

        /// <summary>
        /// Lets the user pick the connection file that is opened at start-up.
        /// </summary>
        public void OpenConnectionFile()
        {
            ResourceManager m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = m_ResourceManager.GetString("OpenFile");
            dlg.Filter = "ccc files (*.ccc)|*.ccc|All files (*.*)|*.*";
            // The file dialog starts in the configured data folder.
            dlg.InitialDirectory = MyConfiguration.DataFolder;
            dlg.CheckFileExists = true;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Goes through the property, so an unchanged file gives no "Statuschanged"; the
                // path itself is sent to observers either way.
                ConnectionFile = dlg.FileName;
                UpdateObservers(MyConnectionFile);
            }
        }

        /// <summary>
        /// Writes the edited values to the configuration and saves it.
        /// </summary>
        public void ApplySettingsToConfiguration()
        {
            MyConfiguration.ConnectionFile = MyConnectionFile;
            MyConfiguration.Autoconnect = MyAutoConnect;
            MyConfiguration.PlayBuzzerSound = MyPlayBuzzerSound;
            MyConfiguration.WindowsAlwaysOnTop = MyWindowsAlwaysOnTop;
            MyConfiguration.StartUpAction = MyStartUpAction;
            // If save throws, GuiStatus stays modified and no notification is sent.
            MyConfiguration.save();
            MyGuiStatus = GuiStatusFlag.unmodified;
            UpdateObservers("Statuschanged");
        }

        private void SetModified()
        {
            MyGuiStatus = GuiStatusFlag.modified;
            // Sent on every change, also when GuiStatus was already modified.
            UpdateObservers("Statuschanged");
        }
    }
}
