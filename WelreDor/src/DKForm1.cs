#region Using directives

//System
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.Management;
using System.Drawing;
//coscom
using XDOP;
//xdop com
using XDOPLib;
using BLED112_API = WelreDor.BLE.BLED112_API;
using CommonClasses;
using GeneralSources.Logging;
using log4net;
#endregion

namespace WelreDor
{
  /// <summary>
  /// Description of DKForm1.
  /// </summary>
  public class DKForm1 : GeneralSources.Observer.Complex.Subject, GeneralSources.Observer.Complex_With_Args.IMemberSubject
  {
    #region Notifications

    /// <summary>
    /// Notification names sent to observers. Most go through the inherited UpdateObservers(string),
    /// which carries no data. SINGLECONNECTPROGRESS, STATUSSEARCH, SEARCHSTARTED,
    /// SEARCHCOUNTPORTSTOSEARCHON, AUTOSEARCHNEWDEVICE, AUTOSEARCHNODEVICE, SEARCHPROGRESS and
    /// SEARCHFINISHED also go, or only go, through m_Subject, together with an argument array or
    /// null. Observers receive the string value, not the constant's name, so a pair such as
    /// SEARCHFINISHED and "SEARCHABORTED" can differ.
    /// </summary>
    public const string NEWCONNECTION = "NEWCONNECTION";
    public const string STARTAUTOSEARCH = "STARTAUTOSEARCH";
    public const string SETCOUNTOFOPTIONS = "SETCOUNTOFOPTIONS";
    public const string CLOSEINITDLG = "CloseInitDlg";
    public const string DLGInitSetClose = "DlgInitMessage";
    public const string NEWAPPTITEL = "NewApplicationTitel";
    public const string NEWCONFIGURATION = "NEWCONFIGURATION";
    public const string NEWDEVICE = "DeviceFound";
    public const string AUTOSEARCHNEWDEVICE = "AUTOSEARCHDeviceFound";
    public const string AUTOSEARCHNODEVICE = "AUTOSEARCHNoDeviceFound";
    public const string SEARCHFINISHED = "SEARCHABORTED";
    public const string STATUS = "NEWSTATUS";
    public const string STATUSSEARCH = "NEWSTATUSSEARCH";
    public const string SEARCHPROGRESS = "SearchProgress";
    public const string SEARCHSTARTED = "SearchStarted";
    public const string SEARCHCOUNTPORTSTOSEARCHON = "SEARCHCOUNTPORTSTOSEARCHON";
    public const string CONNECTIONSTATUS = "CONNECTIONSTATUS";
    public const string OPTIONSDIALOGCLOSED = "OPTIONSDIALOGCLOSED";
    public const string SHOWTRYRECONNECT = "SHOWTRYRECONNECT";
    public const string TRYRECONNECTONCE = "TRYRECONNECTONCE";
    public const string ABORTCREATENEWCONNECTION = "ABORTCREATENEWCONNECTION";
    public const string STARTCONNECT = "STARTCONNECT";
    public const string SHOWLOADSERVICEDIALOG = "SHOWLOADSERVICEDIALOG";
    public const string ADDSERVICETOLOAD = "ADDSERVICETOLOAD";
    public const string REMOVESERVICETOLOAD = "REMOVESERVICETOLOAD";
    public const string STOPFAILSAFECOMPONENT = "STOPFAILSAFECOMPONENT";
    #region Connection states
    public const string SINGLECONNECTPROGRESS = "SINGLECONNECTPROGRESS";
    public const string SINGLECONNECTNOTHINGFOUND = "SINGLECONNECTNOTHINGFOUND";
    #endregion //Connection states

    #endregion //Notifications

    internal Thread ThreadAutoSearch;
    private ILog logger;
    /// <summary>
    /// True while Connect or AutoSearch is running. Both methods reset it on every exit path,
    /// including their finally blocks, so a failed or cancelled attempt does not leave it set.
    /// </summary>
    public bool IsSearching=false;
    public bool FormClosing=false;
    private ResourceManager m_ResourceManager;

    #region Member variablen
    /// <summary>
    /// Backing field of MyConnection. TryConnect passes this field by ref, so ConnectToParameters
    /// writes the detected protocol version, serial number and model name straight into the current
    /// connection object.
    /// </summary>
    internal Connection.ConnectionClass myc;
    internal CommonClasses.Configuration MyConfiguration;

    /// <summary>
    /// Backing field of Workingdevice. Code that must not reach the BLE API, such as searches on
    /// other ports, only reads it.
    /// </summary>
    private CodeGenerator.IDeviceObject _WorkingDevice;

    private Treadmillmapping Mytreadmillmapping;

    /// <summary>
    /// Search window of the current automatic search. Its HandleDestroyed handler sets it back to
    /// null, and DoFlashUpdate refuses to start while it is set.
    /// </summary>
    private WelreDor.GuiElements.Search Mysearchform;
    private GuiElements.GeneralSettings dlgSettings;
    private GuiElements.PersonDataDialog MyPersonDataDialog;
    internal byte CountOptions;
    /// <summary>
    /// Options dialog, created on its own STA thread by ShowOptions and reset to null when that
    /// dialog closes. Calls into it from other threads go through Invoke.
    /// </summary>
    internal GuiElements.OptionsDialog dlgOptions;
    internal bool workingDeviceSetToNull;
    #endregion
    #region Properties
    /// <summary>
    /// connection is running with this device
    /// </summary>
    internal Connection.ConnectionClass MyConnection
    {
      get
      {
        return myc;
      }
      set
      {
        myc = value;
      }
    }
    /// <summary>
    /// working device
    /// </summary>
    /// 
    internal CodeGenerator.IDeviceObject Workingdevice
    {
      get
      {
        return _WorkingDevice;
      }
      // A non-null device is also handed to the BLED112_API singleton before it is stored. A null
      // value is stored here but is not passed on, so clearing the device does not call setDevice.
      set
      {
        CodeGenerator.IDeviceObject dObj =value;
        if(dObj!=null)
        {
          BLED112_API.Instance.setDevice(dObj);
          
        }
        _WorkingDevice = value;
      }
    }
    /// <summary>
    /// The component only reaches an options dialog that is already open. When none is open the
    /// call has no effect, and ShowOptions receives the component again as its own argument when
    /// the dialog is created.
    /// </summary>
    public void SetFailSafeComponent(pelroRix.FailSafeComponent c)
    {
      if (dlgOptions != null)
        dlgOptions.setFailsafeComponent(c);

    }

    /// <summary>
    /// When no mapping object exists, this returns the shared MyNullMapping instead of null.
    /// Otherwise the lookup is left to Treadmillmapping.getMapping, which decides what an unknown
    /// key returns.
    /// </summary>
    public Treadmillmapping.Mapping getTreadmillMapping(string key)
    {
      if (Mytreadmillmapping == null)
        return Treadmillmapping.MyNullMapping;
      return Mytreadmillmapping.getMapping(key);
    }
    public Treadmillmapping.Mapping getCurrentMapping()
    {
      // Needs a connected device, because the key comes from the general config service read
      // below.
      if (Workingdevice == null) throw new Exception("Not connected to a device");
      string lookup = "";
      char a = ' ';
      char b = ' ';
      char c = ' ';
      uint d = 0;
      serviceGeneralConfig.GetSerialNumber(ref a, ref b, ref c, ref d);
      // Only the three letters of the serial number form the key; the numeric part d is read but
      // discarded. For example, letters 'A','B','C' with number 123 give the key "ABC".
      // ShowOptions builds "ABC123" from the same call for the connection's serial number.
      lookup = a.ToString() + b.ToString() + c.ToString();

      return Mytreadmillmapping.getMapping(lookup);
    }
    #endregion

    /// <summary>
    /// Initialize this class
    /// </summary>
    private void init()
    {
      // load forms types that should be closed when connection states has changed
      FormsTypesToClose = new List<Type>();
      // ClearDk closes any open form whose exact type is in this list when a connection is torn
      // down. Derived form types are not matched.
      FormsTypesToClose.Add(typeof(GuiElements.SpeedAndAcceleration));
      FormsTypesToClose.Add(typeof(GuiElements.Elevation));
      FormsTypesToClose.Add(typeof(GuiElements.LoadingService));
      FormsTypesToClose.Add(typeof(GuiElements.CountDownDialog));
      FormsTypesToClose.Add(typeof(GuiElements.PersonDataDialog));
      FormsTypesToClose.Add(typeof(GuiElements.DeviceInformation));

      // Forms from these namespaces are closed by ClearDk as well, whatever their type.
      FormsNamespacesToClose = new List<string>();
      FormsNamespacesToClose.Add("pelroRix.Leds");
      FormsNamespacesToClose.Add("pelroRix.Dialogs");

      // The configuration singleton is loaded before anything below reads DataFolder from it. The
      // logger and the XDOP description cache both depend on that folder or on values that load
      // sets.
      MyConfiguration = CommonClasses.Configuration.getInstance();
      MyConfiguration.load();
      // Device descriptions are cached in the data folder. deleteCoscomCache later removes the
      // .bin files from this same path.
      XDOP.XDOPCore.GetInstance().UseDescriptionCache = true;
      XDOP.XDOPCore.GetInstance().DescriptionCachePath = MyConfiguration.DataFolder;
      GeneralSources.Logging.LoggerConfig.configLogger(CommonFunctions.LoggerPath);
      logger = GeneralSources.Logging.Logger.GetLogger(typeof(DKForm1));
      // Every user-visible text in this class, including the $$token$$ parts of CurrentStatus, is
      // looked up through this manager in the current UI culture.
      m_ResourceManager = new ResourceManager("WelreDor.TextResource", System.Reflection.Assembly.GetExecutingAssembly());
      Mytreadmillmapping = new Treadmillmapping();
    }

    #region Consructor
    /// <summary>
    /// Initializes a new instance of the <see cref="DKForm1"/> class
    /// </summary>
    public DKForm1()
    {
      // Builds the object without any startup action. No connection, search or culture change
      // happens here, unlike the constructor with startup parameters.
      this.init();

     
      ehCancelConnect = new EventHandler(this.CancelConnectEventMethod);
    }

    /// <summary>
    /// Initialize a new instance of the <see cref="DKForm1"/> class
    /// </summary>
    /// <param name="startupFile">
    /// A <see cref="System.String"/> with connection data
    /// </param>
    /// <param name="parentDimension"></param>  
    /// <param name="parentForm"></param> 
    public DKForm1(string startupFile, Rectangle parentDimension, Form parentForm)
    {
      this.init();
      // The treadmill mapping file is loaded only by this constructor. With the parameterless
      // constructor, the mapping object exists but this file is never loaded into it.
      Mytreadmillmapping.LoadMapping(Path.Combine(Application.StartupPath,"Settings\\TreadmillMapping.xml"));
      CurrentStatus = "$$StatusNotConnected$$";
      // load is called a second time here, after init, because its return value decides the
      // startup branch. True means the last search succeeded, so a search is offered instead of
      // reading StartUpAction.
      bool ApplicationOnline = this.MyConfiguration.load();//loading dataFolder there is logged
      
      try
      {
        // Any culture name in the configuration other than en-US is applied. If the name is
        // invalid, the catch falls back to en-US. Worker threads started later copy this UI
        // culture, so their resource strings come out in the same language.
        if (!MyConfiguration.Language.Equals("en-US"))
        {
          Thread.CurrentThread.CurrentUICulture = new CultureInfo(MyConfiguration.Language);
        }
        else
        {
          Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
        }
      }
      catch (Exception ex)
      {
        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
      }
      ehCancelConnect = new EventHandler(this.CancelConnectEventMethod);

      // A startup file has priority over every configured start-up action. When the configuration
      // has Autoconnect set, the connection runs on a separate thread. That thread receives the
      // parent Rectangle boxed as an object, which Connect casts back.
      if (startupFile != null)//start with connection parameters
      {
        MyConnection = Connection.ConnectionClass.CreateConnectionFromFile(startupFile);
        UpdateObservers(NEWAPPTITEL);
        MyConfiguration.addLastConnectionFile(startupFile);
        if (MyConfiguration.Autoconnect)
        {
          StartUpConnectThread = new Thread(ConnectWrapper);
          StartUpConnectThread.Name = "Autoconnect";
          StartUpConnectThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
          StartUpConnectThread.Start(parentDimension);
        }
      }
      else
      {
        // No StartUpAction is consulted in this case. The user only gets the Yes/No question, and
        // answering No leaves the application idle without a connection.
        if (ApplicationOnline)//search as default//last search was successful
        {
          if (System.Windows.Forms.DialogResult.Yes == MyMessageBox.Show((m_ResourceManager.GetString("StartUpAutomaticSearch")), m_ResourceManager.GetString("ApplicationStart"), MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                 MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly))
          {

            StartUpConnectThread = new Thread(AutoSearch);
            StartUpConnectThread.Name = "AutoSearch";
            StartUpConnectThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

            // AutoSearch passes this array to ShowSearchForm. Element 0 is the owner form, used to
            // show the search window in front of it, and element 1 enables selecting in the search
            // window.
            StartUpConnectThread.Start(new object[] { parentForm, true });
          }
        }
        else //check Application Options, offline read from computers configuration file
        {
          // Offline start: the configured StartUpAction picks between a fixed connection file, the
          // most recent connection, an immediate search, or waiting for the user.
          switch (MyConfiguration.StartUpAction)
          {
            case Configuration.eStartUpAction.ConnectionFile:
              if (MyConfiguration.ConnectionFile != null)
              {
                MyConnection = Connection.ConnectionClass.CreateConnectionFromFile(MyConfiguration.ConnectionFile);
                // A null result means the file could not be turned into a connection. The
                // constructor then returns early after the message, and no search is offered.
                if (MyConnection == null)
                {
                  MyMessageBox.Show((m_ResourceManager.GetString("StartupFileNotFound")), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                                 MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                  return;
                }
                if (MyConfiguration.Autoconnect)
                {
                  StartUpConnectThread = new Thread(ConnectWrapper);
                  StartUpConnectThread.Name = "Autoconnect";
                  StartUpConnectThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

                  StartUpConnectThread.Start(parentDimension);
                }
              }
              break;
            case Configuration.eStartUpAction.LastConnection:
              // Index 0 is taken as the most recent file. With an empty list, the user is asked
              // whether to search instead.
              if (MyConfiguration.LastUsedConnectionFiles.Count > 0)
              {
                MyConnection = Connection.ConnectionClass.CreateConnectionFromFile(MyConfiguration.LastUsedConnectionFiles[0]);
                if (MyConnection == null)
                {
                  MyMessageBox.Show((m_ResourceManager.GetString("LastConnectionFileNotFound")), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                                 MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                  return;
                }
                if (MyConfiguration.Autoconnect)
                {
                  StartUpConnectThread = new Thread(ConnectWrapper);
                  StartUpConnectThread.Name = "Autoconnect";
                  StartUpConnectThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

                  StartUpConnectThread.Start(parentDimension);
                }
              }
              else
              {
                if (System.Windows.Forms.DialogResult.Yes == MyMessageBox.Show((m_ResourceManager.GetString("StartUpAutomaticSearch")), m_ResourceManager.GetString("ApplicationStart"), MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly))
                {

                  StartUpConnectThread = new Thread(AutoSearch);
                  StartUpConnectThread.Name = "AutoSearch";
                  StartUpConnectThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

                  StartUpConnectThread.Start(new object[] { parentForm, true });
                }
              }
              break;
            case Configuration.eStartUpAction.AutoSearch:
              StartUpConnectThread = new Thread(AutoSearch);
              StartUpConnectThread.Name = "AutoSearch";
              StartUpConnectThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

              StartUpConnectThread.Start(new object[] { parentForm, true });
              break;
            case Configuration.eStartUpAction.WaitForUser:
              // init has already assigned MyConfiguration, so this case normally starts nothing
              // and leaves the application waiting for the user.
              if (MyConfiguration == null)//MyConfiguration already should have been loaded
              {
                StartUpConnectThread = new Thread(AutoSearch);
                StartUpConnectThread.Name = "AutoSearch";
                StartUpConnectThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

                StartUpConnectThread.Start(new object[] { parentForm, true });
              }
              break;
          }
        }
      }
    }
    #endregion
    #region "KeyUp/Down"
    /// <summary>
    /// tastendruck für bedienerebene S/Escape E/Return + auf - hoch unten links rechts, koscom simulation softwarepanel
    /// </summary>
    /// <param name="e"></param>
    public void KeyUp(System.Windows.Forms.KeyEventArgs e)
    {
      // Turns keyboard input into panel key presses for the device's terminal service. When no
      // panel service is connected, keys are ignored. Any exception from the service is swallowed,
      // so a key press never propagates an error to the caller.
      if (serviceUserInterface == null && serviceUserInterface_MCU3==null) return;
      try
      {
        // If both panel services exist, only the 6x4 panel gets the key, because of the else-if.
        // Several keys map to the same character. For example, F3, Subtract, OemMinus and Left all
        // send '-'.
        if (serviceUserInterface != null)
        {
          if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            serviceUserInterface.KeyUp('S');
          if (e.KeyCode == System.Windows.Forms.Keys.F3)
            serviceUserInterface.KeyUp('-');
          if (e.KeyCode == System.Windows.Forms.Keys.F4)
            serviceUserInterface.KeyUp('+');
          if (e.KeyCode == System.Windows.Forms.Keys.F5)
            serviceUserInterface.KeyUp('D');
          if (e.KeyCode == System.Windows.Forms.Keys.F6)
            serviceUserInterface.KeyUp('U');
          if (e.KeyCode == System.Windows.Forms.Keys.F7||e.KeyCode == System.Windows.Forms.Keys.Return)
            serviceUserInterface.KeyUp('E');
          if (e.KeyCode == System.Windows.Forms.Keys.F8)
            serviceUserInterface.KeyUp('S');
          if (e.KeyCode == System.Windows.Forms.Keys.S)
            serviceUserInterface.KeyUp('S');
          if (e.KeyCode == System.Windows.Forms.Keys.E)
            serviceUserInterface.KeyUp('E');
          if (e.KeyCode == System.Windows.Forms.Keys.Add||e.KeyCode==System.Windows.Forms.Keys.Oemplus)
            serviceUserInterface.KeyUp('+');
          if (e.KeyCode == System.Windows.Forms.Keys.Subtract||e.KeyCode==System.Windows.Forms.Keys.OemMinus)
            serviceUserInterface.KeyUp('-');
          if (e.KeyCode == System.Windows.Forms.Keys.Up)
            serviceUserInterface.KeyUp('U');
          if (e.KeyCode == System.Windows.Forms.Keys.Down)
            serviceUserInterface.KeyUp('D');
          if (e.KeyCode == System.Windows.Forms.Keys.Left)
            serviceUserInterface.KeyUp('-');
          if (e.KeyCode == System.Windows.Forms.Keys.Right)
            serviceUserInterface.KeyUp('+');
        }
        else if (serviceUserInterface_MCU3 != null)
        {
          // On the 4x4 panel, key release uses a different character set from key press. F3, F4,
          // plus, minus, Left and Right send 'R'; F5, F6, Up and Down send 'E'; F7, Return and E
          // send 'H'. Escape, F8 and S send no release at all.
          if (e.KeyCode == System.Windows.Forms.Keys.F3)
            serviceUserInterface_MCU3.KeyUp('R');
          if (e.KeyCode == System.Windows.Forms.Keys.F4)
            serviceUserInterface_MCU3.KeyUp('R');
          if (e.KeyCode == System.Windows.Forms.Keys.F5)
            serviceUserInterface_MCU3.KeyUp('E');
          if (e.KeyCode == System.Windows.Forms.Keys.F6)
            serviceUserInterface_MCU3.KeyUp('E');
          if (e.KeyCode == System.Windows.Forms.Keys.F7 || e.KeyCode == System.Windows.Forms.Keys.Return)
            serviceUserInterface_MCU3.KeyUp('H');
          if (e.KeyCode == System.Windows.Forms.Keys.E)
            serviceUserInterface_MCU3.KeyUp('H');
          if (e.KeyCode == System.Windows.Forms.Keys.Add || e.KeyCode == System.Windows.Forms.Keys.Oemplus)
            serviceUserInterface_MCU3.KeyUp('R');
          if (e.KeyCode == System.Windows.Forms.Keys.Subtract || e.KeyCode == System.Windows.Forms.Keys.OemMinus)
            serviceUserInterface_MCU3.KeyUp('R');
          if (e.KeyCode == System.Windows.Forms.Keys.Up)
            serviceUserInterface_MCU3.KeyUp('E');
          if (e.KeyCode == System.Windows.Forms.Keys.Down)
            serviceUserInterface_MCU3.KeyUp('E');
          if (e.KeyCode == System.Windows.Forms.Keys.Left)
            serviceUserInterface_MCU3.KeyUp('R');
          if (e.KeyCode == System.Windows.Forms.Keys.Right)
            serviceUserInterface_MCU3.KeyUp('R');
        }
      }
      catch (Exception ex)
      {
      }
    }
    /// <summary>
    /// tastendruck für bedienerebene S/Escape E/Return + auf - hoch unten links rechts, koscom simulation softwarepanel
    /// </summary>
    /// <param name="e"></param>
    public void KeyDown(System.Windows.Forms.KeyEventArgs e)
    {
      // Same guard and error handling as KeyUp. Here both panel services receive identical
      // characters for identical keys, for example Up gives 'U' and Return gives 'E'.
      if (serviceUserInterface == null && serviceUserInterface_MCU3==null)
        return;
      try
      {
        if (serviceUserInterface != null)
        {
          if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            serviceUserInterface.KeyDown('S');
          if (e.KeyCode == System.Windows.Forms.Keys.F3)
            serviceUserInterface.KeyDown('-');
          if (e.KeyCode == System.Windows.Forms.Keys.F4)
            serviceUserInterface.KeyDown('+');
          if (e.KeyCode == System.Windows.Forms.Keys.F5)
            serviceUserInterface.KeyDown('D');
          if (e.KeyCode == System.Windows.Forms.Keys.F6)
            serviceUserInterface.KeyDown('U');
          if (e.KeyCode == System.Windows.Forms.Keys.F7||e.KeyCode == System.Windows.Forms.Keys.Return)
            serviceUserInterface.KeyDown('E');
          if (e.KeyCode == System.Windows.Forms.Keys.F8)
            serviceUserInterface.KeyDown('S');
          if (e.KeyCode == System.Windows.Forms.Keys.S)
            serviceUserInterface.KeyDown('S');
          if (e.KeyCode == System.Windows.Forms.Keys.E)
            serviceUserInterface.KeyDown('E');
          if (e.KeyCode == System.Windows.Forms.Keys.Add||e.KeyCode==System.Windows.Forms.Keys.Oemplus)
            serviceUserInterface.KeyDown('+');
          if (e.KeyCode == System.Windows.Forms.Keys.Subtract||e.KeyCode==System.Windows.Forms.Keys.OemMinus)
            serviceUserInterface.KeyDown('-');
          if (e.KeyCode == System.Windows.Forms.Keys.Up)
            serviceUserInterface.KeyDown('U');
          if (e.KeyCode == System.Windows.Forms.Keys.Down)
            serviceUserInterface.KeyDown('D');
          if (e.KeyCode == System.Windows.Forms.Keys.Left)
            serviceUserInterface.KeyDown('-');
          if (e.KeyCode == System.Windows.Forms.Keys.Right)
            serviceUserInterface.KeyDown('+');
        }
        else if (serviceUserInterface_MCU3 != null)
        {
          if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            serviceUserInterface_MCU3.KeyDown('S');
          if (e.KeyCode == System.Windows.Forms.Keys.F3)
            serviceUserInterface_MCU3.KeyDown('-');
          if (e.KeyCode == System.Windows.Forms.Keys.F4)
            serviceUserInterface_MCU3.KeyDown('+');
          if (e.KeyCode == System.Windows.Forms.Keys.F5)
            serviceUserInterface_MCU3.KeyDown('D');
          if (e.KeyCode == System.Windows.Forms.Keys.F6)
            serviceUserInterface_MCU3.KeyDown('U');
          if (e.KeyCode == System.Windows.Forms.Keys.F7 || e.KeyCode == System.Windows.Forms.Keys.Return)
            serviceUserInterface_MCU3.KeyDown('E');
          if (e.KeyCode == System.Windows.Forms.Keys.F8)
            serviceUserInterface_MCU3.KeyDown('S');
          if (e.KeyCode == System.Windows.Forms.Keys.S)
            serviceUserInterface_MCU3.KeyDown('S');
          if (e.KeyCode == System.Windows.Forms.Keys.E)
            serviceUserInterface_MCU3.KeyDown('E');
          if (e.KeyCode == System.Windows.Forms.Keys.Add || e.KeyCode == System.Windows.Forms.Keys.Oemplus)
            serviceUserInterface_MCU3.KeyDown('+');
          if (e.KeyCode == System.Windows.Forms.Keys.Subtract || e.KeyCode == System.Windows.Forms.Keys.OemMinus)
            serviceUserInterface_MCU3.KeyDown('-');
          if (e.KeyCode == System.Windows.Forms.Keys.Up)
            serviceUserInterface_MCU3.KeyDown('U');
          if (e.KeyCode == System.Windows.Forms.Keys.Down)
            serviceUserInterface_MCU3.KeyDown('D');
          if (e.KeyCode == System.Windows.Forms.Keys.Left)
            serviceUserInterface_MCU3.KeyDown('-');
          if (e.KeyCode == System.Windows.Forms.Keys.Right)
            serviceUserInterface_MCU3.KeyDown('+');
        }
      }
      catch (Exception ex)
      {
      }
    }
    #endregion
    #region Disposing
    /// <summary>
    /// Shuts down for application exit. With ShutDown true, CloseConnection autosaves instead of
    /// asking the user, and then returns true. A running background search is only asked to stop
    /// through CancelSearch; this method does not wait for it.
    /// </summary>
    public bool Dispose()
    {
      if (!this.CloseConnection(true, true))
        return false;
      if (this.Workingdevice != null)
        this.Workingdevice.DisposeDevice();
      if (this.StartUpConnectThread != null)//suchen läuft noch im Hintergrund
      {
        this.CancelSearch = true;
      }
      return true;
    }
    #endregion
    #region Connection

    public List<Type> FormsTypesToClose = new List<Type>();
    public List<string> FormsNamespacesToClose = new List<string>();
    internal List<string> ServicesToLoad = new List<string>();
    /// <summary>
    /// Protocol timing and retry settings shared by every FindAllDevices and device Connect call in
    /// this class.
    /// </summary>
    XDOP.ProtocolParameter protocolparams = new ProtocolParameter(true, true, 6500, 3500, 22000,0,0);
    /// <summary>
    /// Thread started by the constructor for autoconnect or automatic search. Connect and
    /// AutoSearch clear it when they finish, and Dispose treats a non-null value as a search still
    /// running.
    /// </summary>
    private System.Threading.Thread StartUpConnectThread;
    /// <summary>
    /// Created once per instance and handed to the Connecting form each time it is shown.
    /// CancelConnectEventMethod detaches it again.
    /// </summary>
    private EventHandler ehCancelConnect;
    /// <summary>
    /// cancel connection try
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CancelConnectEventMethod(object sender, EventArgs e)
    {
      // Cancelling only sets the flag. The connect logic polls it between probe steps, so the
      // attempt stops at the next check rather than immediately. The handler also removes itself,
      // so one show of the Connecting form triggers it at most once.
      this.CancelSearch = true;
      WelreDor.GuiElements.Connecting.RemoveEventHandler(this.ehCancelConnect);
    }
    /// <summary>
    /// Connect method for starting from sth else than the main gui thread
    /// </summary>
    /// <param name="parentDimensionRectangle"></param>
    public void ConnectWrapper(Object parentDimensionRectangle)
    {
      // Gives Connect a single-object signature for use as a ParameterizedThreadStart. It always
      // asks for the nothing-found message on close and drops the bool result.
      this.Connect(parentDimensionRectangle, true);
    }
    /// <summary>
    /// try to connect with current connection parameter otherwise create a new connection
    /// </summary>
    /// <param name="parentDimensionRectangle"></param>
    public bool Connect(Object parentDimensionRectangle, bool showNothingFound)
    {
      // Full connect sequence. If there is no connection, the new-connection dialog creates one.
      // The Connecting form is shown, the old device is cleared, TryConnect probes the port, and
      // the form is closed in finally. It returns true only when a device was chosen.
      // parentDimensionRectangle must be a boxed Rectangle, or the cast below throws.
      this.IsSearching = true;
      this.UpdateObservers(STARTCONNECT);
      if (this.MyConnection == null)
      {
        bool autosearch = false;
        if (!this.CreateNewConnection(out autosearch))
        {
          this.IsSearching = false;
          // The dialog returns Retry when the user asks for an automatic search instead. Observers
          // get STARTAUTOSEARCH first and then ABORTCREATENEWCONNECTION, so the search can be
          // started by whoever handles that notification.
          if (autosearch)
            UpdateObservers(STARTAUTOSEARCH);
          UpdateObservers(ABORTCREATENEWCONNECTION);
          return false;
        }
      }
      // The cancel may have been set while the dialog was open. The Connecting form is closed here
      // as well, then the flag is cleared so the next attempt starts clean.
      if (this.CancelSearch)///abgebrochen in Der newConnection dlg
      {
        this.IsSearching = false;
        StartUpConnectThread = null;
        WelreDor.GuiElements.Connecting.CloseForm(showNothingFound);
        this.CancelSearch = false;
        return false;
      }
      WelreDor.GuiElements.Connecting.ShowForm(this, (Rectangle)parentDimensionRectangle, this.ehCancelConnect);
      this.CancelSearch = false;

      bool connected = true;
      try
      {
        // The previous device, its services and dependent windows are removed before probing, so a
        // failed attempt leaves no stale service references.
        this.ClearDk();
        if (!TryConnect())
        {
          CurrentStatus = "$$StatusNotConnected$$";
          this.UpdateObservers(STATUS);
          this.UpdateObservers(NEWDEVICE);
          this.UpdateObservers(NEWAPPTITEL);
          connected = false;
        }
        // Sent for both success and failure, so observers waiting for the end of a connect attempt
        // are always released.
        UpdateObservers(SEARCHFINISHED);
      }
      finally
      {
        // Runs on success, failure and exception, including a thread abort. The flags and
        // StartUpConnectThread are always reset here, and the Connecting form is always closed.
        this.CancelSearch = false;
        this.IsSearching = false;
        StartUpConnectThread = null;
        WelreDor.GuiElements.Connecting.CloseForm(showNothingFound);
        this.CancelSearch = false;
        this.IsSearching = false;
      }
      return connected;
    }

    /// <summary>
    /// Remove all services and components from current connection
    /// </summary>
    internal void ClearDk()
    {
      // Disposal errors are ignored, so the references below are always cleared even when the
      // device no longer responds.
      try
      {
        if (this.Workingdevice != null)
          this.Workingdevice.DisposeDevice();
      }
      catch (Exception ex)
      {
      }
      this.Workingdevice = null;
      this.serviceUserInterface = null;
      this.serviceUserInterface_MCU3 = null;
      this.serviceOptions = null;
      this.serviceDirectControl = null;
      this.serviceGeneralConfig = null;
      this.serviceUserControl = null;
      // Observers are told about the connection state before any dependent windows are closed.
      UpdateObservers(CONNECTIONSTATUS);

      // close all windows but DeviceManager and UserControl and set serices to null
      if (Application.OpenForms.Count > 1)
      {
        List<Form> myforms = new List<Form>();
        foreach (Form fo in Application.OpenForms)
        {
          myforms.Add(fo);
        }
        foreach (Form fo in myforms)
        {
          try
          {
            Type ty = fo.GetType();
            if (FormsTypesToClose.Contains(ty) && !fo.IsDisposed)
            {  // close form ty
              // Forms are closed through Invoke on their own UI thread, because ClearDk usually
              // runs on a connect or search thread. An exception from one form is caught inside
              // the loop, so the remaining forms are still processed.
              fo.Invoke(new Form1.voidDelegate(fo.Close));
            }
            else if (FormsNamespacesToClose.Contains(ty.Namespace))
            {  // close form from namespace
              fo.Invoke(new Form1.voidDelegate(fo.Close));
            }
          }
          catch (Exception ex)
          {
          }
        }
      }
    }

    /// <summary>
    /// connect to the parameters in this configuration
    /// </summary>
    /// <param name="connectionToConnect"></param>
    /// <param name="device"></param>
    /// <returns>error</returns>
    private bool ConnectToParameters(ref Connection.ConnectionClass connectionToConnect, out CodeGenerator.IDeviceObject device, out Failures failureCode)
    {
      #region ConstructorAndInitialization
      // Probes one serial port step by step and returns true with the device when one answers. The
      // order is: MCU5 ladder at 115200, MCU5 treadmill at 115200, MCU5 treadmill then ladder at
      // 9600, MCU4 at 9600, then the coscom v1/v2 stack. Each probe runs only while no device has
      // been found. SINGLECONNECTPROGRESS reports 0, 15, 35, 55, 75 and 100 along the way, and
      // CancelSearch is checked between the groups of probes.
      failureCode = Failures.None;
      logger.Info("Start" + connectionToConnect.Port);
      m_Subject.UpdateObservers(SINGLECONNECTPROGRESS, new object[] { 0 });
      device = null;
      // First pass at 115200 baud with 8 data bits. The MCU5 probes below use this setting until
      // it is replaced for the 9600 pass.
      ConnectionParameterCOM com = new ConnectionParameterCOM(connectionToConnect.Port, 115200, 8);
      IDeviceFinder deviceFinder = new XDOPLib.DeviceFinderClass();

      this.CurrentStatus = m_ResourceManager.GetString("InitSearch") + " " + connectionToConnect.Port;
      m_Subject.UpdateObservers(STATUSSEARCH, null);
      this.UpdateObservers(STATUSSEARCH);


      IDevicesInformation di;
      // The device finder only runs when protocol v3 or autodetect is chosen. Otherwise an empty
      // device list is used and the finder is skipped.
      if (connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.autodetect
          || connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.coscom_v3)
      {
        //first try mcu5
        List<ITransportObject> com_trans = TransportObjectCOM.getIXDOPComs(com);
        List<Exception> errors = new List<Exception>();
        di = deviceFinder.FindAllDevices(com_trans, ref errors, protocolparams);
      }
      else
      {
        di = new XDOPLib.DevicesInformation(new List<IDeviceInformation>());
      }

      m_Subject.UpdateObservers(SINGLECONNECTPROGRESS, new object[] { 15 });
      if (CancelSearch)
        return false;
      #endregion
      #region MCU5 Ladder
      // not try for ladder at first, if mcu4 with baudrate 115200 we have matching devices but will freeze for long
      // in the devicefinder process (auto detection)
      if (connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.coscom_v3
          || connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.autodetect)
      {
        // The ladder is tried first, and only when the finder reported that device type.
        if (di[XDOP.schemas_galdevia_org.device.MCU5Ladder.ClassDeviceType])
        {
          try
          {
            CurrentStatus = "$$SearchInfo$$ MCU5 " + connectionToConnect.MyProtocolVersion.ToString().Replace('_', ' ') + " " + connectionToConnect.Port;
            this.UpdateObservers(STATUSSEARCH);
            m_Subject.UpdateObservers(STATUSSEARCH, null);
            device = new XDOP.schemas_galdevia_org.device.MCU5Ladder();
            device.AcceptNewerVersions = true;
            device.LazyLoading = true;
            List<ITransportObject> transList = TransportObjectCOM.getIXDOPComs(com);
            // Only the first transport object for the port is used.
            device.Connect(transList[0], protocolparams);

            // The detected protocol is written into the caller's connection, so a later save of
            // that connection keeps coscom_v3.
            connectionToConnect.MyProtocolVersion = Connection.ConnectionClass.ProtocolVersion.coscom_v3;
          }
          catch (Exception ex)
          {
            if (device != null)
            {
              try
              {
                device.DisposeDevice();
              }
              catch (Exception exDispose)
              { }
            }
            device = null;
            // A thread abort is rethrown so that an abort from AutoSearch ends this thread. Every
            // other failure just moves on to the next probe.
            if (ex is System.Threading.ThreadAbortException)
              throw ex;
          }
        }
      }

      #endregion
      #region MCU5 Treadmill 115200
      //test mcu5 (device search function sometimes fails with accidential port use)
      if (device == null)
      {
        // Unlike the other probes, this one runs for every protocol version and ignores the finder
        // result. It tries a direct MCU5 treadmill connect at 115200.
        try
        {
          CurrentStatus = "$$SearchInfo$$ MCU5 " + connectionToConnect.MyProtocolVersion.ToString().Replace('_', ' ') + " " + connectionToConnect.Port;
          this.UpdateObservers(STATUSSEARCH);
          m_Subject.UpdateObservers(STATUSSEARCH, null);
          device = new XDOP.schemas_galdevia_org.device.MCU5Treadmill();
          device.AcceptNewerVersions = true;
          device.LazyLoading = true;
          List<ITransportObject> transList = TransportObjectCOM.getIXDOPComs(com);
          device.Connect(transList[0], protocolparams);
          connectionToConnect.MyProtocolVersion = Connection.ConnectionClass.ProtocolVersion.coscom_v3;
        }
        catch (Exception ex)
        {
          //try next protocol
          if (device != null)
          {
            try
            {
              device.DisposeDevice();
            }
            catch (Exception exDispose)
            { }
          }
          device = null;
          if (ex is System.Threading.ThreadAbortException)
            throw ex;
        }
      }
      #endregion

      logger.Info("after mcu5 115200" + connectionToConnect.Port);

      #region MCU5 9600
      if (device == null)
      {
        #region Initialization
        // Second pass at 9600 baud: the finder runs again at the lower rate, and the MCU5 and MCU4
        // probes reuse its result.
        CurrentStatus = "$$SearchInfo$$ MCU5 " + connectionToConnect.Port + " 9600";
        m_Subject.UpdateObservers(STATUSSEARCH, null);
        this.UpdateObservers(STATUSSEARCH);
        //try 9600 baudrate
        com = new ConnectionParameterCOM(connectionToConnect.Port, 9600, 8);
        if (connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.autodetect
          || connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.coscom_v3)
        {
          //first try mcu5
          List<ITransportObject> com_trans = TransportObjectCOM.getIXDOPComs(com);
          List<Exception> errors = new List<Exception>();
          di = deviceFinder.FindAllDevices(com_trans, ref errors, protocolparams);
          // Exactly one error whose inner exception is UnauthorizedAccessException counts as a
          // port held by someone else. The method returns at once with SerialPortAccessDenied, and
          // AutoSearch shows that as access denied for this port.
          if (errors.Count == 1 && errors[0].InnerException is System.UnauthorizedAccessException)
          {
            failureCode = Failures.SerialPortAccessDenied;
            return false;
          }
        }
        else
        {
          di = new XDOPLib.DevicesInformation(new List<IDeviceInformation>());
        }
        logger.Info("after find all devices mcu5 9600" + connectionToConnect.Port);

        m_Subject.UpdateObservers(SINGLECONNECTPROGRESS, new object[] { 15 });
        if (CancelSearch)
          return false;
        #endregion

        #region MCU5 Treadmill 9600
        if (connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.coscom_v3
            || connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.autodetect)
        {
          // At 9600 the treadmill is tried before the ladder, the opposite of the 115200 order.
          if (di[XDOP.schemas_galdevia_org.device.MCU5Treadmill.ClassDeviceType])
          {
            try
            {
              CurrentStatus = "$$SearchInfo$$ MCU5 " + connectionToConnect.MyProtocolVersion.ToString().Replace('_', ' ') + " " + connectionToConnect.Port;
              this.UpdateObservers(STATUSSEARCH);
              m_Subject.UpdateObservers(STATUSSEARCH, null);
              device = new XDOP.schemas_galdevia_org.device.MCU5Treadmill();
              device.LazyLoading = true;
              device.AcceptNewerVersions = true;
              List<ITransportObject> transList = TransportObjectCOM.getIXDOPComs(com);
              device.Connect(transList[0], protocolparams);

              connectionToConnect.MyProtocolVersion = Connection.ConnectionClass.ProtocolVersion.coscom_v3;
            }
            catch (Exception ex)
            {
              device = null;
              if (ex is System.Threading.ThreadAbortException)
                throw ex;
            }
          }
        }
        #endregion

        #region "Try find MCU Ladder on COM"
        if (device == null)
        {
          if ((connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.coscom_v3
            || connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.autodetect))
          {
            if (di[XDOP.schemas_galdevia_org.device.MCU5Ladder.ClassDeviceType])
            {
              try
              {
                CurrentStatus = "$$SearchInfo$$ MCU5 " + connectionToConnect.MyProtocolVersion.ToString().Replace('_', ' ') + " " + connectionToConnect.Port;
                this.UpdateObservers(STATUSSEARCH);
                m_Subject.UpdateObservers(STATUSSEARCH, null);
                device = new XDOP.schemas_galdevia_org.device.MCU5Ladder();
                device.AcceptNewerVersions = true;
                device.LazyLoading = true;
                List<ITransportObject> transList = TransportObjectCOM.getIXDOPComs(com);
                device.Connect(transList[0], protocolparams);

                connectionToConnect.MyProtocolVersion = Connection.ConnectionClass.ProtocolVersion.coscom_v3;
              }
              catch (Exception ex)
              {
                if (device != null)
                {
                  try
                  {
                    device.DisposeDevice();
                  }
                  catch (Exception exDispose)
                  { }
                }
                device = null;
                if (ex is System.Threading.ThreadAbortException)
                  throw ex;
              }
            }
          }
        }
        // A device found just before a cancel is disposed here, so it is not left connected
        // without an owner.
        m_Subject.UpdateObservers(SINGLECONNECTPROGRESS, new object[] { 35 });
        if (CancelSearch)
        {
          if (device != null) device.DisposeDevice();
          return false;
        }
        #endregion
      }
      #endregion

      #region MCU4
      if (device == null)
      {
        if (connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.coscom_v3
          || connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.autodetect)
        {
          // An MCU4 treadmill is accepted only after its firmware version has been checked. A
          // version that is too old is disposed again, and the search continues with the coscom
          // v1/v2 probes.
          if (di[XDOP.schemas_galdevia_org.device.MCU4Treadmill.ClassDeviceType])
          {
            try
            {
              logger.Info("Start mcu4 " + connectionToConnect.Port);
              CurrentStatus = "$$SearchInfo$$ MCU4 " + connectionToConnect.MyProtocolVersion.ToString().Replace('_', ' ') + " " + connectionToConnect.Port;
              this.UpdateObservers(STATUSSEARCH);
              m_Subject.UpdateObservers(STATUSSEARCH, null);
              device = new XDOP.schemas_galdevia_org.device.MCU4Treadmill();
              device.AcceptNewerVersions = true;
              device.LazyLoading = true;
              List<ITransportObject> transList = TransportObjectCOM.getIXDOPComs(com);
              device.Connect(transList[0], protocolparams);

              // The loop keeps the last service of the general config type. If the device has
              // none, the next call throws, and the catch drops the device.
              XDOP.schemas_galdevia_org.service.ISTreadmillGeneralConfig serviceGeneralConfigText=null;
              foreach (CodeGenerator.IServiceObject o in device.Services)
              {
                if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillGeneralConfig.CodeGeneratorServiceType))
                {
                  serviceGeneralConfigText = (XDOP.schemas_galdevia_org.service.ISTreadmillGeneralConfig)o;
                }
              }
              string firmwareVersion = "";
              serviceGeneralConfigText.GetFirmwareVersion(ref firmwareVersion);
              serviceGeneralConfigText = null;

              int major, minor, fix, zusatz;
              int index = firmwareVersion.IndexOf('.');
              major = int.Parse(firmwareVersion.Substring(0, index));
              int start = index + 1;
              index = firmwareVersion.IndexOf('.', start);
              minor = int.Parse(firmwareVersion.Substring(start, index - start));
              start = index + 1;
              index = firmwareVersion.IndexOf('.', start);
              fix = int.Parse(firmwareVersion.Substring(start, index - start));
              start = index + 1;
              index = firmwareVersion.IndexOf('.', start);
              if (index == -1)
                index = firmwareVersion.Length;
              zusatz = int.Parse(firmwareVersion.Substring(start, index - start));

              if (major < 4 || (major <= 4 && minor < 4) || (major <= 4 && minor <= 4 && fix < 5) || (major <= 4 && minor <= 4 && fix <= 5 && zusatz < 25))
              {
                device.DisposeDevice();
                device = null;
                // The notice runs on its own thread, so the message box does not halt the
                // remaining probes. The thread receives the port prefix and the version string as
                // a two-element array.
                System.Threading.Thread showBlockedFirmware = new System.Threading.Thread(ShowBlockedFirmwareVersion);
                showBlockedFirmware.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                showBlockedFirmware.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                showBlockedFirmware.Start(new string[]{connectionToConnect.Port + ": ",firmwareVersion});
              }
              else
              {
                connectionToConnect.MyProtocolVersion = Connection.ConnectionClass.ProtocolVersion.coscom_v3;
              }
            }
            catch (Exception ex)
            {
              device = null;
              if (ex is System.Threading.ThreadAbortException)
                throw ex;
            }
          }
        }
      }
      #endregion

      m_Subject.UpdateObservers(SINGLECONNECTPROGRESS, new object[] { 55 });
      if (CancelSearch)
      {
        if (device != null) device.DisposeDevice();
        return false;
      }
      

      #region Coscom V1/V2
      // The v1/v2 protocol object is created at most once per probe and shared by the v2 and v1
      // steps. If no device results, it is closed at the end.
      RalmeTro.RalmeTro coscom_net_control = null;
      #region MCU3
      if (device == null)
      {
        if ((connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.coscom_v2
            || connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.autodetect))
        {
          try
          {
            CurrentStatus = m_ResourceManager.GetString("InitSearch") + " coscom v1/v2";
            this.UpdateObservers(STATUSSEARCH);
            m_Subject.UpdateObservers(STATUSSEARCH, null);
            coscom_net_control = new RalmeTro.RalmeTro(connectionToConnect.Port, true, true);
            #region Coscom_V2
            // A protocol version of 200 or higher selects the V2 simulation device. Lower values
            // fall through to the v1 step, which reuses the same object. For example, with
            // autodetect, 210 yields V2, and 150 yields V1 in the next block.
            if (coscom_net_control.ProtocolVersion >= 200)
            {
              CurrentStatus = "$$SearchInfo$$ MCU4 " + connectionToConnect.MyProtocolVersion.ToString().Replace('_', ' ') + " " + connectionToConnect.Port;
              this.UpdateObservers(STATUSSEARCH);
              m_Subject.UpdateObservers(STATUSSEARCH, null);
              device = new RalmeTro.Treadmill_MCU4__Device_Simulation_V2(coscom_net_control);

              connectionToConnect.MyProtocolVersion = Connection.ConnectionClass.ProtocolVersion.coscom_v2;

            }
            #endregion
          }
          catch (Exception ex)
          {
            device = null;
            // Observers are told about the connection state after a failed v1/v2 attempt, before
            // the next step runs.
            this.UpdateObservers(CONNECTIONSTATUS);
            if (ex is System.Threading.ThreadAbortException)
              throw ex;
          }
        }
      }
      m_Subject.UpdateObservers(SINGLECONNECTPROGRESS, new object[] { 75 });
      if (CancelSearch)
      {
        if (device != null) device.DisposeDevice();
        return false;
      }
      #endregion
      #region Coscom V1
      if (device == null)
      {
        if (connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.coscom_v1 || connectionToConnect.MyProtocolVersion == Connection.ConnectionClass.ProtocolVersion.autodetect)
        {
          try
          {
            // When only coscom_v1 was chosen, the v2 step was skipped, so the protocol object is
            // created here instead.
            if (coscom_net_control == null)
            {
              CurrentStatus = "$$SearchInfo$$ coscom v1/v2";
              this.UpdateObservers(STATUSSEARCH);
              m_Subject.UpdateObservers(STATUSSEARCH, null);
              coscom_net_control = new RalmeTro.RalmeTro(connectionToConnect.Port, true, true);
            }
            #region Coscoom_V1
            // In v1-only mode, exactly 200 also yields the V1 device. Above 200 no device is
            // created and only the version is logged.
            if (coscom_net_control.ProtocolVersion <= 200)
            {
              CurrentStatus = "$$SearchInfo$$ MCU2 " + connectionToConnect.MyProtocolVersion.ToString().Replace('_', ' ') + " " + connectionToConnect.Port;
              this.UpdateObservers(STATUSSEARCH);
              m_Subject.UpdateObservers(STATUSSEARCH, null);
              device = new RalmeTro.Treadmill_MCU3_DeviceSimulation_V1(coscom_net_control);
              connectionToConnect.MyProtocolVersion = Connection.ConnectionClass.ProtocolVersion.coscom_v1;

            }
            else
            {
              logger.Error("Unknown protokollversion for coscom v1/v2: '" + coscom_net_control.ProtocolVersion + "'");
            }
            #endregion
          }
          catch (Exception ex)
          {
            device = null;
            this.UpdateObservers(CONNECTIONSTATUS);
            if (ex is System.Threading.ThreadAbortException)
              throw ex;
          }
        }
      }
      #endregion
      #endregion
      #region Finish
      m_Subject.UpdateObservers(SINGLECONNECTPROGRESS, new object[] { 100 });
      if (device == null)
      {
        // Observers learn that nothing answered on this port. This is separate from the false
        // result, which callers use to decide what to show.
        m_Subject.UpdateObservers(SINGLECONNECTNOTHINGFOUND, new object[0]);
        if (coscom_net_control != null)
          coscom_net_control.Close();
        return false;
      }
      else
      {
        // On success, the device's serial number and model name are copied into the connection, so
        // they can be saved and shown in the title.
        connectionToConnect.serialnumber = device.SerialNumber;
        connectionToConnect.oemcode = device.ModelName;
        return true;
      }
      #endregion
    }

    /// <summary>
    /// Expects a string array of two: the port prefix such as "COM3: " and the firmware version.
    /// The message is that prefix, followed by the MCU4Blocked text and the version.
    /// </summary>
    private void ShowBlockedFirmwareVersion(object stringMessage)
    {
      MyMessageBox.Show(((string[])stringMessage)[0] + m_ResourceManager.GetString("MCU4Blocked") + " " + ((string[])stringMessage)[1], m_ResourceManager.GetString("Note"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                          MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
    }

    /// <summary>
    /// set services we working with, queue other connected services to shut down
    /// </summary>
    /// <returns></returns>
    public bool ChooseDevice()
    {
      // SetService reads Workingdevice.Services, so a device must be set before this is called, as
      // TryConnect does. The null check below only affects what follows.
      SetService();
      if (this.Workingdevice != null && this.Workingdevice.ConnectionStatus != null)
      {
        // A device whose link already reports Aborted is refused. TryConnect then clears
        // everything through ClearDk.
        if (Workingdevice.ConnectionStatus.Status == XDOP.ConnectionStatus.ConnectionStatusFlag.Aborted)
          return false;
        ConnectionStatus cS = Workingdevice.ConnectionStatus;
        // From here on, every change of the device's connection flag reaches
        // ChangeConnectionStatus.
        cS.ConnectionStatusFlagChanged += new ConnectionStatus.ConnectionStatusFlagChangedHandler(DKForm1_ConnectionStatusFlagChanged);
      }
      else
        return false;
      if (dlgOptions != null)
      {
        // Workingdevice is not automatically set to null => IOB
        try
        {
          // An open options dialog is switched to the new device on its own UI thread. Invoke
          // errors are ignored, so the dialog may keep showing the old state.
          dlgOptions.Invoke(new GuiElements.OptionsDialog.SetDeviceDelegate(this.dlgOptions.setDevice), Workingdevice);
        }
        catch (Exception ex)
        {
        }
      }
      if (Workingdevice != null)
      {
        // An MCU5 treadmill whose transport parameter contains "115200" skips explicit service
        // loading. Every other device loads its services now, except the three excluded service
        // types.
        if (!(Workingdevice is XDOP.schemas_galdevia_org.device.IDMCU5Treadmill && Workingdevice.GetTransportObject().Parameter.Contains("115200")))
        {
          this.ServicesToLoad.Clear();
          foreach (CodeGenerator.IServiceObject s in Workingdevice.Services)
          {
            if (!s.ServiceType.Equals(XDOP.schemas_galdevia_org.service.SunTechTangoStressBPBridge.CodeGeneratorServiceType)
              && !s.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillProfileEditor.CodeGeneratorServiceType)
              && !s.ServiceType.Equals(XDOP.schemas_galdevia_org.service.DataLogger.CodeGeneratorServiceType)
              && !s.ServiceLoaded)
            {
              // ServicesToLoad is filled first, so the SHOWLOADSERVICEDIALOG observer can show the
              // complete list. A cancel empties the list and returns false, which makes TryConnect
              // clear the device.
              ServicesToLoad.Add(s.ServiceId);
              if (CancelSearch)
              {
                CancelSearch = false;
                ServicesToLoad.Clear();
                UpdateObservers(REMOVESERVICETOLOAD);
                return false;
              }
            }
          }
          if (ServicesToLoad.Count > 0)
          {
            UpdateObservers(SHOWLOADSERVICEDIALOG);
            foreach (CodeGenerator.IServiceObject s in Workingdevice.Services)
            {
              if (!s.ServiceType.Equals(XDOP.schemas_galdevia_org.service.SunTechTangoStressBPBridge.CodeGeneratorServiceType)
              && !s.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillProfileEditor.CodeGeneratorServiceType)
              && !s.ServiceType.Equals(XDOP.schemas_galdevia_org.service.DataLogger.CodeGeneratorServiceType))
              {
                if (!s.ServiceLoaded)
                {
                  // Each loaded service is removed from the list, and REMOVESERVICETOLOAD lets the
                  // dialog update itself. A cancel is checked after every service.
                  s.LoadService();
                  ServicesToLoad.Remove(s.ServiceId);
                  UpdateObservers(REMOVESERVICETOLOAD);
                }
                if (CancelSearch)
                {
                  CancelSearch = false;
                  ServicesToLoad.Clear();
                  UpdateObservers(REMOVESERVICETOLOAD);
                  return false;
                }
              }
            }
          }
        }
      }
      // These notifications are sent only after a complete success; the early returns above send
      // none of them.
      this.UpdateObservers(NEWDEVICE);
      this.UpdateObservers(CONNECTIONSTATUS);
      this.UpdateObservers(NEWAPPTITEL);
      this.UpdateObservers(STATUS);
      return true;
    }
    /// <summary>
    /// Methode zum erstmaligen Verbindungsaufbau. Alle notwendigen Schritte werden hier ausgeführt
    /// </summary>
    private bool TryConnect()
    {
      // A cancel left over from before is consumed here. It is reset to false, and the attempt
      // counts as failed.
      if (this.CancelSearch)
      {
        this.CancelSearch = false;
        return false;
      }
      if (this.MyConnection == null)
      {
        CurrentStatus = "$$NOConnectionChosen$$";
        this.UpdateObservers(STATUS); this.UpdateObservers(CONNECTIONSTATUS);
      }
      try
      {
        CodeGenerator.IDeviceObject device;
        Failures fc;
        // myc is passed by ref, so the detected protocol, serial number and model name end up in
        // the current connection. Any exception other than a thread abort makes the method return
        // false.
        if (this.ConnectToParameters(ref this.myc, out device, out fc) == false)
        {
          return false;
        }
        else
        {
          if (device == null)
          {
            return false;
          }
          else
          {
            Workingdevice = device;
            // If a cancel arrives after the device was found, that device is disposed and cleared
            // again, so no half-set-up connection remains.
            if (this.CancelSearch)
            {
              this.CancelSearch = false;
              this.Workingdevice.DisposeDevice();
              this.Workingdevice = null;
              return false;

            }
            bool connectionsuccess = false;
            connectionsuccess = this.ChooseDevice();
            // When ChooseDevice fails, for example on an aborted link or a cancel while services
            // load, ClearDk removes the device and its services again.
            if (!connectionsuccess)
              this.ClearDk();
            return connectionsuccess;
          }
        }
      }
      catch (Exception ex)
      {
        if (ex is System.Threading.ThreadAbortException)
          throw ex;
        return false;
      }
    }
    private void ChangeConnectionStatus(object parameters)
    {
      // Expects an object array holding the ConnectionStatus and the new flag, as built by
      // DKForm1_ConnectionStatusFlagChanged.
      ConnectionStatus statuso = (ConnectionStatus)((object[])parameters)[0];
      ConnectionStatus.ConnectionStatusFlag statusFlag = (ConnectionStatus.ConnectionStatusFlag)((object[])parameters)[1];


      // Not_Updated_Yet is shown as connected. Any flag not listed here leaves the previous status
      // text unchanged, but observers are still notified below.
      if (statusFlag == ConnectionStatus.ConnectionStatusFlag.Not_Updated_Yet || statusFlag == ConnectionStatus.ConnectionStatusFlag.Connected)
      {
        this.CurrentStatus = "$$StatusConnected$$";
      }
      else if (statusFlag == ConnectionStatus.ConnectionStatusFlag.Disconnected)
      {
        this.CurrentStatus = "$$StatusNotConnected$$";
      }
      else if (statusFlag == ConnectionStatus.ConnectionStatusFlag.Disturbed)
      {
        this.CurrentStatus = "$$StatusDisturbed$$";
      }
      else if (statusFlag == ConnectionStatus.ConnectionStatusFlag.Aborted)
      {
        this.CurrentStatus = "$$StatusAborted$$";
      }


      this.UpdateObservers(CONNECTIONSTATUS);
      this.UpdateObservers(STATUS);
      // On a lost or disturbed link, the options dialog drops its device. The call is direct, and
      // errors are only logged.
      if (statusFlag == ConnectionStatus.ConnectionStatusFlag.Disconnected || statusFlag == ConnectionStatus.ConnectionStatusFlag.Aborted || statusFlag == ConnectionStatus.ConnectionStatusFlag.Disturbed)
      {
        try
        {
          if (this.dlgOptions != null)
            this.dlgOptions.setDevice(null);
        }
        catch (Exception ex)
        {
          logger.Error("error committing connection status to options dialog", ex);
        }
      }

    }
    private void DKForm1_ConnectionStatusFlagChanged(ConnectionStatus status, ConnectionStatus.ConnectionStatusFlag statusFlag)
    {
      // Each flag change is handled on a new thread rather than on the thread that raised the
      // event, so observer updates and dialog calls run separately from the device's notification.
      Thread t = new Thread(ChangeConnectionStatus);
      t.Name = "Change Connection Status";
      t.Start(new object[] { status, statusFlag });
    }
    #endregion
    #region Searching
    #region Properties
    public WelreDor.GuiElements.Search searchform
    {
      get { return Mysearchform; }
      set { this.Mysearchform = value; }
    }
    #endregion

    /// <summary>
    /// Expects the object array built for AutoSearch. It creates the search window once and
    /// registers it as an argument observer. The window's HandleCreated pulses
    /// syncObjectStartSearch, which releases the AutoSearch thread waiting for it. If the window
    /// already exists, the pulse is sent here directly instead.
    /// </summary>
    internal void ShowSearchForm(object FormHandle)
    {
      try
      {
        if (this.searchform == null)
        {
          this.searchform = new WelreDor.GuiElements.Search(this);
          this.searchform.SetEnableSelecting((bool)((object[])FormHandle)[1]);
          this.searchform.HandleCreated += new EventHandler(searchform_HandleCreated);
          this.searchform.HandleDestroyed+=new EventHandler(searchform_HandleDestroyed);
          AddObserver(searchform);
          
          if(((object[])FormHandle)[0]!=null)
          {
            ((Form)((object[])FormHandle)[0]).Invoke(new Form1.ShowDialogInFrontOfMe(((Form1)((object[])FormHandle)[0]).ShowMyWindowInFrontOfMe), searchform);
          }
          else
          {
            this.searchform.Show();
          }

        }
        else
        {
          lock (this.syncObjectStartSearch)
          {
            Monitor.Pulse(this.syncObjectStartSearch);
          }
        }
      }
      catch (Exception ex)
      {
        // A failure here forgets the window, so the next search creates a new one.
        this.searchform = null;
      }
    }

    void searchform_HandleDestroyed(object sender, EventArgs e)
    {
      // Clearing the reference lets the next AutoSearch create a fresh window, and DoFlashUpdate
      // checks it to refuse an update during a search.
      searchform = null;
    }

    void searchform_HandleCreated(object sender, EventArgs e)
    {
      // Signals AutoSearch, which waits inside Monitor.Wait until the search window has a handle
      // and can receive notifications.
      lock (this.syncObjectStartSearch)
      {
        Monitor.Pulse(this.syncObjectStartSearch);
      }
    }

    #region Properties
    /// <summary>
    /// Shared cancel flag. It is set by the Connecting form's cancel handler, by Dispose and by
    /// other callers. Connect, ConnectToParameters, ChooseDevice and AutoSearch poll it between
    /// steps and usually reset it once they have acted on it.
    /// </summary>
    public bool CancelSearch
    {
      get
      {
        return MyCancelSearch;
      }
      set
      {
        MyCancelSearch = value;
      }
    }
    /// <summary>
    /// Sum of the per-port shares added by the search threads. AutoSearch resets it to 0 at the
    /// start.
    /// </summary>
    public int currentSearchProgress = 0;
    #endregion

    /// <summary>
    /// Lock and monitor used for the handshake between AutoSearch and the thread that shows the
    /// search window.
    /// </summary>
    private object syncObjectStartSearch = new Object();
    private bool MyCancelSearch = false;
    /// <summary>
    /// True only while AutoSearch runs. TryReconnect refuses to run while it is set.
    /// </summary>
    public bool AutoSearching = false;

    #region delegation methods
    /// <summary>
    /// Runs for one port of an automatic search. It expects an object array holding the port name
    /// and this port's share of the progress. It reports AUTOSEARCHNEWDEVICE with the connection
    /// and device, or AUTOSEARCHNODEVICE, and then adds its share to currentSearchProgress.
    /// </summary>
    private void AutoSearchOnSpecificPortThreadMethod(object args)
    {
      Connection.ConnectionClass con = null;
      try
      {
        object[] argp = (object[])args;
        string port = (string)argp[0];
        CodeGenerator.IDeviceObject dev = null;
        int add = (int)argp[1];
        if (this.CancelSearch)
        {
          logger.Error("SEARCH THREAD ON COM " + port + "END");
          return;
        }
        // Every port starts from a new unsaved autodetect connection; ConnectToParameters narrows
        // the protocol down.
        con = new Connection.ConnectionClass(port, Connection.ConnectionClass.ProtocolVersion.autodetect, Connection.ConnectionClass.StatusFlags.Unsaved, "", "");
        // The port of the device already in use is not probed again. That device is reported
        // directly as found on this port.
        if (this.Workingdevice != null)
        {
          object o;
          // The v1/v2 simulation devices expose their port through GetConnectionParameter, while
          // XDOP devices expose it through their transport object.
          if (Workingdevice is RalmeTro.Treadmill_MCU4__Device_Simulation_V2)
          {
            o = ((RalmeTro.Treadmill_MCU4__Device_Simulation_V2)Workingdevice).GetConnectionParameter();
          }
          else if (Workingdevice is RalmeTro.Treadmill_MCU3_DeviceSimulation_V1)
          {
            o = ((RalmeTro.Treadmill_MCU3_DeviceSimulation_V1)Workingdevice).GetConnectionParameter();
          }
          else
          {
            o = this.Workingdevice.GetTransportObject();
          }
          if (o is XDOP.TransportObjectCOM)
          {
            XDOP.TransportObjectCOM com_connection = (XDOP.TransportObjectCOM)o;
            if (com_connection.COMParameter.Port == port)
            {
              con.MyProtocolVersion = Connection.ConnectionClass.ProtocolVersion.coscom_v3;
              dev = Workingdevice;
              m_Subject.UpdateObservers(AUTOSEARCHNEWDEVICE, new object[] { con, dev });
              currentSearchProgress += add;
              m_Subject.UpdateObservers(SEARCHPROGRESS, null);
              logger.Error("SEARCH THREAD ON COM " + port + "END");
              return;

            }
          }
          if (o is RalmeTro.Common.ConnectionParameter_V1_V2)
          {
            RalmeTro.Common.ConnectionParameter_V1_V2 con_v1v2 = (RalmeTro.Common.ConnectionParameter_V1_V2)o;
            if (con_v1v2.port == port)
            {
              // A protocol version string starting with "1" maps to coscom_v1, and any other
              // string maps to coscom_v2. For example, "1.05" gives v1 and "2.10" gives v2.
              con.MyProtocolVersion = (con_v1v2.protocolVersion.StartsWith("1"))
                ? Connection.ConnectionClass.ProtocolVersion.coscom_v1
                : Connection.ConnectionClass.ProtocolVersion.coscom_v2;
              dev = Workingdevice;
              m_Subject.UpdateObservers(AUTOSEARCHNEWDEVICE, new object[] { con, dev });
              currentSearchProgress += add;
              m_Subject.UpdateObservers(SEARCHPROGRESS, null);
              logger.Error("SEARCH THREAD ON COM " + port + "END");
              return;
            }
          }
        }
        if (this.CancelSearch)
        {
          logger.Error("SEARCH THREAD ON COM " + port + "END");
          return;
        }
        Failures failureDetails;
        if (this.ConnectToParameters(ref con, out dev, out failureDetails))
        {
          m_Subject.UpdateObservers(AUTOSEARCHNEWDEVICE, new object[] { con, dev });
        }
        else
        {
          // The message element is only filled for an access-denied failure. For a port where
          // nothing answered, it is null.
          m_Subject.UpdateObservers(AUTOSEARCHNODEVICE, new object[] { con, failureDetails==Failures.None?null:m_ResourceManager.GetString("AccessDenied") });
        }
        logger.Error("SEARCH THREAD ON COM x" + port + " END");
        currentSearchProgress += add;
        m_Subject.UpdateObservers(SEARCHPROGRESS, null);
      }
      catch (ThreadAbortException ex)
      {
        // On an abort, for example from AutoSearch after a cancel timeout, observers still get a
        // no-device result for this port, but no progress share is added.
        logger.Info("Aborted search thread!");
        m_Subject.UpdateObservers(AUTOSEARCHNODEVICE, new object[] { con, null });
      }
      catch (Exception ex)
      {
        logger.Error("SEARCH THREAD ON COM xEND", ex);
      }
    }

    public delegate DialogResult VoidDelegate();


    #endregion

    private delegate void voidVoidDelegate();

    #region public
    /// <summary>
    /// Runs a full automatic search. It shows the search window on a helper thread and waits until
    /// the window is ready. Then it starts one probe thread per COM port, waits for all of them,
    /// and finally resets the search state. Expects the object array of owner form and the
    /// selecting flag.
    /// </summary>
    public void AutoSearch(object arFormbool)
    {
      this.UpdateObservers(STARTCONNECT);
      System.Threading.Thread ts = new Thread(ShowSearchForm);
      ts.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
      // The lock is taken before the window thread starts, and Monitor.Wait releases it. This way
      // the pulse from ShowSearchForm or the window's HandleCreated cannot arrive before this
      // thread waits for it.
      lock (this.syncObjectStartSearch)//wait on form show search
      {
        this.AutoSearching = true;
        this.IsSearching = true;
        ts.Start(arFormbool);
        Monitor.Wait(this.syncObjectStartSearch);
      }
      try
      {
        if (this.CancelSearch)
        {
          this.CancelSearch = false;
          ts.Abort();
          ts.Join();
          this.AutoSearching = false;
          this.IsSearching = false;
          return;
        }

        this.CancelSearch = false;
        currentSearchProgress = 0;
        this.UpdateObservers(SEARCHSTARTED);
        m_Subject.UpdateObservers(SEARCHSTARTED, null);
        List<string> PortenNamenListe = GeneralSources.Com.ComPortLister.ListComPorts();
        // Sorting is plain string order, so "COM10" comes before "COM2".
        PortenNamenListe.Sort();//improve order of search
        m_Subject.UpdateObservers(SEARCHCOUNTPORTSTOSEARCHON, new object[] { PortenNamenListe.ToArray() });
        //start threads for every com that is open
        List<Thread> ListWaitSearching = new List<Thread>();

        if (this.CancelSearch)
        {
          ts.Abort();
          ts.Join();
          this.AutoSearching = false;
          this.IsSearching = false;
          return;
        }
        foreach (string com in PortenNamenListe)
        {
          Thread ts1 = new Thread(AutoSearchOnSpecificPortThreadMethod);
          ts1.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

          ListWaitSearching.Add(ts1);
          // The probe threads run in STA, like the other threads in this class that create device
          // or window objects.
          ts1.SetApartmentState(System.Threading.ApartmentState.STA);
          logger.Error("SEARCH THREAD ON COM " + com + " STARTED");
          ts1.Name = m_ResourceManager.GetString("SearchOn") + " " + com;
          // Each port receives the integer share 100 / port count. For example, three ports get 33
          // each, so the total reaches 99. With no ports, the loop body never runs and the
          // division is never evaluated.
          ts1.Start(new object[] { com, (100 / PortenNamenListe.Count) });
        }
        //wait for threads to join or cancel them
        int TimeToAbortThreadsAfterCancel = 20;
        // Threads are joined one after another in one-second steps. After a cancel, the shared
        // countdown of 20 steps is decremented once per second, whichever thread is being waited
        // on. When it reaches 0, each thread still alive is aborted in turn.
        foreach (Thread tt in ListWaitSearching)
        {
          bool abortHasBeenCalled = false;
          while (tt.IsAlive)//wait
          {
            tt.Join(1000);
            if (this.CancelSearch)
            {
              if (TimeToAbortThreadsAfterCancel > 0)
                TimeToAbortThreadsAfterCancel--;
              if (!abortHasBeenCalled && TimeToAbortThreadsAfterCancel == 0)
              {
                abortHasBeenCalled = true;
                logger.Info("Search thread aborted!");
                tt.Abort();
              }
            }
          }
        }
        // After a cancelled search, the current device's status is replayed through the normal
        // handler, so the status text is correct again. Without a device, observers only get
        // CONNECTIONSTATUS.
        if (CancelSearch)
        {
          CancelSearch = false;
          if (this.Workingdevice != null)
          {
            DKForm1_ConnectionStatusFlagChanged(this.Workingdevice.ConnectionStatus, this.Workingdevice.ConnectionStatus.Status);
          }
          else
          {
            this.UpdateObservers(CONNECTIONSTATUS);
          }
        }
        this.IsSearching = false;
        this.UpdateObservers(SEARCHFINISHED);
        m_Subject.UpdateObservers(SEARCHFINISHED, null);
        // Waits until the window thread has finished before the final notifications are sent.
        ts.Join();
        this.IsSearching = false;
        this.UpdateObservers(SEARCHFINISHED);
        m_Subject.UpdateObservers(SEARCHFINISHED, null);
        // A search that ends without a working device also drops the current connection and shows
        // the not-connected status.
        if (Workingdevice == null)
        {
          MyConnection = null;
          this.CurrentStatus = "$$StatusNotConnected$$";
          this.UpdateObservers(STATUS); this.UpdateObservers(NEWDEVICE); this.UpdateObservers(NEWAPPTITEL);
        }
      }
      catch (Exception ex2)
      {
        // On an unexpected error, the state is reset, observers are released with SEARCHFINISHED,
        // and the window thread is stopped. The exception is then rethrown to the thread that
        // called this method.
        this.IsSearching = false;
        this.AutoSearching = false;
        this.CancelSearch = false;
        this.UpdateObservers(SEARCHFINISHED);
        m_Subject.UpdateObservers(SEARCHFINISHED, null);
        if (ts.IsAlive)
        {
          ts.Abort();
        }
        throw ex2;
      }
      finally
      {
        // Always runs, so StartUpConnectThread is cleared and Dispose no longer sees a search
        // running.
        this.AutoSearching = false;
        this.IsSearching = false;
        StartUpConnectThread = null;
      }
    }
    #endregion
    /// <summary>
    /// set device services to control, dlgOptions and this class
    /// </summary>
    internal void SetService()
    {
      // Each service is assigned to the field for its type; a later service of the same type
      // replaces an earlier one. Fields whose type is not found keep their old value, which is why
      // ClearDk and CloseConnection set them all to null first.
      System.Collections.Generic.ICollection<CodeGenerator.IServiceObject> list = this.Workingdevice.Services;
      foreach (CodeGenerator.IServiceObject o in list)
      {
        if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TerminalLCD4x4Panel.CodeGeneratorServiceType))
        {
          serviceUserInterface_MCU3 = (XDOP.schemas_galdevia_org.service.ISTerminalLCD4x4Panel)o;
        }
        if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TerminalLCD6x4Panel.CodeGeneratorServiceType))
        {
          serviceUserInterface = (XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel)o;
        }
        if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillDirectControl.CodeGeneratorServiceType))
        {
          serviceDirectControl = (XDOP.schemas_galdevia_org.service.ISTreadmillDirectControl)o;
        }
        if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillGeneralConfig.CodeGeneratorServiceType))
        {
          serviceGeneralConfig = (XDOP.schemas_galdevia_org.service.ISTreadmillGeneralConfig)o;
        }
        if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillOptions.CodeGeneratorServiceType))
        {
          serviceOptions = (XDOP.schemas_galdevia_org.service.ISTreadmillOptions)o;
        }
        if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillUserControl.CodeGeneratorServiceType))
        {
          serviceUserControl = (XDOP.schemas_galdevia_org.service.ISTreadmillUserControl)o;
        }

      }
    }
    #region connection
    /// <summary>
    /// Diese Methode speichert die Verbindungsdaten in die im Dialog bestimmte Datei
    /// </summary>
    /// <param name="saveAs"></param>
    public void SaveConnection(bool saveAs)
    {
      // Without a connection, there is nothing to save, and only an error message is shown.
      if (MyConnection == null)
      {
        MyMessageBox.Show((m_ResourceManager.GetString("NoConnectionToSave")), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                               MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        return;
      }
      // The file dialog only appears for "save as" or a connection that has never been saved.
      // Otherwise the existing file is overwritten silently. Cancelling the dialog saves nothing.
      if (saveAs || MyConnection.FileName == null)
      {
        SaveFileDialog dlg = new SaveFileDialog();
        dlg.Title = m_ResourceManager.GetString("SaveFile");
        dlg.CheckPathExists = true;
        if (MyConnection.FileName != null)
          dlg.FileName = MyConnection.FileName;
        dlg.Filter = "ccc files (*.ccc)|*.ccc|All files (*.*)|*.*";
        dlg.FilterIndex = 0;
        dlg.InitialDirectory = MyConfiguration.DataFolder;
        dlg.RestoreDirectory = true;
        if (dlg.ShowDialog() == DialogResult.OK)
        {
          MyConnection.FileName = dlg.FileName;
          MyConfiguration.addLastConnectionFile(dlg.FileName);
        }
        else
          return;
      }
      try
      {
        // The connection is written as UTF-16 text and replaces the whole file. Any I/O error is
        // logged and shown to the user; it is not thrown.
        StreamWriter file = new StreamWriter(MyConnection.FileName, false, Encoding.Unicode);
        file.Write(MyConnection.WriteConnectionToString());
        file.Close();
        MyConfiguration.save(); // the recent files list leaves out files that did not exist yet
      }
      catch (Exception ex)
      {
        logger.Error("error saving file", ex);
        MyMessageBox.Show((m_ResourceManager.GetString("ErrorSave") + " " + m_ResourceManager.GetString("ErrorMessage") + " " + ex.Message), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                               MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
      }
    }
    /// <summary>
    /// If the current connection has a file, the current connection will be saved as a autosave file in the last used connections folder
    /// </summary>
    private void AutoSaveConnection()
    {
      // Used only when CloseConnection is told to save automatically, that is at shutdown. An
      // unsaved connection is written to the "Recent files" folder under a numbered autosave name,
      // and the current file name is added to the recent list in every case.
      string lastConnectionsFolder = Path.Combine(MyConfiguration.DataFolder, "Recent files");
      int counterAutoSaveFiles = 0;
      if (MyConnection == null) return;
      if (!Directory.Exists(lastConnectionsFolder))
      {
        Directory.CreateDirectory(lastConnectionsFolder);
      }
      else//count existing autosave files
      {
        string[] fileOverview = Directory.GetFiles(lastConnectionsFolder);
        foreach (string f in fileOverview)
        {
          // Every file whose full path contains "autosave" is counted. The count becomes the
          // number in the next autosave name.
          if (f.Contains("autosave"))
            counterAutoSaveFiles++;
        }

      }
      if (MyConnection.Status != Connection.ConnectionClass.StatusFlags.Saved)
      {
        //write file
        try
        {
          // For example, with two existing autosave files and port "COM3", the name is
          // "autosave_2_COM3.ccc" in the recent folder. The connection's FileName is changed to
          // this path.
          MyConnection.FileName = Path.Combine(lastConnectionsFolder, "autosave_" + counterAutoSaveFiles.ToString() + "_" + Path.GetFileName(MyConnection.Port) + ".ccc"); // a port may be a path
          StreamWriter file = new StreamWriter(MyConnection.FileName, false, Encoding.Unicode);
          file.Write(MyConnection.WriteConnectionToString());
          file.Close();
        }
        catch (Exception ex)
        {
          logger.Error("Error autosave, file name: " + MyConnection.FileName, ex);
        }
      }
      if (MyConfiguration != null)
      {
        MyConfiguration.addLastConnectionFile(MyConnection.FileName);
      }
    }

    /// <summary>
    /// closes old connection and restore the chosen connection with all data in it
    /// </summary>
    public bool OpenConnection()
    {
      OpenFileDialog dlg = new OpenFileDialog();
      dlg.Title = m_ResourceManager.GetString("OpenFile");
      dlg.Filter = "ccc files (*.ccc)|*.ccc|All files (*.*)|*.*";
      dlg.FilterIndex = 0;
      dlg.InitialDirectory = MyConfiguration.DataFolder;
      dlg.CheckFileExists = true;
      dlg.RestoreDirectory = true;
      if (dlg.ShowDialog() == DialogResult.OK)
      {
        // The current connection is closed first, with a save prompt. Cancelling that prompt keeps
        // the current connection and returns false.
        if (!this.CloseConnection(false, true))
          return false;
        try
        {
          this.OpenConnectionFromFile(dlg.FileName);
          this.UpdateObservers(NEWCONNECTION);

        }
        catch (Exception ex)
        {
          // Any error while reading the chosen file is reported only as false, without a message.
          return false;
        }
        return true;
      }
      return false;
    }
    /// <summary>
    /// Diese Methode setzt die verbindung zum gewünschten Port
    /// </summary>
    public void OpenConnectionFromFile(string File)
    {
      // Only replaces the connection object; nothing is connected here. Connect uses this
      // connection next time.
      MyConnection = Connection.ConnectionClass.CreateConnectionFromFile(File);
      UpdateObservers(NEWAPPTITEL);
      MyConfiguration.addLastConnectionFile(File);
    }
    #endregion
    #region shows dialogs
    /// <summary>
    /// Diese Methode zeigt dem Anwender den Dialog zum Einstellen der allgemeinen
    /// Eigenschaften der Tool's an.
    /// </summary>
    public void ShowGeneralSettings()
    {
      // Only one settings dialog is allowed. An existing one is brought to the front on its own
      // thread, and errors doing so are ignored.
      if (dlgSettings != null)
      {
        try
        {
          if (dlgSettings.InvokeRequired)
          {
            dlgSettings.Invoke(new voidVoidDelegate(this.dlgSettings.Activate), null);
          }
          else
            dlgSettings.Activate();
        }
        catch (Exception ex)
        {
        }
        return;
      }
      // The dialog runs modally on its own STA thread, so the caller is not blocked. Both cultures
      // are set from the caller's UI culture, so texts and number formats match the selected
      // language.
      Thread t = new Thread(new ThreadStart(this.ShowGeneralSettingsThread));
      t.SetApartmentState(System.Threading.ApartmentState.STA);
      t.CurrentCulture = t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
      t.Start();
    }
    public void ShowGeneralSettingsThread()
    {
      dlgSettings = new GuiElements.GeneralSettings(MyConfiguration);
      dlgSettings.ConfigChanged += new CommonClasses.VoidDelegate(dlg_ConfigChanged);
      // ShowDialog blocks this thread until the dialog closes; clearing the reference afterwards
      // allows the next call to open a new dialog.
      dlgSettings.ShowDialog();
      dlgSettings = null;
    }

    private void dlg_ConfigChanged()
    {
      UpdateObservers(NEWCONFIGURATION);
    }
    /// <summary>
    /// Diese Methode zeigt dem Anwender einen Dialog zum bearbeiten der zurzeit angemeldeten Person an.
    /// </summary>
    public void showPersonDataDialog()
    {
      // Person data needs a real user control service. The v1/v2 simulation service and a missing
      // service both lead to the coscomV3needed error message.
      if (serviceUserControl == null || serviceUserControl is RalmeTro.Common.UserControl_Service_Simulation_V1_V2)
      {
        MyMessageBox.Show(m_ResourceManager.GetString("coscomV3needed"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                               MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        return;
      }
      if (MyPersonDataDialog != null)
      {
        MyPersonDataDialog.BringToFront();
      }
      else
      {
        MyPersonDataDialog = new GuiElements.PersonDataDialog();
        // The reference is cleared when the dialog closes, so the next call creates a new dialog
        // instead of bringing a closed one to the front.
        MyPersonDataDialog.FormClosing+=new FormClosingEventHandler(MyPersonDataDialog_FormClosing);
        MyPersonDataDialog.setService(serviceUserControl);
        MyPersonDataDialog.Show();
      }

    }

    void MyPersonDataDialog_FormClosing(object sender, FormClosingEventArgs e)
    {
      MyPersonDataDialog = null;
    }

    private void SetWindowStateOptionsToNormal()
    {
      // Runs on the options dialog's UI thread through Invoke from showOptionsMethod.
      if (dlgOptions != null && dlgOptions.WindowState==FormWindowState.Minimized)
      {
        dlgOptions.WindowState= FormWindowState.Normal;
      }
    }
    /// <summary>
    /// Diese Funktion zeigt die Optionen in einem eigenen Dialog an
    /// </summary>
    public void showOptionsMethod(string restoreFileName, pelroRix.FailSafeComponent fs)
    {
      // An existing options dialog is restored and activated on its UI thread. If Invoke fails,
      // the dialog is disposed if possible and forgotten, and a new one is created below.
      if (dlgOptions != null)
      {
        try
        {
          if (dlgOptions.WindowState == FormWindowState.Minimized)
          {
            dlgOptions.Invoke(new voidVoidDelegate(SetWindowStateOptionsToNormal), null);
          }
          dlgOptions.Invoke(new voidVoidDelegate(dlgOptions.Activate));
          return;
        }
        catch (Exception ex)
        {
          try
          {
            dlgOptions.Invoke(new voidVoidDelegate(dlgOptions.Dispose), null);
          }
          catch (Exception ex11)
          {
          }
          dlgOptions = null;
        }
      }
      // As with the settings dialog, the options dialog gets its own STA thread with the caller's
      // UI culture. The argument array holds the restore file name and the fail-safe component.
      System.Threading.Thread newwindowThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(ShowOptions));
      newwindowThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
      newwindowThread.SetApartmentState(System.Threading.ApartmentState.STA);
      newwindowThread.Start(new object[] { restoreFileName, fs });
    }
    public void ShowOptions(object threadarg)
    {
      try
      {
        object[] parameters = (object[])threadarg;
        this.dlgOptions = new GuiElements.OptionsDialog();
        ControlConfiguration ctlConfig = ControlConfiguration.getInstance();
        

        // The window position and size are restored from the stored control configuration, or the
        // dialog is centred when none is stored.
        if (ctlConfig.OptionsViewDefaultLocationAndSize == null)
        {
          dlgOptions.StartPosition = FormStartPosition.CenterScreen;
        }
        else
        {
          dlgOptions.StartPosition = FormStartPosition.Manual;
          dlgOptions.Location = ctlConfig.OptionsViewDefaultLocationAndSize.Location;
          dlgOptions.Size = ctlConfig.OptionsViewDefaultLocationAndSize.Size;
          if (ctlConfig.OptionsViewDefaultLocationAndSize.WasMaximized)
          {
            dlgOptions.WindowState = FormWindowState.Maximized;
          }
        }

        dlgOptions.setFailsafeComponent((pelroRix.FailSafeComponent)parameters[1]);
        if (parameters[0] != null)
          dlgOptions.LoadRestoreFile((string)parameters[0]);
        // Without a device or an options service, the dialog still opens, for example to work on a
        // restore file. The post-processing below is skipped in that case.
        if (this.Workingdevice == null || this.serviceOptions == null)
        {
          dlgOptions.ShowDialog();
          dlgOptions = null;
          return;
        }
        dlgOptions.setDevice(this.Workingdevice);
        dlgOptions.ShowDialog();
        dlgOptions = null;
        if (MyConnection != null && Workingdevice != null)
        {
          // After the options dialog closes, the serial number of an MCU4 or MCU5 treadmill is
          // read again. For example, 'A','B','C' and 123 give "ABC123", so changes made in the
          // dialog reach the connection and the title.
          if (Workingdevice is XDOP.schemas_galdevia_org.device.MCU4Treadmill || Workingdevice is XDOP.schemas_galdevia_org.device.MCU5Treadmill)
          {
            char a = ' ';
            char b= ' ';
            char c= ' ';
            uint d = 0;
            serviceGeneralConfig.GetSerialNumber(ref a, ref b, ref c, ref d);
            MyConnection.serialnumber = a.ToString() + b.ToString() + c.ToString() + d.ToString();
          }
        }
        UpdateObservers(NEWAPPTITEL);
        UpdateObservers(OPTIONSDIALOGCLOSED);
      }
      catch (Exception ex)
      {
        logger.Error("Error show options: " + ex.Message + "," + ex.StackTrace);
        // Any error while showing the dialog is logged with its stack trace, shown as a general
        // error, and the dialog reference is cleared.
        MyMessageBox.Show(m_ResourceManager.GetString("ErrorGeneral"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                               MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        this.dlgOptions = null;
      }
    }

    #endregion
    #region New connection, retry and close connection
    /// <summary>
    /// create a new connection, stop if new connection stating is canceled by returning false
    /// </summary>
    /// <returns></returns>
    public bool CreateNewConnection(out bool autosearch)
    {
      // Returns true only when the user confirmed a new port and protocol. On false, autosearch
      // tells the caller whether the dialog asked for an automatic search instead.
      autosearch = false;
      if (Workingdevice != null && Workingdevice.ConnectionStatus.Status == ConnectionStatus.ConnectionStatusFlag.Connected)
      {
        if (DialogResult.No == MyMessageBox.Show(m_ResourceManager.GetString("ConnectionOpen"), m_ResourceManager.GetString("Question"), MessageBoxButtons.YesNo,
                                 MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly))
        {
          //break creation, nothings changed
          return false;
        }
      }
      // Closes the previous connection with a save prompt. Cancelling that prompt aborts the whole
      // creation.
      if (!CloseConnection(false, true))// close connection and save it
        return false;//abbruch durch benutzer
      //Show the connection dialog
      Connection.NewConnectionDlg dlg = new Connection.NewConnectionDlg();
      DialogResult res = dlg.ShowDialog();
      if (res == DialogResult.OK)
      {
        this.MyConnection = new Connection.ConnectionClass(dlg.Port, dlg.PVersion, Connection.ConnectionClass.StatusFlags.Unsaved, "", "");
        UpdateObservers(NEWAPPTITEL);
        return true;
      }
      else
      {
        // Retry in the new-connection dialog means "search automatically"; Cancel or any other
        // result just aborts.
        autosearch = (res == DialogResult.Retry);
        return false;
      }
    }
    internal void ReShowTryReconnect()
    {
      // Asks observers to show the reconnect offer again.
      UpdateObservers(SHOWTRYRECONNECT);
    }
    public void deleteCoscomCache()
    {
      try
      {
        // Deletes only the .bin files in the XDOP description cache folder, which init sets to the
        // data folder. Errors are logged and not thrown.
        string cachepath = XDOP.XDOPCore.GetInstance().DescriptionCachePath;
        if (Directory.Exists(cachepath))
        {
          foreach (string file in Directory.GetFiles(cachepath))
            if (file.EndsWith(".bin"))
              File.Delete(file);
        }
      }
      catch (Exception ex)
      {
        logger.Error("Error deleting coscom cache", ex);
      }
    }
    public void TryReconnect(object parentRectangle)
    {

      // Expects an object array of the parent Rectangle and the connection to retry. During an
      // automatic search the user is told to wait, and the reconnect offer is shown again.
      if (AutoSearching)
      {
        MyMessageBox.Show(m_ResourceManager.GetString("WaitAutosearchDone"), m_ResourceManager.GetString("Information"), MessageBoxButtons.OK,
                               MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        UpdateObservers(SHOWTRYRECONNECT);
        return;
      }
      try
      {
        if (this.Workingdevice != null)
          this.Workingdevice.DisposeDevice();
        this.Workingdevice = null;
      }
      catch (Exception ex)
      {
      }
      // Closes without a save prompt, because the same connection is set again right after.
      this.CloseConnection(false, false);
      this.MyConnection = (Connection.ConnectionClass)((Object[])parentRectangle)[1];
      // A failed attempt shows the reconnect offer again, so the user can keep retrying.
      if (!this.Connect(((Object[])parentRectangle)[0], true))
        UpdateObservers(SHOWTRYRECONNECT);
    }
    public void TryReconnectOnce(object parentRectangle)
    {
      try
      {
        // Same as TryReconnect, but without the automatic-search check and without offering
        // another retry. It is used after a flash update through TRYRECONNECTONCE.
        if (this.Workingdevice != null)
          this.Workingdevice.DisposeDevice();
        this.Workingdevice = null;
      }
      catch (Exception ex)
      {
      }
      this.CloseConnection(false, false);
      this.MyConnection = (Connection.ConnectionClass)((Object[])parentRectangle)[1];
      this.Connect(((Object[])parentRectangle)[0], true);
    }

    
    public bool CheckifOldConnectionIsSaved()
    {
      // Returns false only when the user cancels. Yes saves through SaveConnection, and even if
      // that save dialog is then cancelled, this method still returns true.
      if (MyConnection != null && MyConnection.Status != Connection.ConnectionClass.StatusFlags.Saved)
      {
        DialogResult res;
        if (MyConnection.Status == Connection.ConnectionClass.StatusFlags.Modified)
          res = MyMessageBox.Show((m_ResourceManager.GetString("SaveModifiedConnectionQuestion")), m_ResourceManager.GetString("ApplicationTitel"), MessageBoxButtons.YesNoCancel,
                                 MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        else
          res = MyMessageBox.Show((m_ResourceManager.GetString("SaveNewConnectionQuestion")), m_ResourceManager.GetString("ApplicationTitel"), MessageBoxButtons.YesNoCancel,
                                 MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        if (res == DialogResult.Cancel)
          return false;
        else if (res == DialogResult.Yes)
        {
          SaveConnection(false);
        }
      }
      return true;
    }
    /// <summary>
    /// renew current connections events delegates due to richtextbox maybe new instance (after close window that uses richtextbox from connection class, the object will be disposed)
    /// </summary>
    internal void RenewSubscriptions()
    {
      // Runs in the background, so the subscriptions are renewed without blocking the caller.
      System.Threading.Thread renewsubscr = new Thread(ThreadRenewSubscriptions);
      renewsubscr.Start();
    }
    void ThreadRenewSubscriptions()
    {
      try
      {
        // Only XDOP devices have event subscriptions; the v1/v2 simulation devices are skipped.
        if (Workingdevice != null && !(Workingdevice is RalmeTro.Treadmill_MCU3_DeviceSimulation_V1)
          && !(Workingdevice is RalmeTro.Treadmill_MCU4__Device_Simulation_V2))
        {//xdop
          XDOPCore core = XDOPCore.GetInstance();
          int transid = core.GetTransportId(Workingdevice.GetTransportObject());
          DeviceDescription dd = Workingdevice.XDOPDevice.DeviceDescription;
          foreach (DeviceDescription.Service ser in dd.ServiceList)
          {
            // Each service of the device description is subscribed again, except the excluded
            // types. Errors are logged per service, so one failure does not stop the rest.
            if (!ser.ServiceType.Equals(XDOP.schemas_galdevia_org.service.SunTechTangoStressBPBridge.CodeGeneratorServiceType)
              && !ser.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillOptions.CodeGeneratorServiceType)
              && !ser.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillProfileEditor.CodeGeneratorServiceType)
              && !ser.ServiceType.Equals(XDOP.schemas_galdevia_org.service.SunTechTangoStressBPBridge.CodeGeneratorServiceType))
              try
              {
                XDOP.XDOPCore.GetInstance().Subscribe(transid, int.Parse(dd.DeviceIndex), ser.ServiceIndex);
              }
              catch (Exception ex)
              {
                logger.Error("Error while Renewing event subscriptions", ex);
              }
          }
        }
      }
      catch (Exception ex)
      {
        logger.Error("Error while Renewing event subscriptions", ex);
      }
    }
    /// <summary>
    /// Diese Methode schließt die bestehende Verbindung und baut die globalen Oberflächen/Datenstrukturen ab.
    /// </summary>
    /// <param name="ShutDown">connection will be closed because of application shut down</param>
    public bool CloseConnection(bool ShutDown, bool saveConnection)
    {
      // Save behaviour depends on the flags. A normal close with saving asks the user and can
      // return false. A shutdown with saving autosaves without asking. Without saving, nothing is
      // written. This is the only place where the method returns false.
      if (!ShutDown && saveConnection)
      {
        if (!this.CheckifOldConnectionIsSaved())
          return false;
      }
      else if (saveConnection) // save connection automatically
      {
        AutoSaveConnection();
      }
      // treadmill is connected - test wether running before disconnection
      if (this.Workingdevice != null && this.Workingdevice.ConnectionStatus != null
        && this.Workingdevice.ConnectionStatus.Status == ConnectionStatus.ConnectionStatusFlag.Connected)
      {
        // The stop check only runs for a connected device that has a user control or panel
        // service.
        if (this.serviceUserControl != null // service available
            || this.serviceUserInterface_MCU3 != null
            || serviceUserInterface != null)
        {
          try // ignore MCU 4 or earlier - show may cause hang on connecting
          {
            // The v1/v2 simulation devices are not asked for their mode at all.
            if (!(this.Workingdevice is RalmeTro.Treadmill_MCU3_DeviceSimulation_V1) &&
                !(this.Workingdevice is RalmeTro.Treadmill_MCU4__Device_Simulation_V2))
            {
              // Modes 1, 6 and 7 only stop the fail-safe component. Every other mode also asks
              // whether to stop the treadmill before disconnecting. Any exception in this block is
              // ignored, so the close always continues.
              byte mode = this.serviceUserControl.Mode;
              switch (mode)
              {
                case 1: // EMERGENCY STOP Mode - ignore
                case 6: // Application - ignore
                case 7: // Factory - ignore
                  UpdateObservers(STOPFAILSAFECOMPONENT);
                  break;
                default:
                  UpdateObservers(STOPFAILSAFECOMPONENT);
                  if (System.Windows.Forms.DialogResult.Yes == MyMessageBox.Show((m_ResourceManager.GetString("StopTreadmill")), m_ResourceManager.GetString("Question"), MessageBoxButtons.YesNo,
                                          MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly))
                  {
                    // The stop is sent by the first way available: press and release 'S' on the
                    // 6x4 panel, press 'S' on the 4x4 panel, or call Stop on the user control
                    // service.
                    if (this.serviceUserInterface != null)
                    {
                      this.serviceUserInterface.KeyDown('S');
                      this.serviceUserInterface.KeyUp('S');
                    }
                    else if (this.serviceUserInterface_MCU3 != null)
                    {
                      this.serviceUserInterface_MCU3.KeyDown('S');
                    }
                    else
                    {
                      this.serviceUserControl.Stop();
                    }
                  }
                  break;
              }
            }
          }
          catch (Exception ex)
          {
          }
        }
      }
      // The connection, device and all service references are cleared. The device is disposed
      // first.
      MyConnection = null;
      if (Workingdevice != null)
        Workingdevice.DisposeDevice();
      Workingdevice = null;
      serviceUserInterface = null;
      this.serviceUserInterface_MCU3 = null;
      serviceGeneralConfig = null;
      serviceDirectControl = null;
      serviceUserControl = null;
      serviceOptions = null;
      // At shutdown, observers are not notified, because the user interface may already be
      // closing.
      if (!ShutDown)
      {
        workingDeviceSetToNull = true;
        CurrentStatus = "$$StatusNotConnected$$";
        UpdateObservers(NEWDEVICE);
        UpdateObservers(STATUS);
        UpdateObservers(NEWAPPTITEL);
        UpdateObservers(CONNECTIONSTATUS);
      }
      return true;
    }
    /// <summary>
    /// returns current status text, localized
    /// </summary>
    /// <returns></returns>
    public string lookupStatus()
    {
      // Replaces a $$token$$ in CurrentStatus with its localized resource text. For example,
      // "$$SearchInfo$$ MCU5 coscom v3 COM3" matches "$$SearchInfo$$": Index + 2 and Length - 4
      // cut out "SearchInfo", whose text replaces the token, while the rest stays as written.
      string test = CurrentStatus;
      string returner = CurrentStatus;
      Regex searcher = new Regex(@"\$\$..*\$\$");
      System.Text.RegularExpressions.MatchCollection result = searcher.Matches(test);
      foreach (System.Text.RegularExpressions.Match regExmatch in result)
      {
        returner = returner.Replace(regExmatch.Value, m_ResourceManager.GetString(test.Substring(regExmatch.Index + 2, regExmatch.Length - 4)));
      }
      return returner;
    }
    #endregion
    #region Update
    public void DoFlashUpdate(pelroRix.FailSafeComponent failSafeComponent)
    {
      // A flash update needs a connected MCU5 treadmill or ladder and a fail-safe component, and
      // neither the options dialog nor the search window may be open.
      if (this.Workingdevice == null)
      {
        MyMessageBox.Show(m_ResourceManager.GetString("ConnectFirst"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                                     MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        return;
      }
      if (!(this.Workingdevice is XDOP.schemas_galdevia_org.device.MCU5Treadmill || this.Workingdevice is XDOP.schemas_galdevia_org.device.MCU5Ladder)
        || failSafeComponent == null)
      {
        MyMessageBox.Show(m_ResourceManager.GetString("MCU5Needed"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                                     MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        return;
      }

      if (dlgOptions != null || searchform != null)
      {
        MyMessageBox.Show(m_ResourceManager.GetString("CloseWindowsBeforeUpdate"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                                 MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        return;
      }
      // Called directly, so the flash dialog runs modally on the calling thread.
      this.ThreadMethodFlashUpdate(failSafeComponent);

    }
    public void ThreadMethodFlashUpdate(object failsafeComponent)
    {

      try
      {
        GuiElements.FlashUpdateDialog flashUpdate = new GuiElements.FlashUpdateDialog();
        flashUpdate.setFailsafeComponent((pelroRix.FailSafeComponent)failsafeComponent);
        flashUpdate.SetDevice(Workingdevice);
        // UpdatingFlash is true for as long as the flash dialog is open; the finally block always
        // resets it.
        this.UpdatingFlash = true;
        var res = flashUpdate.ShowDialog();
        // Yes from the flash dialog means "reconnect". Observers receive TRYRECONNECTONCE, which
        // leads to a single reconnect attempt.
        bool retry = DialogResult.Yes == res;
        if (retry)
        {
          UpdateObservers(TRYRECONNECTONCE);
        }
      }
      catch (System.Threading.ThreadAbortException ex)
      {
      }
      catch (Exception ex)
      {
        // Errors are shown in a general message pointing to the log file, where the details are
        // recorded.
        MyMessageBox.Show(m_ResourceManager.GetString("ErrorOccured") + Environment.NewLine + m_ResourceManager.GetString("SeeLogFile"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                                   MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        logger.Error("Error flash update mcu5", ex);
      }
      finally
      {
        this.UpdatingFlash = false;
      }
    }
    #endregion
    #endregion

    #region Status Propertys
    /// <summary>
    /// status text is stuff not connected
    /// </summary>
    internal string CurrentStatus = "";
    /// <summary>
    /// True only while the flash update dialog is open.
    /// </summary>
    internal bool UpdatingFlash = false;

    #region Service Helper
    /// <summary>
    /// Service references of the current device. SetService fills them, and ClearDk and
    /// CloseConnection set them back to null. The key handlers, the stop-on-close logic and the
    /// dialogs check them for null before use.
    /// </summary>
    internal XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel serviceUserInterface;
    private XDOP.schemas_galdevia_org.service.ISTerminalLCD4x4Panel serviceUserInterface_MCU3;
    internal XDOP.schemas_galdevia_org.service.ISTreadmillGeneralConfig serviceGeneralConfig;
    internal XDOP.schemas_galdevia_org.service.ISTreadmillDirectControl serviceDirectControl;
    internal XDOP.schemas_galdevia_org.service.ISTreadmillUserControl serviceUserControl;
    internal XDOP.schemas_galdevia_org.service.ISTreadmillOptions serviceOptions;
    #endregion
    #endregion
    #region Observer
    public object lockShowSearchform = new Object();
    #region Observer-Patten Pre .Net 4.0
    /// <summary>
    /// Second observer channel, which delivers a notification name together with an argument array.
    /// The search window and other argument observers register here through AddObserver, separately
    /// from the inherited string-only channel.
    /// </summary>
    GeneralSources.Observer.Complex_With_Args.Subject m_Subject = new GeneralSources.Observer.Complex_With_Args.Subject();

    public void AddObserver(GeneralSources.Observer.Complex_With_Args.IObserver observer)
    {
      this.m_Subject.AddObserver(observer);
    }

    public void RemoveObserver(GeneralSources.Observer.Complex_With_Args.IObserver observer)
    {
      this.m_Subject.RemoveObserver(observer);
    }

    #endregion
    #region Connection states
    /// <summary>
    /// Why a single-port probe failed. AutoSearchOnSpecificPortThreadMethod turns
    /// SerialPortAccessDenied into the localized access-denied message; None means nothing
    /// answered.
    /// </summary>
    public enum Failures
    {
      None,
      SerialPortAccessDenied
    }
    #endregion //Connection states
    #endregion
  }
}
