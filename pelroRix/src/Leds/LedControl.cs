/*
 * A Windows Forms control that draws one LED of a treadmill terminal panel and, when clicked,
 * starts a mode, opens a start dialog or sets a display unit through the device's services.
 * setDevice picks the service objects out of a device by service type, checks that the needed ones
 * are present, applies the panel's current LED bytes and subscribes to its LED-group and blink
 * events. Those handlers only update isActive, isBlinking and blinkstate and invalidate, so
 * OnPaint is the single place that turns the state into pixels. Each instance is told which LED it
 * is through LedGroup and LedIndex, and those two numbers pick its nibble in the panel bytes, its
 * tooltip text and its click action. The three start dialogs are held in static fields shared by
 * every LedControl, so a click on any LED sees a dialog opened from another LED.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;

using System.Windows.Forms.Design;
using System.Globalization;
using System.Threading;
using System.Resources;

using pelroRix;
using XDOP.schemas_galdevia_org.service;
using XDOP.schemas_galdevia_org.device;
using CommonClasses;
using GeneralSources.Logging;
using System.Reflection;

namespace pelroRix.Leds
{
    /// <summary>
    /// One instance per LED on the panel image; set LedGroup and LedIndex, then call setDevice, and
    /// for proportional layout call afterDesignerInit once before scale is wired up.
    /// </summary>
    public class LedControl : UserControl, IGaldeviaControl
    {
        /// <summary>
        /// Created only outside design mode; the catch in LedControl_Click logs through it.
        /// </summary>
        private log4net.ILog log;
        /// <summary>
        /// Looks up the localized texts for tooltips and message boxes; like the tooltips it stays
        /// null in design mode.
        /// </summary>
        private ResourceManager m_ResourceManager;
        /// <summary>
        /// MyToolTip only acts as a hover trigger: its own popup is cancelled and the text is shown
        /// by ShowToolTip, which stays up for 15 seconds instead of 0.5.
        /// </summary>
        private ToolTip MyToolTip;
        private ToolTip ShowToolTip;
        #region Services
        /// <summary>
        /// Source of the LEDGroups bytes and blink phase, and target of the mode-LED and unit
        /// calls.
        /// </summary>
        private ISTerminalLCD6x4Panel MyUserInterfaceService;
        private ISTreadmillOptions MyserviceOptions;
        private ISTreadmillMeasures MyserviceMeasures;
        private ISTreadmillUserControl MyserviceUserControl;
        private ISTreadmillDirectControl MyserviceDirectControl;
        private ISTreadmillGeneralConfig MyserviceGeneralConfig;
        #endregion
        /// <summary>
        /// Static, so all LED controls share one reference per dialog kind; each is cleared by its
        /// FormClosing handler, which also reopens the mutual-exclusion checks in LedControl_Click.
        /// </summary>
        private static StartProfile StartProfileDialog;
        private static StartCardio StartCardioDialog;
        private static StartTest StartTestDialog;
        /// <summary>
        /// Set while ShowTestDialog is running on its worker thread, so that method skips its body
        /// if it is entered again on this instance.
        /// </summary>
        private bool InitTest = false;
        private IContainer components;
        /// <summary>
        /// isBlinking comes from the LED-group bytes; blinkstate is the panel's common blink phase
        /// and only matters while isBlinking is true.
        /// </summary>
        private bool isBlinking;
        private bool blinkstate;
        /// <summary>
        /// Loaded in the constructor from resources embedded beside this type; dark is drawn for an
        /// off LED, bright for a lit one.
        /// </summary>
        private Bitmap bmDark;
        private Bitmap bmBright;
        private Color MyOldColor;

        /// <summary>
        /// Rebuilt by the colour setters so OnPaint always paints with the current colours.
        /// </summary>
        private Brush ActivePaintBrush;
        private Brush PassivPaintBrush;

        /// <summary>
        /// Value this LED answers to inside its group's nibble: the nibble equal to LedIndex lights
        /// it, and LedIndex + 10 lights it blinking.
        /// </summary>
        private int MyLedIndex;
        public int LedIndex
        {
            get { return MyLedIndex; }
            set { MyLedIndex = value; }
        }

        /// <summary>
        /// Selects the byte LEDGroups[LedGroup / 2] and its nibble, high for even groups and low
        /// for odd ones; e.g. group 5 reads the low nibble of byte 2.
        /// </summary>
        private int MyLedGroup;
        public int LedGroup
        {
            get { return MyLedGroup; }
            set { MyLedGroup = value; }
        }

        private bool isActive;
        private Brush MyBackgroundbrush;
        /// <summary>
        /// When false, clicks on group 0 LEDs with index 2 to 5 start nothing and fall through to
        /// the tooltip branch.
        /// </summary>
        private bool MyShowStartDialogs = true;
        public bool ShowStartDialogs
        {
            get { return MyShowStartDialogs; }
            set { MyShowStartDialogs = value; }
        }
        /// <summary>
        /// Makes the arrow keys, Return and Escape reach this control's key events instead of being
        /// used by the form for focus navigation.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Return:
                case Keys.Escape:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        private Color MyActiveLedColor;
        public Color ActiveLedColor
        {
            get { return MyActiveLedColor; }
            // Setting the colour builds a new brush at once; before the setter runs the brush
            // holds the default empty colour, which has zero alpha and paints nothing.
            set { MyActiveLedColor = value; ActivePaintBrush = new SolidBrush(Color.FromArgb(ActiveLedColor.A, ActiveLedColor.R, ActiveLedColor.G, ActiveLedColor.B)); }
        }

        private Color MyPassivLedColor;
        public Color PassivLedColor
        {
            get { return MyPassivLedColor; }
            set { MyPassivLedColor = value; PassivPaintBrush = new SolidBrush(Color.FromArgb(PassivLedColor.A, PassivLedColor.R, PassivLedColor.G, PassivLedColor.B)); }
        }

        /// <summary>
        /// LicenseManager.UsageMode is checked because it is already valid inside the constructor,
        /// where the DesignMode property is not yet set.
        /// </summary>
        private bool isDesignmode()
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return true;

            return false;
        }

        private PopupEventHandler popupeh;

        /// <summary>
        /// Location and sizes captured by afterDesignerInit; scale multiplies them by the
        /// container's growth.
        /// </summary>
        private Point initalLocation = Point.Empty;
        private Size initialSize = Size.Empty;
        private Size initialParentSize = Size.Empty;
        /// <summary>
        /// Last computed scale factors and bounds, kept as fields and overwritten by every scale
        /// call.
        /// </summary>
        private double newXScale;
        private double newYScale;
        private int newx;
        private int newy;
        private int newsizex;
        private int newsizey;

        public LedControl()
        {
            InitializeComponent();

            // In the designer there are no logger, resources or tooltips, so those fields stay
            // null there.
            if (!isDesignmode())
            {
                LoggerConfig.configLogger(CommonFunctions.LoggerPath);
                log = Logger.GetLogger(typeof(LedControl));
                m_ResourceManager = new ResourceManager("pelroRix.TextResource", Assembly.GetExecutingAssembly());

                popupeh = new PopupEventHandler(MyToolTip_Popup);

                MyToolTip = new ToolTip();
                ShowToolTip = new ToolTip();
                // Delays in milliseconds: MyToolTip waits 1.2 s on hover and would vanish after
                // 0.5 s, but its popup is cancelled anyway.
                MyToolTip.InitialDelay = 1200;
                MyToolTip.ReshowDelay = 0;
                MyToolTip.AutoPopDelay = 500;
                // A single space gives the tooltip some text, so hovering raises Popup, where the
                // real text is computed.
                MyToolTip.SetToolTip(this, " ");
                MyToolTip.Active = true;
                MyToolTip.ShowAlways = true;
                MyToolTip.Popup += popupeh;

                ShowToolTip.InitialDelay = 1200;
                ShowToolTip.ReshowDelay = 0;
                ShowToolTip.AutoPopDelay = 15000;
                ShowToolTip.SetToolTip(this, " ");
                ShowToolTip.Active = true;
                ShowToolTip.ShowAlways = true;
            }

            // Double buffering avoids flicker because blinking LEDs are invalidated on every phase
            // change.
            this.DoubleBuffered = true;

            // Bitmap(Type, string) reads a manifest resource from the namespace of the runtime
            // type.
            bmDark = new Bitmap(this.GetType(), "Button_dark.png");
            bmBright = new Bitmap(this.GetType(), "Button_bright.png");

            MyOldColor = MyActiveLedColor;

            // Brushes from the still-unset colour fields; the ActiveLedColor and PassivLedColor
            // setters replace them later.
            ActivePaintBrush = new SolidBrush(Color.FromArgb(ActiveLedColor.A, ActiveLedColor.R, ActiveLedColor.G, ActiveLedColor.B));
            PassivPaintBrush = new SolidBrush(Color.FromArgb(PassivLedColor.A, PassivLedColor.R, PassivLedColor.G, PassivLedColor.B));

            // With transparent back colour and user paint enabled, the transparent brush filled in
            // OnPaint leaves the parent visible around the round LED.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.MyBackgroundbrush = new SolidBrush(Color.Transparent);
        }

        /// <summary>
        /// Cancels MyToolTip's own bubble and hands a freshly computed text to ShowToolTip, so each
        /// hover shows current measured values rather than values from construction time.
        /// </summary>
        private void MyToolTip_Popup(object sender, PopupEventArgs e)
        {
            e.Cancel = true;
            MyToolTip.Active = false;
            MyToolTip.Active = true;
            ShowToolTip.SetToolTip(this, getToolTipText());
        }

        /// <summary>
        /// Paints the background, the bright or dark bitmap stretched to the client size, and then
        /// an ellipse of the active or passive colour over the whole area; a blinking LED follows
        /// blinkstate, any other follows isActive.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            g.FillRectangle(MyBackgroundbrush, this.ClientRectangle);

            if (isBlinking)
            {
                g.DrawImage(blinkstate ? bmBright : bmDark, 0, 0, this.Width, this.Height);
                // SourceOver blends the ellipse by its alpha, so a partly transparent LED colour
                // tints the bitmap underneath instead of hiding it.
                g.CompositingMode = CompositingMode.SourceOver;
                g.FillEllipse(blinkstate ? ActivePaintBrush : PassivPaintBrush, 0, 0, this.Width, this.Height);
            }
            else
            {
                g.DrawImage(isActive ? bmBright : bmDark, 0, 0, this.Width, this.Height);
                g.CompositingMode = CompositingMode.SourceOver;
                g.FillEllipse(isActive ? ActivePaintBrush : PassivPaintBrush, 0, 0, this.Width, this.Height);
            }
        }

        /// <summary>
        /// Builds the tooltip text for the LEDs of groups 5, 6 and 8 from live service values; it
        /// returns an empty string when the measures service is absent or the LED has no text, and
        /// "currentlyNotAvailable" when any service call or lookup in the try throws.
        /// </summary>
        public String getToolTipText()
        {
            NumberFormatInfo nfi;
            byte age = 0;
            char sex = '?';
            byte heigth = 0;
            byte weight = 0;

            String result;

            if (MyserviceMeasures != null)
            {
                try
                {
                    // Number format from the UI culture with no group separator and no decimals,
                    // so an energy of 1234.56 is shown as "1235 KJ".
                    nfi = new CultureInfo(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag, false).NumberFormat;
                    nfi.NumberGroupSeparator = "";
                    nfi.NumberDecimalDigits = 0;

                    #region Measure
                    // "0.#" keeps one optional decimal, so a MET of 3.46 is shown as 3.5 and 4.0
                    // as 4.
                    if (MyLedIndex == 5 && MyLedGroup == 6)
                        result = m_ResourceManager.GetString("currentMET") + ": " + MyserviceMeasures.MET.ToString("0.#");
                    else if (MyLedIndex == 2 && MyLedGroup == 6)
                        result = m_ResourceManager.GetString("currentKJ") + ": " + MyserviceMeasures.Energy.ToString("N", nfi) + " KJ";
                    else if (MyLedIndex == 1 && MyLedGroup == 6)
                        result = m_ResourceManager.GetString("currentWatt") + ": " + MyserviceMeasures.Power.ToString("N", nfi) + " W";
                    #endregion
                    #region PersonData
                    else if (MyLedIndex == 3 && MyLedGroup == 8)
                    {
                        // GetPersonData fills sex, age, weight and height together; each LED shows
                        // just one of them. MyserviceUserControl is not null-checked here, so a
                        // missing service ends in the catch.
                        MyserviceUserControl.GetPersonData(ref sex, ref age, ref weight, ref heigth);
                        result = m_ResourceManager.GetString("currentSex") + ": " + sex.ToString();
                    }
                    else if (MyLedIndex == 2 && MyLedGroup == 8)
                    {
                        MyserviceUserControl.GetPersonData(ref sex, ref age, ref weight, ref heigth);
                        result = m_ResourceManager.GetString("currentAge") + ": " + age.ToString();
                    }
                    else if (MyLedIndex == 1 && MyLedGroup == 8)
                    {
                        MyserviceUserControl.GetPersonData(ref sex, ref age, ref weight, ref heigth);
                        result = m_ResourceManager.GetString("currentWeight") + ": " + weight.ToString() + " kg";
                    }
                    #endregion
                    #region Step
                    else if (MyLedIndex == 2 && MyLedGroup == 5)
                    {
                        // The step is only available in modes 3 and 5; any other mode yields the
                        // "OnlyinProfileMode" text.
                        byte mode = 0;
                        mode = MyserviceUserControl.Mode;
                        switch (mode)
                        {
                            case 3:
                            case 5:
                                byte result1 = 0;
                                byte step = 0;
                                float power = 0;
                                float distance = 0;
                                byte heartRate = 0;
                                byte stage = 0;
                                string testname = "";
                                ushort position = 0;
                                ushort duration = 0;

                                // Mode 3 reads the step from GetProfileStatus, mode 5 from
                                // GetTestStatus; both fill ref locals that start at zero.
                                if (mode == 3)
                                {
                                    MyserviceUserControl.GetProfileStatus(ref result1, ref step,
                                      ref power, ref distance, ref heartRate, ref position, ref duration);

                                    result = m_ResourceManager.GetString("currentStep") + ": " + step.ToString();
                                }
                                else
                                {
                                    MyserviceUserControl.GetTestStatus(ref testname, ref result1, ref stage, ref step);

                                    result = m_ResourceManager.GetString("currentStep") + ": " + step.ToString();
                                }
                                break;
                            default:
                                result = m_ResourceManager.GetString("OnlyinProfileMode");
                                break;
                        }
                    }
                    else if (MyLedIndex == 1 && MyLedGroup == 5)
                    {
                        byte mode = 0;
                        mode = MyserviceUserControl.Mode;
                        switch (mode)
                        {
                            case 3:
                            case 5:
                                byte result1 = 0;
                                byte step = 0;
                                float power = 0;
                                float distance = 0;
                                byte heartRate = 0;
                                byte stage = 0;
                                string testname = "";
                                ushort position = 0;
                                ushort duration = 0;

                                if (mode == 3)
                                {
                                    MyserviceUserControl.GetProfileStatus(ref result1, ref step,
                                      ref power, ref distance, ref heartRate, ref position, ref duration);

                                    // Same mode split as the step LED above, but the first out
                                    // value, result1, is shown instead of the step.
                                    result = m_ResourceManager.GetString("currentNumber") + ": " + result1;
                                }
                                else
                                {
                                    MyserviceUserControl.GetTestStatus(ref testname, ref result1, ref stage, ref step);

                                    result = m_ResourceManager.GetString("currentNumber") + ": " + result1;
                                }
                                break;
                            default:
                                result = m_ResourceManager.GetString("OnlyinProfileMode");
                                break;
                        }
                    }
                    #endregion
                    else
                        return "";
                }
                catch (Exception)
                {
                    // The fallback text is read from resources inside the catch, so a failing
                    // lookup here is not caught by this method.
                    result = m_ResourceManager.GetString("currentlyNotAvailable");
                }
                return result;
            }
            else
                return "";
        }

        /// <summary>
        /// Panel handler that decodes this LED's nibble and updates isActive and isBlinking.
        /// Example: group 5 with LEDGroups[2] = 0x3C reads the low nibble 12; for LedIndex 2, 2 +
        /// 10 = 12, so the LED is active and, since 12 &gt; 10, blinking. A nibble of 10 matching
        /// LedIndex 0 lights without blinking. A byte array shorter than LedGroup / 2 + 1 throws.
        /// </summary>
        private void MyUserInterfaceService_Update_LEDGroups(byte[] newValue)
        {
            byte LEDIndexcandidate = newValue[MyLedGroup / 2];
            int candidate;
            if (MyLedGroup % 2 == 0)
            {
                candidate = (LEDIndexcandidate & 0xF0) >> 4;
            }
            else
            {
                candidate = (LEDIndexcandidate & 0x0F);
            }
            bool tempActive = this.isActive;
            bool tempBlinking = this.isBlinking;
            isActive = (MyLedIndex == candidate) || (MyLedIndex + 10 == candidate);
            isBlinking = isActive && (candidate > 10);
            // Repaints only when the state really changed, so repeated identical updates cost
            // nothing.
            if ((isActive != tempActive) || (isBlinking != tempBlinking))
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// Binds the control to a device: each service object is stored by matching its
        /// ServiceType, and a later match of the same type replaces an earlier one. Missing
        /// user-control, panel, direct-control or general-config services throw, options are
        /// required only for MCU5Treadmill and MCU4Treadmill, and the measures service is optional,
        /// though without it tooltips are empty and clicks return early.
        /// </summary>
        public void setDevice(CodeGenerator.IDeviceObject device)
        {
            ICollection<CodeGenerator.IServiceObject> serviceObjects = device.Services;
            foreach (CodeGenerator.IServiceObject serviceObject in serviceObjects)
            {
                if (serviceObject.ServiceType.Equals(TerminalLCD6x4Panel.CodeGeneratorServiceType))
                    MyUserInterfaceService = (ISTerminalLCD6x4Panel)serviceObject;
                else if (serviceObject.ServiceType.Equals(TreadmillGeneralConfig.CodeGeneratorServiceType))
                    MyserviceGeneralConfig = (ISTreadmillGeneralConfig)serviceObject;
                else if (serviceObject.ServiceType.Equals(TreadmillOptions.CodeGeneratorServiceType))
                    MyserviceOptions = (ISTreadmillOptions)serviceObject;
                else if (serviceObject.ServiceType.Equals(TreadmillMeasures.CodeGeneratorServiceType))
                    MyserviceMeasures = (ISTreadmillMeasures)serviceObject;
                else if (serviceObject.ServiceType.Equals(TreadmillUserControl.CodeGeneratorServiceType))
                    MyserviceUserControl = (ISTreadmillUserControl)serviceObject;
                else if (serviceObject.ServiceType.Equals(TreadmillDirectControl.CodeGeneratorServiceType))
                    MyserviceDirectControl = (ISTreadmillDirectControl)serviceObject;
            }

            if (MyserviceUserControl == null)
                throw new Exception("Specified device hasn't serviceType (" + TreadmillUserControl.CodeGeneratorServiceType + ")");

            if (MyUserInterfaceService == null)
                throw new Exception("Specified device hasn't serviceType (" + TerminalLCD6x4Panel.CodeGeneratorServiceType + ")");

            if ((MyserviceOptions == null) && ((device is MCU5Treadmill) || (device is MCU4Treadmill)))
                throw new Exception("Specified device hasn't serviceType (" + TreadmillOptions.CodeGeneratorServiceType + ")");

            if (MyserviceDirectControl == null)
                throw new Exception("Specified device hasn't serviceType (" + TreadmillDirectControl.CodeGeneratorServiceType + ")");

            if (MyserviceGeneralConfig == null)
                throw new Exception("Specified device hasn't serviceType (" + TreadmillGeneralConfig.CodeGeneratorServiceType + ")");

            // Applies the panel's present LED bytes before subscribing, so the LED shows the right
            // state immediately rather than after the next change; each call to setDevice adds
            // another pair of subscriptions.
            MyUserInterfaceService_Update_LEDGroups(MyUserInterfaceService.LEDGroups);
            MyUserInterfaceService.LEDGroupsChanged += new OnChangeTerminalLCD6x4PanelLEDGroups(MyUserInterfaceService_Update_LEDGroups);
            MyUserInterfaceService.BlinkStateChanged += new OnChangeTerminalLCD6x4PanelBlinkState(MyUserInterfaceService_Update_BlinkState);
        }

        /// <summary>
        /// Stores every new blink phase, but repaints only if this LED is blinking, so steady LEDs
        /// are not redrawn on each toggle.
        /// </summary>
        private void MyUserInterfaceService_Update_BlinkState(bool newValue)
        {
            if (blinkstate != newValue)
            {
                blinkstate = newValue;
                if (isBlinking)
                {
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Records the designer layout that scale works from; it needs a Parent, and must run
        /// before the first scale call because scale divides by the recorded parent size.
        /// </summary>
        public void afterDesignerInit()
        {
            initialSize = this.Size;
            initialParentSize = this.Parent.Size;
            initalLocation = this.Location;
        }

        /// <summary>
        /// Rescales position and size in proportion to the sender, which is cast to Control and
        /// taken as the new parent size. Example: parent 800 wide grown to 1200 gives 1.5, so x 100
        /// becomes 150 and width 20 becomes (int)(20 × 1.5 + 1) = 31; the added pixel keeps
        /// truncation from shrinking the LED.
        /// </summary>
        public void scale(object sender, EventArgs e)
        {
            newXScale = (1 / (float)initialParentSize.Width) * (float)((Control)sender).Width;
            newYScale = (1 / (float)initialParentSize.Height) * (float)((Control)sender).Height;

            newx = (int)((float)initalLocation.X * newXScale);
            newy = (int)((float)initalLocation.Y * newYScale);

            newsizex = (int)((float)initialSize.Width * newXScale + 1);
            newsizey = (int)((float)initialSize.Height * newYScale + 1);

            this.Location = new Point(newx, newy);
            this.Size = new Size(newsizex, newsizey);
            this.Invalidate();
        }

        /// <summary>
        /// Click handler, wired in InitializeComponent, that dispatches on LedGroup and LedIndex:
        /// group 0 indices 5 to 2 start modes or dialogs, groups 2, 3 and 4 set units, and anything
        /// else refreshes the tooltip. Every exception inside is logged and shown as an
        /// "ErrorLedClick" message box.
        /// </summary>
        public void LedControl_Click(object sender, EventArgs e)
        {
            try
            {
                // Clicks do nothing until these services are bound; general config is not checked
                // here because setDevice already throws without it.
                if ((MyUserInterfaceService == null) || (MyserviceOptions == null) || (MyserviceMeasures == null) ||
                    (MyserviceUserControl == null) || (MyserviceDirectControl == null))
                {
                    return;
                }

                #region user interaction
                // Lock mask test for this mode: blocked when the low nibble of byte 0 is all ones,
                // or bit 0x10 is set while the high nibble is not all ones. GetLockMask has to
                // fill at least one byte, otherwise lockMask[0] throws and the outer catch reports
                // it.
                if ((MyLedIndex == 5) && (MyLedGroup == 0) && (MyserviceUserControl != null) && (MyShowStartDialogs == true))
                {
                    byte mode = MyserviceUserControl.Mode;
                    byte[] lockMask = { };
                    MyserviceGeneralConfig.GetLockMask(ref lockMask);
                    if ((lockMask[0] & 0x0F) == 0x0F || (((lockMask[0] & 0x10) == 0x10) && ((lockMask[0] & 0xF0) != 0xF0)))
                    {
                        MyMessageBox.Show(m_ResourceManager.GetString("ModeNotPermitted"), m_ResourceManager.GetString("Error"),
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }
                    // In modes 1, 6 and 7 only the mode LED is switched on; in all other modes it
                    // is switched off and StartManual is called.
                    switch (mode)
                    {
                        case 1:
                        case 6:
                        case 7:
                            MyUserInterfaceService.SetModeLED((byte)1, true);
                            break;
                        default:
                            MyUserInterfaceService.SetModeLED((byte)1, false);

                            MyserviceUserControl.StartManual();
                            break;
                    }
                }
                #region ProfileMode
                else if ((MyLedIndex == 4) && (MyLedGroup == 0) && (MyserviceUserControl != null) && (MyShowStartDialogs == true))
                {
                    // A new profile dialog opens only when neither the test nor the cardio dialog
                    // exists; otherwise the existing dialog is brought forward, so at most one of
                    // the three is started from here at a time.
                    if ((StartTestDialog == null) && (StartCardioDialog == null))
                    {
                        if (StartProfileDialog == null)
                        {
                            byte[] lockMask = { };
                            MyserviceGeneralConfig.GetLockMask(ref lockMask);
                            // Blocked when bit 0x20 of byte 0 is set or its low nibble is all
                            // ones.
                            if (((lockMask[0] & 0x20) == 0x20) || ((lockMask[0] & 0x0F) == 0x0F))
                            {
                                MyMessageBox.Show(m_ResourceManager.GetString("ModeNotPermitted"), m_ResourceManager.GetString("Error"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                return;
                            }

                            MyUserInterfaceService.SetModeLED((byte)2, true);

                            StartProfileDialog = new StartProfile();
                            StartProfileDialog.FormClosing += new
                              FormClosingEventHandler(StartProfileDialog_FormClosing);
                            StartProfileDialog.setService(MyserviceUserControl, MyserviceOptions,
                              MyUserInterfaceService, MyserviceGeneralConfig);
                            StartProfileDialog.Show();
                        }
                        else
                        {
                            // An existing dialog gets the current services again, so a control
                            // bound to another device object still drives it. Invoke runs Show on
                            // the thread that owns the dialog's window.
                            StartProfileDialog.setService(MyserviceUserControl, MyserviceOptions,
                              MyUserInterfaceService, MyserviceGeneralConfig);
                            StartProfileDialog.Invoke(new VoidDelegate(StartProfileDialog.Show));
                            StartProfileDialog.Invoke(new VoidDelegate(StartProfileDialog.BringToFront));
                        }
                    }
                    else if (StartTestDialog != null)
                    {
                        // The test dialog lives on its own worker thread, so it must be shown and
                        // raised through Invoke.
                        StartTestDialog.Invoke(new VoidDelegate(StartTestDialog.Show));
                        StartTestDialog.Invoke(new VoidDelegate(StartTestDialog.BringMeToFront));
                    }
                    else if (StartCardioDialog != null)
                    {
                        StartCardioDialog.Invoke(new VoidDelegate(StartCardioDialog.Show));
                        StartCardioDialog.Invoke(new VoidDelegate(StartCardioDialog.BringToFront));
                    }
                }
                #endregion
                #region cardiomode
                else if ((MyLedIndex == 3) && (MyLedGroup == 0) && (MyserviceUserControl != null) && (MyShowStartDialogs == true))
                {
                    if ((StartTestDialog == null) && (StartProfileDialog == null))
                    {
                        if (StartCardioDialog == null)
                        {
                            byte[] lockMask = { };
                            MyserviceGeneralConfig.GetLockMask(ref lockMask);
                            // Blocked when bit 0x40 of byte 0 is set or its low nibble is all
                            // ones.
                            if (((lockMask[0] & 0x40) == 0x40) || ((lockMask[0] & 0x0F) == 0x0F))
                            {
                                MyMessageBox.Show(m_ResourceManager.GetString("ModeNotPermitted"), m_ResourceManager.GetString("Error"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                return;
                            }

                            MyUserInterfaceService.SetModeLED((byte)3, true);

                            StartCardioDialog = new StartCardio();
                            StartCardioDialog.FormClosing += new
                              FormClosingEventHandler(StartCardioDialog_FormClosing);
                            StartCardioDialog.SetServices(MyserviceMeasures, MyserviceUserControl,
                              MyserviceDirectControl, MyserviceOptions, MyUserInterfaceService, MyserviceGeneralConfig);

                            StartCardioDialog.Show();
                        }
                        else
                        {
                            StartCardioDialog.SetServices(MyserviceMeasures, MyserviceUserControl,
                              MyserviceDirectControl, MyserviceOptions, MyUserInterfaceService, MyserviceGeneralConfig);
                            StartCardioDialog.Invoke(new VoidDelegate(StartCardioDialog.Show));
                            StartCardioDialog.Invoke(new VoidDelegate(StartCardioDialog.BringToFront));
                        }
                    }
                    else if (StartTestDialog != null)
                    {
                        StartTestDialog.Invoke(new VoidDelegate(StartTestDialog.Show));
                        StartTestDialog.Invoke(new VoidDelegate(StartTestDialog.BringMeToFront));
                    }
                    else if (StartProfileDialog != null)
                    {
                        StartProfileDialog.Invoke(new VoidDelegate(StartProfileDialog.Show));
                        StartProfileDialog.Invoke(new VoidDelegate(StartProfileDialog.BringToFront));
                    }
                }
                #endregion
                #region testmode
                else if ((MyLedIndex == 2) && (MyLedGroup == 0) && (MyserviceUserControl != null) && (MyShowStartDialogs == true))
                {
                    if ((StartCardioDialog == null) && (StartProfileDialog == null))
                    {
                        // The test dialog runs on a new thread because ShowTestDialog shows it
                        // modally and blocks; the caller's cultures are copied so the dialog's
                        // resources load in the same language.
                        Thread t = new Thread(new ThreadStart(ShowTestDialog));
                        t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        t.CurrentCulture = Thread.CurrentThread.CurrentCulture;

                        t.Name = "Show Test Dialog";
                        t.Start();
                    }
                    else if (StartProfileDialog != null)
                    {
                        StartProfileDialog.Invoke(new VoidDelegate(StartProfileDialog.Show));
                        StartProfileDialog.Invoke(new VoidDelegate(StartProfileDialog.BringToFront));
                    }
                    else if (StartCardioDialog != null)
                    {
                        StartCardioDialog.Invoke(new VoidDelegate(StartCardioDialog.Show));
                        StartCardioDialog.Invoke(new VoidDelegate(StartCardioDialog.BringToFront));
                    }
                }
                #endregion
                #region speedunit
                else if ((MyLedGroup == 2) && (MyUserInterfaceService != null))
                {
                    // Maps this LED's index to the byte passed to SetSpeedUnit: 1→2, 2→1, 3→0,
                    // 4→3, any other index→0.
                    byte speedUnit = 0;
                    if (MyLedIndex == 1)
                        speedUnit = 2;
                    if (MyLedIndex == 2)
                        speedUnit = 1;
                    if (MyLedIndex == 3)
                        speedUnit = 0;
                    if (MyLedIndex == 4)
                        speedUnit = 3;

                    MyUserInterfaceService.SetSpeedUnit(speedUnit);
                }
                #endregion
                #region gradeunit
                else if ((MyLedGroup == 4) && (MyUserInterfaceService != null))
                {
                    // Index 4 sends 1, index 5 and any other index send 0.
                    byte gradeUnit = 0;
                    if (MyLedIndex == 4)
                        gradeUnit = 1;
                    if (MyLedIndex == 5)
                        gradeUnit = 0;

                    MyUserInterfaceService.SetGradeUnit(gradeUnit);
                }
                #endregion
                #region distance
                else if ((MyLedGroup == 3) && (MyUserInterfaceService != null))
                {
                    // Index 3 sends 1, index 5 sends 2, index 4 and any other index send 0.
                    byte distanceUnit = 0;
                    if (MyLedIndex == 3)
                        distanceUnit = 1;
                    if (MyLedIndex == 4)
                        distanceUnit = 0;
                    if (MyLedIndex == 5)
                        distanceUnit = 2;

                    MyUserInterfaceService.SetDistanceUnit(distanceUnit);
                }
                #endregion
                else
                {
                    // For LEDs that have tooltip text, resets MyToolTip's placeholder;
                    // getToolTipText is called only to test for an empty result, and any exception
                    // from it is ignored.
                    try
                    {
                        if (getToolTipText() != "")
                            MyToolTip.SetToolTip(this, " ");
                    }
                    catch (Exception)
                    {
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                log.Error("Error while clicking led control", ex);

                MyMessageBox.Show(m_ResourceManager.GetString("ErrorLedClick"), m_ResourceManager.GetString("Error"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
        }

        /// <summary>
        /// Runs on the worker thread started by the click handler: checks the lock mask, switches
        /// on mode LED 4 and either creates the test dialog and shows it modally on this thread, or
        /// passes the services to the existing dialog through Invoke and raises and focuses it.
        /// InitTest is cleared on every exit path.
        /// </summary>
        private void ShowTestDialog()
        {
            if (!InitTest)
            {
                InitTest = true;
                try
                {
                    byte[] lockMask = { };
                    MyserviceGeneralConfig.GetLockMask(ref lockMask);
                    // Blocked when bit 0x80 of byte 0 is set or its low nibble is all ones.
                    if (((lockMask[0] & 0x80) == 0x80) || ((lockMask[0] & 0x0F) == 0x0F))
                    {
                        MyMessageBox.Show(m_ResourceManager.GetString("ModeNotPermitted"), m_ResourceManager.GetString("Error"),
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        InitTest = false;
                        return;
                    }
                    MyUserInterfaceService.SetModeLED((byte)4, true);

                    if (null == StartTestDialog)
                    {
                        StartTestDialog = new StartTest();
                        StartTestDialog.FormClosing += new FormClosingEventHandler(StartTestDialog_FormClosing);
                        StartTestDialog.setService(MyserviceUserControl, MyserviceDirectControl, MyserviceOptions,
                          MyUserInterfaceService, MyserviceGeneralConfig);

                        // ShowDialog runs this thread's message loop until the dialog closes, so
                        // this thread owns the dialog's window; other threads reach it only
                        // through Invoke.
                        StartTestDialog.ShowDialog();
                    }
                    else
                    {
                        StartTestDialog.Invoke(new StartTest.SetServiceDelegate(StartTestDialog.setService),
                          new object[] { MyserviceUserControl, MyserviceDirectControl, MyserviceOptions, MyUserInterfaceService, MyserviceGeneralConfig });

                        StartTestDialog.Invoke(new VoidDelegate(StartTestDialog.BringMeToFront));
                        StartTestDialog.Invoke(new BoolDelegate(StartTestDialog.Focus));
                    }
                }
                catch (Exception)
                {
                    InitTest = false;
                }
            }
            InitTest = false;
        }

        #region FormClosing Events
        /// <summary>
        /// Clearing the static reference lets the next click create a fresh dialog and lets the
        /// other two start dialogs open again.
        /// </summary>
        private void StartTestDialog_FormClosing(Object sender, FormClosingEventArgs e)
        {
            StartTestDialog = null;
        }
        private void StartCardioDialog_FormClosing(Object sender, FormClosingEventArgs e)
        {
            StartCardioDialog = null;
        }
        private void StartProfileDialog_FormClosing(Object sender, FormClosingEventArgs e)
        {
            StartProfileDialog = null;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup; hooking Click here is what makes LedControl_Click receive clicks.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // LedControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "LedControl";
            this.Click += new System.EventHandler(this.LedControl_Click);
            this.ResumeLayout(false);

        }

        #region Delegates for Threads
        /// <summary>
        /// Signatures for Control.Invoke, which runs a dialog's Show, BringToFront or
        /// BringMeToFront on the thread that owns the form; BoolDelegate fits Focus, which returns
        /// bool.
        /// </summary>
        private delegate void VoidDelegate();
        private delegate bool BoolDelegate();
        #endregion
    }
}
