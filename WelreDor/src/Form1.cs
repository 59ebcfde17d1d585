/*
 * Runs the main window of the application. Startup shows a splash and a safety dialog first. On
 * the first layout pass it creates the DKForm1 instance that holds the connection and device state
 * and registers this form as its observer. DKForm1 reports changes through Update with a reason
 * string; Update marshals them to the UI thread, and MyUpdate dispatches them to refresh the
 * status strip and title, the menus, the connection-disturbed dialog and the service-loading
 * dialog, or to replace the device panel hosted in panel1. Menu handlers mostly forward to MyDk or
 * to the current panel, and connecting, reconnecting, searching and state reports run on worker
 * threads. A half-second timer re-evaluates which connection menu items are enabled, F9 to F11
 * drive the panel's quick stop, cool down and pause buttons, and WM_SIZING keeps the window at the
 * aspect ratio of the current panel type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using pelroRix;
using CommonClasses;
using GeneralSources;
using WelreDor.GuiMCU4;
using WelreDor.GUiMCU2;
using WelreDor.BLE;
using WelreDor.Connection;
using WelreDor.GuiElements;
using WelreDor.GuiElements.HeartRateSelection;
using WelreDor.PropertyControl;
using Microsoft.Win32;
using XDOP;
using static XDOP.ConnectionStatus;
using XDOP.schemas_galdevia_org.device;

namespace WelreDor
{
    /// <summary>
    /// Delegates and other Functions
    /// </summary>
    partial class Form1
    {
        

        #region Delegates
        /// <summary>
        /// Carries a one-string call through Invoke; used for SetTitel from NewAppTitelThread and
        /// for adding or removing service labels on the loading dialog's thread.
        /// </summary>
        private delegate void textDelegate(string text);
        /// <summary>
        /// Matches MyUpdate with a string reason; ReInitPanelAfterReconnect uses it to run MyUpdate
        /// with DeviceFound on the UI thread from its worker thread.
        /// </summary>
        private delegate void updateDelegate(GeneralSources.Observer.Complex.Subject sender, string reason);
        /// <summary>
        /// Carries the service count to the loading dialog's setCountServices when the call has to
        /// be marshalled onto that dialog's thread.
        /// </summary>
        private delegate void intdelegate(int i);
        /// <summary>
        /// Lets UpdateServiceToLoad read the loading dialog's current service list on the dialog's
        /// own thread; the list comes back as the return value of Invoke and must be cast.
        /// </summary>
        private delegate List<string> stringlistdelegate();

        /// <summary>
        /// Non-Parameter Method Deleagte, has to be public, because
        /// it is used in the modal dialogs public interface.
        /// </summary>
        public delegate void voidDelegate();

        /// <summary>
        /// Parameter Delegate method, has to be public, because
        /// it is used in the modal dialogs public interface.
        /// </summary>
        /// <param name="form">the form</param>
        public delegate void ShowDialogInFrontOfMe(Form form);

        /// <summary>
        /// Parameter Delegate method, has to be public, because
        /// it is used in the modal dialogs public interface.
        /// </summary>
        /// <param name="key">The primary key for method eg. keydown</param>
        public delegate void MyKeyDownUpEventHandler(Keys key);

        /// <summary>
        /// Used by Update to forward observer notifications to MyUpdate on the UI thread; the
        /// reason object is passed through unchanged, so MyUpdate compares it with Equals against
        /// its known strings.
        /// </summary>
        private delegate void DelegateUpdate(GeneralSources.Observer.Complex.Subject subject, object reason);
        #endregion
    }

    public partial class Form1 : Form, GeneralSources.Observer.Complex.IObserver
    {
        #region defines winapi
        /// <summary>
        /// Mirrors the Win32 RECT layout of four consecutive ints, so WndProc can copy the sizing
        /// rectangle to and from the unmanaged pointer with Marshal; the field order left, top,
        /// right, bottom must not change, or the copied values land in the wrong fields.
        /// </summary>
        struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// Formats the rectangle for diagnostics; for example left 0, top 0, right 800, bottom
            /// 600 gives "RECT: (0,0)-(800,600)".
            /// </summary>
            public override string ToString()
            {
                return string.Format("RECT: ({0},{1})-({2},{3})", left, top, right, bottom);
            }

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }
        }
        #endregion

        #region Klassen
        /// <summary>
        /// The single disturbed-connection dialog. MyUpdate creates or shows it on SHOWTRYRECONNECT
        /// and on a RECONNECT status, and ReInitPanelAfterReconnect closes it and sets it back to
        /// null under lockme once the device is no longer reconnecting.
        /// </summary>
        private GuiElements.ConnectionDisturbed MyConnectionDisturbedDialog;
        
        /// <summary>
        /// Obtained first in InitForm, so every later step, including the error paths of worker
        /// threads, can log through it.
        /// </summary>
        log4net.ILog MyLogger;

        /// <summary>
        /// Created once, in the first Form1_Layout call; most handlers dereference it without a
        /// null check, so they rely on that layout pass having already run.
        /// </summary>
        DKForm1 MyDk;
        
        /// <summary>
        /// Guards the closing and clearing of MyConnectionDisturbedDialog in
        /// ReInitPanelAfterReconnect.
        /// </summary>
        private object lockme = new Object();

        /// <summary>
        /// Text strings from the WelreDor.TextResource resources, used for message boxes, status
        /// tooltips and status texts; created in InitForm only after the safety dialog was
        /// accepted, so it is null if the user declined.
        /// </summary>
        private System.Resources.ResourceManager m_ResourceManager;

        /// <summary>
        /// A second reader of Form1's own localized resources; updateUIafterCultureChange and
        /// NewAppTitelThread fetch the menu texts and "$this.Text" from it for the current UI
        /// culture.
        /// </summary>
        private ComponentResourceManager resourcesForm;        

        /// <summary>
        /// The non-modal device information window; kept so a second click on the menu item shows
        /// the same window again, and set back to null by its FormClosing handler.
        /// </summary>
        private GuiElements.DeviceInformation MyDeviceInformationForm;
        #endregion

        #region Befehlsschlange

        /// <summary>
        /// Keys currently held down. Form1_KeyDown ignores a key that is already in the list, so
        /// keyboard auto-repeat triggers a panel action only once; ScaleMyWindow checks the list
        /// for Shift.
        /// </summary>
        List<Keys> pressedKeys = new List<Keys>();
        #endregion
        #region Variablen
        /// <summary>
        /// locker for show splah or show safety screen, because both are not parallel
        /// </summary>
        private object lockWaitSplash = new Object();
        /// <summary>
        /// Set by the HandleDestroyed and Disposed handlers; once it is true, Update stops
        /// forwarding notifications, because invoking onto a destroyed window would fail.
        /// </summary>
        private bool MyHandleDestroyed = false;
        /// <summary>
        /// Becomes true only after the safety dialog in InitForm was closed with OK.
        /// </summary>
        public bool SafetyAccepted = false;
        
        /// <summary>
        /// The Win32 WMSZ_BOTTOM edge code. When WM_SIZING reports this edge, ScaleMyWindow derives
        /// the width from the height; for any other edge it derives the height from the width.
        /// </summary>
        int WMSZ_BOTTOM = 6;        
        /// <summary>
        /// remembers the hanlde/parameter to start for the last device connection
        /// it will be either the comport or the podvc port for Simulation
        /// </summary>
        private String StartupFile;

        /// <summary>
        /// True while the menu strip is active; the key handlers return at once, so keys used to
        /// navigate the menu do not reach the panel or MyDk.
        /// </summary>
        private bool MenuActivated = false;

        /// <summary>
        /// Guards Form1_Layout so that its one-time startup runs on the first layout event only.
        /// </summary>
        private bool flag = false;        

        /// <summary>
        /// ClosingApplication Flag
        /// </summary>
        private bool ClosingApplication = false;       
        #endregion

        /// <summary>
        /// the panel here is element of panel1
        /// </summary>
        private GaldeviaPanel currentPanel;
        /// <summary>
        /// A clone of the connection taken when a disturbance is shown; the TRYRECONNECT branch
        /// hands it to MyDk.TryReconnect as the connection to restore.
        /// </summary>
        private ConnectionClass oldconnection;
        private object LockShow = new object();
        /// <summary>
        /// Serialises creating, updating and closing MyLoadingService between the UI thread and the
        /// thread that shows the dialog.
        /// </summary>
        private object LockLoad = new object();
        /// <summary>
        /// The thread running StopFailsafeThread; MyUpdate waits for it for at most five seconds.
        /// </summary>
        private Thread ThreadStopFailsafe;
        /// <summary>
        /// The modal loading dialog, shown on its own thread while MyDk reports services still to
        /// load; null when no dialog is open.
        /// </summary>
        GuiElements.LoadingService MyLoadingService;
        /// <summary>
        /// The number of services captured when the loading dialog is requested; it is passed to
        /// the dialog once the dialog's handle exists.
        /// </summary>
        private int MyCountServicesToLoad;
        /// <summary>
        /// The thread showing the touch mode password form; Form1_FormClosing aborts it if it is
        /// still alive.
        /// </summary>
        private Thread ShowTouchWindowThread;



        /// <summary>
        /// Initialisiert das Hauptfenster anhand des
        /// angegebenen ConnectionStrings, leere Strings werden
        /// ignoriert.<br/>
        /// Der letzte ConnectionString und Arguments wird nach
        /// jedem Programmdurchlauf in den Optionen gespeichert, und
        /// immer versucht beim Programmstart die letzte Konnfiguration
        /// wierder aufzurufen.
        /// </summary>
        /// <param name="ConnectionFile">
        /// Die zu verwendende Verbindung kann 
        /// <ul>
        /// <li>ein Bootstrapper File sein (.cco),</li>
        /// <li>eine DeviceConfigFile (.ccc)</li>
        /// <li>Com-Port (zB COM7)</li>
        /// <li>Simulator URL (https://localhost:8018/XDOP/POST/)</li>
        /// </ul>
        /// </param>      
        public Form1(string ConnectionFile)
        {
            // Both constructors run the same startup. The argument is only stored here as
            // StartupFile and evaluated later in Form1_Layout, where its file extension decides
            // how DKForm1 is created.
            InitForm(ConnectionFile);
        }

        public Form1()
        {
            // A null startup file makes Form1_Layout create DKForm1 without a device configuration
            // file and open no options dialog.
            InitForm(null);
        }


        /// <summary>
        /// Defines Event Handlers
        /// </summary>
        public void InitMyForm(String ConnectionFile) {

            // Both handlers set MyHandleDestroyed, which Update checks before marshalling any
            // notification onto this window.
            HandleDestroyed += new EventHandler(Form1_HandleDestroyed);
            Disposed += new EventHandler(Form1_Disposed);
        }
        void Form1_Disposed(object sender, EventArgs e)
        {
            MyHandleDestroyed = true;
        }

        void Form1_HandleDestroyed(object sender, EventArgs e)
        {
            MyHandleDestroyed = true;
        }




        #region Initialisation

        /// <summary>
        /// Startup order matters. InitializeComponent builds the controls. The splash then blocks
        /// this thread until EndSplash pulses, and the safety dialog decides whether the rest runs.
        /// If that dialog is declined, the method returns before the status images, the resource
        /// managers and the extra menu handlers are set up, and SafetyAccepted stays false.
        /// </summary>
        private void InitForm(String StartupFile)
        {

            MyLogger = GeneralSources.Logging.Logger.GetLogger(typeof(Form1));
            // Every 500 ms t_Tick refreshes the enabled state of the connection menu items; it
            // ticks only once the message loop runs, and SetConnectToolStripItems does nothing
            // until MyDk exists.
            System.Windows.Forms.Timer MyTimer = new System.Windows.Forms.Timer();
            MyTimer.Interval = 500;
            MyTimer.Tick += new EventHandler(t_Tick);
            MyTimer.Enabled = true;            

            // Kept for Form1_Layout, which decides from the file extension whether the file goes
            // to DKForm1 (.ccc), to the options dialog (.cco), or to neither.
            this.StartupFile = StartupFile;

            InitializeComponent();
            // ShowSplash is called while holding lockWaitSplash, so a pulse from EndSplash on
            // another thread can only arrive after Monitor.Wait has released the lock. This thread
            // then resumes and goes on to the safety screen. The splash gets the value 4000 and
            // EndSplash as its callback.
            lock (lockWaitSplash)
            {
                GeneralSources.Splash.Splash.ShowSplash((System.Drawing.Image)global::WelreDor.Properties.Resources.Splash,
                    4000, EndSplash);
                // und auf signal warten
                Monitor.Wait(lockWaitSplash);
                
            }


            // Returning here leaves the form without status images, resource managers or the extra
            // menu handlers, and SafetyAccepted remains false.
            if (!ShowSafetyScreen())
            {
                return;
            }

            SafetyAccepted = true;

            

            // The status images are stored under string keys; MyUpdate switches
            // ConnectionStatus.ImageKey among these three keys when a CONNECTIONSTATUS
            // notification arrives, so the names must match.
            statusStrip1.ImageList = new ImageList();
            statusStrip1.ImageList.Images.Add("ImageConnected", global::WelreDor.Properties.Resources.ImageConnected);
            statusStrip1.ImageList.Images.Add("ImageDisturbed", global::WelreDor.Properties.Resources.ImageDisturbed);
            statusStrip1.ImageList.Images.Add("ImageNotConnected", global::WelreDor.Properties.Resources.ImageNotConnected);
            ConnectionStatus.ImageKey = "ImageNotConnected";
            // Looked up by the embedded resource name WelreDor.TextResource in this assembly;
            // GetString uses the thread's CurrentUICulture, which ShowSafetyScreen set from the
            // configuration.
            m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            ConnectionStatus.ToolTipText = m_ResourceManager.GetString("StatusNotConnected");
              
            resourcesForm = new ComponentResourceManager(typeof(Form1));




            // The first Layout event runs the deferred startup in Form1_Layout, which needs the
            // form's location and size for DKForm1.
            this.Layout += new LayoutEventHandler(Form1_Layout);


            // These handlers are added on top of the designer's MenuActivate handler, so
            // activating the menu runs both menuStrip1_MenuActivate_1 and the MenuActivated
            // setter.
            this.menuStrip1.MenuActivate += new System.EventHandler(this.menuStrip1_MenuActivate);
            this.menuStrip1.MenuDeactivate += new System.EventHandler(this.menuStrip1_MenuDeactivate);
        }

       
        /// <summary>
        /// sets wait lock handle to release
        /// </summary>
        private void EndSplash()
        {
            // danach das Wartesignal sezten
            lock (lockWaitSplash)
            {
                // Monitor requires the lock to be held for Pulse; this wakes the thread waiting in
                // InitForm.
                Monitor.Pulse(lockWaitSplash);
            }
        }

        /// <summary>
        /// Loads the configuration first, because the culture of both the dialog and this thread
        /// comes from it. The culture set here also decides which TextResource strings InitForm
        /// fetches afterwards. Returns true only when the safety dialog is closed with OK.
        /// </summary>
        private bool ShowSafetyScreen()
        {
            Configuration appconfig = Configuration.getInstance();
            appconfig.load();
            Thread.CurrentThread.CurrentCulture = appconfig.GetCurrentCultureInfo();
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            ShowSafetyNotes frm = new ShowSafetyNotes();
            // In touch mode the safety dialog is maximized, matching the full-screen main window.
            if (appconfig.TouchMode)
            {
                frm.WindowState = FormWindowState.Maximized;
            }
            if (frm.ShowDialog(this) != DialogResult.OK)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Pairs with menuStrip1_MenuActivate; the flag gates Form1_KeyDown and Form1_KeyUp while
        /// the menu has keyboard focus.
        /// </summary>
        private void menuStrip1_MenuDeactivate(object sender, EventArgs e)
        {
            this.MenuActivated = false;
        }

        private void menuStrip1_MenuActivate(object sender, EventArgs e)
        {
            this.MenuActivated = true;
        }

        /// <summary>
        /// The WinForms timer raises Tick on the UI thread, so the menu items can be changed here
        /// without Invoke.
        /// </summary>
        private void t_Tick(object sender, EventArgs e)
        {
            SetConnectToolStripItems();  
        }


        /// <summary>
        /// Depth-first search for a FailSafeComponent. It checks the object itself, then walks its
        /// child controls recursively, then the components in its private "components" container
        /// found through reflection, and returns the first match or null. GaldeviaPanel and other
        /// controls go through the same child walk; components that are not controls only get the
        /// reflection step.
        /// </summary>
        private FailSafeComponent findMyFailSafe(Object c)
        {
            if (c is FailSafeComponent)
            {
                return (FailSafeComponent)c;
            }
            FailSafeComponent ret;
            if (c is GaldeviaPanel)
            {
                foreach (Control o in ((GaldeviaPanel)c).Controls)
                {
                    ret = null;
                    ret = findMyFailSafe(o);
                    if (ret != null)
                    {
                        return ret;
                    }
                }
            }
            else if (c is Control)
            {
                foreach (Control o in ((Control)c).Controls)
                {
                    ret = null;
                    ret = findMyFailSafe(o);
                    if (ret != null)
                    {
                        return ret;
                    }
                }
            }

            // Designer-generated controls keep their non-visual components in a private
            // "components" field, which Controls does not contain. GetField with these flags only
            // finds a field declared on the runtime type itself; private fields declared in base
            // classes are not returned.
            Type type = c.GetType();
            FieldInfo f = type.GetField("components", BindingFlags.Instance | BindingFlags.NonPublic);
            
            // A type without the field, or one whose container was never created, ends this branch
            // of the search with null.
            if (f == null) return null;

            Object o1 = f.GetValue(c);
            if (o1 == null) return null;
            
            IContainer t = (IContainer)o1;
            ComponentCollection cl = t.Components;
            foreach (Object o in cl)
            {
                ret = null;
                ret = findMyFailSafe(o);
                if (ret != null)
                {
                    return ret;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches this form's controls, which include the device panel inside panel1, and then
        /// this form's own components container. The result is handed to MyDk when a new panel is
        /// installed, and to the options dialog and the startup options call.
        /// </summary>
        public FailSafeComponent FindFailsafeComponent()
        {
            foreach (Control o in this.Controls)
            {
                FailSafeComponent ret = null;
                ret = findMyFailSafe(o);
                if (ret != null)
                {
                    return ret;
                }
            }



            Type type = this.GetType();
            FieldInfo f = type.GetField("components", BindingFlags.Instance | BindingFlags.NonPublic);
            if (f == null) 
                return null;

            Object o1 = f.GetValue(this);

            if (o1 == null) 
                return null;

            IContainer t = (IContainer)o1;
            ComponentCollection cl = t.Components;
            foreach (Object o in cl)
            {
                FailSafeComponent ret = null;
                ret = findMyFailSafe(o);
                if (ret != null)
                {
                    return ret;
                }
            }
            return null;
         }

        /// <summary>
        /// One-time startup guarded by flag. It configures logging and creates DKForm1 with the
        /// window rectangle and this form. It then applies the touch mode border, opens heart rate
        /// handling, and registers as MyDk's observer before requesting the status and title. A
        /// StartupFile ending in .ccc is passed to DKForm1, one ending in .cco opens the options
        /// dialog with that file, and any other non-null value creates DKForm1 with null and opens
        /// nothing.
        /// </summary>
        private void Form1_Layout(object sender, LayoutEventArgs e)
        {
            if (!flag)
            {
                // Set before any other work, so a Layout event raised while this block runs does
                // not repeat the startup.
                flag = true;
                Activate();
                this.Show();
                this.BringToFront();
                GeneralSources.Logging.LoggerConfig.configLogger(CommonClasses.CommonFunctions.LoggerPath);                
                if (StartupFile != null)
                {
                    if (StartupFile .EndsWith( ".ccc"))
                    {
                        MyDk = new DKForm1(StartupFile, new Rectangle(this.Location, this.Size),this);
                    }
                    else
                    {
                        MyDk = new DKForm1(null,new Rectangle(this.Location, this.Size),this);
                    }
                    // A .cco file is never given to the DKForm1 constructor; it is opened through
                    // the options dialog, together with whatever failsafe component
                    // FindFailsafeComponent finds at this point.
                    if ( StartupFile.EndsWith(".cco")){
                        MyDk.showOptionsMethod(StartupFile,FindFailsafeComponent());    
                    }
                }
                else {
                    MyDk = new DKForm1(null, new Rectangle(this.Location, this.Size),this);
                }                

                // Applies the stored touch mode, either borderless and maximized or sizable and
                // normal.
                CheckTouchMode();
                
                HeartRateManager.Instance.Open();
                // Registering before the two direct Update calls means later notifications from
                // MyDk also reach this form; the two calls fill the status line and start the
                // title thread right away.
                this.MyDk.AddObserver(this);
                this.Update(MyDk, "NEWSTATUS");
                this.Update(MyDk, "NewApplicationTitel");
                // A language change in the configuration re-runs updateUIafterCultureChange,
                // marshalled onto the UI thread when it is raised on another thread.
                MyDk.MyConfiguration.LanguageChanged += MyConfiguration_LanguageChanged;


                this.updateUIafterCultureChange();
                this.BringToFront();
                this.Activate();
            }
        }
        private void i_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Click");
        }

        /// <summary>
        /// Invoke blocks the raising thread until the UI has been localized again.
        /// </summary>
        void MyConfiguration_LanguageChanged(object sender, EventArgs e)
        {         
            if (InvokeRequired)
            {
                this.Invoke(new Form1.voidDelegate(updateUIafterCultureChange));
                return;
            }
            updateUIafterCultureChange();
        }

        #endregion
        #region Closing, Open New Device

        /// <summary>
        /// Handle the title for form1 close here
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing proceeds in stages, and several can cancel it. Open search or options
            // windows block it with a message. A running auto search is told to cancel, and
            // closing is repeated later. A false result from MyDk.Dispose also cancels.
            // ClosingApplication is set first so Update drops CONNECTIONSTATUS and NEWSTATUS
            // notifications during shutdown, and it is reset whenever closing is cancelled.
            try
            {
                ClosingApplication = true;
                // Runs before the cancel checks below, so heart rate handling is told on every
                // close attempt, including attempts that are then cancelled.
                HeartRateManager.Instance.ApplicationClosing();

                if ((MyDk.searchform != null) || (MyDk.dlgOptions != null))
                {

                    MyMessageBox.Show(this.m_ResourceManager.GetString("CloseWindows"), this.m_ResourceManager.GetString("CloseWindowsCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    ClosingApplication = false;
                    e.Cancel = true;
                    return;
                }

                if (ShowTouchWindowThread != null && ShowTouchWindowThread.IsAlive)
                {
                    ShowTouchWindowThread.Abort();
                }

                // While the auto search thread is running or waiting, closing is cancelled and the
                // search is flagged to stop. FormClosing = true makes the SEARCHABORTED branch of
                // MyUpdate call Close again once the search has ended.
                if (MyDk.ThreadAutoSearch != null && (MyDk.ThreadAutoSearch.ThreadState == System.Threading.ThreadState.Running || MyDk.ThreadAutoSearch.ThreadState == System.Threading.ThreadState.WaitSleepJoin))
                {
                    MyDk.CancelSearch = true;
                    MyDk.FormClosing = true;
                    MyDk.ThreadAutoSearch = null;
                    ClosingApplication = false;
                    e.Cancel = true;
                    return;
                }

                // dispose empty, running
                if (MyDk.Dispose() == false)
                {
                    // A false result from MyDk.Dispose keeps the window open and lets status
                    // updates resume.
                    e.Cancel = true;
                    ClosingApplication = false;
                    return;
                }

                try
                {
                    // Exceptions from disposing the transport objects are ignored so they cannot
                    // stop the shutdown.
                    XDOPCore.GetInstance().DisposeAllTransportObjects();
                }
                catch (Exception)
                {
                    //just don't care in closing
                }

                //close the settings window if open, avoids exception
                try
                {
                    // The open forms are copied into a list first, because closing a form changes
                    // Application.OpenForms while it is being enumerated. Only GeneralSettings
                    // windows are closed here, each through Invoke on its own thread, and each
                    // failure is ignored on its own.
                    if (Application.OpenForms.Count > 1)
                    {
                        List<Form> ListToClose = new List<Form>();
                        foreach (Form o in Application.OpenForms)
                        {
                            ListToClose.Add(o);
                        }


                        for (int i = 0, cnt = ListToClose.Count; i < cnt; i++)
                        {
                            try
                            {
                                Type type1 = ListToClose[i].GetType();
                                if (type1.Equals(typeof(WelreDor.GuiElements.GeneralSettings)))
                                {
                                    if (!ListToClose[i].IsDisposed)
                                    {
                                        ListToClose[i].Invoke(new voidDelegate(ListToClose[i].Close));
                                    }
                                }

                            }
                            catch (System.Exception)
                            {
                                //inner exception idontcare
                            }
                        }
                    }
                }
                catch (System.Exception) {
                    //inner exception idontcare
                }
                

                

            }
            catch (Exception)
            {
                // An unexpected exception does not cancel closing; only ClosingApplication is
                // reset.
                ClosingApplication = false;
            }
            // Covers every early return above that set e.Cancel, so status notifications are
            // processed again while the form stays open.
            if (e.Cancel)
            {
                ClosingApplication = false;
            }
        }

        #endregion
        #region KeyHandling
        /// <summary>
        /// F9 (quick stop), F10 (cool down) and F11 (pause) are sent to whichever panel type is
        /// shown, with true meaning pressed. The else belongs only to the F11 test, so F9, F10 and
        /// every other key also reach MyDk.KeyDown, while F11 does not.
        /// </summary>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
           

            if (MenuActivated)
            { return; }

            // Auto-repeat raises KeyDown again for a held key; the key stays in pressedKeys until
            // KeyUp, so the repeats are dropped here and a panel button is pressed only once.
            if (pressedKeys.Contains(e.KeyCode))
            {
                return;
            }
            // Alt combinations are left to the menu and are never recorded in pressedKeys.
            if (e.Alt)
            {
                return;
            }

            pressedKeys.Add(e.KeyCode);            

            if ((e.KeyCode == Keys.F9))
            {
                if ((currentPanel != null) && (currentPanel is GuiMCU4.PanelMCU4))
                {
                    ((GuiMCU4.PanelMCU4)currentPanel).QuickStopButtonMouseClick(true);
                }
                if ((currentPanel != null) && (currentPanel is GUiMCU2.PanelMCU2))
                {
                    ((GUiMCU2.PanelMCU2)currentPanel).QuickStopButtonMouseClick(true);
                }
            }
            if ((e.KeyCode == Keys.F10))
            {

                // SuppressKeyPress keeps F10 from continuing as a normal key press, so Windows
                // does not move focus to the menu bar as it does for F10 by default.
                e.SuppressKeyPress = true;
                if ((currentPanel != null) && (currentPanel is GuiMCU4.PanelMCU4))
                {
                    ((GuiMCU4.PanelMCU4)currentPanel).CoolDownButtonMouseClick(true);
                }
                if ((currentPanel != null) && (currentPanel is GUiMCU2.PanelMCU2))
                {
                    ((GUiMCU2.PanelMCU2)currentPanel).CoolDownButtonMouseClick(true);
                }
            }
            if ((e.KeyCode == Keys.F11))
            {
                if ((currentPanel != null) && (currentPanel is GuiMCU4.PanelMCU4))
                {
                    ((GuiMCU4.PanelMCU4)currentPanel).PauseButtonMouseClick(true);
                }
                if ((currentPanel != null) && (currentPanel is GUiMCU2.PanelMCU2))
                {
                    ((GUiMCU2.PanelMCU2)currentPanel).PauseButtonMouseClick(true);
                }
            }
            else
            {
                MyDk.KeyDown(e);
            }
           
        }

        /// <summary>
        /// Mirrors Form1_KeyDown with false for a release. The key is removed from pressedKeys
        /// first, so the next press is accepted again. As in KeyDown, only F11 skips MyDk.KeyUp.
        /// Alt is not checked here, so releases still reach the panels and MyDk.
        /// </summary>
        private void Form1_KeyUp(object sender, KeyEventArgs e)
        {
            if (MenuActivated)
            { return; }

            if (pressedKeys.Contains(e.KeyCode))
            {
                pressedKeys.Remove(e.KeyCode);
            }

            if ((e.KeyCode == Keys.F9))
            {
                if ((currentPanel != null) && (currentPanel is GuiMCU4.PanelMCU4))
                {
                    ((GuiMCU4.PanelMCU4)currentPanel).QuickStopButtonMouseClick(false);
                }
                if ((currentPanel != null) && (currentPanel is GUiMCU2.PanelMCU2))
                {
                    ((GUiMCU2.PanelMCU2)currentPanel).QuickStopButtonMouseClick(false);
                }
            }

            if ((e.KeyCode == Keys.F10))
            {
                if ((currentPanel != null) && (currentPanel is GuiMCU4.PanelMCU4))
                {
                    ((GuiMCU4.PanelMCU4)currentPanel).CoolDownButtonMouseClick(false);
                }
                if ((currentPanel != null) && (currentPanel is GUiMCU2.PanelMCU2))
                {
                    ((GUiMCU2.PanelMCU2)currentPanel).CoolDownButtonMouseClick(false);
                }
            }
            if ((e.KeyCode == Keys.F11))
            {
                if ((currentPanel != null) && (currentPanel is GuiMCU4.PanelMCU4))
                {
                    ((GuiMCU4.PanelMCU4)currentPanel).PauseButtonMouseClick(false);
                }
                 if ((currentPanel != null) && (currentPanel is GUiMCU2.PanelMCU2))
                {
                    ((GUiMCU2.PanelMCU2)currentPanel).PauseButtonMouseClick(false);
                }
            }
            else 
            {
                MyDk.KeyUp(e);
            }
            
        }
        #endregion

        /// <summary>
        /// Each language handler sets the UI culture of the current thread, ticks only the clicked
        /// item in the language drop-down and stores the culture name in the configuration.
        /// updateUIafterCultureChange later reads the language from that configuration value.
        /// </summary>
        private void germanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CultureInfo newlang = new CultureInfo("de-DE");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                // The cast requires every item in the language drop-down to be a
                // ToolStripMenuItem; a separator in that list would throw here.
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }




            // Stored as a culture name; updateUIafterCultureChange passes it to new CultureInfo,
            // so it must stay a name that CultureInfo accepts.
            MyDk.MyConfiguration.Language = "de-DE";

        }

        /// <summary>
        /// Same pattern as germanToolStripMenuItem_Click, for en-US; the designer wires
        /// englishToolStripMenuItem to this handler.
        /// </summary>
        private void englischToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CultureInfo newlang = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }



            MyDk.MyConfiguration.Language = "en-US";
        }


        /// <summary>
        /// Sets both the culture and the UI culture of the calling thread from the configured
        /// language, then reloads each menu text from Form1's resources under the item's Name plus
        /// ".Text", so item names must match the resource keys. It then works out the status
        /// tooltip again from the device status, rebuilds the title, refreshes the status line and
        /// reloads the background image for the current panel type.
        /// </summary>
        private void updateUIafterCultureChange()
        {
            if (MyDk != null)
            {
                // new CultureInfo throws for an unknown name, so the configured language must be a
                // valid culture name such as "de-DE".
                Thread.CurrentThread.CurrentCulture = new CultureInfo(MyDk.MyConfiguration.Language);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(MyDk.MyConfiguration.Language);
            }
           
            deleteCoscomCacheToolStripMenuItem.Text = resourcesForm.GetString(deleteCoscomCacheToolStripMenuItem.Name + ".Text");
            connectToolStripMenuItem.Text = resourcesForm.GetString(connectToolStripMenuItem.Name + ".Text");
            automaticSearchToolStripMenuItem.Text = resourcesForm.GetString(automaticSearchToolStripMenuItem.Name + ".Text");
            recentFilesToolStripMenuItem.Text = resourcesForm.GetString(recentFilesToolStripMenuItem.Name + ".Text");
            viewToolStripMenuItem.Text = resourcesForm.GetString(viewToolStripMenuItem.Name + ".Text");
            additonalKeyborToolStripMenuItem.Text = resourcesForm.GetString(additonalKeyborToolStripMenuItem.Name + ".Text");
            
            
            generateStateReportToolStripMenuItem.Text = resourcesForm.GetString(generateStateReportToolStripMenuItem.Name + ".Text");

            deutschToolStripMenuItem.Text = resourcesForm.GetString(deutschToolStripMenuItem.Name + ".Text");
            selectHearRateSourceToolStripMenuItem.Text = resourcesForm.GetString(selectHearRateSourceToolStripMenuItem.Name + ".Text");
            englishToolStripMenuItem.Text = resourcesForm.GetString(englishToolStripMenuItem.Name + ".Text");
            personendatenToolStripMenuItem.Text = resourcesForm.GetString(personendatenToolStripMenuItem.Name + ".Text");
            deviceToolStripMenuItem.Text = resourcesForm.GetString(deviceToolStripMenuItem.Name + ".Text");
            optionsToolStripMenuItem.Text = resourcesForm.GetString(optionsToolStripMenuItem.Name + ".Text");
            firmwareUpdateToolStripMenuItem.Text = resourcesForm.GetString(firmwareUpdateToolStripMenuItem.Name + ".Text");
            targetParametersToolStripMenuItem.Text = resourcesForm.GetString(targetParametersToolStripMenuItem.Name + ".Text");
            speedAndAccelerationToolStripMenuItem.Text = resourcesForm.GetString(speedAndAccelerationToolStripMenuItem.Name + ".Text");
            elevationToolStripMenuItem.Text = resourcesForm.GetString(elevationToolStripMenuItem.Name + ".Text");
            timeDurationToolStripMenuItem.Text = resourcesForm.GetString(timeDurationToolStripMenuItem.Name + ".Text");
            helpToolStripMenuItem.Text = resourcesForm.GetString(helpToolStripMenuItem.Name + ".Text");
            helpToolStripMenuItem1.Text = resourcesForm.GetString(helpToolStripMenuItem1.Name + ".Text");
            openLogFileDirectoryToolStripMenuItem.Text = resourcesForm.GetString(openLogFileDirectoryToolStripMenuItem.Name + ".Text");
            quasanoImWebToolStripMenuItem.Text = resourcesForm.GetString(quasanoImWebToolStripMenuItem.Name + ".Text"); 
            aboutToolStripMenuItem.Text = resourcesForm.GetString(aboutToolStripMenuItem.Name + ".Text");
            safetyInstructionsToolStripMenuItem.Text = resourcesForm.GetString(safetyInstructionsToolStripMenuItem.Name + ".Text");
            manualToolStripMenuItem.Text = resourcesForm.GetString(manualToolStripMenuItem.Name + ".Text");
            touchModeToolStripMenuItem.Text = resourcesForm.GetString(this.touchModeToolStripMenuItem.Name + ".Text");
            deviceInformationToolStripMenuItem.Text = resourcesForm.GetString(deviceInformationToolStripMenuItem.Name + ".Text");
            this.generalSettingsToolStripMenuItem.Text = resourcesForm.GetString(generalSettingsToolStripMenuItem.Name + ".Text");
            this.propertiesToolStripMenuItem.Text = resourcesForm.GetString(propertiesToolStripMenuItem.Name + ".Text");
            // menuStrip1 is looked up under its plain name, without the ".Text" suffix used for
            // the menu items.
            this.menuStrip1.Text = resourcesForm.GetString(menuStrip1.Name);
            this.programToolStripMenuItem.Text = resourcesForm.GetString(programToolStripMenuItem.Name + ".Text");
            this.programToolStripMenuItem1.Text = resourcesForm.GetString(programToolStripMenuItem1.Name + ".Text");
            this.paceWindowToolStripMenuItem.Text = resourcesForm.GetString(paceWindowToolStripMenuItem.Name + ".Text");
            this.updateOptionsFileToolStripMenuItem.Text = resourcesForm.GetString(updateOptionsFileToolStripMenuItem.Name + ".Text");
            this.newToolStripMenuItem.Text = resourcesForm.GetString(newToolStripMenuItem.Name + ".Text");
            this.optionsToolStripMenuItem.Text = resourcesForm.GetString(optionsToolStripMenuItem.Name + ".Text");
            this.optionsToolStripMenuItem1.Text = resourcesForm.GetString(optionsToolStripMenuItem1.Name + ".Text");
            this.languageToolStripMenuItem.Text = resourcesForm.GetString(languageToolStripMenuItem.Name + ".Text");
            this.panel1.Text = resourcesForm.GetString(panel1.Name + ".Text");
            this.loadToolStripMenuItem.Text = resourcesForm.GetString(loadToolStripMenuItem.Name + ".Text");
            this.saveToolStripMenuItem.Text = resourcesForm.GetString(saveToolStripMenuItem.Name + ".Text");
            this.saveAsToolStripMenuItem.Text = resourcesForm.GetString(saveAsToolStripMenuItem.Name + ".Text");
            this.closeToolStripMenuItem1.Text = resourcesForm.GetString(closeToolStripMenuItem1.Name + ".Text");
            this.quitToolStripMenuItem.Text = resourcesForm.GetString(quitToolStripMenuItem.Name + ".Text");
            this.coolDownToolStripMenuItem.Text = resourcesForm.GetString(coolDownToolStripMenuItem.Name + ".Text");
            
           

            // Needs MyDk: Form1_Layout creates it before the first call, and the LanguageChanged
            // handler is only attached after that. CONNECTED and UPDATED count as connected,
            // RECONNECT and TRY_RECONNECT as disturbed, and any other status as not connected.
            // Only the tooltip is refreshed here; the image is left as MyUpdate set it.
            if (MyDk.Workingdevice == null)
            {
                ConnectionStatus.ToolTipText = m_ResourceManager.GetString("StatusNotConnected");
            }
            else if (MyDk.Workingdevice.ConnectionStatus.Status == ConnectionStatusFlag.CONNECTED || MyDk.Workingdevice.ConnectionStatus.Status == ConnectionStatusFlag.UPDATED)
            {
                ConnectionStatus.ToolTipText = m_ResourceManager.GetString("StatusConnected");
            }
            else if (MyDk.Workingdevice.ConnectionStatus.Status == ConnectionStatusFlag.RECONNECT || MyDk.Workingdevice.ConnectionStatus.Status == ConnectionStatusFlag.TRY_RECONNECT)
            {
                ConnectionStatus.ToolTipText = m_ResourceManager.GetString("StatusDisturbed");
            }
            else
            {
                ConnectionStatus.ToolTipText = m_ResourceManager.GetString("StatusNotConnected");
            }
            // Goes through the NewApplicationTitel branch of MyUpdate, which rebuilds the title on
            // a worker thread in the new language.
            this.Update(MyDk, "NewApplicationTitel");
            StatusInfo.Text = MyDk.lookupStatus();
            if (currentPanel != null)
            {
                ComponentResourceManager resources1;
                // The panel type is compared by its type name string. The background image is read
                // again per panel type because ComponentResourceManager.GetObject uses the new
                // CurrentUICulture.
                if (currentPanel.GetType().Name.Equals("PanelMCU4"))
                {
                    resources1 = new ComponentResourceManager(typeof(GuiMCU4.PanelMCU4));
                    currentPanel.BackgroundImage = ((Image)(resources1.GetObject("$this.BackgroundImage")));
                }
                if (currentPanel.GetType().Name.Equals("PanelMCU2"))
                {
                    resources1 = new ComponentResourceManager(typeof(GUiMCU2.PanelMCU2));
                    currentPanel.BackgroundImage = ((Image)(resources1.GetObject("$this.BackgroundImage")));
                }
            }

        }

        

        #region ToolstripHandling
        /// <summary>
        /// Works out the connection-related menu states again from MyDk's flags; it is called by
        /// the 500 ms timer and from MyUpdate. While a flash update runs, all file and connection
        /// items are disabled and the method returns early, before the quit item is touched.
        /// </summary>
        private void SetConnectToolStripItems()
        {
            if (MyDk != null)
            {
                touchModeToolStripMenuItem.Checked = MyDk.MyConfiguration.TouchMode;
                if (MyDk.UpdatingFlash)
                {
                    recentFilesToolStripMenuItem.Enabled = false;
                    propertiesToolStripMenuItem.Enabled = false;
                    connectToolStripMenuItem.Enabled = false;
                    closeToolStripMenuItem1.Enabled = false;
                    newToolStripMenuItem.Enabled = false;

                    this.loadToolStripMenuItem.Enabled = false;
                    this.saveAsToolStripMenuItem.Enabled = false;
                    this.saveToolStripMenuItem.Enabled = false;
                    automaticSearchToolStripMenuItem.Enabled = false;
                    return;
                }
                // Recent files, New, Load and Automatic search share one rule: no search form
                // open, no manual search running and no auto search running.
                recentFilesToolStripMenuItem.Enabled = ((MyDk.searchform == null) && (!MyDk.IsSearching) && (!MyDk.AutoSearching));

                propertiesToolStripMenuItem.Enabled = MyDk.MyConnection != null ? true : false;


                //connect only when device null, not searching and not autosearching
                connectToolStripMenuItem.Enabled = (MyDk.searchform == null) && (MyDk.Workingdevice == null) && (!MyDk.IsSearching) && (!MyDk.AutoSearching);
                // Quitting through the menu is not offered in touch mode. For the Close item
                // below, there must be no search form and no manual search. With a device
                // connected it also needs no auto search; without a device it needs an existing
                // connection, so a connection without a device enables Close even during an auto
                // search.
                this.quitToolStripMenuItem.Enabled = !MyDk.MyConfiguration.TouchMode;
                //close toolstrip item, not when wizard is open and device is connected and not autosearching
                closeToolStripMenuItem1.Enabled = (MyDk.searchform == null) && (!MyDk.IsSearching) && ((MyDk.Workingdevice != null) ? (!MyDk.AutoSearching) : ((MyDk.MyConnection != null)));
               
                //create new connection not during autsearching and not during running wizard
                newToolStripMenuItem.Enabled = (MyDk.searchform == null) && (!MyDk.IsSearching) && (!MyDk.AutoSearching);

                //load file not during autosearch, or wizard
                loadToolStripMenuItem.Enabled = (MyDk.searchform == null) && (!MyDk.IsSearching) && (!MyDk.AutoSearching);
                //only when connection available
                saveAsToolStripMenuItem.Enabled = MyDk.MyConnection != null ? true : false;
                
                //only when connection available
                saveToolStripMenuItem.Enabled = MyDk.MyConnection != null ? true : false;

                automaticSearchToolStripMenuItem.Enabled = (MyDk.searchform == null) && (!MyDk.IsSearching) && (!MyDk.AutoSearching); 
              
            }
        }

        private void SetToolStripItem(ToolStripMenuItem item, bool enabled)
        {
            item.Enabled = enabled;                                    
        }

        #endregion

        #region updatemethods
        /// <summary>
        /// Observer/Observalbe Pattern when changes occour
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="reason"></param>
        public void Update(GeneralSources.Observer.Complex.Subject subject, Object reason)
        {


            // Observer entry point, called from any thread. Notifications are dropped once the
            // form has no handle, is disposed or had its handle destroyed, because Invoke would
            // throw in those states.
            if (!this.IsHandleCreated || this.IsDisposed || MyHandleDestroyed)
            {
                return;
            }

            // While ClosingApplication is set, CONNECTIONSTATUS and NEWSTATUS are dropped; all
            // other reasons still go through.
            if ((reason.Equals("CONNECTIONSTATUS") || reason.Equals("NEWSTATUS")) && ClosingApplication)
            {
                //do not update Conection status or newstatus if currently in Closing application
                return;
            }
           
            try
            {
                // Invoke is synchronous: the notifying thread waits until MyUpdate has finished on
                // the UI thread. Any exception, including one thrown inside MyUpdate and rethrown
                // by Invoke, is swallowed here.
                if (InvokeRequired)
                {
                    Invoke(new DelegateUpdate(MyUpdate), new object[] { subject, reason });
                }
                else
                {
                    MyUpdate(subject, reason);
                }
            }
            catch(Exception)
            {
            }
        }


        private void SetTitel(string text)
        {
            this.Text = text;
        }

        /// <summary>
        /// Runs on ThreadStopFailsafe, so MyUpdate can limit its wait with Join(5000); it stops the
        /// failsafe component of whichever panel type is shown.
        /// </summary>
        private void StopFailsafeThread()
        {
            if (currentPanel is PanelMCU4)
            {
                ((PanelMCU4)currentPanel).failSafeComponent1.StopFailsafe();
            }
            if (currentPanel is PanelMCU2)
            {
                ((PanelMCU2)currentPanel).failSafeComponent1.StopFailsafe();
            }

            ThreadStopFailsafe = null;
        }

        /// <summary>
        /// Started on a worker thread from the CONNECTIONSTATUS branch once the device is no longer
        /// reconnecting while a disturbed dialog exists. It renews MyDk's subscriptions, rebuilds
        /// the panel through DeviceFound if none exists, and closes the disturbed dialog on that
        /// dialog's thread.
        /// </summary>
        public void ReInitPanelAfterReconnect()
        {
            MyDk.RenewSubscriptions();
          
            if (currentPanel == null)
            {
                // Invoke runs MyUpdate with DeviceFound on the UI thread, and this thread waits
                // until the new panel has been built.
                this.Invoke(new Form1.updateDelegate(MyUpdate), new object[] { MyDk, "DeviceFound" });                
            }
            
            lock (lockme)
            {
                if (MyConnectionDisturbedDialog != null)
                {
                    // Close is invoked only while the dialog has a live handle; the reference is
                    // cleared in any case, so the next disturbance creates a fresh dialog.
                    if (MyConnectionDisturbedDialog.IsHandleCreated && !MyConnectionDisturbedDialog.IsDisposed)
                    {
                        MyConnectionDisturbedDialog.Invoke(new voidDelegate(MyConnectionDisturbedDialog.Close));
                    }
                    MyConnectionDisturbedDialog = null;
                }
            }
        }


        /// <summary>
        /// Runs on a worker thread after a PanelMCU4 is created. It sets the protocol parameters on
        /// the general config service and, for the MCU4 simulation device only, parses the protocol
        /// version. A number from 200 to 204 inclusive shows the UpdateAvailable message; for
        /// example "203" shows it, while "205" or a non-numeric string does not. Errors are only
        /// logged.
        /// </summary>
        private void ThreadMethodNewDevice()
        {
            try
            {
                if (MyDk.serviceGeneralConfig != null)
                {
                    MyDk.serviceGeneralConfig.SetProtocolParams(true, false, false);
                }

                if ((MyDk.Workingdevice != null) && (MyDk.Workingdevice is RalmeTro.Treadmill_MCU4__Device_Simulation_V2))
                {
                    String version = ((RalmeTro.Treadmill_MCU4__Device_Simulation_V2)MyDk.Workingdevice).GetConnectionParameter().protocolVersion;

                    int vs = 0;
                    if (int.TryParse(version, out vs))
                    {
                        if (vs >= 200 && vs <= 204)
                        {
                            CommonClasses.MyMessageBox.Show(this.m_ResourceManager.GetString("UpdateAvailable"), this.m_ResourceManager.GetString("Information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyLogger.Error("Error new Device thread: ", ex);
            }
        }

        /// <summary>
        /// Runs MyDk.CloseConnection(false, true) away from the UI thread for the
        /// ABORTINGCONNECTION case.
        /// </summary>
        private void CloseConnectionThread()
        {
            MyDk.CloseConnection(false, true);
        }

        /// <summary>
        /// Builds the window title on a worker thread and sets it through Invoke. Without a
        /// connection the title is just the resource "$this.Text". With a connection it appends the
        /// port, the protocol version in lower case with underscores turned into spaces, and a
        /// model and serial suffix. Exceptions are swallowed because the form may be closing.
        /// </summary>
        private void NewAppTitelThread()
        {

            try
            {
                if (IsHandleCreated && !IsDisposed)
                {
                    if (MyDk.MyConnection == null)
                    {
                        this.Invoke(new textDelegate(SetTitel), new object[] { this.resourcesForm.GetString("$this.Text") });
                    }
                    else
                    {
                        String tmptext = "";
                        if (MyDk.Workingdevice != null)
                        {
                            String name = "";
                            // When the device reports no model name, the first three serial
                            // characters select a treadmill mapping whose model names are keyed by
                            // language. The lookup tries the current two-letter UI language, then
                            // the empty key, then "en", then any one entry; if the mapping has
                            // none, the model name stays empty.
                            if (MyDk.Workingdevice.ModelName == "")
                            {
                                try
                                {
                                    char firstChar = ' ';
                                    char secondChar = ' ';
                                    char thirdChar = ' ';
                                    uint serialNumber = 0;
                                    MyDk.serviceGeneralConfig.GetSerialNumber(ref firstChar, ref secondChar, ref thirdChar, ref serialNumber);
                                    // firstChar + secondChar.ToString() forces string
                                    // concatenation; adding the two chars directly would add their
                                    // numeric values. The serial is padded to eight digits, so
                                    // prefix ABC with serial 1234 gives "ABC00001234".
                                    name = firstChar + secondChar.ToString() + thirdChar + serialNumber.ToString("00000000");
                                    String modelName = "";
                                    
                                    Treadmillmapping.Mapping mapp = MyDk.getTreadmillMapping(firstChar + "" + secondChar + thirdChar);                                    
                                    if (mapp.dModelname.ContainsKey(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName))
                                    {
                                        modelName = mapp.dModelname[Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName];
                                    }
                                    else if (mapp.dModelname.ContainsKey(""))
                                    {
                                        modelName = mapp.dModelname[""];
                                    }
                                    else if (mapp.dModelname.ContainsKey("en"))
                                    {
                                        modelName = mapp.dModelname["en"];
                                    }
                                    else if (mapp.dModelname.Count > 0)
                                    {
                                        Dictionary<string, string>.ValueCollection vals1 = mapp.dModelname.Values;
                                        // Dictionary enumeration order is not defined, so "first"
                                        // here is whichever value the enumerator yields first.
                                        IEnumerator enu1 = (IEnumerator)vals1.GetEnumerator();
                                        enu1.MoveNext();
                                        modelName = (string)enu1.Current;
                                    }
                                    tmptext = " " + modelName + (serialNumber != 0 ? " SN: " + name : "");
                                }
                                catch (Exception)
                                {
                                    // If the lookup throws, the suffix falls back to " SN: " plus
                                    // the serial name when that name was already built, and is
                                    // empty otherwise.
                                    tmptext = name.Length > 0 ? " SN: " + name : "";                              
                                }
                            }
                            else
                            {
                                tmptext = " " + MyDk.Workingdevice.ModelName + (name.Length > 0 ? " SN: " + name : "");
                            }
                        }
                        // Title layout: the resource title, a space, the port, a space, then the
                        // protocol version name in lower case with underscores as spaces; a
                        // version named X_Y on COM7 gives "<title> COM7 x y" followed by the model
                        // suffix. A serial number of 0 leaves out the SN part.
                        this.Invoke(new textDelegate(SetTitel), new object[] { this.resourcesForm.GetString("$this.Text") + " " + MyDk.MyConnection.Port + " " + MyDk.MyConnection.MyProtocolVersion.ToString().ToLower().Replace('_', ' ') + tmptext });
                    }
                }
            }
            catch (Exception)
            {
                //window closing...
            }
        }

        /// <summary>
        /// The STARTAUTOSEARCH branch starts this on a separate thread. The Invoke therefore runs
        /// the auto search handler in a later UI message, after the current MyUpdate call has
        /// returned.
        /// </summary>
        private void StartMyAutoSearch()
        {
            this.Invoke(new EventHandler(this.startToolStripMenuItem_Click), new object[] { new object(), new EventArgs() });
        }

        /// <summary>
        /// Method to handle events for the vsk form
        /// </summary>
        /// <param name="subject">calling Class</param>
        /// <param name="reason">the reason, why this method is called</param>
        public void MyUpdate(GeneralSources.Observer.Complex.Subject subject, Object reason)
        {
            /* Abort old connection */
            if (reason.Equals("ABORTCREATENEWCONNECTION"))
            {
                // MyUpdate runs on the UI thread through Update and tests reason against each
                // known string in turn; a few branches return early, the others fall through the
                // remaining tests. ABORTCREATENEWCONNECTION only refreshes the menu states.
                SetConnectToolStripItems();
            }

            /* Abort old connection */
            if (reason.Equals("STARTAUTOSEARCH"))
            {
                // A helper thread is used so startToolStripMenuItem_Click runs only after this
                // MyUpdate call has finished.
                Thread TmpThread = new Thread(new ThreadStart(this.StartMyAutoSearch));
                TmpThread.Name = "Start My Autosearch";
                TmpThread.Start();
            }
            /* Abort old connection */
            if (reason.Equals("SHOWTRYRECONNECT"))
            {
                try
                {
                    // Any previous disturbed dialog is closed first. Reading Handle forces the
                    // handle to be created so Close acts on a real window, and exceptions from a
                    // dialog that is already being torn down are ignored.
                    if (MyConnectionDisturbedDialog != null)
                    {
                        if (!MyConnectionDisturbedDialog.IsDisposed)
                        {
                            IntPtr tmp = MyConnectionDisturbedDialog.Handle;
                            MyConnectionDisturbedDialog.Close();
                        }
                    }
                }
                catch (Exception)
                {
                    //inner exception, dont know why...
                }
                MyConnectionDisturbedDialog = null;
                MyConnectionDisturbedDialog = new GuiElements.ConnectionDisturbed();
                MyConnectionDisturbedDialog.AddObserver(this);
                MyConnectionDisturbedDialog.Show();
                MyConnectionDisturbedDialog.BringToFront();
                // The connection is cloned at the moment the disturbance is shown; TRYRECONNECT
                // later passes this clone to MyDk.TryReconnect.
                oldconnection = MyDk.MyConnection.Clone();
            }


            if (reason.Equals("STOPFAILSAFECOMPONENT"))
            {
                // Join waits at most 5000 ms; if stopping the failsafe takes longer, MyUpdate
                // continues while that thread keeps running.
                ThreadStopFailsafe = new Thread(new ThreadStart(this.StopFailsafeThread));
                ThreadStopFailsafe.Name = "Stop failsafe thread";
                ThreadStopFailsafe.Start();
                try
                {
                    ThreadStopFailsafe.Join(5000);
                }
                catch(ThreadStateException)
                {
                    //I true state thread already stopped so it will occour
                }
            }
          
            if (reason.Equals("SHOWLOADSERVICEDIALOG"))
            {
                // The count is captured before any service is removed, so the dialog can show the
                // total once its handle exists.
                MyCountServicesToLoad = MyDk.ServicesToLoad.Count;
                ShowLoadingServices();
            }

            if (reason.Equals("REMOVESERVICETOLOAD"))
            {
                UpdateServiceToLoad();
            }

            if (reason.Equals("OPTIONSDIALOGCLOSED") && currentPanel != null)
            {
                if (currentPanel is PanelMCU4)
                {
                    ((PanelMCU4)currentPanel).OptionsClosed();
                }
            }

            if (reason.Equals("NEWCONNECTION"))
            {
                // NEWCONNECTION starts a manual connect exactly as the Connect menu item does.
                this.manualToolStripMenuItem_Click(this, new EventArgs());
            }

            /* Abort old connection */
            if (reason.Equals("ABORTINGCONNECTION"))
            {
               // While an auto search runs, aborting is refused: the user is asked to wait, and
               // MyDk shows the try-reconnect prompt again.
               if (MyDk.AutoSearching )
                {
                    MyMessageBox.Show(this.m_ResourceManager.GetString("WaitAutosearchDone"), this.m_ResourceManager.GetString("Information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    MyDk.ReShowTryReconnect();
                    return;
                }
                // CloseConnection runs on an STA thread that carries this thread's culture and UI
                // culture. The three top-level menus are enabled again immediately, without
                // waiting for the thread to finish.
                System.Threading.Thread TmpThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.CloseConnectionThread));
                TmpThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                TmpThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                TmpThread.SetApartmentState(System.Threading.ApartmentState.STA);

                TmpThread.Name = "Close Connection Thread";
                TmpThread.Start();
                deviceToolStripMenuItem.Enabled = optionsToolStripMenuItem.Enabled = programToolStripMenuItem.Enabled = true;
            }


            if (reason.Equals("TRYRECONNECT"))
            {

                this.SetConnectToolStripItems();
                // IsSearching is set after the menu refresh above, so it is the next timer tick
                // that disables the search-related items.
                MyDk.IsSearching = true;
                StatusInfo.Text = m_ResourceManager.GetString("StartingSearch");
                System.Threading.Thread TmpThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(MyDk.TryReconnect));
                TmpThread.Name = "Manual";
                TmpThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                
                // The reconnect thread receives an object array holding the window rectangle and
                // the connection cloned when the disturbance was shown.
                TmpThread.Start(new object[] { new System.Drawing.Rectangle(this.Location, this.Size), oldconnection });
            }

            // Unlike TRYRECONNECT, this branch needs a current connection, clones it afresh at
            // this point, and does not set IsSearching.
            if (reason.Equals("TRYRECONNECTONCE") && MyDk.MyConnection != null)
            {

                SetConnectToolStripItems();
                StatusInfo.Text = m_ResourceManager.GetString("StartingSearch");
                System.Threading.Thread TmpThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(MyDk.TryReconnectOnce));
                TmpThread.Name = "Manual";
                TmpThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                oldconnection = MyDk.MyConnection.Clone();
                TmpThread.Start(new object[] { new System.Drawing.Rectangle(this.Location, this.Size), oldconnection });
            }

            /* New configuration detected */
            if (reason.Equals("NEWCONFIGURATION"))
            {
                if (currentPanel != null)
                {
                    currentPanel.ConfigurationChanged(MyDk.MyConfiguration);
                }
            }

            /* Aborted the Searchform */
            if (reason.Equals("SEARCHABORTED"))
            {
                // The auto search thread reference is cleared so startToolStripMenuItem_Click can
                // start a new search. If Form1_FormClosing postponed closing for the search, the
                // form now closes.
                MyDk.ThreadAutoSearch = null;
                
                if (MyDk.FormClosing)
                {
                    this.Close();
                }
                else if (MyDk.Workingdevice != null)
                {
                    SetConnectToolStripItems();
                    return;
                }
                else
                {
                    SetConnectToolStripItems();
                }
            }

            /* Starts a connection */
            if (reason.Equals("STARTCONNECT"))
            {
                SetConnectToolStripItems();
            }



            // Without a device, the status is skipped during an auto search unless
            // MyDk.workingDeviceSetToNull marks a deliberate reset; that flag is consumed here.
            // Then the icon, tooltip and MyDk.CurrentStatus follow the status. CONNECTED and
            // UPDATED enable the panel and the top menus. RECONNECT disables them and shows the
            // disturbed dialog, unless a flash update runs. Anything else shows not connected.
            if (reason.Equals("CONNECTIONSTATUS"))
            {
                //if working device is null because a new search is launched, then show status and dont disable toolstript items
                if (MyDk.Workingdevice != null || MyDk.workingDeviceSetToNull)
                {
                    MyDk.workingDeviceSetToNull = false;
                }
                else if(MyDk.AutoSearching)
                {
                   return; //not update any connection status during autosearch or new connection search
                }

                if (MyDk.Workingdevice == null)
                {
                    // CurrentStatus receives a $$key$$ marker; lookupStatus, called at the end of
                    // this branch, produces the StatusInfo text.
                    MyDk.CurrentStatus = "$$StatusNotConnected$$";
                    ConnectionStatus.ImageKey = "ImageNotConnected";
                    ConnectionStatus.ToolTipText = m_ResourceManager.GetString("StatusNotConnected");

                    // During a manual search the menu states are not recomputed here; the timer
                    // still refreshes them every 500 ms.
                    if (!MyDk.IsSearching)
                    {
                        SetConnectToolStripItems();
                    }
                }
                else if (MyDk.Workingdevice.ConnectionStatus.Status == ConnectionStatusFlag.CONNECTED || MyDk.Workingdevice.ConnectionStatus.Status == ConnectionStatusFlag.UPDATED)
                {
                    if (currentPanel != null)
                    {
                        currentPanel.Enabled = true;
                    }

                    MyDk.CurrentStatus = "$$StatusConnected$$";
                    deviceToolStripMenuItem.Enabled = optionsToolStripMenuItem.Enabled = programToolStripMenuItem.Enabled = true;
                    ConnectionStatus.ImageKey = "ImageConnected";
                    ConnectionStatus.ToolTipText = m_ResourceManager.GetString("StatusConnected");
                }
                else if (MyDk.Workingdevice.ConnectionStatus.Status == ConnectionStatusFlag.RECONNECT)
                {
                    ConnectionStatus.ImageKey = "ImageDisturbed";
                    ConnectionStatus.ToolTipText = this.m_ResourceManager.GetString("StatusDisturbed");
                    // During a flash update a RECONNECT status changes only the icon and tooltip;
                    // the panel, the menus and the dialog are left as they are.
                    if (!MyDk.UpdatingFlash)
                    {
                        
                        if (currentPanel != null)
                        {
                            currentPanel.Enabled = false;
                        }
                        MyDk.CurrentStatus = "$$StatusDisturbed$$";
                        this.deviceToolStripMenuItem.Enabled = this.optionsToolStripMenuItem.Enabled = this.programToolStripMenuItem.Enabled = false;

                        // An existing dialog is reused, so repeated RECONNECT notifications show
                        // the same window.
                        if (MyConnectionDisturbedDialog == null)
                        {
                            MyConnectionDisturbedDialog = new GuiElements.ConnectionDisturbed();
                            MyConnectionDisturbedDialog.AddObserver(this);
                        }

                        MyConnectionDisturbedDialog.Show();
                        MyConnectionDisturbedDialog.BringToFront();
                        oldconnection = MyDk.MyConnection.Clone();
                    }
                }
                else
                {
                    MyDk.CurrentStatus = "$$StatusNotConnected$$";
                    ConnectionStatus.ImageKey = "ImageNotConnected";
                    ConnectionStatus.ToolTipText = m_ResourceManager.GetString("StatusNotConnected");
                    if (!MyDk.IsSearching)
                    {
                        SetConnectToolStripItems();
                    }
                }

                // Once the device is neither in RECONNECT nor in TRY_RECONNECT while a disturbed
                // dialog still exists, recovery runs on a worker thread through
                // ReInitPanelAfterReconnect.
                if(MyDk.Workingdevice != null && MyDk.Workingdevice.ConnectionStatus.Status != ConnectionStatusFlag.RECONNECT && MyDk.Workingdevice.ConnectionStatus.Status != ConnectionStatusFlag.TRY_RECONNECT)
                {
                    if (MyConnectionDisturbedDialog != null)
                    {
                        Thread TmpThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.ReInitPanelAfterReconnect));
                        TmpThread.Start();
                    }
                }


                ConnectionStatus.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                ConnectionStatus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;

                StatusInfo.Text = MyDk.lookupStatus();
            }

            /* Show the current recieve states on bottom line */
            if (reason.Equals("NEWSTATUS"))
            {
                String text = MyDk.lookupStatus();
                // StatusInfo may already be disposed when a late notification arrives during
                // teardown.
                if (!StatusInfo.IsDisposed)
                {
                    StatusInfo.Text = text;
                }
            }

            /* Show the current Panel for receiving Panel */
            if (reason.Equals("DeviceFound"))
            {
                // A DeviceFound notification without a device while a panel exists always goes on
                // to remove the panel; otherwise it is ignored during an auto search. The old
                // panel is disposed and a new one is chosen by device type. The MCU4 simulation,
                // IDMCU4Treadmill, IDMCU5Ladder and IDMCU5Treadmill get PanelMCU4 plus
                // ThreadMethodNewDevice. The MCU3 simulation gets PanelMCU2 with a window width of
                // 500. Any other device leaves no panel.
                if (MyDk.Workingdevice == null && currentPanel != null)
                {
                    //reinit connection
                }
                else
                {                    
                    if (MyDk.AutoSearching)
                    {
                        return;
                    }                    
                    
                }
                
                if (currentPanel != null)
                {
                    currentPanel.Dispose();
                }
                currentPanel = null;

                if (MyDk.Workingdevice == null)
                {
                    deviceInformationToolStripMenuItem.Enabled = false;
                    // Without a device, open forms whose type is listed in MyDk.FormsTypesToClose
                    // are closed, copying the list first as Form1_FormClosing does.
                    if (Application.OpenForms.Count > 1)
                    {
                        List<Form> ListToClose = new List<Form>();
                        foreach (Form o in Application.OpenForms)
                        {
                            ListToClose.Add(o);
                        }


                        for (int i = 0, cnt = ListToClose.Count; i < cnt; i++)
                        {
                            try
                            {
                                Type type1 = ListToClose[i].GetType();
                                if (MyDk.FormsTypesToClose.Contains(type1))
                                {
                                    if (!ListToClose[i].IsDisposed)
                                    {
                                        ListToClose[i].Invoke(new voidDelegate(ListToClose[i].Close));
                                    }
                                }

                            }
                            catch (System.Exception)
                            {
                                //inner exception idontcare
                            }
                        }
                    }                    
                }
                else if ((MyDk.Workingdevice is RalmeTro.Treadmill_MCU4__Device_Simulation_V2) || (MyDk.Workingdevice is IDMCU4Treadmill) || (MyDk.Workingdevice is IDMCU5Ladder))
                {
                    new Thread(new ThreadStart(this.ThreadMethodNewDevice)) { CurrentUICulture = Thread.CurrentThread.CurrentUICulture }.Start();
                    currentPanel = new PanelMCU4(MyDk.MyConfiguration);
                }
                else if (MyDk.Workingdevice is IDMCU5Treadmill)
                {
                    new Thread(new ThreadStart(this.ThreadMethodNewDevice)) { CurrentUICulture = Thread.CurrentThread.CurrentUICulture }.Start();
                    currentPanel = new PanelMCU4(MyDk.MyConfiguration);
                }
                else if (MyDk.Workingdevice is RalmeTro.Treadmill_MCU3_DeviceSimulation_V1)
                {                    
                    this.Width = 500;
                    currentPanel = new PanelMCU2();
                }

                if (currentPanel != null)
                {
                    deviceInformationToolStripMenuItem.Enabled = true;
                    RECT rc = new RECT(0, 0, Width, Height);
                    if (currentPanel is PanelMCU2)
                    {
                        if (this.Width > 340)
                        {
                            rc.right = 340;
                        }
                    }
                    // The window is fitted to the panel's aspect ratio; wparam 0 is not
                    // WMSZ_BOTTOM, so the height follows the width. For PanelMCU2 the width is
                    // first capped at 340. With a border width of 16, the client width is 324 and
                    // its height is 324 / (779 / 1350) = 561.4, truncated to 561, plus 1 and the
                    // border height.
                    ScaleMyWindow(ref rc, 0);

                    this.Size = new System.Drawing.Size(rc.right, rc.bottom);
                }

                // Bevor es eingefügt wird alle Elemente löschen
                Array Arr = Array.CreateInstance(typeof(Control), panel1.Controls.Count); // static
                // The controls are copied to an array before Clear, because Clear only removes
                // them from panel1; each removed control is then disposed explicitly.
                panel1.Controls.CopyTo(Arr, 0);
                panel1.Controls.Clear();
                foreach (Control ctrl in Arr)
                    ctrl.Dispose(); // volle Entsorgung

                
                if (currentPanel != null)
                {
                    // The new panel is set up in this order: AfterDesignerInit,
                    // ConfigurationChanged, SetDevice, then sizing and adding it to panel1, and
                    // finally MyDk receives the failsafe component found inside the new panel. If
                    // any step throws, the panel's child controls are disposed one by one and
                    // currentPanel becomes null, leaving the window without a panel.
                    try
                    {
                        ((ICoscomPanel)currentPanel).AfterDesignerInit();
                        ((ICoscomPanel)currentPanel).ConfigurationChanged(MyDk.MyConfiguration); //just to make sure
                        ((ICoscomPanel)currentPanel).SetDevice(MyDk.Workingdevice, false);
                        // The panel is sized to panel1 before it is added, and the four anchors
                        // make it follow later window resizes.
                        currentPanel.Size = panel1.Size;
                        currentPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                        panel1.Controls.Add(currentPanel);
                        MyDk.SetFailSafeComponent(FindFailsafeComponent());
                    }
                    catch (Exception)
                    {
                        //rollbakc creating panel
                        Array Arr1 = Array.CreateInstance(typeof(Control), currentPanel.Controls.Count); // static
                        currentPanel.Controls.CopyTo(Arr1, 0);
                        currentPanel.Controls.Clear();
                        foreach (Object ctrl in Arr1)
                            try
                            {
                                ((Control)ctrl).Dispose(); // volle Entsorgung
                            }
                            catch (Exception)
                            {
                                //do nothing anymore
                            }
                        currentPanel = null;
                        
                    }

                }
            }

            /* refresh Titelzeile neu */
            if (reason.Equals("NewApplicationTitel"))
            {
                // The title thread carries the UI culture, so the resource lookups in
                // NewAppTitelThread use the current language.
                new Thread(new ThreadStart(this.NewAppTitelThread)) { CurrentUICulture = Thread.CurrentThread.CurrentUICulture, Name = "New AppTitel" }.Start();
            }

        }

        #endregion

        #region Loading Service Handling

        /// <summary>
        /// Creates the loading dialog only if none exists, under LockLoad, and shows it modally on
        /// its own thread through MethodShowServiceLoading; a second request while a dialog exists
        /// does nothing.
        /// </summary>
        internal void ShowLoadingServices()
        {
            Thread tmp;
            lock (LockLoad)
            {
                if (MyLoadingService == null)
                {
                    MyLoadingService = new GuiElements.LoadingService();
                    tmp = new Thread(new ThreadStart(this.MethodShowServiceLoading));
                    tmp.Start();
                }
            }
        }

        /// <summary>
        /// If the dialog's handle does not exist yet, closing is postponed: a HandleCreated handler
        /// starts a thread that closes the dialog as soon as it appears, and the reference stays
        /// set until then. Otherwise Close is invoked on the dialog's thread and the reference is
        /// cleared, all under LockLoad.
        /// </summary>
        internal void CloseServiceToLoad()
        {
            lock (LockLoad)
            {
                if (MyLoadingService != null)
                {
                    if (!MyLoadingService.IsHandleCreated)
                    {
                        MyLoadingService.HandleCreated += new EventHandler(this.MyLoadingService_HandleCreated1);
                    }
                    else
                    {
                        MyLoadingService.Invoke(new Form1.voidDelegate(MyLoadingService.Close));
                        MyLoadingService = null;
                    }
                }
            }
        }

        /// <summary>
        /// Brings the dialog's labels in line with MyDk.ServicesToLoad. When no service remains,
        /// the dialog is closed; otherwise labels for finished services are removed and labels for
        /// new ones are added. For example, a dialog showing A and B with a remaining list of B and
        /// C removes A and adds C. CloseServiceToLoad takes LockLoad again, which Monitor allows on
        /// the same thread.
        /// </summary>
        internal void UpdateServiceToLoad()
        {
            lock (LockLoad)
            {
                if (MyLoadingService != null)
                {
                    if (MyDk.ServicesToLoad.Count == 0)
                    {
                        CloseServiceToLoad();
                    }
                    else
                    {
                        List<string> services;
                        if (MyLoadingService.InvokeRequired)
                        {
                            services = (List<string>)MyLoadingService.Invoke(new Form1.stringlistdelegate(MyLoadingService.GetCurrentServices));
                        }
                        else
                        {
                            services = MyLoadingService.GetCurrentServices();
                        }                     
                        
                        
                        foreach (string s in services)
                        {
                            if (!MyDk.ServicesToLoad.Contains(s))
                            {
                                if (MyLoadingService.InvokeRequired)
                                {
                                    MyLoadingService.Invoke(new Form1.textDelegate(MyLoadingService.RemoveServiceFromLabel), new object[] { s });
                                }
                                else
                                {
                                    MyLoadingService.RemoveServiceFromLabel(s);
                                }
                            }
                        }
                        foreach (string s in MyDk.ServicesToLoad)
                        {
                            if (!services.Contains(s))
                            {
                                if (MyLoadingService.InvokeRequired)
                                {
                                    MyLoadingService.Invoke(new Form1.textDelegate(MyLoadingService.AddServiceToLabel), new object[] { s });
                                }
                                else
                                {
                                    MyLoadingService.AddServiceToLabel(s);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs on the dialog's thread when its handle is created. It sets the total captured in
        /// MyUpdate, clears the labels and adds one label per service still to load. Exceptions are
        /// ignored because the dialog may be closing at the same time.
        /// </summary>
        private void MyLoadingService_HandleCreated(object sender, EventArgs e)
        {
            try
            {
                if (MyLoadingService.InvokeRequired)
                {
                    MyLoadingService.Invoke(new Form1.intdelegate(MyLoadingService.setCountServices), new object[] { this.MyCountServicesToLoad });
                }
                else
                {
                    MyLoadingService.setCountServices(this.MyCountServicesToLoad);
                }
                if (MyLoadingService.InvokeRequired)
                {
                    MyLoadingService.Invoke(new Form1.voidDelegate(MyLoadingService.ClearServices));
                }
                else
                {
                    MyLoadingService.ClearServices();
                }
                foreach (String s in MyDk.ServicesToLoad)
                {
                    if (MyLoadingService.InvokeRequired)
                    {
                        MyLoadingService.Invoke(new Form1.textDelegate(MyLoadingService.AddServiceToLabel), new object[] { s });
                    }
                    else
                    {
                        MyLoadingService.AddServiceToLabel(s);
                    }
                }
            }
            catch (Exception)
            {//do nothing, aborted show this part...
            }
        }

        /// <summary>
        /// Postponed close requested by CloseServiceToLoad; it starts CloseShowServiceLoading on a
        /// new thread, which invokes Close onto the dialog's thread.
        /// </summary>
        private void MyLoadingService_HandleCreated1(object sender, EventArgs e)
        {
            Thread tmp = new Thread(new ThreadStart(this.CloseShowServiceLoading));
            tmp.Start();
        }
        private void CloseShowServiceLoading()
        {
            if (MyLoadingService != null)
            {
                MyLoadingService.Invoke(new Form1.voidDelegate(MyLoadingService.Close));
                MyLoadingService = null;
            }
        }


        /// <summary>
        /// The handler is attached before ShowDialog creates the handle, so it fires for this
        /// dialog; ShowDialog then runs a message loop on this thread until the dialog closes.
        /// </summary>
        private void MethodShowServiceLoading()
        {
            MyLoadingService.HandleCreated += new EventHandler(MyLoadingService_HandleCreated);
            MyLoadingService.ShowDialog();
        }


        private void MyLoadingService_FormClosing(object sender, FormClosingEventArgs e)
        {
            MyLoadingService = null;
        }
        #endregion
       
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MyDk.SaveConnection(false);
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MyDk.SaveConnection(true);
        }

        private void loadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MyDk.OpenConnection();
        }

        /// <summary>
        /// Creates new Connection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewConnectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A true result from CreateNewConnection starts a manual connect; a true out flag
            // starts the auto search handler. The two are independent, so both can run.
            bool flag = false;
            if (MyDk.CreateNewConnection(out flag))
            {
                manualToolStripMenuItem_Click(sender, e);
            }
            if (flag){
                startToolStripMenuItem_Click(sender, e);
            }

        }

        /// <summary>
        /// reconnects
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void manualToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Refreshes the menu states, shows the StartingSearch text, then runs
            // MyDk.ConnectWrapper on a thread with the current UI culture, passing the window
            // rectangle. Also reached from NEWCONNECTION, RecentFilesClick and the New item.
            SetConnectToolStripItems();
            StatusInfo.Text = m_ResourceManager.GetString("StartingSearch");
            System.Threading.Thread TmpThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart( MyDk.ConnectWrapper ));
            TmpThread.Name = "Manual";
            TmpThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            TmpThread.Start(new Rectangle(this.Location, this.Size));

        }

        private void generalSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MyDk.ShowGeneralSettings();
        }


        /// <summary>
        /// Wired to the Quit item. With the search form open or a flash update running it only
        /// shows a message. Otherwise it closes the connection with (true, true) and then the form,
        /// which still goes through the checks in Form1_FormClosing.
        /// </summary>
        private void closeToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (MyDk.searchform != null || MyDk.UpdatingFlash)
            {
                MyMessageBox.Show(this.m_ResourceManager.GetString("CloseWindows"), this.m_ResourceManager.GetString("CloseWindowsCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            MyDk.CloseConnection(true, true);

            this.Close();
        }
        /// <summary>
        /// Start function of wizard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void startToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // An open search form is only brought to the front, through Invoke on its thread; if
            // that throws, the stale reference is cleared and a new search may start.
            if (MyDk.searchform != null)
            {
                try
                {
                    MyDk.searchform.Invoke(new voidDelegate(MyDk.searchform.Activate));
                    return;
                }

                catch (Exception)
                {
                    MyDk.searchform = null;
                }
            }

            SetConnectToolStripItems();

            // Acts as a toggle. With no auto search thread it starts MyDk.AutoSearch with this
            // form and true; with one it requests cancellation and drops the thread reference.
            if (MyDk.ThreadAutoSearch == null)
            {
                MyDk.ThreadAutoSearch = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(MyDk.AutoSearch));
                MyDk.ThreadAutoSearch.Name = "autoconnect";
                MyDk.ThreadAutoSearch.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                MyDk.ThreadAutoSearch.Start(new object[] { this, true });
            }
            else
            {
                MyDk.CancelSearch = true;
                MyDk.ThreadAutoSearch = null;
            }
        }

        private void editSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MyDk.showOptionsMethod(null,FindFailsafeComponent());
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InfoDlg frm = new InfoDlg();
            frm.StartPosition = FormStartPosition.CenterParent;
            frm.ShowDialog();            
        }

        /// <summary>
        /// Ticks the language item that matches the two-letter UI language; for example de-DE gives
        /// "de" and ticks deutschToolStripMenuItem. A UI language not listed here leaves
        /// activelanguagecheck null, so every item is unticked.
        /// </summary>
        private void optionsToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {

            ToolStripMenuItem activelanguagecheck = null;

            if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("de"))
            {
                activelanguagecheck = deutschToolStripMenuItem;
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("en"))
            {
                activelanguagecheck = englishToolStripMenuItem;
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("fr"))
            {
                activelanguagecheck = frenchToolStripMenuItem;
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("zh"))
            {
                activelanguagecheck = chineseToolStripMenuItem;
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("es"))
            {
                activelanguagecheck = espanolToolStripMenuItem;
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("ja"))
            {
                activelanguagecheck = japaneseToolStripMenuItem;
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("ar"))
            {
                activelanguagecheck = arabicToolStripMenuItem;
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("nl"))
            {
                activelanguagecheck = dutchToolStripMenuItem;
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("el"))
            {
                activelanguagecheck = greekToolStripMenuItem;
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("it"))
            {
                activelanguagecheck = italianToolStripMenuItem;
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("lv"))
            {
                activelanguagecheck = latvianToolStripMenuItem;
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("lt"))
            {
                activelanguagecheck = lithuanianToolStripMenuItem;
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("pt"))
            {
                activelanguagecheck = portugueseToolStripMenuItem;
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("ru"))
            {
                activelanguagecheck = russianToolStripMenuItem;
            }
            //Empty All languages marks

            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(activelanguagecheck))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }
        }

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ConnectionProperties props = new ConnectionProperties();
            props.setConnectionToDisplay(MyDk.MyConnection);
            props.ShowDialog();

        }

        /// <summary>
        /// During a resize, Windows sends WM_SIZING with LParam pointing to the proposed window
        /// rectangle and WParam naming the edge being dragged. The rectangle is copied out,
        /// adjusted by ScaleMyWindow and written back, and the result is set to 1 to report the
        /// change; the base handler still runs afterwards.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // The sizing message has enough info to enforce an aspect ratio
            const int WM_SIZING = 0x214;

            if (m.Msg == WM_SIZING)
            {
                RECT rc = new RECT();
                rc = (RECT)Marshal.PtrToStructure(m.LParam, typeof(RECT));
                ScaleMyWindow(ref rc, (int)m.WParam);
                Marshal.StructureToPtr(rc, m.LParam, true);
                m.Result = (IntPtr)1;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// This adjusts the rectangle to scale the window to the
        /// aspect ratio of the current panel. The values are in screen units.
        /// </summary>
        /// <param name="rc">The adjusted rectangle</param>
        /// <param name="wparam">Direction parameter</param>
        private void ScaleMyWindow(ref RECT rc, int wparam)
        {
            if (this.WindowState == FormWindowState.Minimized)
            {
                return; // Don't resize minimized windows!
            }


            // Holding Shift resizes freely, without the aspect ratio.
            if (pressedKeys.Contains(Keys.ShiftKey))
            {
                return; // Don't resize while shift pressed 
            }

            if (currentPanel == null)
            {
                return;
            }

            // diffSize is the window size for an empty client area, that is the border and
            // caption, so the ratio applies to the client area only. Example for PanelMCU4 with a
            // border of 16 by 39 and a width of 416: the client width is 400, and 400 / (716 /
            // 538) = 300.6 is truncated to 300, so bottom = top + 300 + 1 + 39.
            Size diffSize = base.SizeFromClientSize(new System.Drawing.Size(0, 0));
            Double aspectRatio = -1;

            if (currentPanel is PanelMCU4)
            {
                aspectRatio = 716.0 / 538.0;
            }
            else if (currentPanel is PanelMCU2)
            {
                aspectRatio = 779.0 / 1350.0;
            }

            if (aspectRatio != -1)
            {
                if (wparam == WMSZ_BOTTOM)
                {
                    rc.right = rc.left + (int)((rc.bottom - rc.top - diffSize.Height) * aspectRatio) + 1 + diffSize.Width;
                }
                else
                {
                    rc.bottom = rc.top + (int)((rc.right - rc.left - diffSize.Width) / aspectRatio) + 1 + diffSize.Height;
                }
            }

        }
       
        /// <summary>
        /// Rebuilds the recent-files submenu each time the Program menu opens, from
        /// LastUsedConnectionFiles. Each file is parsed into a ConnectionClass. The entry text is
        /// the port, the protocol name with spaces, the OEM code and the serial number, and the
        /// full path is kept in the tooltip for RecentFilesClick. A file that fails to parse is
        /// logged and skipped.
        /// </summary>
        private void programToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            if (recentFilesToolStripMenuItem == null || MyDk == null || MyDk.MyConfiguration == null || MyDk.MyConfiguration.LastUsedConnectionFiles == null)
            {
                return;
            }
            try
            {
                recentFilesToolStripMenuItem.DropDownItems.Clear();

                foreach (String s in MyDk.MyConfiguration.LastUsedConnectionFiles)
                {

                    try
                    {
                        ConnectionClass fileConnection = ConnectionClass.CreateConnectionFromFile(s);
                        if (fileConnection != null)
                        {
                            string oem = fileConnection.oemcode;
                            // Without an OEM code, the model name is looked up from the first
                            // three serial characters with the same language fallback as the
                            // title; a serial number shorter than three characters keeps the empty
                            // OEM code.
                            if (oem == "" && fileConnection.serialnumber != null && fileConnection.serialnumber.Length > 2)
                            {
                                Treadmillmapping.Mapping mapp = MyDk.getTreadmillMapping(fileConnection.serialnumber.Substring(0, 3));
                                String modelName = "";
                                if (mapp.dModelname.ContainsKey(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName))
                                {
                                    modelName = mapp.dModelname[Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName];
                                }
                                else if (mapp.dModelname.ContainsKey(""))
                                {
                                    modelName = mapp.dModelname[""];
                                }
                                else if (mapp.dModelname.ContainsKey("en"))
                                {
                                    modelName = mapp.dModelname["en"];
                                }
                                else if (mapp.dModelname.Count > 0)
                                {
                                    Dictionary<string, string>.ValueCollection vals1 = mapp.dModelname.Values;
                                    IEnumerator enu1 = (IEnumerator)vals1.GetEnumerator();
                                    enu1.MoveNext();
                                    modelName = (string)enu1.Current;
                                }
                                oem = modelName;
                            }
                            String headerentry = fileConnection.Port + " " + Enum.GetName(typeof(ConnectionClass.ProtocolVersion), fileConnection.MyProtocolVersion).Replace('_', ' ') + " " + oem + " SN: " + fileConnection.serialnumber;
                            ToolStripMenuItem tmp = new ToolStripMenuItem(headerentry, WelreDor.Properties.Resources.DocumentHS, new EventHandler(this.RecentFilesClick));
                            tmp.ToolTipText = s;
                            recentFilesToolStripMenuItem.DropDownItems.Add(tmp);
                        }
                    }
                    catch (Exception ex)
                    {
                        MyLogger.Error("Adding last connection file to Dropdownlist failed.", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                MyLogger.Error("Adding last connection file to Dropdownlist failed.", ex);
            }
        }

        /// <summary>
        /// The file path comes back from the tooltip set when the menu was built; the file is
        /// opened and a manual connect is started with it.
        /// </summary>
        private void RecentFilesClick(object sender, EventArgs e)
        {

            String tmp = ((ToolStripMenuItem)sender).ToolTipText;

            MyDk.OpenConnectionFromFile(tmp);
            manualToolStripMenuItem_Click(sender, e);
        }


        /// <summary>
        /// Toggles the visibility of the panel's cool down button;
        /// viewToolStripMenuItem_DropDownOpening reads the same property for the item's tick.
        /// </summary>
        private void coolDownToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentPanel is PanelMCU4)
            {
                ((PanelMCU4)currentPanel).CoolDownVisible = !((PanelMCU4)currentPanel).CoolDownVisible;
            }
            if (currentPanel is PanelMCU2)
            {
                ((PanelMCU2)currentPanel).CoolDownVisible = !((PanelMCU2)currentPanel).CoolDownVisible;
            }
        }

        /// <summary>
        /// Wired to the pause item: toggles the visibility of the panel's pause button on either
        /// panel type.
        /// </summary>
        private void resetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentPanel is PanelMCU4)
            {
                ((PanelMCU4)currentPanel).PauseVisible = !((PanelMCU4)currentPanel).PauseVisible;
            }
            if (currentPanel is PanelMCU2)
            {
                ((PanelMCU2)currentPanel).PauseVisible = !((PanelMCU2)currentPanel).PauseVisible;
            }
        }

        private void quickStopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentPanel is PanelMCU4)
            {
                ((PanelMCU4)currentPanel).QuickStopVisible = !((PanelMCU4)currentPanel).QuickStopVisible;
            }
            if (currentPanel is PanelMCU2)
            {
                ((PanelMCU2)currentPanel).QuickStopVisible = !((PanelMCU2)currentPanel).QuickStopVisible;
            }
        }

        /// <summary>
        /// Wired to the Close item. During a search it brings the open search form to the front.
        /// Otherwise it closes an existing connection with (false, true), the same call the
        /// ABORTINGCONNECTION thread makes.
        /// </summary>
        private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MyDk.IsSearching)
            {
                if (MyDk.searchform != null)
                {
                    MyDk.searchform.Invoke(new voidDelegate(MyDk.searchform.Activate));
                    return;
                }
            }
            else if (MyDk.MyConnection != null)
            {
                MyDk.CloseConnection(false, true);
            }
        }

        /// <summary>
        /// The target parameter items open the matching digit display's dialog by simulating a left
        /// click on the panel; with no panel, the user is asked to connect first.
        /// </summary>
        private void speedAndAccelerationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentPanel == null)
            {
                MyMessageBox.Show(m_ResourceManager.GetString("ConnectFirst"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            if (currentPanel is PanelMCU4)
            {
                ((PanelMCU4)currentPanel)._DigitDisplaySpeed_MouseClick(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
            
            if (currentPanel is PanelMCU2)
            {
                ((PanelMCU2)currentPanel)._DigitDisplay1_Click(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
            
        }

        private void elevationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentPanel == null)
            {
                MyMessageBox.Show(m_ResourceManager.GetString("ConnectFirst"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            if (currentPanel is PanelMCU4)
            {
                ((PanelMCU4)currentPanel)._DigitDisplayElevation_MouseClick(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }

            if (currentPanel is PanelMCU2)
            {
                ((PanelMCU2)currentPanel)._DigitDisplay4_Click(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
        }

        private void quasanoImWebToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Process ie = new Process();

                ie.StartInfo.FileName = "http://www.vendor.example/";
                ie.StartInfo.CreateNoWindow = false;
                // UseShellExecute hands the address to the shell, which opens it with the default
                // handler.
                ie.StartInfo.UseShellExecute = true;

                ie.Start();
            }
            catch (Exception ex)
            {
                MyLogger.Error("error show vendor website: ", ex);
                MyMessageBox.Show( m_ResourceManager.GetString("ErrorOccured"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Only PanelMCU4 has a program button; for PanelMCU2 the View menu disables this item.
        /// </summary>
        private void programToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (currentPanel is PanelMCU4)
            {
                ((PanelMCU4)currentPanel).PrgButtonVisible = !((PanelMCU4)currentPanel).PrgButtonVisible;
            }
        }

        /// <summary>
        /// The MCU4 panel's failsafe component is passed to the flash update; with any other panel,
        /// or none, null is passed.
        /// </summary>
        private void firmwareUpdateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentPanel is PanelMCU4)
            {
                MyDk.DoFlashUpdate(((PanelMCU4)currentPanel).failSafeComponent1);
            }
            else
            {
                MyDk.DoFlashUpdate(null);
            }
        }

        private void personendatenToolStripMenuItem_Click(object sender, EventArgs e)
        {            
            MyDk.showPersonDataDialog();
        }

        private void programToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        #region View Menu

        /// <summary>
        /// Matches the View menu's ticks and enabled states to the current panel each time the menu
        /// opens. With no panel, everything is unticked and the pace window and keyboard items are
        /// disabled. PanelMCU4 enables the pace window except for the two simulation devices.
        /// PanelMCU2 disables the pace window and the program item and explains why in the item's
        /// tooltip.
        /// </summary>
        private void viewToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            if (currentPanel == null)
            {                    
                paceWindowToolStripMenuItem.Checked = false;  
                paceWindowToolStripMenuItem.Enabled = false;                   
                additonalKeyborToolStripMenuItem.Enabled = false;
                coolDownToolStripMenuItem.Checked = false;
                pauseToolStripMenuItem.Checked = false; 
                quickStopToolStripMenuItem.Checked = false;
                programToolStripMenuItem1.Checked = false;
            }

            if (currentPanel is PanelMCU4)
            {
                if (MyDk.Workingdevice != null)
                {
                    if ((MyDk.Workingdevice is RalmeTro.Treadmill_MCU4__Device_Simulation_V2) || (MyDk.Workingdevice is RalmeTro.Treadmill_MCU3_DeviceSimulation_V1))
                    {
                        paceWindowToolStripMenuItem.Enabled = false;
                    }
                    else
                    {
                        paceWindowToolStripMenuItem.Enabled = true;
                    }
                }
                else
                {
                    paceWindowToolStripMenuItem.Enabled = true;
                }
                additonalKeyborToolStripMenuItem.Enabled = true;
                paceWindowToolStripMenuItem.Checked = ((PanelMCU4)currentPanel).IsPaceWindowShown();
                coolDownToolStripMenuItem.Checked = ((PanelMCU4)currentPanel).CoolDownVisible;
                pauseToolStripMenuItem.Checked = ((PanelMCU4)currentPanel).PauseVisible;
                quickStopToolStripMenuItem.Checked = ((PanelMCU4)currentPanel).QuickStopVisible;
                programToolStripMenuItem1.Checked = ((PanelMCU4)currentPanel).PrgButtonVisible;
                // Clears the tooltip that the PanelMCU2 branch sets.
                programToolStripMenuItem1.ToolTipText = "";
                
            }

            if (currentPanel is PanelMCU2)
            {
                paceWindowToolStripMenuItem.Checked = false;
                paceWindowToolStripMenuItem.Enabled = false;
                additonalKeyborToolStripMenuItem.Enabled = false;
                additonalKeyborToolStripMenuItem.Checked = false;
                coolDownToolStripMenuItem.Checked = ((PanelMCU2)currentPanel).CoolDownVisible;
                pauseToolStripMenuItem.Checked = ((PanelMCU2)currentPanel).PauseVisible;
                quickStopToolStripMenuItem.Checked = ((PanelMCU2)currentPanel).QuickStopVisible;
                programToolStripMenuItem1.Checked = false;
                programToolStripMenuItem1.Enabled = false;
                programToolStripMenuItem1.ToolTipText = this.m_ResourceManager.GetString("coscomV3needed");
            }
        }
        #endregion 
        /// <summary>
        /// Matches the ShowDialogInFrontOfMe delegate; it shows the form modally with this window
        /// as owner and must run on this form's thread.
        /// </summary>
        public void ShowMyModalDialog(Form f)
        {
            f.ShowDialog(this);
        }

        public void ShowMyWindowInFrontOfMe(Form f)
        {
            f.Show(this);
        }
        /// <summary>
        /// Only a PanelMCU4 with a non-simulated device opens the countdown stop; simulation
        /// devices and PanelMCU2 get the coscomV3needed message.
        /// </summary>
        private void timeDurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentPanel == null)
            {
                MyMessageBox.Show(m_ResourceManager.GetString("ConnectFirst"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            if ((currentPanel != null) && (currentPanel is PanelMCU4) && (!(MyDk.Workingdevice is RalmeTro.Treadmill_MCU4__Device_Simulation_V2)) && (!(MyDk.Workingdevice is RalmeTro.Treadmill_MCU3_DeviceSimulation_V1)))
            {
                ((PanelMCU4)currentPanel).tsmenuItemStopCountDown_Click(this, e);
            }
            else
            {
                MyMessageBox.Show(m_ResourceManager.GetString("coscomV3needed"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            
        }

        /// <summary>
        /// Looks for html\Manual_ plus the two-letter UI language plus .pdf under the start-up
        /// folder, for example Manual_de.pdf, and falls back to Manual_EN.pdf. If no .pdf file
        /// association exists under HKEY_CLASSES_ROOT, a message is shown instead of starting the
        /// file through the shell.
        /// </summary>
        private void manualToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            String file = "html\\Manual_" + Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName + ".pdf";
            if (!System.IO.File.Exists(Path.Combine(Application.StartupPath, file)))
            {
                file = "html\\Manual_EN.pdf";
                if (!System.IO.File.Exists(Path.Combine(Application.StartupPath, file)))
                {
                    MyMessageBox.Show(m_ResourceManager.GetString("DescriptionFileNotFound"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
            }
            try
            {
                Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.ClassesRoot;
                Microsoft.Win32.RegistryKey key = root.OpenSubKey(".pdf");
                if (key == null)
                {
                    MyMessageBox.Show(m_ResourceManager.GetString("AcrobatMissing"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
                ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(Application.StartupPath, file));
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                MyMessageBox.Show(m_ResourceManager.GetString("Error") + ":" + ex.Message, m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            } 
        }

        private void helpToolStripMenuItem1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Not available for the simulation devices. An existing window is shown again; reading
        /// Handle first forces its creation, and any failure clears the field so a new window is
        /// created. A new window is tracked until its FormClosing clears the field.
        /// </summary>
        private void deviceInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MyDk.Workingdevice != null)
            {
                if ((MyDk.Workingdevice is RalmeTro.Treadmill_MCU3_DeviceSimulation_V1) || (MyDk.Workingdevice is RalmeTro.Treadmill_MCU4__Device_Simulation_V2))
                {
                    MyMessageBox.Show(m_ResourceManager.GetString("ConnectToV3"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }

                if (MyDeviceInformationForm != null) {
                    IntPtr tmp = MyDeviceInformationForm.Handle;
                    try
                    {
                        MyDeviceInformationForm.Show();
                        MyDeviceInformationForm.BringToFront();
                    }
                    catch (Exception)
                    {
                        MyDeviceInformationForm = null;
                    }
                }
                if (MyDeviceInformationForm == null)
                {
                    try
                    {
                        MyDeviceInformationForm = new GuiElements.DeviceInformation();
                        MyDeviceInformationForm.Show();
                        MyDeviceInformationForm.BringToFront();
                        MyDeviceInformationForm.FormClosing += new FormClosingEventHandler(this.MyDeviceInformationForm_FormClosing);
                        MyDeviceInformationForm.setDevice(MyDk.Workingdevice);
                    }
                    catch (Exception ex)
                    {
                        MyLogger.Error("Error show device information", ex);
                        MyMessageBox.Show(this.m_ResourceManager.GetString("GeneralError"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }
                }
            }
        }

        private void MyDeviceInformationForm_FormClosing(Object sender, FormClosingEventArgs e) {
            MyDeviceInformationForm = null;
        }
      
        private void showDiagToolStripMenuItem_Click(object sender, EventArgs e)
        {
            XDOPCore.GetInstance().ShowDiagnoseTool();
        }

        private void diagToolToolStripMenuItem_Click(object sender, EventArgs e)
        {
            XDOPCore.GetInstance().ShowDiagnoseTool();
        }

        /// <summary>
        /// Opens DataFolder\XDOP\Log in Explorer if the folder exists; otherwise the folder's path
        /// is shown in a message.
        /// </summary>
        private void openLogFileDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!Directory.Exists(Path.Combine(MyDk.MyConfiguration.DataFolder, @"XDOP\Log")))
            {
                MyMessageBox.Show(String.Format(this.m_ResourceManager.GetString("LogFolderNotFound"), Path.Combine(MyDk.MyConfiguration.DataFolder, @"XDOP\Log")), this.m_ResourceManager.GetString("Information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            try
            {                
              
                ProcessStartInfo anotherinfo = new ProcessStartInfo("explorer", Path.Combine(MyDk.MyConfiguration.DataFolder, @"XDOP\Log"));
                Process proc = new Process();
                proc.StartInfo = anotherinfo ;
                proc.Start();
            }
            catch (Exception ex)
            {
                MyLogger.Error("Error show log directory", ex);
                MyMessageBox.Show(this.m_ResourceManager.GetString("GeneralError"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Same lookup as the manual, for html\Help_ plus the two-letter UI language plus .htm,
        /// with Help_EN.htm as the fallback, opened through the shell.
        /// </summary>
        private void helpToolStripMenuItem1_Click_1(object sender, EventArgs e)
        {
            String file = "html\\Help_" + Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName + ".htm";
            if (!System.IO.File.Exists(Path.Combine(Application.StartupPath, file)))
            {
                if (!System.IO.File.Exists(Path.Combine(Application.StartupPath, "html\\Help_EN.htm")))
                {
                    MyMessageBox.Show(m_ResourceManager.GetString("DescriptionFileNotFound"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
                file = "html\\Help_EN.htm";                
            }

            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(Application.StartupPath, file));
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                MyLogger.Error("Error show help file", ex);
                MyMessageBox.Show(m_ResourceManager.GetString("GeneralError"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        private void deleteCoscomCacheToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MyDk.deleteCoscomCache();
        }

        /// <summary>
        /// The report is built on a separate STA thread, which WinForms needs for the modal report
        /// dialog; the device queries and the dialog both run there.
        /// </summary>
        private void generateStateReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Thread tmp = new Thread(new ThreadStart(this.generateStateReport));
            tmp.SetApartmentState(ApartmentState.STA);
            tmp.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;    
            tmp.Start();          
        }

        /// <summary>
        /// Refuses when no device or a simulation device is connected. It collects the version text
        /// from InfoDlg's resources, the options map version, the device's serial number, firmware,
        /// protocol and port, and a list of all options, then shows them in a StateReport dialog.
        /// Any exception is logged and reported with a message.
        /// </summary>
        private void generateStateReport()
        {
            try
            {
                if ((this.MyDk.Workingdevice == null) || (this.MyDk.Workingdevice is RalmeTro.Treadmill_MCU4__Device_Simulation_V2) || (this.MyDk.Workingdevice is RalmeTro.Treadmill_MCU3_DeviceSimulation_V1))
                {
                    CommonClasses.MyMessageBox.Show(this.m_ResourceManager.GetString("ConnectToV3First"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }

                // Collect the paracontrol infos

                StringBuilder paraControlInfo = new StringBuilder();                
                paraControlInfo.Append("para control version: ");
                ComponentResourceManager resources = new ComponentResourceManager(typeof(GuiElements.InfoDlg));
                paraControlInfo.AppendLine(resources.GetString("label2.Text"));
                resources.ReleaseAllResources();                
                paraControlInfo.Append("XML option file version: ");
                paraControlInfo.AppendLine(GetOptionsVersion());
                

                // Collect the device infos
                StringBuilder deviceInfo = new StringBuilder();

                if (MyDk.Workingdevice != null)
                {
                    char firstChar = ' ';
                    char secondChar = ' ';
                    char thirdChar = ' ';
                    uint fullSerialNumber = 0;
                    this.MyDk.serviceGeneralConfig.GetSerialNumber(ref firstChar, ref secondChar, ref thirdChar, ref fullSerialNumber);
                    // The serial number is printed as the three characters, a space and eight
                    // digits; for example prefix ABC with serial 42 gives "Serial number: ABC
                    // 00000042".
                    deviceInfo.AppendLine("Serial number: " + firstChar + secondChar + thirdChar + " " + fullSerialNumber.ToString("00000000"));

                    string pMajorMinor = "";                    
                    this.MyDk.serviceGeneralConfig.GetFirmwareVersion(ref pMajorMinor);
                    deviceInfo.AppendLine("Firmware: " + pMajorMinor);
                    deviceInfo.AppendLine("Protocol: " + MyDk.MyConnection.MyProtocolVersion.ToString());
                    deviceInfo.AppendLine("Serial port: " + this.MyDk.MyConnection.Port);
                }
                GuiElements.StateReport sr = new GuiElements.StateReport();
                sr.setParaControlInfo(paraControlInfo.ToString());
                sr.setDeviceInfo(deviceInfo.ToString()); 
                sr.setOptionsInfo(getOptionsForReport());
                sr.ShowDialog();
            }
            catch (Exception ex)
            {
                this.MyLogger.Error("Error creating report: " + ex.Message);
                CommonClasses.MyMessageBox.Show(this.m_ResourceManager.GetString("ErrorReport"), this.m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Retries GetListSize until it succeeds and returns true, or until the user chooses to
        /// abort and it returns false. A device error with code 0x320 asks the user with the
        /// SwitchToIdle text, any other device error with ErrorRetry. Exceptions other than
        /// XDOPDeviceException propagate to the caller.
        /// </summary>
        private bool getListSize(Char level, Byte number, ref Byte size)
        {
            while (true)
            {
                try
                {
                    MyDk.serviceOptions.GetListSize(level, number, ref size);
                    return true;
                }
                catch (XDOPDeviceException te)
                {
                    if (!CommonFunctions.askUserToAbortCurrentRunning(MyDk.serviceUserInterface, te.ErrorCode != 0x320 ? this.m_ResourceManager.GetString("ErrorRetry") : this.m_ResourceManager.GetString("SwitchToIdle")))
                    {
                        return false;
                    }
                }
            }
        }
        /// <summary>
        /// Same retry loop as getListSize, for a single list entry.
        /// </summary>
        private bool getListEntry(Char level, Byte number, Byte index, ref Int32 opValue)
        {
            while (true)
            {
                try
                {
                    MyDk.serviceOptions.GetListEntry(level, number, index, ref opValue);
                    return true;
                }
                catch (XDOPDeviceException te)
                {
                    if (!CommonFunctions.askUserToAbortCurrentRunning(MyDk.serviceUserInterface, te.ErrorCode != 0x320 ? this.m_ResourceManager.GetString("ErrorRetry") : this.m_ResourceManager.GetString("SwitchToIdle")))
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Lists the options of levels A and U. The list size is read first, then entries from
        /// index 1 to size - 1 give option numbers, and each option's value, min and max are read.
        /// Index 0 is skipped, so a size of 0 or 1 lists nothing for that level. Example line:
        /// "Option A07 value: 0123" followed by a tab and "(min: 0 max: 500)".
        /// </summary>
        private String getOptionsForReport()
        {
            StringBuilder optionsInfo = new StringBuilder();
            byte size = 0;
           
            // Level A
            getListSize('A', 0, ref size);

            for (int i = 1; i < (size); ++i)
            {
                int tmpindex = 0;
                getListEntry('A', 0, (byte)i, ref tmpindex);
                int value = 0;
                int min = 0; int max = 0; 
                CommonClasses.CommonFunctions.getOption(MyDk.serviceOptions, MyDk.serviceUserInterface, 'A', (byte)tmpindex, ref value, ref min, ref max);
                optionsInfo.AppendLine((String)("Option A" + tmpindex.ToString("00") + " value: " + value.ToString("0000") + "\t(min: " + min + " max: "+ max + ")")
                    );
            }

            optionsInfo.AppendLine();
            // Level U
            getListSize('U', 0, ref size);

            for (int i = 1; i < (size); ++i)
            {
                int tmpindex = 0;
                getListEntry('U', 0, (byte)i, ref tmpindex);
                int value = 0;
                int min = 0; int max = 0; 
                CommonClasses.CommonFunctions.getOption(MyDk.serviceOptions, MyDk.serviceUserInterface, 'U', (byte)tmpindex, ref value, ref min, ref max);
                optionsInfo.AppendLine((String)("Option U" + tmpindex.ToString("00") + " value: " + value.ToString("0000") + "\t (min: " + min + " max: " + max + ")")
                    );
            }

            return optionsInfo.ToString();

        }


        /// <summary>
        /// Reads the version from the options map XML in the html folder of the start-up path,
        /// together with the user dimensions file; any error is returned as text, so it appears in
        /// the report instead of aborting it.
        /// </summary>
        private String GetOptionsVersion()
        {
            try
            {
                OptionMapXml omp = new OptionMapXml();
                string pathmap = (Application.StartupPath + "\\html\\MCU4-5 Options Map.xml");
                string pathuser = System.IO.Path.Combine(MyDk.MyConfiguration.DataFolder, @"Settings\UserDimensions.xml");
                omp.ReadXMLFile(pathmap, pathuser);
                return omp.Version;
            }
            catch (Exception ex)
            {
                return "Error getting version: " + ex.Message;
            }
        }

        private void paceWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((currentPanel != null) && (currentPanel is PanelMCU4))
            {
                ((PanelMCU4) currentPanel).ShowPaceWindow();
            }
        }

        /// <summary>
        /// Starts UpdateOptionsMap.exe with the runas verb, which makes Windows ask for elevation;
        /// a refused prompt raises an exception that ends in the catch.
        /// </summary>
        private void updateOptionsFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Process p = new Process();
                p.StartInfo = new ProcessStartInfo(Path.Combine(Application.StartupPath, "UpdateOptionsMap.exe"));
                p.StartInfo.Verb = "runas";               
                p.Start();
            }
            catch (Exception)
            {
                MyMessageBox.Show(m_ResourceManager.GetString("GeneralError"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// The password form runs modally on its own thread, which is kept in ShowTouchWindowThread
        /// so Form1_FormClosing can abort it.
        /// </summary>
        private void touchModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowTouchWindowThread = new Thread(new ThreadStart(this.ShowTouchWindow));
            ShowTouchWindowThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            ShowTouchWindowThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            ShowTouchWindowThread.Start();
        }

        /// <summary>
        /// On OK, the switch is posted to the UI thread with BeginInvoke, because the border and
        /// window state must change on the form's own thread. Any exception, for example because
        /// the main form closed first, ends the thread quietly.
        /// </summary>
        private void ShowTouchWindow()
        {
            try
            {
                PWForm pwf = new PWForm();
                pwf.ShowInTaskbar = false;
                if (pwf.ShowDialog() == DialogResult.OK)
                {
                    if (this.InvokeRequired)
                    {
                        this.BeginInvoke(new GeneralSources.Delegates.DelegateVoid(SwitchTouchMode));
                    }
                    else
                    {
                        SwitchTouchMode();
                    }
                }
            }
            catch (Exception)
            {
                //on closing inner window before excpetiomn occours, just do nothing                    
            }
            ShowTouchWindowThread = null;
        }

        /// <summary>
        /// Toggles touch mode. Leaving it restores the sizable border, the maximized state and the
        /// saved location and size. Entering it saves the location, size and maximized state first,
        /// turns a maximized window back to normal, then removes the border and maximizes. The new
        /// mode is stored in the configuration and saved.
        /// </summary>
        private void SwitchTouchMode()
        {
            CommonClasses.ControlConfiguration cc = CommonClasses.ControlConfiguration.getInstance();
            if (MyDk.MyConfiguration.TouchMode)
            {   // no touch mode now               
                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.WindowState = (cc.LastMainWindowLocationAndSizeBeforeTouchMode != null && cc.LastMainWindowLocationAndSizeBeforeTouchMode.WasMaximized) ? FormWindowState.Maximized : FormWindowState.Normal;                
                if (cc.LastMainWindowLocationAndSizeBeforeTouchMode != null)
                {
                    this.Location = cc.LastMainWindowLocationAndSizeBeforeTouchMode.Location;                    
                    this.Size = cc.LastMainWindowLocationAndSizeBeforeTouchMode.Size;
                }
            }
            else
            {
                cc.LastMainWindowLocationAndSizeBeforeTouchMode = new DefaultLocationAndSize(this.Location, this.Size, this.WindowState == FormWindowState.Maximized);
                cc.save();                
                              
                if (this.WindowState == FormWindowState.Maximized) 
                {
                    this.WindowState = FormWindowState.Normal;
                }

                this.FormBorderStyle = FormBorderStyle.None;
                this.WindowState = FormWindowState.Maximized;
            }

            MyDk.MyConfiguration.TouchMode = !MyDk.MyConfiguration.TouchMode;
            MyDk.MyConfiguration.save();
        }

        /// <summary>
        /// Applies the stored touch mode at startup: borderless and maximized when it is on,
        /// sizable and normal otherwise.
        /// </summary>
        private void CheckTouchMode()
        {
            if (!MyDk.MyConfiguration.TouchMode)
            {
                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.WindowState = FormWindowState.Normal;
            }
            else
            {
                this.FormBorderStyle = FormBorderStyle.None;
                this.WindowState = FormWindowState.Maximized;
            }
        }

        private void frenchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CultureInfo newlang = new CultureInfo("fr-FR");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }




            MyDk.MyConfiguration.Language = "fr-FR";
        }

        /// <summary>
        /// Shows the safety notes read-only, on a separate thread with the UI cultures, so the main
        /// window stays usable while they are open.
        /// </summary>
        private void safetyInstructionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Thread tmp = new Thread(new ThreadStart(this.ShowSafetyNotesThread));
            tmp.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            tmp.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            tmp.Start();
        }

        private void ShowSafetyNotesThread() {
            ShowSafetyNotes frm = new ShowSafetyNotes();
            frm.SetShowOnly();
            frm.ShowDialog();
        }

        private void chineseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CultureInfo newlang = new CultureInfo("zh-CN");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }




            MyDk.MyConfiguration.Language = "zh-CN";
        }

        private void japaneseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CultureInfo newlang = new CultureInfo("ja-JP");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }




            MyDk.MyConfiguration.Language = "ja-JP";
        }

        private void espanolToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CultureInfo newlang = new CultureInfo("es-ES");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }




            MyDk.MyConfiguration.Language = "es-ES";
        }

        /// <summary>
        /// In touch mode, the help, log folder and website items are disabled each time the menu is
        /// activated, and enabled again once touch mode is off.
        /// </summary>
        private void menuStrip1_MenuActivate_1(object sender, EventArgs e)
        {
            bool touchMode = MyDk.MyConfiguration.TouchMode;
            this.helpToolStripMenuItem1.Enabled = !touchMode;
            this.openLogFileDirectoryToolStripMenuItem.Enabled = !touchMode;
            this.quasanoImWebToolStripMenuItem.Enabled = !touchMode;
        }

        private void arabicToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Arabic uses ar-AE; optionsToolStripMenuItem_DropDownOpening ticks this item through
            // the two-letter code "ar".
            CultureInfo newlang = new CultureInfo("ar-AE");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }




            MyDk.MyConfiguration.Language = "ar-AE";
        }

        private void dutchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CultureInfo newlang = new CultureInfo("nl-NL");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }




            MyDk.MyConfiguration.Language = "nl-NL";
        }

        private void greekToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CultureInfo newlang = new CultureInfo("el-GR");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }




            MyDk.MyConfiguration.Language = "el-GR";
        }

        private void italianToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CultureInfo newlang = new CultureInfo("it-IT");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }




            MyDk.MyConfiguration.Language = "it-IT";
        }

        private void latvianToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CultureInfo newlang = new CultureInfo("lv-LV");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }




            MyDk.MyConfiguration.Language = "lv-LV";
        }

        private void lithuanianToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CultureInfo newlang = new CultureInfo("lt-LT");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }




            MyDk.MyConfiguration.Language = "lt-LT";
        }

        private void portugueseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CultureInfo newlang = new CultureInfo("pt-PT");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }




            MyDk.MyConfiguration.Language = "pt-PT";
        }

        private void russianToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CultureInfo newlang = new CultureInfo("ru-RU");
            Thread.CurrentThread.CurrentUICulture = newlang;
            //Empty All languages marks
            foreach (ToolStripItem o in languageToolStripMenuItem.DropDown.Items)
            {
                if (o.Equals(sender))
                {
                    ((ToolStripMenuItem)o).Checked = true;
                }
                else
                {
                    ((ToolStripMenuItem)o).Checked = false;
                }
            }




            MyDk.MyConfiguration.Language = "ru-RU";
        }

        /// <summary>
        /// The heart rate selection window is shown non-modally at 704 by 400 and receives the
        /// device only when one is connected.
        /// </summary>
        private void selectHearRateSourceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HeartRateSelection hrForm = new HeartRateSelection();
            hrForm.Size = new Size(704, 400);
            if (MyDk.Workingdevice != null)
            {
                hrForm.setDevice(MyDk.Workingdevice);
            }
            hrForm.Show();
        }
    }

}
