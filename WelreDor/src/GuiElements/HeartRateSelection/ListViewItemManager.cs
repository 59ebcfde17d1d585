/*
 * Binds one HeartRateSender to one ListViewItem row. Column 1 shows the name, column 2 the heart
 * rate, column 4 the battery, and column 5 an embedded connect button; an RSSI label is also
 * updated. Sender events can arrive off the UI thread, so the handlers post their updates to the
 * list view with BeginInvoke. Each posted delegate rechecks IsClosed because it runs later,
 * possibly after Dispose. SetSender subscribes to the four sender events and calls each handler
 * once to fill the row. The connection handler uses MyParentView, so SetListView must be called
 * first. Dispose stops updates and unsubscribes.
 */
namespace WelreDor.GuiElements.HeartRateSelection
{
    using GeneralSources.ListView;
    using WelreDor;
    using WelreDor.BLE;
    using System;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    public class ListViewItemManager
    {
        /// <summary>
        /// Shared counter that gives each instance a distinct item name: MyId0, MyId1, and so on.
        /// </summary>
        private static uint CountNo;
        private ResourceManager m_ResourceManager;

        public ListViewItemManager()
        {
            this.m_ResourceManager = new ResourceManager("WelreDor.TextResource", System.Reflection.Assembly.GetExecutingAssembly());
            this.MyButton.Text = this.m_ResourceManager.GetString("Connect");
            this.MyItem.Name = "MyId" + CountNo++;
            this.MyItem.Tag = this;
            // 0x13 is 19, so the label is at least 20 by 19 pixels.
            this.MyRSSILabel.MinimumSize = new Size(20, 0x13);
            this.MyButton.Click += new EventHandler(this.MyButton_Click);
        }

        /// <summary>
        /// Fills or refreshes the name and heart-rate columns. Unlike SetSender, it subscribes only
        /// to HeartRateChanged.
        /// </summary>
        public void ActSender(HeartRateSender sender)
        {
            try
            {
                if (!this.IsClosed)
                {
                    // A new ListViewItem already holds one subitem for its own text. Adding five
                    // more gives indices 1 to 5: name, heart rate, and three blanks, of which
                    // index 4 later holds the battery.
                    if (this.lvItem.SubItems.Count < 2)
                    {
                        this.lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(this.lvItem, sender.DisplayName));
                        this.lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(this.lvItem, sender.CurrentHeartRate.Value.ToString()));
                        this.lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(this.lvItem, ""));
                        this.lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(this.lvItem, ""));
                        this.lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(this.lvItem, ""));
                    }
                    else
                    {
                        this.lvItem.SubItems[1].Text = sender.DisplayName;
                        this.lvItem.SubItems[2].Text = sender.CurrentHeartRate.Value.ToString();
                    }
                    this.MySender = sender;
                    sender.HeartRateChanged += new EventHandler<HeartRateEventArgs>(this.Sender_HeartRateChanged);
                    // Except for the analog sender, column 1 is then overwritten with a "digital /
                    // " prefix.
                    if (!sender.Equals(HeartRateManager.Instance.FiveKHzSender))
                    {
                        this.MyItem.SubItems[1].Text = "digital / " + sender.DisplayName;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts a connection only while the sender is Disconnected. Clicks in other states do
        /// nothing.
        /// </summary>
        private void MyButton_Click(object sender, EventArgs e)
        {
            if (!this.IsClosed && (this.MySender.ConnectionState == HeartRateSender.ConnectionStateEnum.Disconnected))
            {
                HeartRateManager.Instance.ConnectToSender(this.MySender.Address);
            }
        }

        public void SetListView(ListViewWithControls c)
        {
            this.MyParentView = c;
        }

        /// <summary>
        /// A battery level of -1 is shown as "-". Otherwise the number is shown in column 4.
        /// </summary>
        private void Sender_BatteryStateChanged(object sender, EventArgs e)
        {
            MethodInvoker method = null;
            // BeginInvoke needs a window handle, so no update is posted before the list view has
            // one.
            if (!this.IsClosed && (((this.lvItem != null) && (this.lvItem.ListView != null)) && this.lvItem.ListView.IsHandleCreated))
            {
                try
                {
                    if (method == null)
                    {
                        method = delegate {
                            if (!this.IsClosed && (this.MySender != null))
                            {
                                if (this.MySender.BatteryLevel == -1)
                                {
                                    this.lvItem.SubItems[4].Text = "-";
                                }
                                else
                                {
                                    this.lvItem.SubItems[4].Text = this.MySender.BatteryLevel.ToString();
                                }
                            }
                        };
                    }
                    this.lvItem.ListView.BeginInvoke(method, new object[0]);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Posts an update only when the new value differs from the one last written to column 2.
        /// For example, if 72 is shown, a new 72 is skipped. CurrentHeartRate changes only when the
        /// posted delegate runs, so several changes arriving first can each post an update.
        /// </summary>
        private void Sender_HeartRateChanged(object sender, HeartRateEventArgs e)
        {
            MethodInvoker method = null;
            try
            {
                if (!this.IsClosed && (((this.CurrentHeartRate != e.NewHeartRate.Value) && (this.lvItem != null)) && ((this.lvItem.ListView != null) && this.lvItem.ListView.IsHandleCreated)))
                {
                    if (method == null)
                    {
                        method = delegate {
                            if (this.IsClosed)
                            {
                                return;
                            }
                            this.lvItem.SubItems[2].Text = e.NewHeartRate.Value.ToString();
                            this.CurrentHeartRate = e.NewHeartRate.Value;
                        };
                    }
                    this.lvItem.ListView.BeginInvoke(method, new object[0]);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When called off the UI thread, it re-posts itself with the same arguments and returns.
        /// </summary>
        private void Sender_IsConnectedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!this.IsClosed && ((this.lvItem != null) && (this.lvItem.ListView != null)))
                {
                    if (this.lvItem.ListView.InvokeRequired)
                    {
                        try
                        {
                            this.lvItem.ListView.BeginInvoke(new EventHandler(this.Sender_IsConnectedChanged), new object[] { sender, e });
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (this.MySender != null)
                    {
                        // Connected: the button is removed from its cell.
                        if (this.MySender.ConnectionState == HeartRateSender.ConnectionStateEnum.Connected)
                        {
                            this.MyParentView.RemoveEmbeddedControl(this.MyButton);
                            this.MyButton.Text = this.m_ResourceManager.GetString("Connected");
                        }
                        else if ((this.MySender.ConnectionState != HeartRateSender.ConnectionStateEnum.Disconnected) && (this.MySender.ConnectionState != HeartRateSender.ConnectionStateEnum.Connected))
                        {
                            this.MyButton.Text = this.m_ResourceManager.GetString("Pending");
                            this.MyParentView.AddCellControl(this.MyButton, 5, this.lvItem.Index);
                            this.MyButton.Visible = true;
                        }
                        else
                        {
                            // Disconnected: the Connect button is put back in column 5.
                            this.MyButton.Text = this.m_ResourceManager.GetString("Connect");
                            this.MyParentView.AddCellControl(this.MyButton, 5, this.lvItem.Index);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Chooses one of five signal images by thresholds in dBm. At -44 or above it uses 100.
        /// From -45 to -64 it uses 75, and from -65 to -74 it uses 50. From -75 to -100 it uses 25,
        /// and below that 0. For example, -70 selects RSSI_50.
        /// </summary>
        private void Sender_RSSIChanged(object sender, EventArgs e)
        {
            MethodInvoker method = null;
            if (!this.IsClosed && (((this.lvItem != null) && (this.lvItem.ListView != null)) && this.lvItem.ListView.IsHandleCreated))
            {
                try
                {
                    if (method == null)
                    {
                        method = delegate {
                            if (this.IsClosed)
                            {
                                return;
                            }
                            this.MyRSSILabel.Visible = true;
                            sbyte rssi = this.MySender.RSSI;
                            if (this.MySender != null)
                            {
                                if (rssi >= -44)
                                {
                                    this.MyRSSILabel.Image = Properties.Resources.RSSI_100;
                                }
                                else if ((rssi < -44) && (rssi >= -64))
                                {
                                    this.MyRSSILabel.Image = Properties.Resources.RSSI_75;
                                }
                                else if ((rssi < -64) && (rssi >= -74))
                                {
                                    this.MyRSSILabel.Image = Properties.Resources.RSSI_50;
                                }
                                else if ((rssi < -74) && (rssi >= -100))
                                {
                                    this.MyRSSILabel.Image = Properties.Resources.RSSI_25;
                                }
                                else
                                {
                                    this.MyRSSILabel.Image = Properties.Resources.RSSI_0;
                                }
                            }
                        };
                    }
                    this.lvItem.ListView.BeginInvoke(method, new object[0]);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Sets IsClosed first, so delegates already posted return without touching the row. lvItem
        /// returns null once MyItem is cleared.
        /// </summary>
        public void Dispose()
        {
            this.IsClosed = true;
            if (this.MySender != null)
            {
                this.MySender.HeartRateChanged -= new EventHandler<HeartRateEventArgs>(this.Sender_HeartRateChanged);
                this.MySender.IsConnectedChanged -= new EventHandler(this.Sender_IsConnectedChanged);
                this.MySender.RSSIChanged -= new EventHandler(this.Sender_RSSIChanged);
                this.MySender.BatteryStateChanged -= new EventHandler(this.Sender_BatteryStateChanged);
                this.MyItem = null;
            }
        }

        /// <summary>
        /// Sets up the analog row with a label in column 1 and "0" in column 2. It must run before
        /// SetFivekHzHearRate, which writes column 2.
        /// </summary>
        public void SetFivekHz()
        {
            this.MyItem.Name = "FiveK";
            this.lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(this.lvItem, "Analog / 5 kHz"));
            this.lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(this.lvItem, "0"));
        }

        public void SetFivekHzHearRate(byte newHR)
        {
            this.lvItem.SubItems[2].Text = newHR.ToString();
        }

        /// <summary>
        /// MySender is set before the handlers run because they read it. The handlers called with
        /// this as sender only populate the row from the current sender state.
        /// </summary>
        public void SetSender(HeartRateSender sender)
        {
            try
            {
                if (!this.IsClosed)
                {
                    this.MySender = sender;
                    if (this.lvItem.SubItems.Count < 2)
                    {
                        this.lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(this.lvItem, sender.DisplayName));
                        this.lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(this.lvItem, sender.CurrentHeartRate.Value.ToString()));
                        this.lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(this.lvItem, ""));
                        this.lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(this.lvItem, ""));
                        this.lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(this.lvItem, ""));
                    }
                    sender.HeartRateChanged += new EventHandler<HeartRateEventArgs>(this.Sender_HeartRateChanged);
                    sender.IsConnectedChanged += new EventHandler(this.Sender_IsConnectedChanged);
                    sender.RSSIChanged += new EventHandler(this.Sender_RSSIChanged);
                    sender.BatteryStateChanged += new EventHandler(this.Sender_BatteryStateChanged);
                    this.Sender_IsConnectedChanged(this, new EventArgs());
                    this.Sender_RSSIChanged(this, new EventArgs());
                    this.Sender_BatteryStateChanged(this, new EventArgs());
                    this.Sender_HeartRateChanged(this, new HeartRateEventArgs(sender.CurrentHeartRate));
                    // The heart-rate handler only posts its update. Writing the value directly
                    // here shows it at once, and storing CurrentHeartRate lets the posted update
                    // skip an unchanged value.
                    if (!sender.Equals(HeartRateManager.Instance.FiveKHzSender))
                    {
                        this.CurrentHeartRate = sender.CurrentHeartRate.Value;
                        if (this.lvItem.SubItems.Count > 1)
                        {
                            this.lvItem.SubItems[2].Text = sender.CurrentHeartRate.Value.ToString();
                        }
                    }
                    this.SelectHeartRateLine_ValueChanged(this, new EventArgs());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ticks the row only when configuration selects a fixed ID, that ID is not empty, and the
        /// sender's display name contains it. For example, ID "1234" ticks "Strap 1234". Rows for a
        /// missing sender or the analog sender are left unchanged.
        /// </summary>
        private void SelectHeartRateLine_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (!this.IsClosed && ((this.lvItem != null) && (this.lvItem.ListView != null)))
                {
                    if ((this.MySender == null) || this.MySender.Equals(HeartRateManager.Instance.FiveKHzSender))
                    {
                        return;
                    }
                    string currentHRID = CommonClasses.Configuration.getInstance().HR_CurrentID;
                    if (((CommonClasses.Configuration.getInstance().CurrentHR_Selection == CommonClasses.Configuration.HR_Selection.HR_FixedID) && (currentHRID != "")) && this.MySender.DisplayName.Contains(currentHRID))
                    {
                        this.lvItem.Checked = true;
                    }
                    else
                    {
                        this.lvItem.Checked = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Null after Dispose, which is why the handlers test it before use.
        /// </summary>
        public System.Windows.Forms.ListViewItem lvItem
        {
            get
            {
                return this.MyItem;
            }
        }
        /// <summary>
        /// Set only by Dispose. Every handler and posted delegate checks it before touching the
        /// row.
        /// </summary>
        public bool IsClosed;
        public HeartRateSender MySender;
        private ListViewWithControls MyParentView;
        /// <summary>
        /// Last heart rate written to column 2 by the posted update. Used to skip repeats.
        /// </summary>
        private uint CurrentHeartRate;
        private ListViewItem MyItem = new ListViewItem();
        public Button MyButton = new Button();
        public Label MyRSSILabel = new Label();
	}
}
