 using System;

using System.Collections.Generic;

using System.ComponentModel;

using System.Drawing;

using System.Reflection;

using System.Resources;

using System.Threading;

using System.Windows.Forms;

using RalmeTro;

using RalmeTro.Common;



using CommonClasses;

using System.Security.Permissions;




namespace pelroRix.Buttons
{
    [MyButton(typeof(QuickStopButton))]
    public class QuickStopButton : MyButtonBase
    {
        private ResourceManager m_ResourceManager;
        private bool disposed;

        /// <summary>
        /// True only while the control is hosted in the Visual Studio designer.
        /// </summary>
        private bool isDesignmode()
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return true;
            else
                return false;
        }
        private string FirmwareVersion = "";
        /// <summary>
        /// Initializes a new instance of the QuickStopButton class. 
        /// </summary>
        public QuickStopButton()
        {
            InitializeComponent();
            // In the designer no thread is started and no resources are loaded. The MouseDown
            // handler is still attached.
            if (!isDesignmode())
            {
                if (this.Enabled)
                {
                    this.BackgroundImage = Resource1.QuickStop;
                }
                else
                {
                    this.BackgroundImage = Resource1.QuickStop_Disabled;
                }
                this.EnabledChanged += QuickStopButton_EnabledChanged;
                m_ResourceManager = new ResourceManager("pelroRix.TextResource", Assembly.GetExecutingAssembly());
                // All instances share one static worker thread. The counter tracks live buttons,
                // and only the first one creates and starts the thread.
                lock (LockObject)
                {
                    CountButtonsForWorkerThread++;
                    if (MyWorkerThread == null)
                    {
                        abortThread = false;
                        MyWorkerThread = new Thread(WorkerThread);
                        // The worker takes the creating thread's UI culture, so culture-dependent
                        // work on it matches the interface.
                        MyWorkerThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        MyWorkerThread.Name = "WorkerThread Quick Stop button";
                        MyWorkerThread.Start();
                    }
                }
            }
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(MouseDownMethod);
        }


        void QuickStopButton_EnabledChanged(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                this.BackgroundImage = Resource1.QuickStop;
                // RealBackgroundImage is kept equal to the shown image before scaling, so scale
                // uses the image that matches the new state.
                RealBackgroundImage = this.BackgroundImage;
            }
            else
            {
                this.BackgroundImage = Resource1.QuickStop_Disabled;
                RealBackgroundImage = this.BackgroundImage;
            }
            // Enabling or disabling rereads the device versions, so a too-old device can switch
            // the button off again.
            setMyDeviceCode();
            if (this.Parent != null)
                scale(this.Parent, new EventArgs());
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickStopButton));
            this.SuspendLayout();
            // 
            // QuickStopButton
            // 
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.FlatAppearance.BorderSize = 0;
            this.ResumeLayout(false);

        }
        #endregion

        #region methods




        /// <summary>
        /// Simulates a press or a release of the button.
        /// </summary>
        /// <param name="down">
        /// true if the button is pressed, false otherwise <br />
        /// if it's true, the Mouse_Down method is called, 
        /// in the other way the Mouse_up method id called.
        /// </param>
        public void QuickStopButtonMouseClick(bool down)
        {
            if (down)
            {
                // A simulated press does not raise MouseDown, so the base handler and this class's
                // handler are both called directly, in the same order the event would call them.
                MyButtonBase_MouseDown(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                MouseDownMethod(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
            else
            {
                MyButtonBase_MouseUp(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
        }

        /// <summary>
        /// This is called when a press on the mouse is detacted, and it 
        /// queues a quick stop action for the worker thread.
        /// </summary>
        /// <param name="sender">The origin of the event</param>
        /// <param name="args">The arguments for the Mouse Down Event</param>
        private void MouseDownMethod(object sender, MouseEventArgs args)
        {
            // check which button was pressed, the left one or not
            if (args.Button != MouseButtons.Left) { return; }
            // The protocol version is parsed by turning 'V' into a space, which int.Parse accepts
            // as leading whitespace, for example "V203" becomes " 203" and then 203. A value with
            // other non-digit characters makes int.Parse throw.
            if (Service_directControlService != null && Service_directControlService is Directcontrol_Service_Simulation_V1_V2
                && (int.Parse(((Directcontrol_Service_Simulation_V1_V2)Service_directControlService).ProtocolVersion.Replace('V', ' ')) < 203))
            {
                MyMessageBox.Show(m_ResourceManager.GetString("GaldeviaVersionToOld"),m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            // FirmwareVersion stays empty until setMyDeviceCode reads it, and an empty string does
            // not pass this prefix test, so the press is allowed until then.
            if (FirmwareVersion.StartsWith("4.04.1"))
            {
                MyMessageBox.Show(m_ResourceManager.GetString("FirmwareToOld"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            // Each queued button stands for one quick stop request, which the worker sends
            // through that button's services. Pulse wakes the worker waiting on this same queue,
            // so enqueue and pulse must stay inside the lock.
            lock (CountActionsToWork)
            {
                CountActionsToWork.Enqueue(this);
                Monitor.Pulse(CountActionsToWork);
            }
        }
        #endregion

        #region IDispose

        /// <summary>
        /// Frees the resources, you can't use the object anymore.
        /// </summary>
        /// <param name="disposing">
        /// true if the resources should be freed inclusive management resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Only the last disposed button stops the shared thread. Join blocks the
                    // disposing thread until the worker leaves its loop, which can take up to
                    // about one wait timeout.
                    lock (LockObject)
                    {
                        CountButtonsForWorkerThread--;
                        if (CountButtonsForWorkerThread == 0 && MyWorkerThread != null)
                        {
                            abortThread = true;
                            MyWorkerThread.Join();
                            MyWorkerThread = null;
                        }
                    }
                    disposed = true;
                }
            }
            base.Dispose(disposing);
        }

        #endregion
        #region private
        private static Thread MyWorkerThread = null;
        private static object LockObject = new object();
        private static int CountButtonsForWorkerThread = 0;
        private static Queue<Object> CountActionsToWork = new Queue<Object>();
        static volatile bool abortThread = false;

        /// <summary>
        /// Event raised when an action of the worker thread failed
        /// </summary>
        public event ActionCompletedEventHanler ActionCompleted;
        /// <summary>
        /// Eventhand for ActionCompleted
        /// </summary>
        /// <param name="success">Is the action succesfull, otherwise dtails in the failure Exception</param>
        /// <param name="failure">Exception with details about the faluire</param>
        public delegate void ActionCompletedEventHanler(bool success, Exception failure);
        /// <summary>
        /// Thread for doing something in the background
        /// </summary>
        private void WorkerThread()
        {
            while (!abortThread)
            {
                QuickStopButton button;
                lock (CountActionsToWork)
                {
                    while (CountActionsToWork.Count == 0)
                    {
                        // The one-second timeout makes the worker recheck abortThread even when
                        // nothing is queued. It returns only when a wait timed out and the flag is
                        // set, so a pulsed wakeup still drains queued stops.
                        if (!Monitor.Wait(CountActionsToWork, 1000) && abortThread) { return; }
                    }
                    // Removal happens under the lock, but the service call runs outside it, so new
                    // presses can be queued while a stop is in progress.
                    button = (QuickStopButton)CountActionsToWork.Dequeue();
                }
                try
                {
                    if (button.Service_usercontrol != null && button.Service_usercontrol is XDOP.schemas_galdevia_org.service.TreadmillUserControl)
                    {
                        button.Service_usercontrol.QuickStop();
                    }
                    else if (button.Service_userinterfaceService != null && button.Service_userinterfaceService is UserInterface_Service_Simulation_MCU4_V2)
                    {
                        // With the simulated user interface service, the stop is sent as a press
                        // and release of the 'S' key.
                        button.Service_userinterfaceService.KeyDown('S');
                        button.Service_userinterfaceService.KeyUp('S');
                        // This runs only when the protocol version is at least 203, the same
                        // threshold that enables the button.
                        if (button.Service_directControlService is Directcontrol_Service_Simulation_V1_V2
                                && (int.Parse(((Directcontrol_Service_Simulation_V1_V2)button.Service_directControlService).ProtocolVersion.Replace('V',' ')) >= 203))
                        {
                            ((Directcontrol_Service_Simulation_V1_V2)button.Service_directControlService).SetAcceleration(0x28f);
                        }
                        
                    }
                    // The beep is sent whichever service path was taken, as long as a user
                    // interface service exists.
                    if (button.Service_userinterfaceService != null)
                    {
                        button.Service_userinterfaceService.Beep(10);
                    }

                }
                catch (Exception ex)
                {
                    // Only failures are reported, and the handler runs on the worker thread, so
                    // subscribers must marshal any UI work themselves. A failed stop does not end
                    // the loop.
                    if (button.ActionCompleted != null)
                    {
                        button.ActionCompleted(false, ex);
                    }
                }
            }
        }
        #endregion


        public override void setMyDeviceCode()
        {
            if (Service_GeneralConfig != null && Service_GeneralConfig is XDOP.schemas_galdevia_org.service.TreadmillGeneralConfig)
            {
                try
                {
                    XDOP.schemas_galdevia_org.service.TreadmillGeneralConfig firmware = (XDOP.schemas_galdevia_org.service.TreadmillGeneralConfig)Service_GeneralConfig;
                    firmware.GetFirmwareVersion(ref FirmwareVersion);
                    if (FirmwareVersion.StartsWith("4.04.1"))
                    {
                        this.BackgroundImage = Resource1.QuickStop_Disabled;
                        this.Enabled = false;
                    }
                    else
                    {
                        this.BackgroundImage = Resource1.QuickStop;
                    }
                }
                catch (Exception)
                {
                    // If the firmware version cannot be read, the button stays disabled.
                    this.BackgroundImage = Resource1.QuickStop_Disabled;
                    this.Enabled = false;
                }
            }
            // The protocol check runs after the firmware check, so with both services present the
            // protocol result decides the image. A disabled state from either check is kept.
            if (Service_directControlService != null && Service_directControlService is Directcontrol_Service_Simulation_V1_V2)
            {
                if (int.Parse(((Directcontrol_Service_Simulation_V1_V2)Service_directControlService).ProtocolVersion.Replace('V', ' ')) < 203)
                {
                    this.BackgroundImage = Resource1.QuickStop_Disabled;
                    this.Enabled = false;
                }
                else
                {
                    this.BackgroundImage = Resource1.QuickStop;
                }
            }
        }


        internal override void parentcontrol_KeyDown(object sender, KeyEventArgs e)
        {
        }

        internal override void parentcontrol_KeyUp(object sender, KeyEventArgs e)
        {
        }
    }
}
