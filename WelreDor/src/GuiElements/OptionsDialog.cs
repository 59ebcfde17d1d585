/*
 * Lets the user view and change the device's options, grouped into tabs by category. setDevice
 * finds the options and panel services on the device and calls ReadOptions, which loads the option
 * map, queries each option's value and limits, wraps each in a DisplayProperty, sorts them and
 * rebuilds the tabs in ShowProperties. Apply sends each dirty property with the keep-alive
 * stopped, then reads everything again; closing with dirty values asks first. Backup writes the
 * properties as XML; LoadRestoreFile reads such a file into MyRestoreValues, which each following
 * ReadOptions lays over the user options as pending changes until Apply clears it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CommonClasses;
using GeneralSources.ListView;
using WelreDor.PropertyControl;
using XDOP.schemas_galdevia_org.service;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// Shows the options of the option map, one page per category, each option as a DisplayProperty
    /// with the value read from the device. Apply writes the changed values in the order of their
    /// priority and reads all values again. Admin options stay locked (DisplayProperty's adminpwSet):
    /// no admin password is entered here, so neither the editors nor a restore change them. A backup
    /// (.cco) holds the serialized DisplayProperties; restoring one shows its values as changes to
    /// be applied.
    /// </summary>
    public class OptionsDialog : Form
    {
        /// <summary>
        /// Lets setDevice call itself again on the UI thread through Invoke.
        /// </summary>
        public delegate void SetDeviceDelegate(CodeGenerator.IDeviceObject device);

        /// <summary>
        /// The option map, in the program's html folder.
        /// </summary>
        public static string MapFile = Application.StartupPath + "\\html\\MCU4-5 Options Map.xml";
        private ResourceManager m_ResourceManager;
        private TabControl tcCategories;
        private Button btApply;
        private OptionMapXml MyMap;
        /// <summary>
        /// Rebuilt wholesale by ReadOptions or replaced by a restore; ShowProperties, Apply, Backup
        /// and IsModified all work on this list.
        /// </summary>
        private List<DisplayProperty> MyProperties = new List<DisplayProperty>();
        /// <summary>
        /// Values of the restored file by OptionsNumberText.
        /// </summary>
        private Dictionary<string, int> MyRestoreValues = new Dictionary<string, int>();
        private ISTreadmillOptions MyOptionsService;
        private ISTerminalLCD6x4Panel MyUserInterfaceService;
        /// <summary>
        /// Optional; when set, Apply stops it before the writes and restarts it afterwards.
        /// </summary>
        private pelroRix.FailSafeComponent MyFailsafeComponent;

        public OptionsDialog()
        {
            m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            this.tcCategories = new TabControl();
            this.tcCategories.Dock = DockStyle.Fill;
            this.btApply = new Button();
            this.btApply.Text = m_ResourceManager.GetString("Apply");
            // Disabled until setDevice finds an options service.
            this.btApply.Enabled = false;
            this.btApply.Click += new EventHandler(btApply_Click);
            Button btBackup = new Button();
            btBackup.Text = m_ResourceManager.GetString("Backup");
            btBackup.Click += new EventHandler(btBackup_Click);
            Button btRestore = new Button();
            btRestore.Text = "Restore";
            btRestore.Click += new EventHandler(btRestore_Click);
            Button btClose = new Button();
            btClose.Text = "Close";
            btClose.Click += delegate { Close(); };
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 35;
            // RightToLeft flow puts btClose at the right, so from left to right the buttons read
            // Backup, Restore, Apply, Close.
            buttons.Controls.AddRange(new Control[] { btClose, this.btApply, btRestore, btBackup });
            this.Controls.Add(this.tcCategories);
            this.Controls.Add(buttons);
            this.Text = m_ResourceManager.GetString("Options");
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.FormClosing += new FormClosingEventHandler(OptionsDialog_FormClosing);
        }

        public void setFailsafeComponent(pelroRix.FailSafeComponent failsafe)
        {
            MyFailsafeComponent = failsafe;
        }

        /// <summary>
        /// Reads the options from the device; null (connection lost) only locks Apply.
        /// </summary>
        public void setDevice(CodeGenerator.IDeviceObject device)
        {
            // Device callbacks may arrive on another thread; the call is moved to the UI thread
            // and waited for before any control is touched.
            if (InvokeRequired)
            {
                Invoke(new SetDeviceDelegate(setDevice), device);
                return;
            }
            // Both services are cleared first, so a null device or one without them leaves no
            // service from a previous device.
            MyOptionsService = null;
            MyUserInterfaceService = null;
            if (device != null)
            {
                foreach (CodeGenerator.IServiceObject o in device.Services)
                {
                    if (o.ServiceType.Equals(TreadmillOptions.CodeGeneratorServiceType))
                        MyOptionsService = (ISTreadmillOptions)o;
                    if (o.ServiceType.Equals(TerminalLCD6x4Panel.CodeGeneratorServiceType))
                        MyUserInterfaceService = (ISTerminalLCD6x4Panel)o;
                }
            }
            // With a null device or no options service the shown list stays as it was; only Apply
            // is disabled.
            btApply.Enabled = MyOptionsService != null;
            if (MyOptionsService != null) ReadOptions();
        }

        /// <summary>
        /// Restores a backup: without a device its options are shown as stored, with a device its
        /// values are set into the device's options as changes.
        /// </summary>
        public void LoadRestoreFile(string fileName)
        {
            List<DisplayProperty> restored = new List<DisplayProperty>();
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched.
                doc.XmlResolver = null;
                doc.Load(fileName);
                // Takes the Property elements directly under the root, whatever the root's name.
                foreach (XmlNode node in doc.SelectNodes("/*/Property"))
                {
                    DisplayProperty p = DisplayProperty.DeserializeDisplayProperty(0, node, false);
                    // Keyed by option number text, so a later Property with the same number
                    // overwrites the earlier value; the dictionary is cleared only in Apply.
                    MyRestoreValues[p.OptionsNumberText] = p.getDeviceIntValueFromValueControl();
                    restored.Add(p);
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.Show(m_ResourceManager.GetString("FileNotValid") + Environment.NewLine + ex.Message, m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                                  MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            // Without a device the file's own properties are shown; the map is still read so that
            // tabs get their category names.
            if (MyOptionsService == null)
            {
                ReadMap();
                MyProperties = restored;
                ShowProperties();
            }
            else
            {
                // With a device the values are read fresh and the restored ones laid over them
                // inside ReadOptions, so the file supplies values only, not the set of options.
                ReadOptions();
            }
        }

        /// <summary>
        /// Builds the DisplayProperties of the map's options from the device's values and limits.
        /// </summary>
        private void ReadOptions()
        {
            // Read on every call, so edits to the map or the units file show on the next read.
            ReadMap();
            List<Option> options = new List<Option>(MyMap.OptionsUser);
            options.AddRange(MyMap.OptionsAdmin);
            List<DisplayProperty> properties = new List<DisplayProperty>();
            foreach (Option option in options)
            {
                char level = option.isAdmin ? 'A' : 'U';
                // An option that can only be set (a reset) is not read.
                int value = 1, min = 0, max = 1;
                // A failing read skips the option entirely, so it gets no row and is neither
                // written by Apply nor included in a backup.
                if (option.Getter && !CommonFunctions.getOption(MyOptionsService, MyUserInterfaceService, level, (byte)option.OptionNumber, ref value, ref min, ref max))
                    continue;
                // Only list-backed formats query the device for their entries.
                if (option.Format != null && (option.Format.TableInfo == Option.EnumTableInfo.deviceTable || option.Format.TableInfo == Option.EnumTableInfo.deviceTableNoneEx))
                {
                    // Entries 1 to size - 1 of the option's list, as for the option lists.
                    byte size = 0;
                    MyOptionsService.GetListSize(level, (byte)option.OptionNumber, ref size);
                    // Example: a size of 4 reads entries 1, 2 and 3; a size of 0 or 1 reads none.
                    // Because size is a byte, at most 254 entries are read.
                    for (byte i = 1; i < size; i++)
                    {
                        int entry = 0;
                        MyOptionsService.GetListEntry(level, (byte)option.OptionNumber, i, ref entry);
                        option.Format.DeviceTable.Add(entry);
                    }
                }
                DisplayProperty p = DisplayProperty.MakeProperty(option, null, min, max, value, option.CategoryID, false);
                int restoredValue;
                // A restored value equal to LastKnownDeviceValue leaves the property clean, so
                // Apply skips it; any other value marks it dirty.
                if (!option.isAdmin && MyRestoreValues.TryGetValue(p.OptionsNumberText, out restoredValue))
                {
                    p.RefreshValueControl(restoredValue);
                    p.ValueIsDirty = restoredValue != p.LastKnownDeviceValue;
                }
                properties.Add(p);
            }
            // DisplayPropertyComparer sets both the row order and the order in which Apply writes.
            properties.Sort(new DisplayPropertyComparer());
            MyProperties = properties;
            ShowProperties();
        }

        /// <summary>
        /// The option map and the preferred units of its options.
        /// </summary>
        private void ReadMap()
        {
            MyMap = new OptionMapXml();
            MyMap.ReadXMLFile(MapFile, Path.Combine(Configuration.getInstance().DataFolder, @"Settings\UserDimensions.xml"));
        }

        /// <summary>
        /// One page per category, in the map's order; a row per option: number, title, value,
        /// unit.
        /// </summary>
        private void ShowProperties()
        {
            // Remembers the tab index so that a rebuild after Apply or a restore stays on the same
            // page when it still exists.
            int selected = tcCategories.SelectedIndex;
            tcCategories.TabPages.Clear();
            Dictionary<string, TableLayoutPanel> tables = new Dictionary<string, TableLayoutPanel>();
            // Map categories get their pages first, in map order, so tab order does not depend on
            // which option comes first.
            if (MyMap != null)
            {
                foreach (Category category in MyMap.Categories.Values)
                    tables[category.Id] = AddPage(Local(category.Names, category.Id));
            }
            foreach (DisplayProperty p in MyProperties)
            {
                string group = p.GroupId == null ? "" : p.GroupId;
                // A group unknown to the map, or none (empty id), gets its own page named by the
                // id.
                if (!tables.ContainsKey(group)) tables[group] = AddPage(group);
                TableLayoutPanel table = tables[group];
                // RowCount++ yields the old count, so the first row goes to 0 and the count grows
                // by one per row.
                int row = table.RowCount++;
                table.Controls.Add(new Label() { Text = p.OptionsNumberText, AutoSize = true }, 0, row);
                table.Controls.Add(new Label() { Text = Local(p.Option.Titles, ""), AutoSize = true }, 1, row);
                if (p.valueControl != null) table.Controls.Add(p.valueControl, 2, row);
                // The unit box appears only when there is more than one unit to choose from.
                if (p.Option.Format != null && p.Option.Format.Dimension.Units.Count > 1)
                {
                    MyOwnComboBox cbUnit = new MyOwnComboBox();
                    cbUnit.DropDownStyle = ComboBoxStyle.DropDownList;
                    cbUnit.Items.AddRange(p.Option.Format.Dimension.getCurrentDimensionUnits());
                    cbUnit.SelectedItem = p.Option.Format.PreferedDimensionUnit;
                    p.UnitControl = cbUnit;
                    // A local copy for the handler below, so it works on this property.
                    DisplayProperty property = p;
                    cbUnit.SelectedIndexChanged += delegate
                    {
                        property.UnitChanged(false);
                        // Stores the chosen unit in the map, which ReadMap loaded together with
                        // the units file.
                        if (MyMap != null) MyMap.setPreferedUnit(property.Option);
                    };
                    table.Controls.Add(cbUnit, 3, row);
                }
            }
            foreach (TableLayoutPanel table in tables.Values)
            {
                // Map categories without any shown option lose their page again; table.Parent is
                // the page AddPage put the table on.
                if (table.RowCount == 0) tcCategories.TabPages.Remove((TabPage)table.Parent);
            }
            // The index is range-checked because pages may have been removed since it was saved.
            if (selected >= 0 && selected < tcCategories.TabPages.Count) tcCategories.SelectedIndex = selected;
        }

        private TableLayoutPanel AddPage(string name)
        {
            TableLayoutPanel table = new TableLayoutPanel();
            // Sized to its rows, so that the last row is not stretched over the page.
            table.Dock = DockStyle.Top;
            // Auto-sized and docked Top, the table grows with its rows, and the page's AutoScroll
            // scrolls once the rows exceed its height.
            table.AutoSize = true;
            table.ColumnCount = 4;
            table.RowCount = 0;
            TabPage page = new TabPage(name);
            page.AutoScroll = true;
            page.Controls.Add(table);
            tcCategories.TabPages.Add(page);
            return table;
        }

        /// <summary>
        /// The text in the UI language, else the one without language, else English, else any.
        /// </summary>
        private static string Local(Dictionary<string, string> texts, string fallback)
        {
            // Example: with a German UI, the key "de" is tried first.
            string language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            if (texts.ContainsKey(language)) return texts[language];
            if (texts.ContainsKey("")) return texts[""];
            if (texts.ContainsKey("en")) return texts["en"];
            // Returns the first value the dictionary enumerates; the fallback is used only when
            // the dictionary is empty.
            foreach (string text in texts.Values) return text;
            return fallback;
        }

        private bool IsModified()
        {
            foreach (DisplayProperty p in MyProperties)
            {
                // True as soon as one property is dirty.
                if (p.ValueIsDirty) return true;
            }
            return false;
        }

        private void btApply_Click(object sender, EventArgs e)
        {
            Apply();
        }

        /// <summary>
        /// Writes the changed values to the device and reads all options again.
        /// </summary>
        public void Apply()
        {
            // Without an options service Apply does nothing, not even show the result message.
            if (MyOptionsService == null) return;
            bool failed = false;
            // The keep-alive is stopped while the options are sent.
            if (MyFailsafeComponent != null) MyFailsafeComponent.StopFailsafe();
            // The finally restarts the keep-alive even if a write throws.
            try
            {
                foreach (DisplayProperty p in MyProperties)
                {
                    if (!p.ValueIsDirty) continue;
                    // A declined confirmation skips this option; since the list is read again
                    // below, its edited value is dropped.
                    if (p.Option.ConfirmSet && DialogResult.Yes != MyMessageBox.Show(m_ResourceManager.GetString("ConfirmSettingOption"), m_ResourceManager.GetString("ConfirmSetting"),
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly))
                        continue;
                    int errorCode = 0;
                    // A failed write only marks the run as failed, and the loop goes on with the
                    // remaining options; errorCode is not used further.
                    if (!CommonFunctions.setOption(MyOptionsService, MyUserInterfaceService, p.Option.isAdmin ? 'A' : 'U', (byte)p.Option.OptionNumber, p.getDeviceIntValueFromValueControl(), ref errorCode))
                        failed = true;
                }
            }
            finally
            {
                if (MyFailsafeComponent != null) MyFailsafeComponent.StartFailsafe();
            }
            // Cleared before reading again, so restored values are not laid over the values just
            // written.
            MyRestoreValues.Clear();
            // Side effects may have changed other options too.
            ReadOptions();
            // One summary message covers all writes; a single failure is enough to show the error.
            MyMessageBox.Show(m_ResourceManager.GetString(failed ? "ErrorSetOption" : "SetOptionSuccess"), m_ResourceManager.GetString(failed ? "Error" : "Information"), MessageBoxButtons.OK,
                              failed ? MessageBoxIcon.Hand : MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }

        private void btBackup_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = m_ResourceManager.GetString("Backup");
            dlg.Filter = "cco files (*.cco)|*.cco|All files (*.*)|*.*";
            dlg.InitialDirectory = Configuration.getInstance().DataFolder;
            dlg.RestoreDirectory = true;
            // Cancelling the file dialog writes nothing.
            if (dlg.ShowDialog() != DialogResult.OK) return;
            Backup(dlg.FileName);
        }

        private void btRestore_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "cco files (*.cco)|*.cco|All files (*.*)|*.*";
            dlg.InitialDirectory = Configuration.getInstance().DataFolder;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == DialogResult.OK) LoadRestoreFile(dlg.FileName);
        }

        /// <summary>
        /// Writes the shown options with their values to a .cco file.
        /// </summary>
        public void Backup(string fileName)
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                // XmlWriter.Create creates the file or overwrites an existing one.
                using (XmlWriter writer = XmlWriter.Create(fileName, settings))
                {
                    // The root is named Options; LoadRestoreFile accepts any root name and reads
                    // its Property children.
                    writer.WriteStartElement("Options");
                    foreach (DisplayProperty p in MyProperties)
                    {
                        p.SerializeDisplayProperty(writer);
                    }
                    writer.WriteEndElement();
                }
            }
            catch (Exception)
            {
                MyMessageBox.Show(m_ResourceManager.GetString("ErrorBackuplFile"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                                  MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        private void OptionsDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only asks when a device is connected, so without one, edits are dropped without a
            // question.
            if (MyOptionsService != null && IsModified())
            {
                DialogResult res = MyMessageBox.Show(m_ResourceManager.GetString("ShouldSendChanges"), m_ResourceManager.GetString("Question"), MessageBoxButtons.YesNoCancel,
                                                     MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                if (res == DialogResult.Cancel)
                {
                    // Cancel keeps the dialog open with its edits intact.
                    e.Cancel = true;
                    return;
                }
                // No closes the dialog without sending the edits.
                if (res == DialogResult.Yes) Apply();
            }
            // Location, size and maximized state are stored on every close that goes ahead.
            ControlConfiguration.getInstance().OptionsViewDefaultLocationAndSize = new DefaultLocationAndSize(Location, Size, WindowState == FormWindowState.Maximized);
        }
    }
}
