/*
 * Shows a treadmill's current pace, computed from its reported speed, in a label whose font is
 * resized to fill the label. The constructor reads the shared configuration singletons, follows
 * the always-on-top setting and fits the font once the window handle exists. setService then
 * attaches the direct-control service, records its drive status and subscribes to speed and
 * drive-status changes. Each speed update turns speed into an hh:mm:ss pace, moves to the UI
 * thread if needed, and refits the font when the text switches between a time and the
 * not-available text. Choosing a unit in the combo box saves it and recomputes pace from the
 * current speed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using GeneralSources.Delegates;
using System.Resources;
using CommonClasses;

namespace pelroRix.Dialogs
{
    public class PaceWindow : Form
    {
        /// <summary>
        /// Upper bound of the font-size search in OnSizeChanged_EventHandler; the search starts at
        /// half of this.
        /// </summary>
        private const int maxFontSize = 400;
        private System.ComponentModel.IContainer components = null;
        private Label labelPaceTime;
        private ComboBox comboBoxPaceUnit;
        private Label label1;
        private XDOP.schemas_galdevia_org.service.ISTreadmillDirectControl MyDirectControlService;
        private ResourceManager m_ResourceManager;

        private ControlConfiguration MyControlConfiguration;
        private Configuration MyConfiguration;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Removes the handler from the configuration singleton so it stops calling into this
            // form after disposal.
            if (disposing && MyConfiguration != null)
            {
                MyConfiguration.WindowsOnTopChangedChanged -= MyConfiguration_WindowsOnTopChangedChanged;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PaceWindow));
            this.labelPaceTime = new Label();
            this.comboBoxPaceUnit = new ComboBox();
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // labelPaceTime
            // 
            resources.ApplyResources(this.labelPaceTime, "labelPaceTime");
            this.labelPaceTime.Name = "labelPaceTime";
            // 
            // comboBoxPaceUnit
            // 
            resources.ApplyResources(this.comboBoxPaceUnit, "comboBoxPaceUnit");
            this.comboBoxPaceUnit.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxPaceUnit.FormattingEnabled = true;
            this.comboBoxPaceUnit.Items.AddRange(new object[] {
                resources.GetString("comboBoxPaceUnit.Items"),
                resources.GetString("comboBoxPaceUnit.Items1")});
            this.comboBoxPaceUnit.Name = "comboBoxPaceUnit";
            this.comboBoxPaceUnit.SelectedIndexChanged += new EventHandler(this.comboBoxPaceUnit_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // PaceWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxPaceUnit);
            this.Controls.Add(this.labelPaceTime);
            this.Name = "PaceWindow";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public PaceWindow()
        {
            InitializeComponent();
            MyControlConfiguration = ControlConfiguration.getInstance();
            MyConfiguration = Configuration.getInstance();
            this.TopMost = MyConfiguration.WindowsAlwaysOnTop;
            MyConfiguration.WindowsOnTopChangedChanged += new EventHandler(MyConfiguration_WindowsOnTopChangedChanged);
            // Setting index 0 raises SelectedIndexChanged, which stores and saves the per-km unit;
            // the service is still null here, so no pace is computed yet.
            comboBoxPaceUnit.SelectedIndex = 0;
            m_ResourceManager = new ResourceManager("pelroRix.TextResource", System.Reflection.Assembly.GetExecutingAssembly());
            this.SizeChanged += new EventHandler(OnSizeChanged_EventHandler);
            // The first font fit runs when the handle is created, not in the constructor.
            this.HandleCreated += new EventHandler(PaceWindow_HandleCreated);
        }

        private delegate void setTopmostDelegate(bool topmost);
        private void SetTopmost(bool topmost)
        {
            this.TopMost = topmost;
        }

        /// <summary>
        /// The configuration event may be raised on another thread, so the TopMost change is
        /// marshalled to the form's thread with Invoke.
        /// </summary>
        private void MyConfiguration_WindowsOnTopChangedChanged(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                setTopmostDelegate handler = new setTopmostDelegate(SetTopmost);
                this.Invoke(handler, new object[] { (MyConfiguration.WindowsAlwaysOnTop) });
            }
            else
            {
                this.TopMost = MyConfiguration.WindowsAlwaysOnTop;
            }
        }

        void PaceWindow_HandleCreated(object sender, EventArgs e)
        {
            OnSizeChanged_EventHandler(sender, e);
        }

        /// <summary>
        /// lastDriveStatus must be read before the first pace call at the end, because that call
        /// shows not-available when the status is 0; each call adds another pair of subscriptions.
        /// </summary>
        public void setService(XDOP.schemas_galdevia_org.service.ISTreadmillDirectControl directControlService)
        {
            MyDirectControlService = directControlService;
            lastDriveStatus = MyDirectControlService.DriveStatus;
            MyDirectControlService.ActualSpeedChanged += new XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlActualSpeed(MyDirectControlService_ActualSpeedChanged);
            MyDirectControlService.DriveStatusChanged += new XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlDriveStatus(MyDirectControlService_DriveStatusChanged);
            MyDirectControlService_ActualSpeedChanged(directControlService.ActualSpeed);
        }

        private void MyDirectControlService_DriveStatusChanged(byte newValue)
        {
            lastDriveStatus = newValue;
            // Status 0 counts as stopped, so the label is reset to the not-available text at once
            // instead of waiting for a speed change.
            if (lastDriveStatus == 0)
            {
                MyDirectControlService_ActualSpeedChanged(0);
            }
        }

        void MyDirectControlService_ActualSpeedChanged(float newValue)
        {
            string pace = "";
            // A stopped drive or a zero or negative speed shows the not-available text, which also
            // keeps 3600 / speed from dividing by zero.
            if (lastDriveStatus == 0 || newValue <= 0)
            {
                pace = m_ResourceManager.GetString("notAvailable");
            }
            else
            {
                double speed;
                if (MyControlConfiguration.PaceUnit == ControlConfiguration.PaceUnitEnum.minMiles)
                {
                    // The speed is scaled by the factor for metres per second to miles per hour
                    // (2.23693629) or to km/h (3.6). For example, 3.0 gives 10.8 km/h, 3600 / 10.8
                    // = 333.3 s, shown as 00:05:33.
                    speed = newValue * 2.23693629;
                }
                else
                {
                    speed = newValue * 3.6;
                }
                double paceSeconds = 3600 / speed;
                // Each field is truncated, not rounded, and padded to two digits.
                pace = ((int)(paceSeconds / 3600)).ToString("00") + ":" + ((int)((paceSeconds / 60) % 60)).ToString("00") + ":" + ((int)(paceSeconds % 60)).ToString("00");
            }

            // Any exception from marshalling or setting the text is discarded, so an update that
            // arrives while the form is closing is dropped silently.
            try
            {
                if (this.InvokeRequired)
                {
                    DelegateSetControlText handler = new DelegateSetControlText(SetNewText);
                    this.Invoke(handler, new object[] { labelPaceTime, pace });
                }
                else
                {
                    SetNewText(labelPaceTime, pace);
                }
            }
            catch (Exception)
            {
            }
        }

        private void SetNewText(Control s, string newPace)
        {
            if (this.IsDisposed)
            {
                return;
            }
            // Reading Handle creates the window handle if it does not exist yet.
            IntPtr dummy = this.Handle;
            bool doResize = false;
            // Every time string uses the fixed two-digit layout, so the font is refitted only when
            // the text switches to or from the not-available text.
            if (newPace.Equals(m_ResourceManager.GetString("notAvailable")))
            {
                if (!s.Text.Equals(m_ResourceManager.GetString("notAvailable")))
                {
                    doResize = true;
                }
            }
            else
            {
                if (s.Text.Equals(m_ResourceManager.GetString("notAvailable")))
                {
                    doResize = true;
                }
            }
            s.Text = newPace;
            if (doResize)
            {
                OnSizeChanged_EventHandler(null, new EventArgs());
            }
        }

        /// <summary>
        /// Runs a binary search on font size from 1 to maxFontSize until the label's preferred
        /// width equals its width. If the range narrows below 2, it settles on the lower bound.
        /// Example: starting at 200, a text that is too wide sets max to 200 and tries 200 - (199 /
        /// 2) = 100.5. A second search then shrinks the font below the width-fitted size when the
        /// text is too tall.
        /// </summary>
        private void OnSizeChanged_EventHandler(object sender, EventArgs e)
        {
            Label L = labelPaceTime;
            // The loop body runs exactly once.
            for (int i = 0; i < 1; i++)
            {
                float min = 1;
                float max = maxFontSize;
                float current = maxFontSize / 2;
                L.Font = new System.Drawing.Font(L.Font.FontFamily, current);
                int counter = 0;
                while (L.PreferredWidth != L.Width)
                {
                    if (max - min < 2)
                    {
                        L.Font = new System.Drawing.Font(L.Font.FontFamily, min);
                        current = min;
                        break;
                    }
                    counter++;
                    if (L.PreferredWidth > L.Width)
                    {
                        max = current;
                        current = current - ((current - min) / 2);
                    }
                    else
                    {
                        min = current;
                        current = current + ((max - current) / 2);
                    }
                    L.Font = new System.Drawing.Font(L.Font.FontFamily, current);
                }

                // The height pass only ever shrinks: its upper bound is the width-fitted size, so
                // the result fits both dimensions as closely as the search allows.
                if (L.PreferredHeight > L.Height)
                {
                    min = 1;
                    max = L.Font.Size;
                    current = L.Font.Size / 2;
                    L.Font = new System.Drawing.Font(L.Font.FontFamily, current);
                    while (L.PreferredHeight != L.Height)
                    {
                        counter++;
                        if (max - min < 2)
                        {
                            L.Font = new System.Drawing.Font(L.Font.FontFamily, min);
                            current = min;
                            break;
                        }
                        counter++;
                        if (L.PreferredHeight > L.Height)
                        {
                            max = current;
                            current = current - ((current - min) / 2);
                        }
                        else
                        {
                            min = current;
                            current = current + ((max - current) / 2);
                        }
                        L.Font = new System.Drawing.Font(L.Font.FontFamily, current);
                    }
                }
            }
        }

        private void comboBoxPaceUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is taken as min/km and any other index as min/mile; the choice is saved at
            // once to the shared control configuration.
            MyControlConfiguration.PaceUnit = (this.comboBoxPaceUnit.SelectedIndex == 0) ? ControlConfiguration.PaceUnitEnum.minKm : ControlConfiguration.PaceUnitEnum.minMiles;
            MyControlConfiguration.save();

            if (MyDirectControlService != null)
            {
                try
                {
                    // Recomputes the pace with the new unit from the service's current speed,
                    // discarding any failure to read it.
                    MyDirectControlService_ActualSpeedChanged(MyDirectControlService.ActualSpeed);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Stays at its default of 0 until setService runs, which the pace logic treats as stopped.
        /// </summary>
        private byte lastDriveStatus;
    }
}
