/*
 * Shows a progress dialog on its own thread while a connection search runs. ShowForm starts a
 * thread running ShowMe and blocks until ShowMe pulses lockWait. ShowMe creates or reuses the
 * single static MyInstance, centres it over the given rectangle, attaches the cancel handler and
 * shows it modally, through the open Form1 if there is one. While it is open, the form observes
 * DKForm1 and updates its progress bar and status from Update notifications. CloseForm, called
 * from another thread, detaches the observer and disposes the form on the form's own thread.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using GeneralSources.Logging;
using log4net;
using System.Resources;
using System.Reflection;
using GeneralSources.Observer.Complex_With_Args;

namespace WelreDor.GuiElements
{
    public partial class Connecting : Form,IGuiObserver
    {
        /// <summary>
        /// Static logger for the static ShowMe code; the first constructor sets it.
        /// </summary>
        private static ILog slogger = null;
        /// <summary>
        /// DateTime.MinValue means no "no device found" message is pending. Update sets it, and
        /// CloseForm reads and resets it.
        /// </summary>
        private static DateTime NothingFoundTimeStamp = DateTime.MinValue;

        private ILog logger;
        private DKForm1 Mydk;
        private ResourceManager m_ResourceManager;

        /// <summary>
        /// Registers the form as an observer of dk; CloseForm removes it again.
        /// </summary>
        public Connecting(DKForm1 dk)
        {
            logger = Logger.GetLogger(typeof(Connecting));
            if (slogger == null)
            {
                slogger = Logger.GetLogger(typeof(Connecting));
            }
            InitializeComponent();

            m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            Mydk = dk;
            Mydk.AddObserver(this);
        }

        /// <summary>
        /// Reasons are compared as strings with Equals, so a null updateReason throws. The progress
        /// bar's range is set to 0 to 100 in ShowMe, so args[0] must be a boxed int in that range
        /// or ProgressBar throws ArgumentOutOfRangeException.
        /// </summary>
        public void Update(Subject subject, Object updateReason, Object[] args)
        {
            if (updateReason.Equals("SINGLECONNECTNOTHINGFOUND"))
            {
                lbStatus.Text = m_ResourceManager.GetString("NoDeviceFound");
                NothingFoundTimeStamp = DateTime.Now;
            }
            if (updateReason.Equals("SINGLECONNECTPROGRESS"))
            {
                this.pbConnect.Value = (int)args[0];
            }
            if (updateReason.Equals("NEWSTATUSSEARCH"))
            { 
                lbStatus.Text = Mydk.lookupStatus();
            }
        }

        /// <summary>
        /// The one shared dialog: ShowMe creates it and CloseForm clears it.
        /// </summary>
        private static Connecting MyInstance = null;
        /// <summary>
        /// The thread last started by ShowForm; CloseForm polls IsAlive on it while waiting for the
        /// handle.
        /// </summary>
        private static Thread MyShowThread = null;
        private static object lockWait = new object();
        /// <summary>
        /// Backing delegate for CancelConnect; btAbort_Click invokes it.
        /// </summary>
        private EventHandler h;

        public event EventHandler CancelConnect
        {
            // Reads h, builds the combined delegate and stores it only if h is still unchanged,
            // otherwise it retries. This keeps subscribers on different threads from overwriting
            // each other's handlers.
            add
            {
                EventHandler Original;
                EventHandler Expected;
                do
                {
                    Original = h;
                    Expected = (EventHandler)Delegate.Combine(Original, value);
                } while (Original != System.Threading.Interlocked.CompareExchange<EventHandler>(ref h, Expected, Original));
            }
            remove
            {
                EventHandler Original;
                EventHandler Expected;
                do
                {
                    Original = h;
                    Expected = (EventHandler)Delegate.Remove(Original, value);
                } while (Original != System.Threading.Interlocked.CompareExchange<EventHandler>(ref h, Expected, Original));
            }
        }

        /// <summary>
        /// The thread is started while lockWait is held, so ShowMe cannot reach its Pulse before
        /// Monitor.Wait here releases the lock. ShowForm returns once ShowMe pulses, which can
        /// happen before the form's handle exists.
        /// </summary>
        public static void ShowForm(DKForm1 dk,Rectangle parentDimension,EventHandler ehCancel)
        {
            Thread ShowThread = new Thread(ShowMe);
            MyShowThread = ShowThread;
            // The new thread takes the caller's UI culture, so resources load in the same
            // language.
            ShowThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            lock (lockWait)
            {
                ShowThread.Start(new object[] { dk, parentDimension, ehCancel });
                Monitor.Wait(lockWait);
            }
        }

        public delegate void VoidDelegate();

        /// <summary>
        /// Set by the HandleCreated handler and cleared when a new instance is built or the dialog
        /// is aborted; CloseForm polls it.
        /// </summary>
        private static bool handleCreated = false;
        private static Object syncObject = new Object();
        /// <summary>
        /// Serialises CloseForm calls, including their wait for the "no device found" delay.
        /// </summary>
        private static Object lockobject = new Object();

        private void SetFormVisible(Form f, bool visible)
        {
            f.Visible = visible;
        }

        /// <summary>
        /// The argument is an object[] holding a DKForm1, a Rectangle and an EventHandler. The
        /// DKForm1 is used only when a new instance is created, and a reused instance just has its
        /// progress reset.
        /// </summary>
        private static void ShowMe(Object dk)
        {
            if (MyInstance == null)
            {
                handleCreated = false;
                MyInstance = new Connecting((DKForm1)((object[])dk)[0]);
                MyInstance.HandleCreated += new EventHandler(MyInstance_HandleCreated);
                MyInstance.FormClosing += new FormClosingEventHandler(MyInstance_FormClosing);
                MyInstance.pbConnect.Minimum = 0;
                MyInstance.pbConnect.Maximum = 100;
                MyInstance.pbConnect.Value = 0;
            }
            else
            {
                MyInstance.pbConnect.Value = 0;
            }
            Rectangle parentDimension = (Rectangle)((object[])dk)[1];
            // Centres the form on the rectangle: a parent with Left 100 and Width 800 and a form
            // 300 wide give X = 100 + 250 = 350.
            MyInstance.Location = new Point(parentDimension.Left + (parentDimension.Width - MyInstance.Width) / 2, parentDimension.Top + (parentDimension.Height - MyInstance.Height) / 2);
            MyInstance.StartPosition = FormStartPosition.Manual;
            // Handlers accumulate across calls until RemoveEventHandler takes them off.
            MyInstance.CancelConnect += (EventHandler)((object[])dk)[2];
            // The form must be hidden before it is shown modally, since ShowDialog throws on a
            // visible form. A reused form may have its handle on another thread, so Visible is set
            // through Invoke in that case.
            if (MyInstance.InvokeRequired)
            {
                MyInstance.Invoke(new SetFormVisibleDelegate(MyInstance.SetFormVisible), new Object[] { MyInstance, false });
            }
            else
            {
                MyInstance.Visible = false;
            }
            // If several Form1 instances are open, the last one in OpenForms is used.
            Form1 rootForm = null;
            FormCollection forms = System.Windows.Forms.Application.OpenForms;
            foreach (Form f in forms)
            {
                if (f is Form1)
                {
                    rootForm = (Form1)f;
                }
            }
            {
                // Releases ShowForm now, because the modal display below blocks this thread until
                // the dialog closes.
                lock (lockWait)
                    Monitor.Pulse(lockWait);
                try
                {
                    if (rootForm != null)
                    {
                        if (MyInstance != null)
                        {
                            // Shows the dialog through Form1's ShowMyWindowInFrontOfMe on Form1's
                            // thread. Invoke is synchronous, so this thread waits here.
                            rootForm.Invoke(new Form1.ShowDialogInFrontOfMe(rootForm.ShowMyWindowInFrontOfMe), new Object[] { MyInstance });
                        }
                        rootForm = null;
                    }
                    else
                    {
                        // Without a Form1, the modal loop runs on this thread, which becomes the
                        // form's UI thread.
                        MyInstance.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    // Display errors are only logged, and ShowForm has already been released.
                    if (slogger != null)
                    {
                        slogger.Error("Show connecting failed: " + ex.Message + ex.StackTrace);
                    }
                }
            }
        }

        private delegate void SetFormVisibleDelegate(Form f, bool visible);

        private static void MyInstance_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing when there is no instance or no handler is attached.
        /// </summary>
        public static void RemoveEventHandler(EventHandler eh)
        {
            if (MyInstance != null && MyInstance.h != null)
            {
                MyInstance.CancelConnect -= eh;
            }
        }

        private static void MyInstance_HandleCreated(object sender, EventArgs e)
        {
            handleCreated = true;
        }

        /// <summary>
        /// The form is shown after ShowForm returns: this waits until it is (its handle exists) or
        /// ShowMe's thread has ended, and then acts only if the handle exists. After "no device
        /// found" it waits out the rest of 3 seconds while holding lockobject: if the message was
        /// shown 1200 ms ago, it sleeps 1800 ms. MyInstance is cleared either way, so the next
        /// ShowForm builds a new form.
        /// </summary>
        public static void CloseForm(bool showNothingFound)
        {
            try
            {
                lock (lockobject)
                {
                    while (MyInstance != null && !handleCreated && MyShowThread.IsAlive)
                        Thread.Sleep(50);
                    if (MyInstance != null && handleCreated)
                    {
                        if (NothingFoundTimeStamp != DateTime.MinValue && showNothingFound)
                        {
                            TimeSpan ts = DateTime.Now.Subtract(NothingFoundTimeStamp);
                            double delay = 3000 - ts.TotalMilliseconds;
                            if (delay > 0)
                            {
                                Thread.Sleep((int)delay);
                            }
                            NothingFoundTimeStamp = DateTime.MinValue;
                        }
                        MyInstance.Mydk.RemoveObserver(MyInstance);
                        if (MyInstance.IsHandleCreated && !MyInstance.IsDisposed)
                        {
                            // Must run on the form's own thread. Dispose, because Mono ignores Close on a form
                            // it disabled while another thread shows a modal dialog.
                            MyInstance.Invoke(new VoidDelegate(MyInstance.Dispose));
                        }
                    }
                    MyInstance = null;
                }
            }
            catch (Exception e)
            {
                // An exception thrown before the final assignment leaves MyInstance set, so it is
                // logged through the instance's logger.
                if (MyInstance != null)
                {
                    MyInstance.logger.Error("Error closing form", e);
                }
            }
        }

        /// <summary>
        /// Raises CancelConnect on the form's thread, then clears handleCreated and closes the
        /// form. The designer gives this button DialogResult.Cancel.
        /// </summary>
        private void btAbort_Click(object sender, EventArgs e)
        {
            if (h != null)
            {
                h(this, new EventArgs());
            }
            handleCreated = false;
            Close();
        }
    }
}
