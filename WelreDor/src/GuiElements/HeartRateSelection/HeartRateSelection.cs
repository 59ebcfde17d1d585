namespace WelreDor.GuiElements.HeartRateSelection
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;
    using GeneralSources.ListView;
    using WelreDor.BLE;
    using CommonClasses;

    /// <summary>
    /// Lists the heart rate sources: the treadmill's analog 5 kHz receiver and the BLE senders in
    /// range, one ListViewItemManager per row. The checked row is the source whose heart rate is
    /// used; its name is kept in the configuration so that it is connected again when it is seen.
    /// </summary>
    public class HeartRateSelection : Form
    {
        private ListViewWithControls lvSenders;
        private List<ListViewItemManager> MyManagers = new List<ListViewItemManager>();
        private ListViewItemManager MyFiveKHzRow;
        private XDOP.schemas_galdevia_org.service.ISTreadmillMeasures MyMeasures;
        private bool Filling = false;

        public HeartRateSelection()
        {
            this.lvSenders = new ListViewWithControls();
            this.lvSenders.View = View.Details;
            this.lvSenders.CheckBoxes = true;
            this.lvSenders.FullRowSelect = true;
            this.lvSenders.Dock = DockStyle.Fill;
            foreach (string column in new string[] { "", "Sender", "HR", "", "Battery", "" })
            {
                this.lvSenders.Columns.Add(column, column.Length == 0 ? 30 : 150);
            }
            this.lvSenders.Columns[5].Width = 100;
            this.lvSenders.ItemChecked += new ItemCheckedEventHandler(lvSenders_ItemChecked);
            this.Controls.Add(this.lvSenders);
            this.Text = "Heart rate";
            this.StartPosition = FormStartPosition.CenterScreen;
            HeartRateManager.Instance.DevicesChanged += new EventHandler(Instance_DevicesChanged);
            this.Shown += delegate { Fill(); }; // once the list has its handle (its rows post their updates to it)
            this.FormClosed += new FormClosedEventHandler(HeartRateSelection_FormClosed);
        }

        /// <summary>
        /// The 5 kHz row shows the heart rate the treadmill measures.
        /// </summary>
        public void setDevice(CodeGenerator.IDeviceObject device)
        {
            foreach (CodeGenerator.IServiceObject o in device.Services)
            {
                if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillMeasures.CodeGeneratorServiceType))
                {
                    MyMeasures = (XDOP.schemas_galdevia_org.service.ISTreadmillMeasures)o;
                    MyMeasures.HeartRateChanged += new XDOP.schemas_galdevia_org.service.OnChangeTreadmillMeasuresHeartRate(MyMeasures_HeartRateChanged);
                }
            }
        }

        private void MyMeasures_HeartRateChanged(byte newValue)
        {
            if (!IsHandleCreated || IsDisposed) return;
            BeginInvoke(new MethodInvoker(delegate { if (MyFiveKHzRow != null) MyFiveKHzRow.SetFivekHzHearRate(newValue); }));
        }

        private void Instance_DevicesChanged(object sender, EventArgs e)
        {
            if (!IsHandleCreated || IsDisposed) return;
            BeginInvoke(new MethodInvoker(Fill));
        }

        /// <summary>
        /// Builds the rows anew from the senders in range.
        /// </summary>
        private void Fill()
        {
            Filling = true;
            foreach (ListViewItemManager manager in MyManagers)
            {
                manager.Dispose();
            }
            MyManagers.Clear();
            lvSenders.Items.Clear();
            MyFiveKHzRow = new ListViewItemManager();
            MyFiveKHzRow.SetListView(lvSenders);
            MyFiveKHzRow.SetFivekHz();
            lvSenders.Items.Add(MyFiveKHzRow.lvItem);
            MyManagers.Add(MyFiveKHzRow);
            HeartRateSender source = HeartRateManager.Instance.GetSource();
            MyFiveKHzRow.lvItem.Checked = source == null || source.Equals(HeartRateManager.Instance.FiveKHzSender);
            foreach (HeartRateSender sender in HeartRateManager.Instance.DevicesInRange.Values)
            {
                ListViewItemManager manager = new ListViewItemManager();
                manager.SetListView(lvSenders);
                lvSenders.Items.Add(manager.lvItem);
                manager.SetSender(sender);
                MyManagers.Add(manager);
            }
            Filling = false;
        }

        /// <summary>
        /// Checking a row makes its sender the source (the 5 kHz row: the treadmill's receiver);
        /// only one row stays checked.
        /// </summary>
        private void lvSenders_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (Filling || !e.Item.Checked) return;
            Filling = true;
            foreach (ListViewItem item in lvSenders.Items)
            {
                if (item != e.Item) item.Checked = false;
            }
            Filling = false;
            HeartRateSender source = ((ListViewItemManager)e.Item.Tag).MySender;
            Configuration config = Configuration.getInstance();
            config.CurrentHR_Selection = source == null ? Configuration.HR_Selection.Off : Configuration.HR_Selection.HR_FixedID;
            config.HR_CurrentID = source == null ? "" : source.DisplayName;
            config.save();
            // SetSource waits for the dongle's answers.
            new Thread(delegate() { HeartRateManager.Instance.SetSource(source); }).Start();
        }

        private void HeartRateSelection_FormClosed(object sender, FormClosedEventArgs e)
        {
            HeartRateManager.Instance.DevicesChanged -= new EventHandler(Instance_DevicesChanged);
            if (MyMeasures != null)
            {
                MyMeasures.HeartRateChanged -= new XDOP.schemas_galdevia_org.service.OnChangeTreadmillMeasuresHeartRate(MyMeasures_HeartRateChanged);
            }
            foreach (ListViewItemManager manager in MyManagers)
            {
                manager.Dispose();
            }
        }
    }
}
