/*
 * Keeps a device's failsafe timeout armed from a background thread. After setDevice finds the
 * general-config service and starts the worker, the worker calls SetFailSafeTimeout shortly before
 * the timeout would run out, measured from the connection's last sent message. Each returned value
 * goes through OldFailsafeValue, where a drop from non-zero to zero counts as a failsafe and
 * raises an event and a message box. StopFailsafe and StartFailsafe hand off with the worker
 * through the lockStop and lockStart monitors. Dispose stops and joins the worker.
 */
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using GeneralSources.Logging;
using log4net;
using System.Reflection;
using System.Resources;
using CommonClasses;


namespace pelroRix
{
    public class FailSafeComponent : System.ComponentModel.Component, IGaldeviaControl
    {
        #region Designer Component
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Release used resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Stops a live worker in this order: StopFailsafe sets a zero timeout on the device
            // and parks the worker on lockStart. abortThread then ends the worker's one-second
            // wait, and Join blocks until the thread exits.
            if (!disposed)
            {
                if (disposing && (MyWorkerThread != null) && MyWorkerThread.IsAlive)
                {
                    StopFailsafe();
                    abortThread = true;

                    lock (lockStop)
                    {
                        if ((MyWorkerThread != null) && MyWorkerThread.IsAlive)
                        {
                            MyWorkerThread.Join();
                            MyWorkerThread = null;
                        }
                    }
                }
            }
            
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// True until the first reply after setDevice, a stop or a reported failsafe has been
        /// stored. While it is true, OldFailsafeValue raises no failsafe and the worker sends at
        /// once instead of waiting.
        /// </summary>
        private bool firstSetting = true;

        /// <summary>
        /// Held for the whole of StopFailsafe and StartFailsafe, so the two never interleave.
        /// </summary>
        private object lockStartStop = new object();
        /// <summary>
        /// Monitor for the stop hand-off. StopFailsafe waits on it, and the worker pulses it once
        /// the zero timeout has been sent.
        /// </summary>
        private object lockStop = new object();
        /// <summary>
        /// Monitor that a parked worker waits on. StartFailsafe pulses it to resume.
        /// </summary>
        private object lockStart = new object();
        private log4net.ILog log;

        private System.Resources.ResourceManager m_ResourceManager;

        private bool MyabortThread = false;

        private bool abortThread
        {
            get { return MyabortThread; }
            set { MyabortThread = value; }
        }

        public delegate void VoidDelegate();

        /// <summary>
        /// This event notifies that setting the failsafe failed.
        /// </summary>
        public event VoidDelegate OnChangeSetFailesafeFailed;

        /// <summary>
        /// This event notifies that the failsafe timeout was set.
        /// </summary>
        public event VoidDelegate OnChangeFailesafeSet;

        /// <summary>
        /// This method notifies if failesafe threat occurs.
        /// </summary>
        public event VoidDelegate OnChangeFailesafeOccured;

        /// <summary>
        /// This method shows the Failsafe error message
        /// </summary>
        private void ShowFailsafeMessage()
        {
            // Started on its own thread by the OldFailsafeValue setter, so the worker keeps
            // running while the box is open.
            MyMessageBox.Show(m_ResourceManager.GetString("Failsafe"),
                m_ResourceManager.GetString("Error"),
                MessageBoxButtons.OK, MessageBoxIcon.Error,
                MessageBoxDefaultButton.Button1,
                MessageBoxOptions.DefaultDesktopOnly);
        }
        
        // MyoldFailsafeValue Property
        private byte MyoldFailsafeValue;

        private bool MyFailsafeRunning;
        private XDOP.schemas_galdevia_org.service.ISTreadmillGeneralConfig serviceGeneralConfig;
        /// <summary>
        /// This method handles old Failsafe value
        /// </summary>
        private byte OldFailsafeValue
        {
            get
            {
                return MyoldFailsafeValue;
            }
            set
            {
                // Worked sequence: after a start, a first reply of 10 only clears firstSetting. A
                // later 10 changes nothing, and a following 0 counts as a failsafe and sets
                // firstSetting back to true. No further failsafe is reported until a non-zero
                // reply is again followed by a zero.
                if ((!firstSetting) && (MyoldFailsafeValue != 0) && (value == 0))
                {
                    // Failsafe
                    if (OnChangeFailesafeOccured != null)
                    {
                        // Event handlers run on the worker thread.
                        OnChangeFailesafeOccured();
                    }
                    log.Info("Failsafe occured");
                    Thread th = new Thread(ShowFailsafeMessage);
                    th.Start();
                    firstSetting = true;
                }
                else
                {
                    firstSetting = false;
                }
                MyoldFailsafeValue = value;
            }
        }

        /// <summary>
        /// This method notifys that failesafe thread has been running.
        /// </summary>
        public bool FailsafeRunning
        {
            get
            {

                return MyFailsafeRunning;
            }
            set
            {
                MyFailsafeRunning = value;
            }
        }

        /// <summary>
        /// Set by StopFailsafe and cleared by the worker once it is parked on lockStart.
        /// StartFailsafe waits while it is true, and the worker's send-wait loop stops early on it.
        /// </summary>
        private bool stopFailsafeRequested = false;

        /// <summary>
        /// This method stops failsafe thread.
        /// </summary>
        public void StopFailsafe()
        {

            // lockStartStop serialises StartFailsafe and StopFailsafe.
            lock (lockStartStop)
            {
                // Does nothing without a live worker or when the failsafe is already stopped.
                if (MyWorkerThread == null || !MyWorkerThread.IsAlive ) return;
                
                if (!FailsafeRunning) return;

                
                lock (lockStop)
                {
                    // Checked again under lockStop, since the worker may have stopped between the
                    // first check and taking the lock.
                    if (!FailsafeRunning) return;
                    stopFailsafeRequested = true;
                   
                    // Wait releases lockStop so the worker can enter its stop branch. Every 500 ms
                    // without a pulse, the running flag and the thread are checked again, so an
                    // ended worker does not keep the caller waiting.
                    while (!System.Threading.Monitor.Wait(lockStop, 500))
                    {
                        if (!FailsafeRunning) return;
                        if (MyWorkerThread == null || !MyWorkerThread.IsAlive) return;
                    }
                }
            }
        }

        /// <summary>
        /// This method starts failsafe thread
        /// </summary>
        public void StartFailsafe()
        {
            lock (lockStartStop)
            {
                if (MyWorkerThread == null || !MyWorkerThread.IsAlive)
                {
                    return;
                }

                // Sleeps in 200 ms steps until a stopped worker has reached lockStart. The worker
                // clears the flag while holding lockStart, so by the time this method can take
                // lockStart, the worker is already inside Monitor.Wait and cannot miss the pulse.
                while (stopFailsafeRequested)
                {
                    Thread.Sleep(200);
                }
                // A running worker needs no wake-up.
                if (FailsafeRunning) return;
            
                lock (lockStart)
                {
                    // Wakes the worker, which is parked waiting on lockStart after a stop.
                    Monitor.Pulse(lockStart);
                }
            }
        }

        // MyTimeout Property
        private byte MyTimeout = 10;

        /// <summary>
        /// Counted in 100 ms units by the worker: the default of 10 means 1000 ms.
        /// </summary>
        public byte Timeout
        {
            get
            {
                return MyTimeout;
            }
            set
            {
                MyTimeout = value;
            }
        }

        // MyTransmissionTime Property
        int MyTransmissionTime = 500;

        /// <summary>
        /// This Property is for setting transmission time
        /// </summary>
        public int TransmissionTime
        {
            // Margin in milliseconds: the worker sends once no more than this is left before the
            // timeout.
            get
            {
                return MyTransmissionTime;
            }
            set
            {
                MyTransmissionTime = value;
            }
        }

        /// <summary>
        /// Taken from the device in setDevice. The worker reads LastMessageSent and Status from it
        /// on every pass.
        /// </summary>
        XDOP.ConnectionStatus conStatus;
        /// <summary>
        /// Set by setDevice and cleared on each way out of the worker, or by Dispose after Join.
        /// </summary>
        Thread MyWorkerThread = null;
        bool disposed = false;

        /// <summary>
        /// This Method checks Designmode
        /// </summary>
        private bool isDesignmode()
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// This method is a constructor to set failsafe component settings.
        /// </summary>
        public FailSafeComponent()
        {
            InitializeComponent();
            if (!isDesignmode())
            {
                m_ResourceManager = new System.Resources.ResourceManager("pelroRix.TextResource", System.Reflection.Assembly.GetExecutingAssembly());
                GeneralSources.Logging.LoggerConfig.configLogger(CommonClasses.CommonFunctions.LoggerPath);
                log = GeneralSources.Logging.Logger.GetLogger(typeof(FailSafeComponent));
            }
        }
        /// <summary>
        /// This Method is for loading standard settings of failsafe component.
        /// It's called on start of FailsafeComponent.
        /// </summary>
        public FailSafeComponent(System.ComponentModel.IContainer container)
        {
            InitializeComponent();
            // At design time the instance gets no resources or logger, and the container
            // constructor does not add it to the container.
            if (!isDesignmode())
            {
                m_ResourceManager = new System.Resources.ResourceManager("pelroRix.TextResource", System.Reflection.Assembly.GetExecutingAssembly());

                container.Add(this);
                GeneralSources.Logging.LoggerConfig.configLogger(CommonClasses.CommonFunctions.LoggerPath);
                log = GeneralSources.Logging.Logger.GetLogger(typeof(FailSafeComponent));
            }
        }

        /// <summary>
        /// This method set device.
        /// </summary>
        public void setDevice(CodeGenerator.IDeviceObject device)
        {
            conStatus = device.ConnectionStatus;

            ICollection<CodeGenerator.IServiceObject> services = device.Services;
            foreach (CodeGenerator.IServiceObject service in services)
            {
                if (service.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillGeneralConfig.CodeGeneratorServiceType))
                {
                    serviceGeneralConfig = (XDOP.schemas_galdevia_org.service.ISTreadmillGeneralConfig)service;
                    break;
                }
            }
            if (serviceGeneralConfig == null)
            {
                throw new Exception("Generalconfig service was not found");
            }
            // Makes the first send after setDevice skip the wait, and keeps its reply from being
            // judged as a failsafe.
            firstSetting = true;
            {
                // If setDevice is called again while a worker exists, that worker is kept and
                // reads the replaced serviceGeneralConfig and conStatus.
                if (MyWorkerThread == null)
                {
                    MyWorkerThread = new Thread(WorkerThread);
                    MyWorkerThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                    MyWorkerThread.Name = "Thread Failsafe component";
                    MyWorkerThread.Start();
                }
            }
        }

        public void afterDesignerInit()
        {
        }

        public void scale(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each pass handles a pending stop, parks until restarted if it just stopped, waits until
        /// the send is due, then sends the timeout or leaves according to the connection status.
        /// </summary>
        private void WorkerThread()
        {
            bool lbFirstWorkerThread = false;
            // Marked running before the loop, so StopFailsafe works from the start.
            FailsafeRunning = true;
            while (!abortThread)
            {
                lock (lockStop)
                {
                    // Runs while holding lockStop, which StopFailsafe's Wait has released.
                    if (stopFailsafeRequested)
                    {
                        FailsafeRunning = false;
                        byte Val = 0;
                        try
                        {
                            // Sends a zero timeout. A failure raises OnChangeSetFailesafeFailed,
                            // but the stop still completes.
                            serviceGeneralConfig.SetFailSafeTimeout(0, ref Val);
                        }
                        catch (Exception)
                        {
                            if (OnChangeSetFailesafeFailed != null)
                            {
                                OnChangeSetFailesafeFailed();
                            }
                        }
                        firstSetting = true;
                        // Written to the field directly, bypassing the OldFailsafeValue setter, so
                        // a stop never reports a failsafe.
                        MyoldFailsafeValue = Val;
                        firstSetting = true;
                        lbFirstWorkerThread = true;
                        // Releases StopFailsafe, which is waiting on lockStop.
                        Monitor.Pulse(lockStop);
                    }
                }

                // wait for start
                if (lbFirstWorkerThread)
                {
                    lock (lockStart)
                    {
                        stopFailsafeRequested = false;
                        // Parks until StartFailsafe pulses. Each 1000 ms timeout checks
                        // abortThread, so Dispose can end the thread here.
                        while (!System.Threading.Monitor.Wait(lockStart, 1000))
                        {
                            if (abortThread)
                            {
                                MyWorkerThread = null;
                                return;
                            }
                        }
                        FailsafeRunning = true;
                        lbFirstWorkerThread = false;
                    }
                }

              
                if (!firstSetting)
                {
                    DateTime dt = DateTime.Now;
                    double tmpts = (dt.Subtract(conStatus.LastMessageSent)).TotalMilliseconds;
                    // Worked example: with Timeout 10 and TransmissionTime 500, a last message 200
                    // ms ago gives diff = 1000 - 200 = 800. The thread sleeps 300 ms and
                    // recomputes. Once diff is 500 or less, or a stop is requested, it goes on to
                    // send.
                    double diff = MyTimeout * 100 - tmpts;

                    while (diff > MyTransmissionTime && !stopFailsafeRequested)
                    {
                        System.Threading.Thread.Sleep((int)diff - MyTransmissionTime);
                        tmpts = DateTime.Now.Subtract(conStatus.LastMessageSent).TotalMilliseconds;
                        diff = MyTimeout * 100 - tmpts;
                    }
                }

                try
                {
                    // A closed connection ends the thread. Only a later setDevice starts a new
                    // one.
                    if (conStatus.Status == XDOP.ConnectionStatus.ConnectionStatusFlag.CONNECTION_CLOSED)
                    {
                        MyWorkerThread = null;
                        return;
                    }  
                    else if (conStatus.Status == XDOP.ConnectionStatus.ConnectionStatusFlag.CONNECTION_OPENED ||
                        conStatus.Status == XDOP.ConnectionStatus.ConnectionStatusFlag.CONNECTION_OPENING)
                    {
                        byte Val = 0;
                        serviceGeneralConfig.SetFailSafeTimeout(MyTimeout, ref Val);
                        OldFailsafeValue = Val;
                        if (OnChangeFailesafeSet != null)
                        {
                            OnChangeFailesafeSet();
                        }
                    }
                    else
                    {
                        // For any other status nothing is sent, and the loop retries after 60 ms.
                        System.Threading.Thread.Sleep(60);
                    }
               
                }
                catch (Exception ex)
                {
                    // The field is cleared only when the worker ends. The loop itself keeps running
                    // unless abortThread is set.
                    if (abortThread)
                    {
                        MyWorkerThread = null;
                        return;
                    }
                    else if (ex is System.Threading.ThreadAbortException)
                    {
                        // A thread abort is rethrown rather than reported as a failed send.
                        throw ex;
                    }
                    else if (OnChangeSetFailesafeFailed != null)
                    {
                        OnChangeSetFailesafeFailed();
                    }
                }
            }
            // Reached when abortThread is seen at the top of the loop.
            MyWorkerThread = null;
        }
    }
}
