/*
 * Shows three buttons that step back, pause or continue, and step forward in the running profile
 * or test of a treadmill device, and keeps their images and enabled state matched to the device's
 * services. A click only enqueues an action string into a static queue. One worker thread, shared
 * by every instance and counted by CountButtonsForWorkerThread, dequeues it and calls the
 * user-control service of the control that was pressed. Service events for mode, step, control
 * status, time and speed arrive on other threads and reach the buttons through Invoke. In mode 3 a
 * countdown dialog runs on a thread and message loop of its own.
 */
#region using
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using System.Resources;
using System.Globalization;
using XDOP.schemas_galdevia_org.service;
using CommonClasses;
using pelroRix.Dialogs;
using RalmeTro.Common;
using System.Runtime.ExceptionServices;

using log4net;

#endregion

namespace pelroRix.Buttons
{
    /// <summary>
    /// Buttons to step back, pause/continue and step forward in a profile or test.
    /// </summary>
    public class PrgButtons : UserControl, IGaldeviaControl
    {
        #region fields

        /// <summary>
        /// Created by the first instance made outside the designer and stopped by the last one
        /// disposed. LockObject guards it together with the instance count below, and that count
        /// decides when the thread is stopped.
        /// </summary>
        private static Thread MyWorkerThread = null;
        private static object LockObject = new object();
        /// <summary>
        /// Number of live non-designer instances using the worker; when MyDispose brings it to
        /// zero, the thread is told to stop and is joined.
        /// </summary>
        private static int CountButtonsForWorkerThread = 0;
        /// <summary>
        /// Each press not yet handled, with the control whose button was pressed.
        /// </summary>
        private static Queue<KeyValuePair<string, PrgButtons>> ActionsToWork = new Queue<KeyValuePair<string, PrgButtons>>();
        /// <summary>
        /// Logger used by the service handlers to record the exceptions they catch.
        /// </summary>
        private ILog log;

        private ToolTip MyToolTip = new ToolTip();

        /// <summary>
        /// Location and sizes captured by afterDesignerInit; scale divides by initialParentSize, so
        /// these must be set and nonzero before it runs.
        /// </summary>
        private Point initalLocation = Point.Empty;
        private Size initialSize = Size.Empty;
        private Size initialParentSize = Size.Empty;
        /// <summary>
        /// Tooltip texts, dialog titles and labels come from the first resource set, and the button
        /// images from the second, both in this assembly.
        /// </summary>
        private ResourceManager m_ResourceManager;
        private ResourceManager m_ImageResourceManager;
        /// <summary>
        /// Countdown dialog for the current profile step. It is created and run on its own thread,
        /// so every access from here goes through Invoke. It is reset to null when the dialog
        /// closes or the mode leaves 3, which lets the next time or mode event create a new one.
        /// </summary>
        private DisplayCountDown MyCurrentProfilTimeRemainingDialog;
        /// <summary>
        /// Set under lockA while a started display thread has not made its dialog yet.
        /// </summary>
        private bool displayThreadStarted = false;
        /// <summary>
        /// Only stopped during disposal; nothing here starts it.
        /// </summary>
        private System.Windows.Forms.Timer MyTimerRemainingTimer = new System.Windows.Forms.Timer();
        private Configuration MyConfiguration;
        /// <summary>
        /// Services picked from the device by setDevice; each stays null when the device has no
        /// service of that type.
        /// </summary>
        private ISTreadmillUserControl MyUserControlService = null;
        private ISTreadmillDirectControl MyDirectControlService = null;
        private ISTerminalLCD6x4Panel MyUserInterfaceService = null;
        private ISTreadmillMeasures MyMeasuresService = null;
        /// <summary>
        /// Starting values that no real event can equal on the first call: ulong.MaxValue for time,
        /// and NaN for speed (NaN compares unequal to everything, and NaN &gt; 0 is false). A mode
        /// of 255 marks that the mode has not yet been read from the service.
        /// </summary>
        private ulong oldTimeValue = ulong.MaxValue;
        private float oldSpeedValue = float.NaN;
        private byte CurrentMode = 255;
        /// <summary>
        /// Released and pressed background bitmaps per button. setNewImageForButton and scale
        /// replace them; MouseDownMethod and MouseUpMethod assign them as BackgroundImage only when
        /// OnPressInvertBackGround is set.
        /// </summary>
        private Bitmap bmReleasedLeft, bmPressedLeft;
        private Bitmap bmReleasedPause, bmPressedPause;
        private Bitmap bmReleasedRight, bmPressedRight;
        /// <summary>
        /// When set, a pressed button shows a colour-inverted copy of its image. When clear,
        /// setNewImageForButton builds no bitmaps and the mouse handlers change no background.
        /// </summary>
        private bool MyOnPressInvertBackGround = false;
        /// <summary>
        /// Limits the event mask update on entering mode 3 to once per control.
        /// </summary>
        private bool eventmaskSet = false;
        /// <summary>
        /// Backing field of the paused property; set it through the property so the pause image
        /// follows.
        /// </summary>
        private bool MyPaused = false;
        /// <summary>
        /// Button currently held down with the left mouse button, so that a form deactivation can
        /// release it.
        /// </summary>
        private Button MouseDownButton = null;
        /// <summary>
        /// lockA guards the dialog reference and displayThreadStarted. lockSetImage serialises the
        /// bitmap rebuild in setNewImageForButton, which several handlers reach.
        /// </summary>
        private object lockA = new object();
        private object lockme = new object();
        private object lockSetImage = new object();
        private bool disposed = false;
        /// <summary>
        /// Static stop flag, read by the worker on each loop pass and after each one-second wait
        /// timeout.
        /// </summary>
        private static bool abortThread = false;
        /// <summary>
        /// Remaining time or distance of the frozen profile step, saved by freeze and added back by
        /// continue. The value 65535 marks a freeze that was seen in the profile status rather than
        /// saved here; continue turns it into 0.
        /// </summary>
        private ushort timeRemainingProfilStepFreeze = 0;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btleft;
        private System.Windows.Forms.Button btPause;
        private System.Windows.Forms.Button btRight;
        private System.Windows.Forms.ImageList imageListPause;

        /// <summary>
        /// Raised from the worker thread, only when an action throws, with success false and the
        /// exception.
        /// </summary>
        public event ActionCompletedEventHanler ActionCompleted;

        #endregion

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public PrgButtons()
        {
            // Designer setup must come first, because the button sizes used below are read from
            // it.
            InitializeComponent();

            // Logging is configured from the shared logger path before the logger is fetched.
            GeneralSources.Logging.LoggerConfig.configLogger(CommonClasses.CommonFunctions.LoggerPath);
            log = GeneralSources.Logging.Logger.GetLogger(typeof(ElevationControl));

            // Initial released and pressed bitmaps are sized to each button, so
            // setNewImageForButton has a size to copy before scale has run.
            bmReleasedLeft = new System.Drawing.Bitmap(btleft.Width, btleft.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            bmPressedLeft = new System.Drawing.Bitmap(btleft.Width, btleft.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            bmReleasedPause = new System.Drawing.Bitmap(btPause.Width, btPause.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            bmPressedPause = new System.Drawing.Bitmap(btPause.Width, btPause.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            bmReleasedRight = new System.Drawing.Bitmap(btRight.Width, btRight.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            bmPressedRight = new System.Drawing.Bitmap(btRight.Width, btRight.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            m_ResourceManager = new ResourceManager("pelroRix.TextResource", Assembly.GetExecutingAssembly());
            m_ImageResourceManager = new ResourceManager("pelroRix.ImageResource", Assembly.GetExecutingAssembly());
            // Reading Handle makes the image list create its native handle before any images are
            // added.
            IntPtr pointer = imageListPause.Handle;

            // The eight images are added in a fixed order, and every image choice in this control
            // indexes into it: 0 and 1 wiedergabe, 2 and 3 pause, 4 and 5 links, 6 and 7 rechts.
            // Each odd index is the _disabled variant of the even index before it.
            imageListPause.Images.Add("wiedergabe.png", (Image)m_ImageResourceManager.GetObject("wiedergabe"));
            imageListPause.Images.Add("wiedergabe_disabled.png", (Image)m_ImageResourceManager.GetObject("wiedergabe_disabled"));
            imageListPause.Images.Add("pause.png", (Image)m_ImageResourceManager.GetObject("pause"));
            imageListPause.Images.Add("pause_disabled.png", (Image)m_ImageResourceManager.GetObject("pause_disabled"));
            imageListPause.Images.Add("links.png", (Image)m_ImageResourceManager.GetObject("links"));
            imageListPause.Images.Add("links_disabled.png", (Image)m_ImageResourceManager.GetObject("links_disabled"));
            imageListPause.Images.Add("rechts.png", (Image)m_ImageResourceManager.GetObject("rechts"));
            imageListPause.Images.Add("rechts_disabled.png", (Image)m_ImageResourceManager.GetObject("rechts_disabled"));

            // If a resource is missing, there are fewer than eight images, and the indexes used
            // later would point at the wrong image or past the end. This check only reports the
            // problem; the constructor carries on.
            if (imageListPause.Images.Count != 8)
                MessageBox.Show("Error init prg buttons: Adding images to imageList failed. Count was: " + imageListPause.Images.Count);

            MyConfiguration = Configuration.getInstance();
            // Language changes are forwarded so that the countdown dialog's title follows the new
            // language.
            MyConfiguration.LanguageChanged += new EventHandler(MyConfiguration_LanguageChanged);

            // Placeholder text: each button gets a tooltip with some text so that Popup fires, and
            // MyToolTip_Popup then puts in the localised text at that moment.
            MyToolTip.ShowAlways = true;
            MyToolTip.SetToolTip(btleft, "a");
            MyToolTip.SetToolTip(btPause, "a");
            MyToolTip.SetToolTip(btRight, "a");
            MyToolTip.Popup += new PopupEventHandler(MyToolTip_Popup);

            // At design time, neither the worker nor the mouse and handle hooks are set up.
            if (!isDesignmode())
            {
                lock (LockObject)
                {
                    // The count and the start happen together under LockObject. Two controls
                    // created at once therefore start only one worker, and a control disposed
                    // meanwhile cannot stop it between the check and the start.
                    CountButtonsForWorkerThread++;
                    if (MyWorkerThread == null)
                    {
                        abortThread = false;
                        MyWorkerThread = new Thread(WorkerThread);
                        // The worker gets the configured language as its UI culture.
                        MyWorkerThread.CurrentUICulture = new CultureInfo(Configuration.getInstance().Language);
                        MyWorkerThread.Name = "WorkerThread UIBUtton";
                        MyWorkerThread.Start();
                    }
                }

                // MouseDown and MouseUp swap the pressed and released backgrounds; the clicks
                // themselves are wired separately in InitializeComponent.
                this.btleft.MouseDown += new MouseEventHandler(MouseDownMethod);
                this.btPause.MouseDown += new MouseEventHandler(MouseDownMethod);
                this.btRight.MouseDown += new MouseEventHandler(MouseDownMethod);

                this.btleft.MouseUp += new MouseEventHandler(MouseUpMethod);
                this.btPause.MouseUp += new MouseEventHandler(MouseUpMethod);
                this.btRight.MouseUp += new MouseEventHandler(MouseUpMethod);

                // Once the handle exists, the current service state is replayed into the buttons
                // by PrgButtons_HandleCreated.
                this.HandleCreated += new EventHandler(PrgButtons_HandleCreated);
            }
        }

        /// <summary>
        /// True when a designer is creating the control, as reported by LicenseManager.UsageMode.
        /// </summary>
        private bool isDesignmode()
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return true;
            return false;
        }
        #endregion

        #region Dialog/Event/TooTip
        /// <summary>
        /// Runs on the thread that raises LanguageChanged and sets that thread's UI culture. It
        /// then sets the dialog title, through Invoke when the dialog lives on another thread. The
        /// resource lookup without a culture argument uses the thread culture just set.
        /// </summary>
        private void MyConfiguration_LanguageChanged(object sender, EventArgs e)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(MyConfiguration.Language);

            if (MyCurrentProfilTimeRemainingDialog != null)
            {
                if (MyCurrentProfilTimeRemainingDialog.InvokeRequired)
                    MyCurrentProfilTimeRemainingDialog.Invoke(new DisplayCountDown.SetTextDelegate(MyCurrentProfilTimeRemainingDialog.setTitle), m_ResourceManager.GetString("CurrentProfilStepInfo"));
                else
                    MyCurrentProfilTimeRemainingDialog.setTitle(m_ResourceManager.GetString("CurrentProfilStepInfo"));
            }
        }

        /// <summary>
        /// Stores the dialog's location and size, and whether it was maximized, so the next dialog
        /// made by MakeremainingProfilDisplay opens in the same place. Clearing the field under
        /// lockA lets time or mode events create a fresh dialog.
        /// </summary>
        private void MyCurrentProfilTimeRemainingDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            lock (lockA)
            {
                ControlConfiguration.getInstance().ProfileCountDownDefaultLocationAndSize = new DefaultLocationAndSize(MyCurrentProfilTimeRemainingDialog.Location, MyCurrentProfilTimeRemainingDialog.Size, MyCurrentProfilTimeRemainingDialog.WindowState == FormWindowState.Maximized);
                MyCurrentProfilTimeRemainingDialog = null;
            }
        }

        /// <summary>
        /// The text is fetched at each popup, so tooltips use the UI culture of that moment. The
        /// handler unhooks itself while changing the text and hooks back afterwards, so a Popup
        /// raised during SetToolTip does not re-enter it.
        /// </summary>
        private void MyToolTip_Popup(object sender, PopupEventArgs e)
        {
            MyToolTip.Popup -= new PopupEventHandler(MyToolTip_Popup);

            if (e.AssociatedControl.Equals(btleft))
                MyToolTip.SetToolTip(btleft, m_ResourceManager.GetString("ProgramRepeat"));

            if (e.AssociatedControl.Equals(btPause))
                MyToolTip.SetToolTip(btPause, m_ResourceManager.GetString("ProgramFreeze"));

            if (e.AssociatedControl.Equals(btRight))
                MyToolTip.SetToolTip(btRight, m_ResourceManager.GetString("ProgramSkip"));

            MyToolTip.Popup += new PopupEventHandler(MyToolTip_Popup);
        }

        /// <summary>
        /// With a real, non-simulation service, the current Mode, Step and ControlStatus are fed
        /// through their change handlers so the buttons match the device as soon as the handle
        /// exists; a failure leaves the designer state. Otherwise, each button just gets the image
        /// for its Enabled state.
        /// </summary>
        private void PrgButtons_HandleCreated(object sender, EventArgs e)
        {
            if (MyUserControlService != null && !(MyUserControlService is UserControl_Service_Simulation_V1_V2))
            {
                try
                {
                    MyUserControlService_ModeChanged(MyUserControlService.Mode);
                    MyUserControlService_StepChanged(MyUserControlService.Step);
                    MyUserControlService_ControlStatusChanged(MyUserControlService.ControlStatus);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // setNewImageForButton only rebuilds the bitmaps; MouseUpMethod then puts the
                // released one on the button. This pairing is used wherever images change.
                setNewImageForButton(btleft, imageListPause.Images[btleft.Enabled ? 4 : 5]);
                if (this.InvokeRequired)
                    this.Invoke(new EventHandler(MouseUpMethod), btleft, new EventArgs());
                else
                    MouseUpMethod(btleft, new EventArgs());
                setNewImageForButton(btPause, imageListPause.Images[btPause.Enabled ? 2 : 3]);
                if (this.InvokeRequired)
                    this.Invoke(new EventHandler(MouseUpMethod), btPause, new EventArgs());
                else
                    MouseUpMethod(btPause, new EventArgs());
                setNewImageForButton(btRight, imageListPause.Images[btRight.Enabled ? 6 : 7]);
                if (this.InvokeRequired)
                    this.Invoke(new EventHandler(MouseUpMethod), btRight, new EventArgs());
                else
                    MouseUpMethod(btRight, new EventArgs());
            }
        }
        #endregion

        #region intefaced
        /// <summary>
        /// Decides whether the pressed and released bitmaps are built and applied at all; it is
        /// read on every image update and every press.
        /// </summary>
        public bool OnPressInvertBackGround
        {
            get
            {
                return this.MyOnPressInvertBackGround;
            }
            set
            {
                this.MyOnPressInvertBackGround = value;
            }
        }

        /// <summary>
        /// Stores the initial size and location used for scaling
        /// </summary>
        public void afterDesignerInit()
        {
            // Must run after the control is placed in its parent (Parent must be non-null) and
            // before scale, which divides by these values.
            this.initialSize = this.Size;
            this.initialParentSize = this.Parent.Size;
            this.initalLocation = this.Location;
        }

        /// <summary>
        /// Picks the services by their ServiceType and subscribes the handlers below to the
        /// services the device has.
        /// </summary>
        public void setDevice(CodeGenerator.IDeviceObject device)
        {
            // Each service is matched by its ServiceType, and a later service of the same type
            // replaces an earlier one. Services matching none of the four types are ignored.
            foreach (CodeGenerator.IServiceObject o in device.Services)
            {
                if (o.ServiceType.Equals(TreadmillUserControl.CodeGeneratorServiceType))
                    MyUserControlService = (ISTreadmillUserControl)o;
                else if (o.ServiceType.Equals(TreadmillDirectControl.CodeGeneratorServiceType))
                    MyDirectControlService = (ISTreadmillDirectControl)o;
                else if (o.ServiceType.Equals(TerminalLCD6x4Panel.CodeGeneratorServiceType))
                    MyUserInterfaceService = (ISTerminalLCD6x4Panel)o;
                else if (o.ServiceType.Equals(TreadmillMeasures.CodeGeneratorServiceType))
                    MyMeasuresService = (ISTreadmillMeasures)o;
            }
            // Handlers are hooked only for the services that are present; the handlers themselves
            // also read MyUserControlService and MyDirectControlService.
            if (MyUserControlService != null)
            {
                MyUserControlService.ModeChanged += new OnChangeTreadmillUserControlMode(MyUserControlService_ModeChanged);
                MyUserControlService.StepChanged += new OnChangeTreadmillUserControlStep(MyUserControlService_StepChanged);
                MyUserControlService.ControlStatusChanged += new OnChangeTreadmillUserControlControlStatus(MyUserControlService_ControlStatusChanged);
            }
            if (MyMeasuresService != null)
            {
                MyMeasuresService.TimeChanged += new OnChangeTreadmillMeasuresTime(MyMeasuresService_TimeChanged);
            }
            if (MyDirectControlService != null)
            {
                MyDirectControlService.ActualSpeedChanged += new OnChangeTreadmillDirectControlActualSpeed(MyDirectControlService_ActualSpeedChanged);
            }
        }
        #endregion

        #region eventHandling from UserControlService or MeasureService
        /// <summary>
        /// Only status 8 is acted on: the pause button is disabled and paused is set. Because
        /// Enabled is already false by then, the pause image switches to index 1. Any other status
        /// leaves the buttons unchanged. Errors are logged and shown in a message box.
        /// </summary>
        private void MyUserControlService_ControlStatusChanged(byte newValue)
        {
            try
            {
                if (newValue == 8)
                {
                    if (this.InvokeRequired)
                        this.Invoke(new BoolDelegate(this.SetButtonEnabled), btPause, false);
                    else
                        SetButtonEnabled(btPause, false);
                    paused = true;
                }
            }
            catch (Exception ex)
            {
                log.Error("Error  control status changed prgButtons", ex);
                MessageBox.Show("Error" + ex.Message + ", " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs on each measured time value and drops repeats of the same value. In mode 3 it reads
        /// the profile status, derives paused from it, makes sure the countdown dialog exists and
        /// updates it. In mode 5 it only updates paused. All exceptions are swallowed.
        /// </summary>
        private void MyMeasuresService_TimeChanged(uint newValue)
        {
            if (oldTimeValue == newValue) 
                return;

            oldTimeValue = newValue;

            try
            {
                // The mode is read from the service only once; after that, ModeChanged keeps
                // CurrentMode current.
                if (CurrentMode == 255) 
                    CurrentMode = MyUserControlService.Mode;

                if (CurrentMode == 3)
                {
                    byte profileStepNumber = 0;
                    byte profileStepInInterval = 0;
                    float currentAverageSpeed = 0;
                    float profileStepInterval = 0;
                    byte profileStepMode = 0;
                    ushort profileStepHeight = 0;
                    ushort profileStepStartHeight = 0; 

                    try
                    {
                        MyUserControlService.GetProfileStatus(ref profileStepNumber, ref profileStepInInterval, ref currentAverageSpeed, ref profileStepInterval, ref profileStepMode, ref profileStepHeight, ref profileStepStartHeight);
                        // A start height of 65535 is what freeze writes through
                        // SetProfileStepInterval, so seeing it means the step is frozen. When the
                        // pause is found here rather than set by this control, the saved remainder
                        // is marked 65535 so that continue restarts from 0.
                        if (profileStepStartHeight == 65535 && !paused)
                        {
                            paused = true;
                            timeRemainingProfilStepFreeze = 65535;
                        }
                        // Any value below 65535 means the step runs again, so paused is cleared.
                        // Both changes go through the property and therefore update the pause
                        // image.
                        if (profileStepStartHeight < 65535 && paused)
                        {
                            paused = false;
                        }
                    }
                    catch (Exception) { return; }

                    // Remaining part of the step: a start height of 300 with time 125 gives 175.
                    uint timeremain = profileStepStartHeight - newValue;

                    // The check and the start of the thread are done under lockA, so that
                    // ModeChanged and this handler do not both create a dialog, also while a
                    // started thread has not made it yet. The dialog itself is created on its own
                    // thread with its own message loop.
                    lock (lockA)
                    {
                        if (MyCurrentProfilTimeRemainingDialog == null && !displayThreadStarted)
                        {
                            displayThreadStarted = true;
                            Thread t = new Thread(MakeremainingProfilDisplay);
                            t.Name = "make remaining profil display";
                            t.CurrentUICulture = new CultureInfo(Configuration.getInstance().Language);
                            t.Start();
                        }
                    }

                    // The dialog is only touched while lockA is held, which is the same lock the
                    // form-closing handler takes to clear the reference. While the display thread
                    // is still making the dialog, nothing is shown.
                    lock (lockA)
                    {
                        if (MyCurrentProfilTimeRemainingDialog != null)
                        {
                            // The first label says whether the number below is a time or a
                            // distance. It is fetched in the configured language, because this
                            // code runs on a service thread that has its own culture.
                            MyCurrentProfilTimeRemainingDialog.Invoke(new DisplayCountDown.SetDisplayText(MyCurrentProfilTimeRemainingDialog.setDisplayText),
                            profileStepMode == 1 ? m_ResourceManager.GetString("RemainingTime", new CultureInfo(MyConfiguration.Language)) :
                                                        m_ResourceManager.GetString("RemainingDistance", new CultureInfo(MyConfiguration.Language)));

                            // While paused, the number is replaced by the paused text. The
                            // thread's UI culture is switched for the lookup and restored
                            // afterwards.
                            if (paused)
                            {
                                var ci_last = Thread.CurrentThread.CurrentUICulture;
                                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Configuration.getInstance().Language);
                                MyCurrentProfilTimeRemainingDialog.Invoke(new DisplayCountDown.SetTextDelegate(MyCurrentProfilTimeRemainingDialog.setRemainingLabelText), m_ResourceManager.GetString("ProfilePaused"));
                                Thread.CurrentThread.CurrentUICulture = ci_last;
                            }
                            else
                            {
                                // Time mode (step mode 1) splits the seconds into minutes and
                                // seconds, so 175 becomes 2 and 55; any other step mode shows 175
                                // as a distance.
                                if (profileStepMode == 1)
                                {
                                    MyCurrentProfilTimeRemainingDialog.Invoke(new DisplayCountDown.SetTimeDelegate(MyCurrentProfilTimeRemainingDialog.setTime), (int)(timeremain / 60), (int)(timeremain % 60));
                                }
                                else
                                {
                                    MyCurrentProfilTimeRemainingDialog.Invoke(new DisplayCountDown.SetDistanceDelegate(MyCurrentProfilTimeRemainingDialog.setDistance), (int)timeremain);
                                }
                            }

                            // Calling Show on every update brings the dialog up the first time,
                            // because MakeremainingProfilDisplay hides it before its message loop
                            // starts.
                            MyCurrentProfilTimeRemainingDialog.Invoke(new voidDelegate(MyCurrentProfilTimeRemainingDialog.Show), null);
                        }
                    }
                }
                else if (CurrentMode == 5)
                {
                    // In mode 5 only the paused flag is kept up to date; the countdown dialog is
                    // not used.
                    byte phase = 0, timeINSec = 0, mode = 0; //dummies
                    string testname = "";
                    ushort profileStepHeight = 0; //dummies
                    ushort profileStepStartHeight = 0; //dummies
                    byte testphase = 0;
                    try
                    {
                        MyUserControlService.GetTestStatus(ref testname, ref phase, ref testphase, ref timeINSec);
                    }
                    catch (Exception) { }
                    // Only test phases 2 and 3 read the profile status, and the same 65535 rule as
                    // in mode 3 sets and clears paused.
                    if (testphase == 2 || testphase == 3)
                    {
                        phase = 0; //dummies
                        mode = 0; //dummies
                        timeINSec = 0; //dummies
                        float ist = 0; //dummies
                        float soll = 0; //dummies

                        MyUserControlService.GetProfileStatus(ref phase, ref timeINSec, ref ist, ref soll, ref mode, ref profileStepHeight, ref profileStepStartHeight);
                        if (profileStepStartHeight == 65535 && !paused)
                        {
                            paused = true;
                            timeRemainingProfilStepFreeze = 65535;
                        }
                        else if (profileStepStartHeight < 65535 && paused) { paused = false; }
                    }
                }
            }
            catch (Exception) {}
        }

        /// <summary>
        /// Only the first value and speed changes to or from zero get past these checks, because
        /// oldSpeedValue starts as NaN; a change between two positive speeds just stores the new
        /// value. The handler then acts only in mode 5, in test phase 1 of a test whose name starts
        /// with graded test.
        /// </summary>
        private void MyDirectControlService_ActualSpeedChanged(float newValue)
        {
            if (oldSpeedValue == newValue) 
                return;
            
            if (newValue > 0 && oldSpeedValue > 0)
            {
                oldSpeedValue = newValue;
                return;
            }
            
            oldSpeedValue = newValue;
            byte mode = MyUserControlService.Mode;
            if (mode == 5)
            {
                byte phase = 0, testphase = 0, timeInSec = 0;
                string testname = "";
                try
                {
                    MyUserControlService.GetTestStatus(ref testname, ref phase, ref testphase, ref timeInSec);
                    if (testphase == 1)
                    {
                        if (testname.ToLower().StartsWith("graded test"))
                        {
                            // Pause is enabled only when timeInSec is even, ControlStatus is not 8
                            // and the new speed is 0. For example, timeInSec 4, status 0 and speed
                            // 0 give image 2, enabled; status 8 gives image 1, disabled; an odd
                            // timeInSec or a moving belt gives image 3, disabled.
                            byte stop = MyUserControlService.ControlStatus;
                            bool push = (stop == 8);

                            #region PauseButton Turnstile
                            if (this.InvokeRequired)
                            {
                                this.Invoke(new ImageDelegate(setNewImageForButton), btPause, ((timeInSec % 2 == 0) ? ((push) ? imageListPause.Images[1] : (newValue == 0) ? imageListPause.Images[2] : imageListPause.Images[3]) : imageListPause.Images[3]));
                                this.Invoke(new BoolDelegate(this.SetButtonEnabled), btPause, ((timeInSec % 2 == 0) ? ((push) ? false : (newValue == 0) ? true : false) : false));
                            }
                            else
                            {
                                setNewImageForButton(btPause, ((timeInSec % 2 == 0) ? ((push) ? imageListPause.Images[1] : (newValue == 0) ? imageListPause.Images[2] : imageListPause.Images[3]) : imageListPause.Images[3]));
                                SetButtonEnabled(btPause, ((timeInSec % 2 == 0) ? ((push) ? false : (newValue == 0) ? true : false) : false));
                            }
                            #endregion
                        }
                    }
                }
                catch (Exception)
                {
                    
                }
            }
        }

        #endregion

        #region display of remaining Time/Distance of current Profil Step
        /// <summary>
        /// Runs on its own thread, started by TimeChanged or ModeChanged, so the dialog and its
        /// message loop belong to this thread. displayThreadStarted is cleared under lockA straight
        /// away, and a dialog is made only if no other thread has made one first.
        /// </summary>
        private void MakeremainingProfilDisplay()
        {
            lock (lockA)
            {
                displayThreadStarted = false;
                if (MyCurrentProfilTimeRemainingDialog == null)
                {
                    MyCurrentProfilTimeRemainingDialog = new DisplayCountDown();
                    ControlConfiguration ctc = ControlConfiguration.getInstance();
                    // A position saved at the last close is reused, including the maximized state;
                    // without one, the dialog is centred on the screen.
                    if (ctc.ProfileCountDownDefaultLocationAndSize == null)
                        MyCurrentProfilTimeRemainingDialog.StartPosition = FormStartPosition.CenterScreen;
                    else
                    {
                        MyCurrentProfilTimeRemainingDialog.StartPosition = FormStartPosition.Manual;
                        MyCurrentProfilTimeRemainingDialog.Location = ctc.ProfileCountDownDefaultLocationAndSize.Location;
                        MyCurrentProfilTimeRemainingDialog.Size = ctc.ProfileCountDownDefaultLocationAndSize.Size;
                        if (ctc.ProfileCountDownDefaultLocationAndSize.WasMaximized)
                            MyCurrentProfilTimeRemainingDialog.WindowState = FormWindowState.Maximized;
                    }
                    // Skip, abort and the control box are hidden. The dialog starts with the
                    // starting-profile text and an empty remaining label, which stay until the
                    // first time event in mode 3 fills them.
                    MyCurrentProfilTimeRemainingDialog.FormClosing += new FormClosingEventHandler(MyCurrentProfilTimeRemainingDialog_FormClosing);
                    MyCurrentProfilTimeRemainingDialog.setSkipVisible(false);
                    MyCurrentProfilTimeRemainingDialog.setAbortVisible(false);
                    MyCurrentProfilTimeRemainingDialog.setControlBoxVisible(false);
                    MyCurrentProfilTimeRemainingDialog.setTitle(m_ResourceManager.GetString("CurrentProfilStepInfo"));
                    MyCurrentProfilTimeRemainingDialog.setDisplayText(m_ResourceManager.GetString("StartingProfile"));
                    MyCurrentProfilTimeRemainingDialog.setRemainingLabelText(String.Empty);
                    MyCurrentProfilTimeRemainingDialog.Show();
                }
                else
                    MyCurrentProfilTimeRemainingDialog.Show();
            }
            // This runs outside lockA, because the message loop runs until the dialog closes and
            // holding the lock would stall every other user of lockA. Application.Run, not
            // ShowDialog: under Mono a modal loop disables the program's other windows too.
            MyCurrentProfilTimeRemainingDialog.Visible = false;
            Application.Run(MyCurrentProfilTimeRemainingDialog);
        }
        #endregion

        #region UserControlService - mode/step/controlstatus changed
        /// <summary>
        /// Stores the mode for TimeChanged and handles the countdown dialog and the event mask. It
        /// then sets all three buttons: mode 3 enables them, with the pause image chosen by paused,
        /// while mode 5 and every other mode disable them. If setting them fails, they are disabled
        /// again. It ends by applying the released bitmaps.
        /// </summary>
        private void MyUserControlService_ModeChanged(byte newValue)
        {
            CurrentMode = newValue;

            // Leaving mode 3 closes the dialog on its own thread, then clears the reference and
            // paused.
            if (newValue != 3)
            {
                if (MyCurrentProfilTimeRemainingDialog != null)
                {
                    try
                    {
                        if (MyCurrentProfilTimeRemainingDialog.InvokeRequired)
                            MyCurrentProfilTimeRemainingDialog.Invoke(new voidDelegate(MyCurrentProfilTimeRemainingDialog.Close), null);
                        else
                            MyCurrentProfilTimeRemainingDialog.Close();
                        MyCurrentProfilTimeRemainingDialog = null;
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error  mode changed prgButtons", ex);
                    }
                }
                paused = false;
            }
            else
            {
                // Entering mode 3 starts the dialog thread the same way TimeChanged does, guarded
                // by lockA and displayThreadStarted so that only one dialog is made.
                Thread t = null;
                lock (lockA)
                {
                    if (MyCurrentProfilTimeRemainingDialog == null && !displayThreadStarted)
                    {
                        displayThreadStarted = true;
                        t = new Thread(MakeremainingProfilDisplay);
                        t.Name = "make remaining profil display";
                        t.CurrentUICulture = new CultureInfo(Configuration.getInstance().Language);
                        t.Start();
                    }
                }

                // Bit 1 is added to the shared event mask, and the whole mask is sent to the
                // measures service when there is one; eventmaskSet stops this from repeating on
                // later entries into mode 3.
                if (!eventmaskSet)
                {
                    CommonFunctions.AddToEventMask(1);
                    if (MyMeasuresService != null)
                    {
                        MyMeasuresService.SetEventMask(CommonFunctions.EventMask);
                    }
                    eventmaskSet = true;
                }
            }

            try
            {
                if (newValue == 3 || newValue == 5)
                {
                    if (newValue == 5)//disable PService. The given profil is for Galdevia not for TEsterTreadmill
                    {
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new ImageDelegate(setNewImageForButton), btleft, imageListPause.Images[5]);
                            this.Invoke(new ImageDelegate(setNewImageForButton), btPause, imageListPause.Images[3]);
                            this.Invoke(new ImageDelegate(setNewImageForButton), btRight, imageListPause.Images[7]);

                            this.Invoke(new BoolDelegate(this.SetButtonEnabled), btleft, false);
                            this.Invoke(new BoolDelegate(this.SetButtonEnabled), btPause, false);
                            this.Invoke(new BoolDelegate(this.SetButtonEnabled), btRight, false);
                        }
                        else
                        {
                            setNewImageForButton(btleft, imageListPause.Images[5]);
                            setNewImageForButton(btPause, imageListPause.Images[3]);
                            setNewImageForButton(btRight, imageListPause.Images[7]);

                            SetButtonEnabled(btleft, false);
                            SetButtonEnabled(btPause, false);
                            SetButtonEnabled(btRight, false);
                        }
                    }
                    else
                    {
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new ImageDelegate(setNewImageForButton), btleft, imageListPause.Images[4]);
                            // The pause button shows index 0 while paused and index 2 otherwise,
                            // and all three buttons are enabled.
                            this.Invoke(new ImageDelegate(setNewImageForButton), btPause, imageListPause.Images[paused ? 0 : 2]);
                            this.Invoke(new ImageDelegate(setNewImageForButton), btRight, imageListPause.Images[6]);

                            this.Invoke(new BoolDelegate(this.SetButtonEnabled), btleft, true);
                            this.Invoke(new BoolDelegate(this.SetButtonEnabled), btPause, true);
                            this.Invoke(new BoolDelegate(this.SetButtonEnabled), btRight, true);
                        }
                        else
                        {
                            setNewImageForButton(btleft, imageListPause.Images[4]);
                            setNewImageForButton(btPause, imageListPause.Images[paused ? 0 : 2]);
                            setNewImageForButton(btRight, imageListPause.Images[6]);

                            SetButtonEnabled(btleft, true);
                            SetButtonEnabled(btPause, true);
                            SetButtonEnabled(btRight, true);
                        }
                    }
                }
                else
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new ImageDelegate(setNewImageForButton), btleft, imageListPause.Images[5]);
                        this.Invoke(new ImageDelegate(setNewImageForButton), btPause, imageListPause.Images[3]);
                        this.Invoke(new ImageDelegate(setNewImageForButton), btRight, imageListPause.Images[7]);
                        
                        this.Invoke(new BoolDelegate(this.SetButtonEnabled), btleft, false);
                        this.Invoke(new BoolDelegate(this.SetButtonEnabled), btPause, false);
                        this.Invoke(new BoolDelegate(this.SetButtonEnabled), btRight, false);
                    }
                    else
                    {
                        setNewImageForButton(btleft, imageListPause.Images[5]);
                        setNewImageForButton(btPause, imageListPause.Images[3]);
                        setNewImageForButton(btRight, imageListPause.Images[7]);
                        
                        SetButtonEnabled(btleft, false);
                        SetButtonEnabled(btPause, false);
                        SetButtonEnabled(btRight, false);
                    }
                }
            }
            catch (Exception ex) 
            {
                log.Error("Error mode changed prg Buttons", ex);
                try
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new ImageDelegate(setNewImageForButton), btleft, imageListPause.Images[5]);
                        this.Invoke(new ImageDelegate(setNewImageForButton), btPause, imageListPause.Images[3]);
                        this.Invoke(new ImageDelegate(setNewImageForButton), btRight, imageListPause.Images[7]);

                        this.Invoke(new BoolDelegate(this.SetButtonEnabled), btleft, false);
                        this.Invoke(new BoolDelegate(this.SetButtonEnabled), btPause, false);
                        this.Invoke(new BoolDelegate(this.SetButtonEnabled), btRight, false);
                    }
                    else
                    {
                        setNewImageForButton(btleft, imageListPause.Images[5]);
                        setNewImageForButton(btPause, imageListPause.Images[3]);
                        setNewImageForButton(btRight, imageListPause.Images[7]);

                        SetButtonEnabled(btleft, false);
                        SetButtonEnabled(btPause, false);
                        SetButtonEnabled(btRight, false);
                    }
                }
                catch (Exception) { }
            }

            // Applies the released bitmaps just built; errors here are ignored.
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new EventHandler(MouseUpMethod), btleft, new EventArgs());
                    this.Invoke(new EventHandler(MouseUpMethod), btPause, new EventArgs());
                    this.Invoke(new EventHandler(MouseUpMethod), btRight, new EventArgs());
                }
                else
                {
                    MouseUpMethod(btleft, new EventArgs());
                    MouseUpMethod(btPause, new EventArgs());
                    MouseUpMethod(btRight, new EventArgs());
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Every step change clears paused, but only mode 5 changes the buttons. In test phase 1,
        /// the test name selects the graded test, cooper or neither layout; in any other phase all
        /// three are enabled. A failure while reading the test disables all three, and the released
        /// bitmaps are applied at the end.
        /// </summary>
        private void MyUserControlService_StepChanged(byte newValue)
        {
            try
            {
                byte mode = MyUserControlService.Mode;
                paused = false;

                if (mode == 5)
                {
                    byte phase = 0, testphase = 0, timeInSec = 0;
                    string testname = "";
                    try
                    {
                        MyUserControlService.GetTestStatus(ref testname, ref phase, ref testphase, ref timeInSec);
                        if (testphase == 1)
                        {
                            if (testname.ToLower().Contains("graded test"))
                            {
                                #region GradedTest in progress
                                //has the treadmill a running belt?
                                byte phase1 = 0;
                                float aSpeed = 0;
                                float aElevation = 0;
                                float aHeight = 0;
                                // The drive status speed aSpeed decides the pause state, and
                                // status 8 (push) keeps pause disabled in every case.
                                MyDirectControlService.GetDriveStatus(ref phase1, ref aSpeed, ref aElevation, ref aHeight);
                                byte stop = MyUserControlService.ControlStatus;
                                bool push = (stop == 8);

                                float actSpeed;

                                #region Buttons Left/Forward/Pause Turnstile
                                // Left is disabled in every case here. With an even timeInSec,
                                // right is enabled and pause follows aSpeed: timeInSec 6, a status
                                // other than 8 and aSpeed 0 give pause image 2, enabled, and right
                                // image 6, enabled. timeInSec 7 disables both, with images 3 and
                                // 7.
                                if (this.InvokeRequired)
                                {
                                    this.Invoke(new ImageDelegate(setNewImageForButton), btleft, imageListPause.Images[5]);
                                    this.Invoke(new ImageDelegate(setNewImageForButton), btPause, (push) ? imageListPause.Images[3] : ((timeInSec % 2 == 1) ? imageListPause.Images[3] : (aSpeed == 0) ? imageListPause.Images[2] : imageListPause.Images[3]));
                                    this.Invoke(new ImageDelegate(setNewImageForButton), btRight, imageListPause.Images[((timeInSec % 2 == 0) ? 6 : 7)]);

                                    this.Invoke(new BoolDelegate(this.SetButtonEnabled), btleft, false);
                                    this.Invoke(new BoolDelegate(this.SetButtonEnabled), btPause, ((push) ? false : (timeInSec % 2 == 1) ? false : (aSpeed == 0) ? true : false));
                                    this.Invoke(new BoolDelegate(this.SetButtonEnabled), btRight, ((timeInSec % 2 == 0) ? true : false));
                                }
                                else
                                {

                                    setNewImageForButton(btleft, imageListPause.Images[5]);
                                    setNewImageForButton(btPause, ((push) ? imageListPause.Images[3] : ((timeInSec % 2 == 1) ? imageListPause.Images[3] : (aSpeed == 0) ? imageListPause.Images[2] : imageListPause.Images[3])));
                                    setNewImageForButton(btRight, imageListPause.Images[((timeInSec % 2 == 0) ? 6 : 7)]);

                                    SetButtonEnabled(btleft, false);
                                    SetButtonEnabled(btPause, ((push) ? false : (timeInSec % 2 == 1) ? false : (aSpeed == 0) ? true : false));
                                    SetButtonEnabled(btRight, ((timeInSec % 2 == 0) ? true : false));
                                }
                                #endregion
                                #endregion

                                // The current ActualSpeed is then sent through the speed handler:
                                // a stopped belt passes 0, and a drive status speed of 0 with a
                                // nonzero actual speed passes that speed. The handler's own
                                // filtering can still drop either call.
                                if (MyDirectControlService != null)
                                {
                                    actSpeed = MyDirectControlService.ActualSpeed;

                                    if (actSpeed == 0)//belt stopped
                                    {
                                        if (this.InvokeRequired)
                                            this.Invoke(new SpeedDelegate(MyDirectControlService_ActualSpeedChanged), 0f);
                                        else
                                            MyDirectControlService_ActualSpeedChanged(0);
                                    }
                                    else if (aSpeed == 0 && actSpeed != 0)//change icons only if beltstep changed
                                    {
                                        if (this.InvokeRequired)
                                            this.Invoke(new SpeedDelegate(MyDirectControlService_ActualSpeedChanged), actSpeed);
                                        else
                                            MyDirectControlService_ActualSpeedChanged(actSpeed);
                                    }
                                }
                            }
                            else if (testname.ToLower().Contains("cooper"))
                            {
                                #region Cooper in progress
                                // In a Cooper test, step back and step forward stay usable and
                                // pause is disabled.
                                if (this.InvokeRequired)
                                {
                                    this.Invoke(new ImageDelegate(setNewImageForButton), btleft, imageListPause.Images[4]);
                                    this.Invoke(new ImageDelegate(setNewImageForButton), btPause, imageListPause.Images[3]);
                                    this.Invoke(new ImageDelegate(setNewImageForButton), btRight, imageListPause.Images[6]);

                                    this.Invoke(new BoolDelegate(this.SetButtonEnabled), btleft, true);
                                    this.Invoke(new BoolDelegate(this.SetButtonEnabled), btPause, false);
                                    this.Invoke(new BoolDelegate(this.SetButtonEnabled), btRight, true);                                    
                                }
                                else
                                {
                                    setNewImageForButton(btleft, imageListPause.Images[4]);
                                    setNewImageForButton(btPause, imageListPause.Images[3]);
                                    setNewImageForButton(btRight, imageListPause.Images[6]);

                                    SetButtonEnabled(btleft, true);
                                    SetButtonEnabled(btPause, false);
                                    SetButtonEnabled(btRight, true);
                                }
                                #endregion
                            }
                            else
                            {
                                #region neither graded nor cooper
                                // Any other test name in phase 1 disables all three buttons.
                                if (this.InvokeRequired)
                                {
                                    this.Invoke(new ImageDelegate(setNewImageForButton), btleft, imageListPause.Images[5]);
                                    this.Invoke(new ImageDelegate(setNewImageForButton), btPause, imageListPause.Images[3]);
                                    this.Invoke(new ImageDelegate(setNewImageForButton), btRight, imageListPause.Images[7]);

                                    this.Invoke(new BoolDelegate(this.SetButtonEnabled), btleft, false);
                                    this.Invoke(new BoolDelegate(this.SetButtonEnabled), btPause, false);
                                    this.Invoke(new BoolDelegate(this.SetButtonEnabled), btRight, false);
                                }
                                else
                                {
                                    setNewImageForButton(btleft, imageListPause.Images[5]);
                                    setNewImageForButton(btPause, imageListPause.Images[3]);
                                    setNewImageForButton(btRight, imageListPause.Images[7]);

                                    SetButtonEnabled(btleft, false);
                                    SetButtonEnabled(btPause, false);
                                    SetButtonEnabled(btRight, false);
                                }
                                #endregion
                            }
                        }
                        else
                        {
                            #region GenericTest in progress
                            // Outside phase 1 all three buttons are enabled, and pause uses the
                            // same paused-based image choice as in mode 3.
                            if (this.InvokeRequired)
                            {
                                this.Invoke(new ImageDelegate(setNewImageForButton), btleft, imageListPause.Images[4]);
                                this.Invoke(new ImageDelegate(setNewImageForButton), btPause, imageListPause.Images[((paused) ? 0 : 2)]);
                                this.Invoke(new ImageDelegate(setNewImageForButton), btRight, imageListPause.Images[6]);

                                this.Invoke(new BoolDelegate(this.SetButtonEnabled), btleft, true);
                                this.Invoke(new BoolDelegate(this.SetButtonEnabled), btPause, true);
                                this.Invoke(new BoolDelegate(this.SetButtonEnabled), btRight, true);
                            }
                            else
                            {
                                setNewImageForButton(btleft, imageListPause.Images[4]);
                                setNewImageForButton(btPause, imageListPause.Images[((paused) ? 0 : 2)]);
                                setNewImageForButton(btRight, imageListPause.Images[6]);

                                SetButtonEnabled(btleft, true);
                                SetButtonEnabled(btPause, true);
                                SetButtonEnabled(btRight, true);
                            }
                            #endregion
                        }
                    }
                    catch (Exception ex) 
                    {
                        log.Error("Error step changed prg Buttons", ex);
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new ImageDelegate(setNewImageForButton), btleft, imageListPause.Images[5]);
                            this.Invoke(new ImageDelegate(setNewImageForButton), btPause, imageListPause.Images[3]);
                            this.Invoke(new ImageDelegate(setNewImageForButton), btRight, imageListPause.Images[7]);

                            this.Invoke(new BoolDelegate(this.SetButtonEnabled), btleft, false);
                            this.Invoke(new BoolDelegate(this.SetButtonEnabled), btPause, false);
                            this.Invoke(new BoolDelegate(this.SetButtonEnabled), btRight, false);
                        }
                        else
                        {
                            setNewImageForButton(btleft, imageListPause.Images[5]);
                            setNewImageForButton(btPause, imageListPause.Images[3]);
                            setNewImageForButton(btRight, imageListPause.Images[7]);

                            SetButtonEnabled(btleft, false);
                            SetButtonEnabled(btPause, false);
                            SetButtonEnabled(btRight, false);
                        }
                    }
                    // Applies the released bitmaps for whichever branch ran, including the failure
                    // branch.
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new EventHandler(MouseUpMethod), btleft, new EventArgs());
                        this.Invoke(new EventHandler(MouseUpMethod), btPause, new EventArgs());
                        this.Invoke(new EventHandler(MouseUpMethod), btRight, new EventArgs());
                    }
                    else
                    {
                        MouseUpMethod(btleft, new EventArgs());
                        MouseUpMethod(btPause, new EventArgs());
                        MouseUpMethod(btRight, new EventArgs());
                    }
                }
            }
            catch (Exception ex) 
            {
                log.Error("Error Step changed: ", ex);
            }
        }
        #endregion

        #region control-scaling

        /// <summary>
        /// Handler for a resize of the control passed as sender. The new location and size are the
        /// initial ones times the ratio of the sender's size to the initial parent size. For
        /// example, an initial X of 100 in an 800-wide parent that is now 1200 wide gives X 150,
        /// and a width of 139 gives 208.
        /// </summary>
        public void scale(object sender, EventArgs e)
        {
            int x = (int)((float)initalLocation.X / (float)initialParentSize.Width * ((Control)sender).Width);
            int y = (int)((float)initalLocation.Y / (float)initialParentSize.Height * ((Control)sender).Height);
            
            int width = (int)((float)initialSize.Width / (float)initialParentSize.Width * ((Control)sender).Width);
            int height = (int)((float)initialSize.Height / (float)initialParentSize.Height * ((Control)sender).Height);
            
            this.Location = new Point(x, y);
            this.Size = new Size(width, height);
            // The width is split into three equal buttons from left to right. With 208 each button
            // is 69 wide, and the leftover pixel stays empty at the right.
            int partwidth = this.Width / 3;
            btleft.Size = new Size(partwidth, this.Height);
            btRight.Size = new Size(partwidth, this.Height);
            btPause.Size = new Size(partwidth, this.Height);
            btPause.Location = new Point(partwidth, 0);
            btRight.Location = new Point(partwidth * 2, 0);

            // A Bitmap cannot have zero width or height, so a collapsed control gets 1x1
            // placeholders and no snapshot is taken.
            if(this.Width == 0 || this.Height == 0) {
                bmReleasedLeft = new Bitmap(1,1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                bmPressedLeft = new Bitmap(1,1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                bmReleasedPause = new Bitmap(1,1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                bmPressedPause = new Bitmap(1,1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                bmReleasedRight = new Bitmap(1,1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                bmPressedRight = new Bitmap(1,1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                return;
            }
            // Snapshots are taken of the buttons as they are drawn now, and the pressed copy is
            // inverted. These replace whatever setNewImageForButton built until its next call.
            if(OnPressInvertBackGround) {
                GaldeviaPanel cp = findGaldeviaPanel(this);
                // No snapshots are taken while the parent panel is resizing, and none without a
                // GaldeviaPanel ancestor.
                if(cp == null || cp.isResizing) return;
                bmReleasedLeft = new Bitmap(btleft.Width, btleft.Height);
                bmPressedLeft = new Bitmap(btleft.Width, btleft.Height);
                bmReleasedPause = new Bitmap(btPause.Width, btPause.Height);
                bmPressedPause = new Bitmap(btPause.Width, btPause.Height);
                bmReleasedRight = new Bitmap(btRight.Width, btRight.Height);
                bmPressedRight = new Bitmap(btRight.Width, btRight.Height);

                btleft.DrawToBitmap(bmReleasedLeft, new Rectangle(0,0,btleft.Width, btleft.Height));
                btleft.DrawToBitmap(bmPressedLeft, new Rectangle(0,0,btleft.Width, btleft.Height));
                invertBackground(bmPressedLeft);

                btPause.DrawToBitmap(bmReleasedPause, new Rectangle(0,0,btPause.Width, btPause.Height));
                btPause.DrawToBitmap(bmPressedPause, new Rectangle(0,0,btPause.Width, btPause.Height));
                invertBackground(bmPressedPause);
                
                btRight.DrawToBitmap(bmReleasedRight, new Rectangle(0,0,btRight.Width, btRight.Height));
                btRight.DrawToBitmap(bmPressedRight, new Rectangle(0,0,btRight.Width, btRight.Height));
                invertBackground(bmPressedRight);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Inverts the blue, green and red bytes of each pixel in place and leaves alpha unchanged:
        /// B 10, G 200, R 255, A 128 becomes 245, 55, 0, 128. It assumes 4 bytes per pixel with no
        /// row padding, which holds for the 32-bit ARGB bitmaps passed here, whose stride is the
        /// width times 4.
        /// </summary>
        private void invertBackground(Bitmap bm)
        {
            System.Drawing.Imaging.BitmapData bmd = bm.LockBits(new Rectangle(0,0,bm.Width, bm.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bm.PixelFormat);
            IntPtr ptr = bmd.Scan0;
            int size = bm.Width*bm.Height*4;
            byte[] values = new byte[size];
            System.Runtime.InteropServices.Marshal.Copy(ptr, values, 0, size);

            // The bound Length-2 still includes the last pixel: with 8 bytes, i takes the values 0
            // and 4.
            for(int i = 0; i < values.Length-2; i+=4)
            {
                values[i] = (byte)(255-values[i]);
                values[i+1] = (byte)(255-values[i+1]);
                values[i+2] = (byte)(255-values[i+2]);
            }
            System.Runtime.InteropServices.Marshal.Copy(values,0,ptr,size);
            bm.UnlockBits(bmd);
        }

        /// <summary>
        /// Walks up the parent chain and returns the first GaldeviaPanel it finds, or null when
        /// there is none.
        /// </summary>
        private GaldeviaPanel findGaldeviaPanel(Control c)
        {
            if(c is GaldeviaPanel) return (GaldeviaPanel)c;
            if(c.Parent != null) return findGaldeviaPanel(c.Parent);
            return null;
        }

        #endregion

        #region Actions
        /// <summary>
        /// All three buttons take the control's background colour.
        /// </summary>
        private void PrgButtons_BackColorChanged(object sender, EventArgs e)
        {
            btRight.BackColor = this.BackColor;
            btleft.BackColor = this.BackColor;
            btPause.BackColor = this.BackColor;
        }
        /// <summary>
        /// A click only enqueues; the worker makes the service call. Pulse wakes the worker if it
        /// is waiting on the queue.
        /// </summary>
        private void btleft_Click(object sender, EventArgs e)
        {
            lock (ActionsToWork)
            {
                ActionsToWork.Enqueue(new KeyValuePair<string, PrgButtons>("last", this));
                Monitor.Pulse(ActionsToWork);
            }
        }
        private void btRight_Click(object sender, EventArgs e)
        {
            lock (ActionsToWork)
            {
                ActionsToWork.Enqueue(new KeyValuePair<string, PrgButtons>("next", this));
                Monitor.Pulse(ActionsToWork);
            }
        }

        /// <summary>
        /// Setting the flag picks the pause image from the flag and btPause.Enabled: paused uses 0
        /// (enabled) or 1 (disabled), and running uses 2 or 3. The released bitmap is then applied.
        /// From other threads BeginInvoke is used, so the worker and service threads queue the
        /// update without waiting for the UI thread. Errors go to a message box.
        /// </summary>
        private bool paused
        {
            get
            {
                return MyPaused;
            }
            set
            {
                MyPaused = value;
                try
                {
                    // Once the control is disposed, no image work is done.
                    if (!this.IsDisposed)
                    {
                        Image im;
                        if (MyPaused)
                        {
                            im = (btPause.Enabled) ? imageListPause.Images[0] : imageListPause.Images[1];
                        }
                        else
                        {
                            im = (btPause.Enabled) ? imageListPause.Images[2] : imageListPause.Images[3];
                        }
                        if (this.InvokeRequired)
                        {
                            this.BeginInvoke(new ImageDelegate(setNewImageForButton), btPause, im);
                            this.BeginInvoke(new EventHandler(MouseUpMethod), btPause, new EventArgs());
                        }
                        else
                        {
                            setNewImageForButton(btPause, im);
                            MouseUpMethod(btPause, new EventArgs());
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error set pause prbt: " + ex.Message + ex.StackTrace);
                }
            }
        }

        private void SetButtonEnabled(Button b, bool enabled)
        {
            b.Enabled = enabled;
        }

        /// <summary>
        /// The paused flag decides whether the click asks for freeze or for continue. The worker
        /// sets it only once it has handled the press, so a second press before that asks for
        /// freeze again.
        /// </summary>
        private void btFreeze_Click(object sender, EventArgs e)
        {
            lock (ActionsToWork)
            {
                if (!paused)
                    ActionsToWork.Enqueue(new KeyValuePair<string, PrgButtons>("freeze", this));
                else
                    ActionsToWork.Enqueue(new KeyValuePair<string, PrgButtons>("continue", this));
                Monitor.Pulse(ActionsToWork);
            }
        }

        #endregion

        #region MouseButtonMethods

        /// <summary>
        /// If the form loses focus while a button is held, the MouseUp for that button may not
        /// arrive, so one is simulated to put the released bitmap back.
        /// </summary>
        private void Form_LostFocus(object sender, EventArgs e)
        {
            if(MouseDownButton != null) {
                if(this.InvokeRequired) {
                    this.Invoke(new MouseEventHandler(MouseUpMethod), MouseDownButton, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                }
                else MouseUpMethod(MouseDownButton, new MouseEventArgs(MouseButtons.Left, 1, 0,0,0));
            }
        }

        /// <summary>
        /// Only the left mouse button counts. The owning form's Deactivate event is hooked for the
        /// length of the press and unhooked again by MouseUpMethod. The pressed bitmap is shown,
        /// and Update repaints at once rather than waiting for the message queue.
        /// </summary>
        private void MouseDownMethod(object sender, MouseEventArgs args)
        {
            if (args.Button != MouseButtons.Left) return;
            if (sender is Button)
                MouseDownButton = (Button)sender;
            Form owner = FindForm();
            if (owner != null) owner.Deactivate += new EventHandler(Form_LostFocus);
            if (OnPressInvertBackGround)
            {
                if (sender == btleft)
                    btleft.BackgroundImage = bmPressedLeft;
                if (sender == btPause)
                    btPause.BackgroundImage = bmPressedPause;
                if (sender == btRight)
                    btRight.BackgroundImage = bmPressedRight;
                this.Update();
            }
        }

        /// <summary>
        /// Also called directly after every image change to apply the released bitmap, with plain
        /// EventArgs. It clears the held button and removes the Deactivate hook added on press;
        /// removing a handler that was never added does nothing.
        /// </summary>
        private void MouseUpMethod(object sender, EventArgs args)
        {
            if (OnPressInvertBackGround)
            {
                if (sender == btleft)
                    btleft.BackgroundImage = bmReleasedLeft;
                if (sender == btPause)
                    btPause.BackgroundImage = bmReleasedPause;
                if (sender == btRight)
                    btRight.BackgroundImage = bmReleasedRight;
            }
            MouseDownButton = null;
            Form owner = FindForm();
            if (owner != null) owner.Deactivate -= new EventHandler(Form_LostFocus);
        }


        #endregion

        #region clean up
        /// <summary>
        /// Does its work once per control. The last control to go sets abortThread and waits in
        /// Join for the worker to leave. That takes up to about a second while the worker is
        /// waiting, and longer while an action is running; LockObject is held meanwhile, so a
        /// control being constructed waits too. The dialog is then closed on its own thread.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected void MyDispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    lock (LockObject)
                    {
                        CountButtonsForWorkerThread--;
                        if (CountButtonsForWorkerThread == 0 && MyWorkerThread != null)
                        {
                            abortThread = true;
                            MyWorkerThread.Join();
                            MyWorkerThread = null;
                        }

                        MyTimerRemainingTimer.Stop();
                    }

                    try
                    {
                        if (MyCurrentProfilTimeRemainingDialog != null)
                        {
                            if (MyCurrentProfilTimeRemainingDialog.InvokeRequired)
                                MyCurrentProfilTimeRemainingDialog.Invoke(new voidDelegate(MyCurrentProfilTimeRemainingDialog.Close), null);
                            else
                                MyCurrentProfilTimeRemainingDialog.Close();
                        }
                    }
                    catch (Exception) { }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // MyDispose runs first, so the worker and the dialog are stopped before the designer
            // components are disposed.
            MyDispose(disposing);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region more stuff III
        /// <summary>
        /// Works only when OnPressInvertBackGround is set. It draws the image stretched into two
        /// new bitmaps the size of the pause bitmaps, inverts one of them, and stores the plain one
        /// as the button's released bitmap and the inverted one as its pressed bitmap. The button
        /// itself is not changed; callers follow up with MouseUpMethod to apply it. The pause sizes
        /// serve all three buttons, because scale and the designer give them the same size.
        /// </summary>
        private void setNewImageForButton(Button buttonToSet, Image backgroundImage)
        {
            lock (lockSetImage)
            {
                if (this.bmReleasedPause != null)
                {
                    Bitmap smr = new System.Drawing.Bitmap(bmReleasedPause.Width, bmReleasedPause.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    Bitmap smp = new System.Drawing.Bitmap(bmPressedPause.Width, bmPressedPause.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                    if (OnPressInvertBackGround)
                    {
                        {
                            Graphics graph = Graphics.FromImage(smp);
                            graph.DrawImage(backgroundImage, new Rectangle(0, 0 , smp.Width, smp.Height),
                                    new Rectangle(0, 0, backgroundImage.Width, backgroundImage.Height), GraphicsUnit.Pixel);
                            graph.Dispose();
                        }
                        {
                            Graphics graph = Graphics.FromImage(smr);
                            graph.DrawImage(backgroundImage, new Rectangle(0, 0, smr.Width, smr.Height),
                                new Rectangle(0, 0, backgroundImage.Width, backgroundImage.Height), GraphicsUnit.Pixel);
                            graph.Dispose();
                        }

                        // The same in-place inversion as invertBackground, applied to the copy
                        // that becomes the pressed bitmap.
                        System.Drawing.Imaging.BitmapData bmd = smr.LockBits(new Rectangle(0, 0, smr.Width, smr.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, smr.PixelFormat);
                        IntPtr ptr = bmd.Scan0;
                        int size = smr.Width * smr.Height * 4;
                        byte[] values = new byte[size];
                        System.Runtime.InteropServices.Marshal.Copy(ptr, values, 0, size);

                        for (int i = 0; i < values.Length - 2; i += 4)
                        {
                            values[i] = (byte)(255 - values[i]);
                            values[i + 1] = (byte)(255 - values[i + 1]);
                            values[i + 2] = (byte)(255 - values[i + 2]);
                        }
                        System.Runtime.InteropServices.Marshal.Copy(values, 0, ptr, size);
                        smr.UnlockBits(bmd);

                        // smp, drawn plain, becomes the released bitmap, and smr, inverted,
                        // becomes the pressed one.
                        if (buttonToSet == btPause)
                        {
                            bmReleasedPause = smp;
                            bmPressedPause = smr;
                        }
                        else if (buttonToSet == btleft)
                        {
                            bmReleasedLeft = smp;
                            bmPressedLeft = smr;
                        }
                        else if (buttonToSet == btRight)
                        {
                            bmReleasedRight = smp;
                            bmPressedRight = smr;
                        }
                    }
                }
            }
        }
        #endregion

        #region worker thread
        /// <summary>
        /// Shared by all instances. It waits on ActionsToWork with a one-second timeout, so
        /// abortThread is polled about once a second even when no button is pressed. Each action
        /// string is handled in turn with the services of the control whose button was pressed; an
        /// exception from any branch is reported through that control's ActionCompleted with
        /// success false.
        /// </summary>
        private void WorkerThread()
        {
            while (!abortThread)
            {
                string action = null;
                PrgButtons button;

                lock (ActionsToWork)
                {
                    // The worker waits only when the queue is empty, and Wait releases the lock
                    // while it waits. A true return means a pulse came after an enqueue, so an
                    // item is dequeued; a timeout just rechecks abortThread.
                    if (ActionsToWork.Count == 0)
                    {
                        //wait for one sec
                        while (!Monitor.Wait(ActionsToWork, 1000))
                        {
                            if (abortThread) 
                                return;
                        }
                    }

                    KeyValuePair<string, PrgButtons> pressed = ActionsToWork.Dequeue();
                    action = pressed.Key;
                    button = pressed.Value;
                }

                try
                {
                    // Step back works only in modes 3 and 5 with a non-simulation service. In test
                    // phase 1, only a Cooper test steps back, through TestCooperStepBack; other
                    // phase-1 tests skip the action, and a failed status read does nothing.
                    // Otherwise, including all of mode 3 where testname stays empty,
                    // ProfileStepBack runs.
                    if (action.Equals("last"))
                    {
                        byte mode = 0;
                        bool doit = true;

                        mode = button.MyUserControlService.Mode;
                        if (mode == 3 || mode == 5)
                        {
                            if (button.MyUserControlService != null)
                            {
                                if (!(button.MyUserControlService is UserControl_Service_Simulation_V1_V2))
                                {
                                    byte phase = 0, testphase = 0;
                                    byte timeInSec = 0;
                                    string testname = "";
                                    if (mode == 5)
                                    {
                                        try
                                        {
                                            button.MyUserControlService.GetTestStatus(ref testname, ref phase, ref testphase, ref timeInSec);
                                            // Here continue returns to the top of the loop and
                                            // skips the step-back call.
                                            if (testphase == 1 && !testname.ToLower().Contains("cooper"))
                                                continue;
                                        }
                                        catch (Exception) {
                                            doit = false;
                                        }
                                    }

                                    if (testname.ToLower().Contains("cooper") && doit != false)
                                    {
                                        button.MyUserControlService.TestCooperStepBack();
                                    }
                                    else if (doit)
                                        button.MyUserControlService.ProfileStepBack();
                                }
                            }
                        }
                    }

                    // Continue restores the step interval and clears paused, except in phase 1 of
                    // a Cooper test. Outside modes 3 and 5, or on any error, paused is simply
                    // cleared.
                    if (action.Equals("continue"))
                    {
                        try
                        {
                            byte mode = 0;
                            mode = button.MyUserControlService.Mode;
                            if (mode == 3 || mode == 5)
                            {
                                if (button.MyUserControlService != null)
                                {
                                    if (!(button.MyUserControlService is UserControl_Service_Simulation_V1_V2))
                                    {
                                        bool isGradedTest = false;
                                        bool isCooperTest = false;
                                        {
                                            byte phase = 0, testphase = 0;
                                            byte timeInSec = 0;
                                            string testname = "";
                                            try
                                            {
                                                if (mode == 5)
                                                {
                                                    button.MyUserControlService.GetTestStatus(ref testname, ref phase, ref testphase, ref timeInSec);
                                                    isGradedTest = testname.ToLower().Contains("graded test");
                                                    // Only phase 1 of a Cooper test is not frozen by the pause (see freeze).
                                                    isCooperTest = testname.ToLower().Contains("cooper") && testphase == 1;
                                                }
                                            }
                                            catch (Exception) { }
                                        }
                                        if (!isCooperTest)
                                        {
                                            byte profileStepNumber = 0;
                                            byte profileStepInInterval = 0;
                                            float currentAverageSpeed = 0;
                                            float profileStepInterval = 0;
                                            byte profileStepMode = 0;
                                            ushort profileStepHeight = 0;
                                            ushort profileStepStartHeight = 0;

                                            button.MyUserControlService.GetProfileStatus(ref profileStepNumber, ref profileStepInInterval, ref currentAverageSpeed, ref profileStepInterval, ref profileStepMode, ref profileStepHeight, ref profileStepStartHeight);
                                            // 65535 means the freeze was seen in the profile
                                            // status rather than saved by freeze, so the step
                                            // restarts with no remainder.
                                            if (button.timeRemainingProfilStepFreeze == 65535)
                                                button.timeRemainingProfilStepFreeze = 0;

                                            // The new interval is the saved remainder plus what
                                            // has elapsed so far, so the step ends once the
                                            // remainder has passed: a remainder of 180 and Time
                                            // 500 give 680. Distance is used instead of Time when
                                            // the step mode is not 1.
                                            if (button.MyMeasuresService != null)
                                            {
                                                if (profileStepMode == 1)
                                                    button.MyUserControlService.SetProfileStepInterval((ushort)(button.timeRemainingProfilStepFreeze + (ushort)button.MyMeasuresService.Time));
                                                else
                                                    button.MyUserControlService.SetProfileStepInterval((ushort)(button.timeRemainingProfilStepFreeze + (ushort)button.MyMeasuresService.Distance));
                                            }

                                            button.paused = false;
                                        }
                                    }
                                }
                            }
                            else
                                button.paused = false;
                        }
                        catch (Exception)
                        {
                            button.paused = false;
                        }
                    }

                    if (action.Equals("freeze"))
                    {
                        // A second press queued before the first freeze was handled finds the step
                        // frozen already; the remainder saved by the first one is kept.
                        if (button.paused)
                            continue;
                        // In mode 3, and in mode 5 outside test phase 1, the remainder of the step
                        // is saved and the interval is set to 65535; a start height of 300 and
                        // Time 120 save 180. In phase 1, only a graded test is frozen, through
                        // FreezeStepperTestPause, and its pause button is disabled. Other modes
                        // and any error clear paused.
                        try
                        {
                            bool isGradedTest = false;
                            byte mode = 0;
                            mode = button.MyUserControlService.Mode;
                            byte phase = 0, testphase = 0;
                            byte timeInSec = 0;
                            string testname = "";
                            try
                            {
                                if (mode == 5)
                                    button.MyUserControlService.GetTestStatus(ref testname, ref phase, ref testphase, ref timeInSec);
                            }
                            catch (Exception) { }

                            if (mode == 3 || mode == 5)
                            {
                                if (mode == 5 && testphase == 1)
                                {
                                    if (!testname.ToLower().StartsWith("graded test"))
                                    {
                                        button.paused = false;
                                        // In phase 1 of any test whose name does not start with
                                        // graded test, pressing pause only resets the pause image.
                                        continue;
                                    }
                                    else
                                        isGradedTest = true;
                                }
                                if (button.MyUserControlService != null)
                                {
                                    if (!(button.MyUserControlService is UserControl_Service_Simulation_V1_V2))
                                    {
                                        if (mode == 3)
                                        {
                                            byte profileStepNumber = 0;
                                            byte profileStepInInterval = 0;
                                            float currentAverageSpeed = 0;
                                            float profileStepInterval = 0;
                                            byte profileStepMode = 0;
                                            ushort profileStepHeight = 0;
                                            ushort profileStepStartHeight = 0;

                                            button.MyUserControlService.GetProfileStatus(ref profileStepNumber, ref profileStepInInterval, ref currentAverageSpeed, ref profileStepInterval, ref profileStepMode, ref profileStepHeight, ref profileStepStartHeight);
                                            button.timeRemainingProfilStepFreeze = profileStepStartHeight;

                                            if (button.MyMeasuresService != null)
                                            {
                                                if (profileStepMode == 1)
                                                    button.timeRemainingProfilStepFreeze -= (ushort)button.MyMeasuresService.Time;
                                                else
                                                    button.timeRemainingProfilStepFreeze -= (ushort)button.MyMeasuresService.Distance;
                                            }

                                            // 65535 in the interval is the marker that TimeChanged
                                            // reads back as the frozen state.
                                            button.MyUserControlService.SetProfileStepInterval(65535);
                                            button.paused = true;
                                        }
                                        else if (mode == 5)
                                        {
                                            if (isGradedTest)
                                            {
                                                bool freezed = false;
                                                button.MyUserControlService.FreezeStepperTestPause(ref freezed);
                                                // button.Invoke blocks the worker until the UI
                                                // thread has disabled the pause button; paused then
                                                // takes the value the service reported.
                                                button.Invoke(new BoolDelegate(button.SetButtonEnabled), button.btPause, false);
                                                button.paused = freezed;
                                            }
                                            else
                                            {
                                                byte profileStepNumber = 0;
                                                byte profileStepInInterval = 0;
                                                float currentAverageSpeed = 0;
                                                float profileStepInterval = 0;
                                                byte profileStepMode = 0;
                                                ushort profileStepHeight = 0;
                                                ushort profileStepStartHeight = 0;

                                                button.MyUserControlService.GetProfileStatus(ref profileStepNumber, ref profileStepInInterval, ref currentAverageSpeed, ref profileStepInterval, ref profileStepMode, ref profileStepHeight, ref profileStepStartHeight);
                                                button.timeRemainingProfilStepFreeze = profileStepStartHeight;

                                                if (button.MyMeasuresService != null)
                                                {
                                                    if (profileStepMode == 1)
                                                        button.timeRemainingProfilStepFreeze -= (ushort)button.MyMeasuresService.Time;
                                                    else
                                                        button.timeRemainingProfilStepFreeze -= (ushort)button.MyMeasuresService.Distance;
                                                }

                                                button.MyUserControlService.SetProfileStepInterval(65535);
                                                button.paused = true;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                                button.paused = false;
                        }
                        catch (Exception)
                        {
                            button.paused = false;
                        }
                    }

                    // Step forward: a graded test starts its next interval and a Cooper test steps
                    // forward, and both clear paused. Anything else, including mode 3, calls
                    // ProfileStepForward. A failed test status read skips the action.
                    if (action.Equals("next"))
                    {
                        byte mode = 0;
                        mode = button.MyUserControlService.Mode;
                        if (mode == 3 || mode == 5)
                        {
                            if (button.MyUserControlService != null)
                            {
                                if (!(button.MyUserControlService is UserControl_Service_Simulation_V1_V2))
                                {
                                    byte phase = 0, testphase = 0;
                                    byte timeInSec = 0;
                                    string testname = "";
                                    bool doit = true;
                                    if (mode == 5)
                                    {
                                        try
                                        {
                                            button.MyUserControlService.GetTestStatus(ref testname, ref phase, ref testphase, ref timeInSec);
                                        }
                                        catch (Exception)
                                        {
                                            doit = false;
                                        }
                                    }

                                    if (testname.ToLower().Contains("graded test") && doit != false)
                                    {
                                        button.MyUserControlService.StartNextStepperTestInterval();
                                        button.paused = false;
                                    }
                                    else if (testname.ToLower().Contains("cooper") && doit != false)
                                    {
                                        button.MyUserControlService.TestCooperStepForward();
                                        button.paused = false;
                                    }
                                    else if (doit)
                                        button.MyUserControlService.ProfileStepForward();
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (button.ActionCompleted != null)
                    {
                        button.ActionCompleted(false, e);
                    }
                }
            }
        }
        #endregion

        #region disable Buttons
        /// <summary>
        /// Runs on every Enabled change: a grey border and the disabled image when off, a black
        /// border and the normal image when on, then the released bitmap is applied. The paused
        /// images 0 and 1 are set only by the paused property.
        /// </summary>
        private void btleft_EnabledChanged(object sender, EventArgs e)
        {
            btleft.FlatAppearance.BorderColor = btleft.Enabled ? Color.Black : Color.Gray;
            setNewImageForButton(btleft, imageListPause.Images[btleft.Enabled ? 4 : 5]);
            if (this.InvokeRequired)
                this.Invoke(new EventHandler(MouseUpMethod), btleft, new EventArgs());
            else
                MouseUpMethod(btleft, new EventArgs());
        }

        private void btPause_EnabledChanged(object sender, EventArgs e)
        {
            btPause.FlatAppearance.BorderColor = btPause.Enabled ? Color.Black : Color.Gray;
            setNewImageForButton(btPause, imageListPause.Images[btPause.Enabled ? 2 : 3]);

            if (this.InvokeRequired)
                this.Invoke(new EventHandler(MouseUpMethod), btPause, new EventArgs());
            else
                MouseUpMethod(btPause, new EventArgs());
        }

        private void btRight_EnabledChanged(object sender, EventArgs e)
        {
            btRight.FlatAppearance.BorderColor = btRight.Enabled ? Color.Black : Color.Gray;
            setNewImageForButton(btRight, imageListPause.Images[btRight.Enabled ? 6 : 7]);
            if (this.InvokeRequired)
                this.Invoke(new EventHandler(MouseUpMethod), btRight, new EventArgs());
            else
                MouseUpMethod(btRight, new EventArgs());
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// All three buttons start disabled, with a grey flat border and a size of 43 by 39, and
        /// the pause button's Click goes to btFreeze_Click. The image list holds 40 by 40 images at
        /// 8-bit depth.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrgButtons));
            this.btleft = new System.Windows.Forms.Button();
            this.btPause = new System.Windows.Forms.Button();
            this.btRight = new System.Windows.Forms.Button();
            this.imageListPause = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // btleft
            // 
            this.btleft.BackColor = System.Drawing.Color.Transparent;
            this.btleft.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btleft.BackgroundImage")));
            this.btleft.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btleft.Enabled = false;
            this.btleft.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
            this.btleft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btleft.Location = new System.Drawing.Point(0, 0);
            this.btleft.Name = "btleft";
            this.btleft.Size = new System.Drawing.Size(43, 39);
            this.btleft.TabIndex = 0;
            this.btleft.UseVisualStyleBackColor = false;
            this.btleft.Click += new System.EventHandler(this.btleft_Click);
            this.btleft.EnabledChanged += new System.EventHandler(this.btleft_EnabledChanged);
            // 
            // btPause
            // 
            this.btPause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.btPause.BackColor = System.Drawing.Color.Transparent;
            this.btPause.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btPause.BackgroundImage")));
            this.btPause.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btPause.Enabled = false;
            this.btPause.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
            this.btPause.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btPause.Location = new System.Drawing.Point(48, 0);
            this.btPause.Name = "btPause";
            this.btPause.Size = new System.Drawing.Size(43, 39);
            this.btPause.TabIndex = 1;
            this.btPause.UseVisualStyleBackColor = false;
            this.btPause.Click += new System.EventHandler(this.btFreeze_Click);
            this.btPause.EnabledChanged += new System.EventHandler(this.btPause_EnabledChanged);
            // 
            // btRight
            // 
            this.btRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btRight.BackColor = System.Drawing.Color.Transparent;
            this.btRight.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btRight.BackgroundImage")));
            this.btRight.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btRight.Enabled = false;
            this.btRight.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
            this.btRight.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btRight.Location = new System.Drawing.Point(96, 0);
            this.btRight.Name = "btRight";
            this.btRight.Size = new System.Drawing.Size(43, 39);
            this.btRight.TabIndex = 2;
            this.btRight.UseVisualStyleBackColor = false;
            this.btRight.Click += new System.EventHandler(this.btRight_Click);
            this.btRight.EnabledChanged += new System.EventHandler(this.btRight_EnabledChanged);
            // 
            // imageListPause
            // 
            this.imageListPause.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageListPause.ImageSize = new System.Drawing.Size(40, 40);
            this.imageListPause.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // PrgButtons
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.btRight);
            this.Controls.Add(this.btPause);
            this.Controls.Add(this.btleft);
            this.Name = "PrgButtons";
            this.Size = new System.Drawing.Size(139, 39);
            this.BackColorChanged += new System.EventHandler(this.PrgButtons_BackColorChanged);
            this.ResumeLayout(false);
        }
        #endregion

        #region delegates
        /// <summary>
        /// Signature of ActionCompleted: the success flag and the exception that ended the action.
        /// </summary>
        public delegate void ActionCompletedEventHanler(bool success, Exception failure);
        /// <summary>
        /// Delegates used to route the button updates and the speed replay through Invoke and
        /// BeginInvoke.
        /// </summary>
        private delegate void BoolDelegate(Button b, bool enabled);
        private delegate void ImageDelegate(Button b, Image im);
        private delegate void SpeedDelegate(float newValue);
        private delegate void voidDelegate();
        #endregion
    }
}
