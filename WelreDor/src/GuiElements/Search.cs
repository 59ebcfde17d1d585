/*
 * Follows the automatic port search as an observer: events arriving on search threads are
 * marshalled to the window's thread, where each port gets a row and a found device is stored in
 * its row's Tag as the {connection, device} argument array. After the search ends, the picked row
 * is handed to a new thread that swaps it in as the working device, and every other found device
 * is disposed on a worker thread. Closing the window disposes what the rows still hold and either
 * cancels a running search or stops observing. While closed but still registered, late finds are
 * disposed directly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using GeneralSources.Observer.Complex_With_Args;
using WelreDor.Connection;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// Shows the automatic search of DKForm1: one row per port with its result, and the progress.
    /// Once the search has finished, a found device can be picked; it becomes DKForm1's working
    /// device. The devices that were found but not picked are disposed, which frees their ports.
    /// </summary>
    public class Search : Form, IObserver
    {
        private DKForm1 MyDk;
        private ResourceManager m_ResourceManager;
        private ListView lvPorts;
        private ProgressBar pbSearch;
        private Label lbStatus;
        private Button btConnect;
        private Button btClose;
        /// <summary>
        /// Read only when the search finishes, so changing it afterwards does not affect the
        /// connect button until the next finish.
        /// </summary>
        private bool MyEnableSelecting = true;
        /// <summary>
        /// Set on FormClosed and read by Update on the search threads, which then stop touching the
        /// window.
        /// </summary>
        private bool MyClosed = false;

        public Search(DKForm1 dk)
        {
            MyDk = dk;
            m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            this.lvPorts = new ListView();
            this.lvPorts.View = View.Details;
            this.lvPorts.FullRowSelect = true;
            this.lvPorts.MultiSelect = false;
            this.lvPorts.HideSelection = false;
            this.lvPorts.Dock = DockStyle.Fill;
            this.lvPorts.Columns.Add("Port", 120);
            this.lvPorts.Columns.Add("Device", 180);
            this.lvPorts.Columns.Add("", 200);
            // A double-click takes the same path as the button, where the button's enabled state
            // guards it.
            this.lvPorts.DoubleClick += new EventHandler(btConnect_Click);
            this.lbStatus = new Label();
            this.lbStatus.Dock = DockStyle.Top;
            this.lbStatus.Text = m_ResourceManager.GetString("SearchInfo");
            this.pbSearch = new ProgressBar();
            this.pbSearch.Dock = DockStyle.Top;
            this.btConnect = new Button();
            this.btConnect.Text = "Connect";
            this.btConnect.Enabled = false;
            this.btConnect.Click += new EventHandler(btConnect_Click);
            this.btClose = new Button();
            this.btClose.Text = m_ResourceManager.GetString("Abort");
            this.btClose.Click += delegate { Close(); };
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 35;
            buttons.Controls.AddRange(new Control[] { this.btClose, this.btConnect });
            this.Controls.Add(this.lvPorts);
            this.Controls.Add(this.pbSearch);
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(buttons);
            this.Text = m_ResourceManager.GetString("SearchInfo");
            this.ClientSize = new System.Drawing.Size(520, 260);
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            this.FormClosed += new FormClosedEventHandler(Search_FormClosed);
        }

        /// <summary>
        /// With false the window only shows the search; no device can be picked.
        /// </summary>
        public void SetEnableSelecting(bool enable)
        {
            MyEnableSelecting = enable;
        }

        /// <summary>
        /// Called by the search threads of DKForm1; the rows are changed on the window's thread.
        /// </summary>
        public void Update(Subject subject, Object reason, Object[] args)
        {
            if (MyClosed)
            {
                // The window is gone: a device found late is not kept.
                if (reason.Equals(DKForm1.AUTOSEARCHNEWDEVICE)) DisposeDevices(new object[][] { args });
                if (reason.Equals(DKForm1.SEARCHFINISHED)) MyDk.RemoveObserver(this);
                return;
            }
            // Updates before the handle exists are dropped, since BeginInvoke needs one.
            if (!IsHandleCreated) return;
            BeginInvoke(new MethodInvoker(delegate { ShowUpdate(reason, args); }));
        }

        private void ShowUpdate(Object reason, Object[] args)
        {
            if (reason.Equals(DKForm1.SEARCHSTARTED))
            {
                // A new search starts by disposing what the previous one found, before the rows
                // holding them are cleared.
                DisposeDevices(FoundDevices(null));
                lvPorts.Items.Clear();
                pbSearch.Value = 0;
                btConnect.Enabled = false;
                btClose.Text = m_ResourceManager.GetString("Abort");
                lbStatus.Text = m_ResourceManager.GetString("SearchOn");
            }
            else if (reason.Equals(DKForm1.SEARCHCOUNTPORTSTOSEARCHON))
            {
                foreach (string port in (string[])args[0])
                {
                    // The port name is both key and text, so later results can find the row
                    // through the string indexer.
                    ListViewItem item = lvPorts.Items.Add(port, port, "");
                    item.SubItems.Add("");
                    item.SubItems.Add(m_ResourceManager.GetString("Pending"));
                }
            }
            else if (reason.Equals(DKForm1.AUTOSEARCHNEWDEVICE) || reason.Equals(DKForm1.AUTOSEARCHNODEVICE))
            {
                ConnectionClass con = (ConnectionClass)args[0];
                if (con == null) return;
                // The string indexer returns null for an unknown key, so a port not listed at the
                // start gets its row here.
                ListViewItem item = lvPorts.Items[con.Port];
                if (item == null)
                {
                    item = lvPorts.Items.Add(con.Port, con.Port, "");
                    item.SubItems.Add("");
                    item.SubItems.Add("");
                }
                if (reason.Equals(DKForm1.AUTOSEARCHNEWDEVICE))
                {
                    // Storing the whole argument array makes the Tag the {connection, device} pair
                    // used by FoundDevices and the connect button.
                    item.Tag = args;
                    item.SubItems[1].Text = con.MyProtocolVersion.ToString().Replace('_', ' ') + " " + con.oemcode;
                    item.SubItems[2].Text = m_ResourceManager.GetString("SerialfirstPart") + con.serialnumber + m_ResourceManager.GetString("SerialSecondPart");
                }
                else
                {
                    item.SubItems[2].Text = args[1] != null ? (string)args[1] : m_ResourceManager.GetString("notFound");
                    // The port is held by another program: show which one.
                    if (args[1] != null) new WhoUses(con.Port).Show(this);
                }
            }
            else if (reason.Equals(DKForm1.SEARCHPROGRESS))
            {
                // Clamped because the bar throws for a value above its maximum, 100 by default
                // here.
                pbSearch.Value = Math.Min(pbSearch.Maximum, MyDk.currentSearchProgress);
            }
            else if (reason.Equals(DKForm1.SEARCHFINISHED))
            {
                pbSearch.Value = pbSearch.Maximum;
                lbStatus.Text = m_ResourceManager.GetString("SearchFinished");
                btClose.Text = "Close";
                // Picking is possible only when allowed by SetEnableSelecting and when at least
                // one row found a device.
                btConnect.Enabled = MyEnableSelecting && FoundDevices(null).Count > 0;
            }
        }

        /// <summary>
        /// The {connection, device} pairs of the rows that found a device, except the given one.
        /// </summary>
        private List<object[]> FoundDevices(object[] except)
        {
            List<object[]> found = new List<object[]>();
            foreach (ListViewItem item in lvPorts.Items)
            {
                // Tags compare by reference, so only the exact array passed in is skipped.
                if (item.Tag != null && item.Tag != except) found.Add((object[])item.Tag);
            }
            return found;
        }

        /// <summary>
        /// Disposes the devices of the given pairs on a worker thread, except the working device.
        /// </summary>
        private void DisposeDevices(ICollection<object[]> pairs)
        {
            List<CodeGenerator.IDeviceObject> devices = new List<CodeGenerator.IDeviceObject>();
            foreach (object[] pair in pairs)
            {
                CodeGenerator.IDeviceObject dev = (CodeGenerator.IDeviceObject)pair[1];
                // The working device is kept even when a row holds it, so it is not disposed here.
                if (dev != null && dev != MyDk.Workingdevice) devices.Add(dev);
            }
            if (devices.Count == 0) return;
            // Each disposal has its own try, so one failing device does not stop the rest, and the
            // window's thread is not held up.
            new Thread(delegate()
            {
                foreach (CodeGenerator.IDeviceObject dev in devices)
                {
                    try { dev.DisposeDevice(); }
                    catch (Exception) { }
                }
            }).Start();
        }

        private void btConnect_Click(object sender, EventArgs e)
        {
            // The double-click also lands here, so the disabled state blocks picks during a search
            // or when selecting is off.
            if (!btConnect.Enabled) return;
            if (MyDk.AutoSearching)
            {
                CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("ErrorAutoSearchChooseDevice"), m_ResourceManager.GetString("Information"), MessageBoxButtons.OK,
                                                MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            if (lvPorts.SelectedItems.Count == 0 || lvPorts.SelectedItems[0].Tag == null)
            {
                CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("SelectDeviceFirst"), m_ResourceManager.GetString("Information"), MessageBoxButtons.OK,
                                                MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            object[] chosen = (object[])lvPorts.SelectedItems[0].Tag;
            // The other devices are disposed and the rows cleared before Close, so the FormClosed
            // handler finds no rows and cannot dispose the picked device.
            DisposeDevices(FoundDevices(chosen));
            lvPorts.Items.Clear();
            Thread t = new Thread(delegate() { UseDevice((ConnectionClass)chosen[0], (CodeGenerator.IDeviceObject)chosen[1]); });
            t.Name = "Use found device";
            t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            Close();
        }

        /// <summary>
        /// Makes the picked device the working device, as DKForm1 does after connecting to a port.
        /// </summary>
        private void UseDevice(ConnectionClass con, CodeGenerator.IDeviceObject dev)
        {
            // Picking the device already in use changes nothing.
            if (dev == MyDk.Workingdevice) return;
            // When the current connection cannot be closed, the picked device is disposed so it
            // does not keep its port.
            if (!MyDk.CloseConnection(false, true))
            {
                dev.DisposeDevice();
                return;
            }
            MyDk.MyConnection = con;
            MyDk.Workingdevice = dev;
            if (!MyDk.ChooseDevice())
            {
                MyDk.ClearDk();
            }
        }

        private void Search_FormClosed(object sender, FormClosedEventArgs e)
        {
            MyClosed = true;
            DisposeDevices(FoundDevices(null));
            // While the search still runs, the window stays an observer after cancelling, so
            // Update can dispose late finds and unregister on SEARCHFINISHED; otherwise it
            // unregisters now.
            if (MyDk.AutoSearching)
            {
                MyDk.CancelSearch = true;
            }
            else
            {
                MyDk.RemoveObserver(this);
            }
        }
    }
}
