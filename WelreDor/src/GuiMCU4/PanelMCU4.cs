/*
 * Renders a treadmill console keyboard as a scalable panel: a language-specific background image
 * carries the printed labels, and invisible hit regions defined in a 1600 by 1239 reference layout
 * are rescaled on every resize. Mouse clicks are matched against these regions to open the speed
 * or elevation windows, toggle unit LEDs or switch modes, and hovering over other regions shows
 * LED-supplied tooltip text. The context menu is rebuilt on each opening according to the display
 * under the cursor, and its entries call reset operations on services fetched through GetService.
 * The panel must be built with a Configuration, which drives the language images, button
 * visibility and failsafe settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using log4net;
namespace WelreDor.GuiMCU4
{
	public partial class PanelMCU4 : pelroRix.GaldeviaPanel
	{
		#region Members
		/// <summary>
		/// Must be non-null before init runs, because init subscribes to its LanguageChanged event
		/// and the visibility setters save through it.
		/// </summary>
		CommonClasses.Configuration MyConfiguration;
		/// <summary>
		/// Created in init before any menu text is read; SetDisplayLanguage and every error message
		/// box depend on it.
		/// </summary>
		System.Resources.ResourceManager m_ResourceManager;
		/// <summary>
		/// These six menu items are created in init rather than in InitializeComponent, and
		/// contextMenuStrip1_LocationChanged inserts them into the menu on demand.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem tsmenuItemResetDistance;
		private System.Windows.Forms.ToolStripMenuItem tsmenuItemResetTime;
		private System.Windows.Forms.ToolStripMenuItem tsmenuItemShowPace;
		private System.Windows.Forms.ToolStripMenuItem tsmenuItemResetDisplays;
		private System.Windows.Forms.ToolStripMenuItem tsmenuItemResetEnergie;
		private System.Windows.Forms.ToolStripMenuItem tsmenuItemStopCountDown;	
		/// <summary>
		/// Signature of the LED getToolTipText methods that ToolTipRegion stores and tt_Popup calls
		/// to get the text to show.
		/// </summary>
		public delegate string stringDelegate();
		/// <summary>
		/// Kept as a field so the same handler instance is attached to toolTip1.Popup in init.
		/// </summary>
		private System.Windows.Forms.PopupEventHandler popupeh;
		/// <summary>
		/// Null while no pace window is open; IsPaceWindowShown, the pace toggle and the context
		/// menu's check mark all read this null state.
		/// </summary>
		private pelroRix.Dialogs.PaceWindow MyPaceWindow = null;
		/// <summary>
		/// Replaced by a new dialog on every stop-countdown request; no closing handler resets it.
		/// </summary>
		private GuiElements.CountDownDialog dg;
		/// <summary>
		/// Created lazily on the first speed-display click and set back to null by its FormClosing
		/// handler, so each reopen builds a fresh window.
		/// </summary>
		GuiElements.SpeedAndAcceleration MySpeedAndAccerlation;
		GuiElements.Elevation MyElevation;
		
		/// <summary>
		/// Lets the constructors tell the forms designer apart from a running program, since the
		/// designer builds the panel without a Configuration.
		/// </summary>
		private bool isDesignmode()
		{
			if(System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime){
				return true;
			}
			return false;
		}
		#endregion
		
		#region some settings
		/// <summary>
		/// Hover region whose text comes from a delegate; StartRec is in the 1600 by 1239 reference
		/// layout and Actual_Rec is its scaled copy used for hit tests.
		/// </summary>
		private struct ToolTipRegion{
		    public Rectangle StartRec;
		    public Rectangle Actual_Rec;
		    public stringDelegate MyDelegate;
		    /// <summary>
		    /// Actual_Rec starts equal to StartRec, so hit tests use reference coordinates until
		    /// the first resize recomputes it.
		    /// </summary>
		    public ToolTipRegion(Rectangle startRec, stringDelegate theDelegate){
		    	this.StartRec=startRec;
		    	this.Actual_Rec=startRec;
		    	this.MyDelegate=theDelegate;
		    }
		}
		/// <summary>
		/// Click region bound to a unit or option LED; a click inside Actual_Rec raises that LED's
		/// click handler.
		/// </summary>
		private struct OptionRegionSetting{
		    public Rectangle StartRec;
		    public Rectangle Actual_Rec;
		    public pelroRix.Leds.LedControl Led;
		    public OptionRegionSetting(Rectangle startRec,  pelroRix.Leds.LedControl led){
		    	this.StartRec=startRec;
		    	this.Actual_Rec=startRec;
		    	this.Led=led;
		    }
		}
		/// <summary>
		/// Click region that calls an EventHandler directly, used here for the four mode LEDs.
		/// </summary>
		private struct ModeRegion{
		    public Rectangle StartRec;
		    public Rectangle Actual_Rec;
		    public EventHandler MyDelegate;
		    public ModeRegion(Rectangle startRec, EventHandler theDelegate){
		    	this.StartRec=startRec;
		    	this.Actual_Rec=startRec;
		    	this.MyDelegate=theDelegate;
		    }
		}
		/// <summary>
		/// These lists hold structs, so PanelMCU4_SizeChanged has to copy each element, change it
		/// and write it back by index.
		/// </summary>
		List<ToolTipRegion> MyToolTipRegions = new List<ToolTipRegion>();
		List<ModeRegion> MyModeRegions = new List<ModeRegion>();
		/// <summary>
		/// Display rectangles start in reference coordinates and are rescaled in
		/// PanelMCU4_SizeChanged; speed and elevation are used for clicks, the others only for
		/// choosing context menu entries.
		/// </summary>
		Rectangle recDisplaySpeed = new Rectangle(197,336,286,156);
		Rectangle recDisplayElevation = new Rectangle(657,588,286,156);
		Rectangle recDisplayTime = new Rectangle(657,336,286,156);
		Rectangle recDisplayDistance = new Rectangle(197,588,286,156);
		Rectangle recDisplayIndex = new Rectangle(1117 ,336,286 ,156);
		/// <summary>
		/// Only used by the context menu to decide whether to offer the stop-countdown entry.
		/// </summary>
		Rectangle recbtStopCountDown = new Rectangle(1280, 878, 152, 223);
		List<OptionRegionSetting>MySettingOptionsRegions = new List<OptionRegionSetting>();
		/// <summary>
		/// Separate from toolTip1: toolTip1 only raises the Popup event for the whole panel, while
		/// this instance actually shows the region text.
		/// </summary>
		ToolTip tt = new ToolTip();
		#endregion
		
		#region Constructors
		/// <summary>
		/// At design time only InitializeComponent runs; at runtime this constructor always throws,
		/// so a working panel comes only from the Configuration constructor.
		/// </summary>
		public PanelMCU4()
		{
			if(!isDesignmode())throw new Exception("Configuration needed for creating panel");
			
			InitializeComponent();
		    if(!isDesignmode()){
				init();
			}
		}
		/// <summary>
		/// The configuration must be assigned before init, which subscribes to its LanguageChanged
		/// event; a null argument makes init throw.
		/// </summary>
		public PanelMCU4(CommonClasses.Configuration configuration)
		{
			InitializeComponent();
			this.MyConfiguration = configuration;
			init();			
		}
		/// <summary>
		/// Do all inits
		/// </summary>
		private void init()
		{

			// These positions and sizes replace the resource-applied layout from
			// InitializeComponent with values for the small on-screen console.
			this.uI_Button1.Location = new System.Drawing.Point(71, 384);
			this.uI_Button1.Size = new System.Drawing.Size(67, 98);
			this.uI_Button2.Location = new System.Drawing.Point(157, 384);
			this.uI_Button2.Size = new System.Drawing.Size(67, 98);
			this.uI_Button3.Location = new System.Drawing.Point(271, 384);
			this.uI_Button3.Size = new System.Drawing.Size(69, 98);
			this.uI_Button4.Location = new System.Drawing.Point(359, 384);
			this.uI_Button4.Size = new System.Drawing.Size(67, 98);
			this.uI_Button5.Location = new System.Drawing.Point(473, 384);
			this.uI_Button5.Size = new System.Drawing.Size(68, 98);
			this.uI_Button6.Location = new System.Drawing.Point(560, 384);
			this.uI_Button6.Size = new System.Drawing.Size(67, 98);
			
			this.pauseButton.Location = new System.Drawing.Point(163, 488);
			this.pauseButton.Size = new System.Drawing.Size(55, 44);
			
			this.quickStopButton.Location = new System.Drawing.Point(631, 384);
			this.quickStopButton.Size = new System.Drawing.Size(67, 98);
			
			this.coolDownButton.Location = new System.Drawing.Point(77, 488);
			this.coolDownButton.Size = new System.Drawing.Size(55, 44);
			
			this.prgButtons1.Location = new System.Drawing.Point(263, 491);
			this.prgButtons1.BackColor = System.Drawing.Color.FromArgb(89, 122, 175);
			this.prgButtons1.Size = new System.Drawing.Size(170, 37);
			

			this._DigitDisplay1.Location = new System.Drawing.Point(89, 168);
			this._DigitDisplay1.Size = new System.Drawing.Size(119, 46);
			this._DigitDisplay2.Location = new System.Drawing.Point(290, 168);
			this._DigitDisplay2.Size = new System.Drawing.Size(119, 46);
			this._DigitDisplay5.Location = new System.Drawing.Point(491,168);
			this._DigitDisplay5.Size = new System.Drawing.Size(119, 46);
			this._DigitDisplay3.Location = new System.Drawing.Point(89, 279);
			this._DigitDisplay3.Size = new System.Drawing.Size(119, 45);
			this._DigitDisplay4.Location = new System.Drawing.Point(290, 279);
			this._DigitDisplay4.Size = new System.Drawing.Size(119, 45);
			this._DigitDisplay6.Location = new System.Drawing.Point(491, 279);
			this._DigitDisplay6.Size = new System.Drawing.Size(119, 45);
			
			
			this.ledControlMANUELL.Location = new System.Drawing.Point(80, 125);
			// Chained assignment gives all four mode LEDs the same 9 by 9 size; the same pattern
			// repeats for each LED group below.
			this.ledControlMANUELL.Size = ledControlCARDIO.Size=ledControlTEST.Size=ledControlPROFILE.Size = new System.Drawing.Size(9, 9);
			this.ledControlMANUELL.BackColor = ledControlCARDIO.BackColor=ledControlTEST.BackColor=ledControlPROFILE.BackColor = System.Drawing.Color.FromArgb(89, 122, 175);
			this.ledControlPROFILE.Location = new System.Drawing.Point(122,125);
			this.ledControlCARDIO.Location = new System.Drawing.Point(164, 125);
			this.ledControlTEST.Location = new System.Drawing.Point(206, 125);
			
			this.ledControlMax.Location = new System.Drawing.Point(228, 150);
			this.ledControlMpMin.Location = new System.Drawing.Point(228, 168);
			this.ledControlKmpH.Location = new System.Drawing.Point(228, 186);
			this.ledControlmps.Location = new System.Drawing.Point(228, 203);
			this.ledControlmph.Location = new System.Drawing.Point(228, 223);
			this.ledControlMax.Size = ledControlMpMin.Size = ledControlKmpH.Size = ledControlmps.Size = ledControlmph.Size = new System.Drawing.Size(9, 9);
			this.ledControlMax.BackColor = ledControlMpMin.BackColor = ledControlKmpH.BackColor = ledControlmps.BackColor = ledControlmph.BackColor = System.Drawing.Color.FromArgb(89, 122, 175);
			
			this.ledControlm.Size = ledControlkm.Size = ledControlmiles.Size = new System.Drawing.Size(9, 9);
			this.ledControlm.Location = new System.Drawing.Point(228, 260);
			this.ledControlkm.Location = new System.Drawing.Point(228, 279);
			this.ledControlmiles.Location = new System.Drawing.Point(228, 297);
			this.ledControlm.BackColor = ledControlkm.BackColor = ledControlmiles.BackColor = System.Drawing.Color.FromArgb(89, 122, 175);

			this.ledControlpercent.Size = ledControlgrade.Size = ledControlstep.Size = ledControlnumber.Size = new System.Drawing.Size(9, 9);
			this.ledControlpercent.BackColor = ledControlgrade.BackColor = ledControlstep.BackColor = ledControlnumber.BackColor = System.Drawing.Color.FromArgb(89, 122, 175);
			this.ledControlpercent.Location = new System.Drawing.Point(429, 260);
			this.ledControlgrade.Location = new System.Drawing.Point(429, 279);
			this.ledControlstep.Location = new System.Drawing.Point(429,316);
			this.ledControlnumber.Location = new System.Drawing.Point(429, 334);
			
			this.ledControlKG.Size = ledControlYEARS.Size = ledControlSEX.Size = ledControl20.Size = ledControl21.Size = new System.Drawing.Size(9, 9);
			this.ledControlKG.BackColor = ledControlYEARS.BackColor = ledControlSEX.BackColor = ledControl20.BackColor = ledControl21.BackColor = System.Drawing.Color.FromArgb(89, 122, 175);
			this.ledControl20.Location = new System.Drawing.Point(630, 260);
			this.ledControl21.Location = new System.Drawing.Point(630, 279);
			this.ledControlSEX.Location = new System.Drawing.Point(630, 297);
			this.ledControlYEARS.Location = new System.Drawing.Point(630, 315);
			this.ledControlKG.Location = new System.Drawing.Point(630, 334);
			
			this.ledControlMET.Size = ledControlPOWER.Size = ledControlENERGIE.Size = new System.Drawing.Size(9, 9);
			this.ledControlMET.BackColor = ledControlPOWER.BackColor = ledControlENERGIE.BackColor = System.Drawing.Color.FromArgb(89, 122, 175);
			this.ledControlMET.Location = new System.Drawing.Point(630, 150);
			this.ledControlENERGIE.Location = new System.Drawing.Point(630, 204);
			this.ledControlPOWER.Location = new System.Drawing.Point(630, 224);

			// From here on language changes re-run SetDisplayLanguage, swapping the background and
			// button images and the menu texts.
			MyConfiguration.LanguageChanged += MyConfiguration_LanguageChanged;

			// The resource manager must exist before SetDisplayLanguage and the menu item creation
			// below, which both read strings from it.
			this.m_ResourceManager = new System.Resources.ResourceManager("WelreDor.TextResource", System.Reflection.Assembly.GetExecutingAssembly());
			// Runs before the menu items exist, so the menu text part of SetDisplayLanguage is
			// skipped by its null check on this first call.
			SetDisplayLanguage();

			this.tsmenuItemResetDistance = new System.Windows.Forms.ToolStripMenuItem(this.m_ResourceManager.GetString("ResetDistance"));
			this.tsmenuItemShowPace = new System.Windows.Forms.ToolStripMenuItem(this.m_ResourceManager.GetString("ShowPaceWindow"));
			this.tsmenuItemResetTime = new System.Windows.Forms.ToolStripMenuItem(this.m_ResourceManager.GetString("ResetTime"));
			this.tsmenuItemResetDisplays = new System.Windows.Forms.ToolStripMenuItem(this.m_ResourceManager.GetString("ResetAllDisplays"));
			this.tsmenuItemStopCountDown = new System.Windows.Forms.ToolStripMenuItem(this.m_ResourceManager.GetString("StopCountdown"));
			this.tsmenuItemResetEnergie = new System.Windows.Forms.ToolStripMenuItem(this.m_ResourceManager.GetString("ResetEnergy"));
			this.tsmenuItemResetDisplays.Click += new System.EventHandler(this.tsmenuItemResetDisplays_Click);
			this.tsmenuItemShowPace.Click += new System.EventHandler(this.tsmenuItemShowPace_Click);
			this.tsmenuItemResetDistance.Click += new System.EventHandler(this.tsmenuItemResetDistance_Click);
			this.tsmenuItemStopCountDown.Click += new System.EventHandler(this.tsmenuItemStopCountDown_Click);
			this.tsmenuItemResetTime.Click += new System.EventHandler(this.tsmenuItemResetTime_Click);
			this.tsmenuItemResetEnergie.Click += new System.EventHandler(this.tsmenuItemResetEnergie_Click);
			
			// toolTip1 is given a single space on the whole panel only so that hovering raises
			// Popup; tt_Popup cancels that placeholder and shows the real text through tt.
			this.popupeh = new System.Windows.Forms.PopupEventHandler(this.tt_Popup);
			this.toolTip1.SetToolTip(this," ");
			this.toolTip1.Popup+=popupeh;
			
			// Tooltip regions are in reference coordinates; each resolves its text at hover time
			// by calling the LED's getToolTipText, so the text is current.
			MyToolTipRegions.Add(new ToolTipRegion(new Rectangle(1438,342,75,28),this.ledControlMET.getToolTipText));
			MyToolTipRegions.Add(new ToolTipRegion(new Rectangle(1438,467,98,25),this.ledControlENERGIE.getToolTipText));
			MyToolTipRegions.Add(new ToolTipRegion(new Rectangle(1438,512,104,25),this.ledControlPOWER.getToolTipText));
			MyToolTipRegions.Add(new ToolTipRegion(new Rectangle(1438,679,128,25),this.ledControlSEX.getToolTipText));
			MyToolTipRegions.Add(new ToolTipRegion(new Rectangle(1438,721,74,25),this.ledControlYEARS.getToolTipText));
			MyToolTipRegions.Add(new ToolTipRegion(new Rectangle(1438,763,100,25),this.ledControlKG.getToolTipText));
			
			
			// Clicking a mode label area invokes the matching LED's click handler directly from
			// PanelMCU4_MouseClick.
			MyModeRegions.Add(new ModeRegion(new Rectangle(161,256,71,25),this.ledControlMANUELL.LedControl_Click));
			MyModeRegions.Add(new ModeRegion(new Rectangle(264,256,59,25),this.ledControlPROFILE.LedControl_Click));
			MyModeRegions.Add(new ModeRegion(new Rectangle(358,256,58,25), this.ledControlCARDIO.LedControl_Click));
			MyModeRegions.Add(new ModeRegion(new Rectangle(465,256,37,25), this.ledControlTEST.LedControl_Click));
			
			// Unit option regions: a click inside one raises the bound LED's click through Invoke
			// on that LED.
			MySettingOptionsRegions.Add(new OptionRegionSetting(new Rectangle(520,466,66,23),this.ledControlmps));
			MySettingOptionsRegions.Add(new OptionRegionSetting(new Rectangle(520,385,84,23),this.ledControlMpMin));
			MySettingOptionsRegions.Add(new OptionRegionSetting(new Rectangle(520,427,72,23),this.ledControlKmpH));
			MySettingOptionsRegions.Add(new OptionRegionSetting(new Rectangle(520,511,67,23),this.ledControlmph));
			MySettingOptionsRegions.Add(new OptionRegionSetting(new Rectangle(520,595,45,23),this.ledControlm));
			MySettingOptionsRegions.Add(new OptionRegionSetting(new Rectangle(520,637,53,23),this.ledControlkm));
			MySettingOptionsRegions.Add(new OptionRegionSetting(new Rectangle(520,679,86,23),this.ledControlmiles));
			MySettingOptionsRegions.Add(new OptionRegionSetting(new Rectangle(979,597,45,23),this.ledControlpercent));
			MySettingOptionsRegions.Add(new OptionRegionSetting(new Rectangle(820,636,70,23),this.ledControlgrade));

			// These two regions only show tooltips and are not clickable, unlike the option
			// regions above.
			MyToolTipRegions.Add(new ToolTipRegion(new Rectangle(979,720,74,23),this.ledControlstep.getToolTipText));
			MyToolTipRegions.Add(new ToolTipRegion(new Rectangle(979,764,54,23),this.ledControlnumber.getToolTipText));
			
		}
		#endregion
		
		#region pace window related
		/// <summary>
		/// True exactly while MyPaceWindow is non-null, which the FormClosing handler and the
		/// toggle keep in step with the window.
		/// </summary>
		public bool IsPaceWindowShown(){
			return !(MyPaceWindow==null);
		}
		/// <summary>
		/// Calls the toggle handler, so if the pace window is already open this call closes it.
		/// </summary>
		public void ShowPaceWindow(){
			this.tsmenuItemShowPace_Click(null,new EventArgs());
		}
		/// <summary>
		/// (En/Dis)able the pace window, according to the current status
		/// </summary>
		private void tsmenuItemShowPace_Click(object sender, System.EventArgs e)
		{
			// Opening path: checks that a direct-control service exists and is not the V1/V2
			// simulation before building the window.
			if(MyPaceWindow==null){
				CodeGenerator.IServiceObject TME_Service = this.GetService(XDOP.schemas_galdevia_org.service.TreadmillDirectControl.CodeGeneratorServiceType);
				if(TME_Service == null){
					CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("ErrorOccured"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly);
					return;
				}
				
				// The V1/V2 simulation service is refused with the coscomV3needed message, and no
				// window is created.
				if(TME_Service is RalmeTro.Common.Directcontrol_Service_Simulation_V1_V2){
					CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("coscomV3needed"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly);
					return;
				}
				MyPaceWindow = new pelroRix.Dialogs.PaceWindow();
				
				// Restores the last saved geometry; with nothing saved yet the window is centred
				// on screen.
				CommonClasses.ControlConfiguration ConfInstance = CommonClasses.ControlConfiguration.getInstance();
				if(ConfInstance.PaceDefaultLocationAndSize==null){
					MyPaceWindow.StartPosition = FormStartPosition.CenterScreen;    				    			
				}else{
					MyPaceWindow.StartPosition = FormStartPosition.Manual;
					MyPaceWindow.Location = ConfInstance.PaceDefaultLocationAndSize.Location;
					MyPaceWindow.Size = ConfInstance.PaceDefaultLocationAndSize.Size;
					// Maximized state is applied after Location and Size so that the restored
					// normal bounds are still those saved.
					if(ConfInstance.PaceDefaultLocationAndSize.WasMaximized)MyPaceWindow.WindowState = FormWindowState.Maximized;

				}
				// The closing handler saves geometry and clears MyPaceWindow, also when the user
				// closes the window directly.
				MyPaceWindow.FormClosing += MyPaceWindow_FormClosing;
				// The cast assumes the service returned for the direct-control type implements
				// ISTreadmillDirectControl.
				MyPaceWindow.setService((XDOP.schemas_galdevia_org.service.ISTreadmillDirectControl)TME_Service);
				MyPaceWindow.Show();
			}else{
				// Closing raises FormClosing, which already stores the geometry and clears the
				// field; setting null here repeats that.
				MyPaceWindow.Close();
				MyPaceWindow=null;
			}
		}
		/// <summary>
		/// Saves location, size and maximized state so the next opening restores them, then marks
		/// the window as gone.
		/// </summary>
		void MyPaceWindow_FormClosing(object sender, FormClosingEventArgs e)
		{
			CommonClasses.ControlConfiguration.getInstance().PaceDefaultLocationAndSize = new CommonClasses.DefaultLocationAndSize(
				MyPaceWindow.Location,MyPaceWindow.Size,(MyPaceWindow.WindowState==FormWindowState.Maximized));
			MyPaceWindow = null;
		}
		#endregion
		
		/// <summary>
		/// opens a dialog for cancelling the countown for starting the device
		/// </summary>
		internal void tsmenuItemStopCountDown_Click(object sender, System.EventArgs e)
		{
			// For the MCU4 V2 device simulation only an information box is shown; any other device
			// gets the countdown dialog.
			if(!(this.MyDevice is RalmeTro.Treadmill_MCU4__Device_Simulation_V2)){
				dg = new GuiElements.CountDownDialog();
				
				// Geometry is restored the same way as for the other windows, but nothing here
				// stores it back when the dialog closes.
				CommonClasses.ControlConfiguration ConfInstance = CommonClasses.ControlConfiguration.getInstance();
				if(ConfInstance.StopCountDownSettingsDefaultLocationAndSize==null){
					dg.StartPosition = FormStartPosition.CenterScreen;    				    			
				}else{
					dg.StartPosition = FormStartPosition.Manual;
					dg.Location = ConfInstance.StopCountDownSettingsDefaultLocationAndSize.Location;
					dg.Size = ConfInstance.StopCountDownSettingsDefaultLocationAndSize.Size;
					if(ConfInstance.StopCountDownSettingsDefaultLocationAndSize.WasMaximized)dg.WindowState = FormWindowState.Maximized;
				}
				
				// The dialog receives CurrentDevice, while the simulation check above looks at
				// MyDevice.
				dg.setDevice(this.CurrentDevice);
				dg.Show();			
			}else{
				
				CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("coscomV3needed"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,MessageBoxIcon.Information,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly);
			}			
		}
		
		/// <summary>
		/// Raised by the Configuration after a language change; re-applies images and menu texts.
		/// </summary>
		void MyConfiguration_LanguageChanged(object sender, EventArgs e)
		{
			this.SetDisplayLanguage();
		}
		/// <summary>
		/// Picks images by the prefix of Language, e.g. "fr-CH" selects the FR set; any language
		/// not listed, English included, falls to the EN set.
		/// </summary>
		private void SetDisplayLanguage()
		{
			//sets the background image according to the current language
			try
			{
				// Without a configuration the images stay as they are; a null Language throws
				// inside StartsWith and is swallowed by the catch below.
				if(this.MyConfiguration != null){
					if(this.MyConfiguration.Language.StartsWith("de")){					
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_DE;
						// Only buttons 3 to 6 carry localized images; the plus and minus buttons
						// keep theirs.
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownDE);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpDE);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartDE);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopDE);
					}else if(this.MyConfiguration.Language.StartsWith("fr")){					
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_FR;
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownFR);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpFR);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartFR);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopFR);
					}else if(this.MyConfiguration.Language.StartsWith("ja")){					
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_JP;
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownJP);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpJP);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartJP);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopJP);
					}else if(this.MyConfiguration.Language.StartsWith("es")){					
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_ES;
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownES);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpES);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartES);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopES);
					}else if(this.MyConfiguration.Language.StartsWith("zh")){					
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_CN;
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownCN);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpCN);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartCN);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopCN);
					}else if(this.MyConfiguration.Language.StartsWith("ar")){					
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_AE;
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownAE);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpAE);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartAE);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopAE);
					}else if(this.MyConfiguration.Language.StartsWith("nl")){					
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_NL;
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownNL);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpNL);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartNL);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopNL);
					}else if(this.MyConfiguration.Language.StartsWith("el")){					
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_GR;
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownGR);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpGR);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartGR);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopGR);
					}else if(this.MyConfiguration.Language.StartsWith("it")){					
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_IT;
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownIT);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpIT);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartIT);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopIT);
					}else if(this.MyConfiguration.Language.StartsWith("lv")){					
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_LV;
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownLV);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpLV);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartLV);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopLV);
					}else if(this.MyConfiguration.Language.StartsWith("lt")){					
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_LT;
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownLT);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpLT);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartLT);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopLT);
					}else if(this.MyConfiguration.Language.StartsWith("pt")){					
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_PT;
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownPT);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpPT);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartPT);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopPT);
					}else if(this.MyConfiguration.Language.StartsWith("ru")){					
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_RU;
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownRU);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpRU);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartRU);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopRU);
					}else{
						this.BackgroundImage = global::WelreDor.Properties.Resources._20090921_welredor_tastaturfolie_EN;
						this.uI_Button3.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonDownEN);
						this.uI_Button4.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonUpEN);
						this.uI_Button5.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStartEN);
						this.uI_Button6.SetBackGroundImage(this,global::WelreDor.Properties.Resources.ButtonStopEN);
					}
				}
			}
			catch (Exception)
			{
			}
			// On the first call from init the menu items do not exist yet, so this check skips
			// relabeling them.
			if(this.m_ResourceManager != null && this.tsmenuItemResetDisplays != null){
				try
				{
					this.tsmenuItemResetDistance.Text = this.m_ResourceManager.GetString("ResetDistance");
					this.tsmenuItemResetTime.Text = this.m_ResourceManager.GetString("ResetTime");
					this.tsmenuItemResetDisplays.Text = this.m_ResourceManager.GetString("ResetAllDisplays");
					this.tsmenuItemShowPace.Text = this.m_ResourceManager.GetString("ShowPaceWindow");
					this.tsmenuItemStopCountDown.Text = this.m_ResourceManager.GetString("StopCountdown");
					this.tsmenuItemResetEnergie.Text = this.m_ResourceManager.GetString("ResetEnergy");
					
				}
				catch (Exception)
				{
				}
			}
		}
		
		#region reset functons
		/// <summary>
		/// Each reset handler looks up the treadmill measures service on every click; when none is
		/// registered it shows the coscomV3needed error and does nothing.
		/// </summary>
		private void tsmenuItemResetTime_Click(object sender, System.EventArgs e)
		{
			CodeGenerator.IServiceObject TME_Service = this.GetService(XDOP.schemas_galdevia_org.service.TreadmillMeasures.CodeGeneratorServiceType);
			if(TME_Service == null){
				CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("coscomV3needed"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly);
				return;
			}
			
			((XDOP.schemas_galdevia_org.service.ISTreadmillMeasures)TME_Service).ResetTime();
		}
		private void tsmenuItemResetEnergie_Click(object sender, System.EventArgs e)
		{
			CodeGenerator.IServiceObject TME_Service = this.GetService(XDOP.schemas_galdevia_org.service.TreadmillMeasures.CodeGeneratorServiceType);
			if(TME_Service == null){
				CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("coscomV3needed"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly);
				return;
			}
			
			((XDOP.schemas_galdevia_org.service.ISTreadmillMeasures)TME_Service).ResetEnergy();
		}
		private void tsmenuItemResetDistance_Click(object sender, System.EventArgs e)
		{
			CodeGenerator.IServiceObject TME_Service = this.GetService(XDOP.schemas_galdevia_org.service.TreadmillMeasures.CodeGeneratorServiceType);
			if(TME_Service == null){
				CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("coscomV3needed"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly);
				return;
			}
			
			((XDOP.schemas_galdevia_org.service.ISTreadmillMeasures)TME_Service).ResetDistance();
		}
		/// <summary>
		/// Resets time, distance and energy in that order through a single service lookup, with one
		/// error box if the service is missing.
		/// </summary>
		private void tsmenuItemResetDisplays_Click(object sender, System.EventArgs e)
		{
			CodeGenerator.IServiceObject TME_Service = this.GetService(XDOP.schemas_galdevia_org.service.TreadmillMeasures.CodeGeneratorServiceType);
			if(TME_Service == null){
				CommonClasses.MyMessageBox.Show(m_ResourceManager.GetString("coscomV3needed"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly);
				return;
			}
			
			((XDOP.schemas_galdevia_org.service.ISTreadmillMeasures)TME_Service).ResetTime();
			((XDOP.schemas_galdevia_org.service.ISTreadmillMeasures)TME_Service).ResetDistance();
			((XDOP.schemas_galdevia_org.service.ISTreadmillMeasures)TME_Service).ResetEnergy();
		}
		#endregion
		
		/// <summary>
		/// Non-Configuration arguments only reach the base class; a Configuration also replaces
		/// MyConfiguration and reapplies failsafe and button settings.
		/// </summary>
		public override void ConfigurationChanged(object configuration)
		{
			base.ConfigurationChanged (configuration);
			
			if(configuration is CommonClasses.Configuration){
				CommonClasses.Configuration config = (CommonClasses.Configuration)configuration;
				this.MyConfiguration = config;
				
				// The configured timeout is divided by 100 before the byte cast, e.g. 1000 gives
				// 10, the designer's default; the result must fit 0 to 255.
				failSafeComponent1.Timeout = (byte)(config.failsafeTimeout/100);
				failSafeComponent1.TransmissionTime = config.TransmissionTimeFailsafe;

				// Visibility follows the configuration here without saving, unlike the property
				// setters below, which also save.
				this.coolDownButton.Visible = config.CoolDownButtonVisible;
				this.pauseButton.Visible = config.PauseButtonVisible;
				this.quickStopButton.Visible = config.QuickStopButtonVisible;
			
				this.prgButtons1.Visible = config.PrgButtonVisible;
			}
			
		}
		/// <summary>
		/// Setting changes the button, stores the flag in the configuration and saves it at once;
		/// MyConfiguration must be non-null.
		/// </summary>
		public bool CoolDownVisible{
			set{
				this.coolDownButton.Visible = value;
				this.MyConfiguration.CoolDownButtonVisible = value;
				this.MyConfiguration.save();
			}
			// Reads the control's Visible, which in WinForms is false while the panel itself is
			// hidden, even if the stored flag is true.
			get{
				return this.coolDownButton.Visible;
			}
		}
		/// <summary>
		/// Same pattern as CoolDownVisible, for the program buttons strip.
		/// </summary>
		public bool PrgButtonVisible{
			set{
				this.prgButtons1.Visible = value;
				this.MyConfiguration.PrgButtonVisible = value;
				this.MyConfiguration.save();
			}
			get{
				return this.prgButtons1.Visible;
			}
		}
		/// <summary>
		/// Same pattern as CoolDownVisible, for the pause button.
		/// </summary>
		public bool PauseVisible{
			set{
				this.pauseButton.Visible = value;
				this.MyConfiguration.PauseButtonVisible = value;
				this.MyConfiguration.save();
			}
			get{
				return this.pauseButton.Visible;
			}
		}
		/// <summary>
		/// Same pattern as CoolDownVisible, for the quick stop button.
		/// </summary>
		public bool QuickStopVisible{
			set{
				this.quickStopButton.Visible = value;
				this.MyConfiguration.QuickStopButtonVisible = value;
				this.MyConfiguration.save();
			}
			get{
				return this.quickStopButton.Visible;
			}
		}
		#region open or close settingsfor speed and accerlation or for elevation
		/// <summary>
		/// Speed and elevation areas exclude each other, but the option and mode loops below test
		/// every region, so overlapping regions would all fire.
		/// </summary>
		private void PanelMCU4_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			
			// The display rectangles are kept in current panel coordinates by
			// PanelMCU4_SizeChanged, so the click location can be compared directly.
			if(isPointinRectangle(e.Location, this.recDisplaySpeed)){
				this._DigitDisplaySpeed_MouseClick(this,e);
			}else if(isPointinRectangle(e.Location,this.recDisplayElevation)){
				this._DigitDisplayElevation_MouseClick(this, e);
			}
			foreach (OptionRegionSetting item in MySettingOptionsRegions) {
				if(isPointinRectangle(e.Location,item.Actual_Rec)){
					// Invoke runs the LED's click handler synchronously on the LED's thread, with
					// the panel passed as sender.
					item.Led.Invoke(new EventHandler(item.Led.LedControl_Click),new object[]{this,new EventArgs()});
				}
				
			}
			foreach (ModeRegion item in MyModeRegions) {
				if(isPointinRectangle(e.Location,item.Actual_Rec)){
					item.MyDelegate(this,new EventArgs());
				}

			}
			// Re-registers the placeholder tooltip so hovering keeps raising Popup after a click.
			toolTip1.SetToolTip(this," ");
		}
		/// <summary>
		/// Saves the elevation window's geometry for the next opening and clears the field so the
		/// next display click creates a new window.
		/// </summary>
		void MyElevation_FormClosing(object sender, FormClosingEventArgs e)
		{
			CommonClasses.ControlConfiguration.getInstance().MyElevationSetting.DefaultLocationAndSize = new CommonClasses.DefaultLocationAndSize(MyElevation.Location,MyElevation.Size,MyElevation.WindowState == FormWindowState.Maximized);
			MyElevation=null;
		}
		/// <summary>
		/// Same as the elevation handler, for the speed and acceleration window.
		/// </summary>
		void MySpeedAndAccerlation_FormClosing(object sender, FormClosingEventArgs e)
		{
			CommonClasses.ControlConfiguration.getInstance().MySpeedSetting.DefaultLocationAndSize = new CommonClasses.DefaultLocationAndSize(MySpeedAndAccerlation.Location,MySpeedAndAccerlation.Size,MySpeedAndAccerlation.WindowState == FormWindowState.Maximized);
			MySpeedAndAccerlation=null;
		}
		#endregion
		#region Tooltips
		/// <summary>
		/// The placeholder tooltip is always cancelled; text is shown only if the cursor lies in a
		/// tooltip region, through tt for 1000 ms.
		/// </summary>
		void tt_Popup(object sender, PopupEventArgs e)
		{
			Point screenPoint = System.Windows.Forms.Cursor.Position;
			e.Cancel = true;
			Point hardwareWindowLocation = this.PointToScreen(new Point(0,0));
			// Converts the screen cursor position into panel coordinates by subtracting the
			// panel's screen origin, matching the space of Actual_Rec.
			Point pointRelativeToHardwareWindow = new Point(screenPoint.X-hardwareWindowLocation.X,screenPoint.Y-hardwareWindowLocation.Y);
			foreach (ToolTipRegion item in MyToolTipRegions) {
				if(isPointinRectangle(pointRelativeToHardwareWindow,item.Actual_Rec)){
					tt.Show(item.MyDelegate(), e.AssociatedWindow, (pointRelativeToHardwareWindow.X),(pointRelativeToHardwareWindow.Y),1000);
					// Only the first matching region is shown, so list order decides which text
					// wins where regions overlap.
					break;
				}

			}
			// Toggling Active off and on resets toolTip1 after each popup attempt.
			toolTip1.Active=false;
			toolTip1.Active=true;
		}
		#endregion
		
		/// <summary>
		/// Uses strict comparisons, so edge pixels are outside: for X 10 and Width 5 only x 11 to
		/// 14 match, unlike Rectangle.Contains, which also accepts 10.
		/// </summary>
		private bool isPointinRectangle(Point point,Rectangle rec){
			bool x=(rec.X < point.X && rec.X+rec.Width > point.X);
			bool y=(rec.Y < point.Y && rec.Y+rec.Height > point.Y);
			
			// Returns true only when both the x and y tests pass.
			if(x){
				return y;
			}else{
				return false;
			}

		}

		#region Some resizing code
		/// <summary>
		/// Scales every region from the 1600 by 1239 reference layout to the current size, e.g. an
		/// 800 pixel wide panel gives factorWidth 0.5.
		/// </summary>
		void PanelMCU4_SizeChanged(object sender, EventArgs e)
		{
			// Sender is the panel itself, since this handler is attached only to its own
			// SizeChanged event.
			double factorWidth = (1d/1600d)*((double)((Control)sender).Width);
			double factorHeight = (1d/1239d)*((double)((Control)sender).Height);
			
			// Display origins use fixed reference coordinates equal to the initial rectangles,
			// e.g. speed x 197 becomes 98 at factor 0.5.
			int x1 = (int)(factorWidth*197d);
			int y1 = (int)(factorHeight*336d);
			int x2 = (int)(factorWidth*657d);
			int y2 = (int)(factorHeight*588d);
			int x3 = (int)(factorWidth*657d);
			int y3 = (int)(factorHeight*336d);
			int x4 = (int)(factorWidth*197d);
			int y4 = (int)(factorHeight*588d);
			int x5 = (int)(factorWidth*1117d);
			int y5 = (int)(factorHeight*336d);

			int x6 = (int)(factorWidth*1280d);
			int y6 = (int)(factorHeight*878d);


			// Adding one pixel offsets the truncation of the cast, e.g. 286 at factor 0.5 gives
			// 143 plus 1, 144.
			int w = (int)(factorWidth*286d)+1;
			int h = (int)(factorHeight*156d)+1;
			
			this.recDisplaySpeed.Size = new Size(w,h);
			// All five displays share the speed display's scaled size, since they have the same
			// reference size.
			this.recDisplayDistance.Size=recDisplayIndex.Size=this.recDisplayTime.Size=this.recDisplayElevation.Size=this.recDisplaySpeed.Size;
			this.recDisplayTime.Location = new Point(x3,y3);
			this.recDisplayDistance.Location =  new Point(x4,y4);
			this.recDisplaySpeed.Location=new Point(x1,y1);
			this.recDisplayElevation.Location=new Point(x2,y2);
			this.recDisplayIndex.Location=new Point(x5,y5);
			
			this.recbtStopCountDown.Size = new Size((int)(factorWidth*152d)+1,(int)(factorHeight*223d)+1);
			this.recbtStopCountDown.Location = new Point(x6,y6);
			 
			// Each struct is copied, updated and stored back by index because the list indexer
			// returns a copy.
			for (int i = 0; i < this.MySettingOptionsRegions.Count; i++) {
				OptionRegionSetting item = MySettingOptionsRegions[i];
				
				int lx = (int)(item.StartRec.X*factorWidth);
				int ly = (int)(item.StartRec.Y*factorHeight);
				int lw = (int)(item.StartRec.Width*factorWidth)+1;
				int lh = (int)(item.StartRec.Height*factorHeight)+1;
				// Actual_Rec is always rebuilt from StartRec, so repeated resizes do not
				// accumulate rounding errors.
				item.Actual_Rec = new Rectangle(lx,ly,lw,lh);
				MySettingOptionsRegions[i] = item;
			}
			
			for (int i = 0; i < this.MyToolTipRegions.Count; i++) {
				ToolTipRegion item = MyToolTipRegions[i];
				
				int lx = (int)(item.StartRec.X*factorWidth);
				int ly = (int)(item.StartRec.Y*factorHeight);
				int lw = (int)(item.StartRec.Width*factorWidth)+1;
				int lh = (int)(item.StartRec.Height*factorHeight)+1;
				item.Actual_Rec = new Rectangle(lx,ly,lw,lh);
				MyToolTipRegions[i] = item;
			}
			
			for (int i = 0; i < this.MyModeRegions.Count; i++) {
				ModeRegion item = MyModeRegions[i];
				
				int lx = (int)(item.StartRec.X*factorWidth);
				int ly = (int)(item.StartRec.Y*factorHeight);
				int lw = (int)(item.StartRec.Width*factorWidth)+1;
				int lh = (int)(item.StartRec.Height*factorHeight)+1;
				item.Actual_Rec = new Rectangle(lx,ly,lw,lh);
				MyModeRegions[i] = item;
			}
		}

		#endregion
		#region open new setting window
		/// <summary>
		/// Creates the speed window once and restores saved geometry; every click, also on an open
		/// window, passes the current device and brings it forward.
		/// </summary>
		public void _DigitDisplaySpeed_MouseClick(object sender, MouseEventArgs e)
		{
			if(this.MySpeedAndAccerlation == null){
				this.MySpeedAndAccerlation = new GuiElements.SpeedAndAcceleration();
				CommonClasses.ControlConfiguration ConfInstance = CommonClasses.ControlConfiguration.getInstance();
				if(ConfInstance.MySpeedSetting.DefaultLocationAndSize==null){
					this.MySpeedAndAccerlation.StartPosition = FormStartPosition.CenterScreen;    				    			
				}else{
					this.MySpeedAndAccerlation.StartPosition = FormStartPosition.Manual;
					this.MySpeedAndAccerlation.Location = ConfInstance.MySpeedSetting.DefaultLocationAndSize.Location;
					this.MySpeedAndAccerlation.Size = ConfInstance.MySpeedSetting.DefaultLocationAndSize.Size;
					if(ConfInstance.MySpeedSetting.DefaultLocationAndSize.WasMaximized)this.MySpeedAndAccerlation.WindowState = FormWindowState.Maximized;

				}
				// The closing handler clears the field, which makes the null check above build a
				// new window next time.
				this.MySpeedAndAccerlation.FormClosing += MySpeedAndAccerlation_FormClosing;
			}
			MySpeedAndAccerlation.setDevice(this.CurrentDevice);
			MySpeedAndAccerlation.BringMetoFront();
		}
		/// <summary>
		/// Same lifecycle as the speed window, for the elevation settings window.
		/// </summary>
		public void _DigitDisplayElevation_MouseClick(object sender, MouseEventArgs e)
		{
			if(this.MyElevation == null){
				this.MyElevation = new GuiElements.Elevation();
				CommonClasses.ControlConfiguration ConfInstance = CommonClasses.ControlConfiguration.getInstance();
				if(ConfInstance.MyElevationSetting.DefaultLocationAndSize==null){
					this.MyElevation.StartPosition = FormStartPosition.CenterScreen;    				    			
				}else{
					this.MyElevation.StartPosition = FormStartPosition.Manual;
					this.MyElevation.Location = ConfInstance.MyElevationSetting.DefaultLocationAndSize.Location;
					this.MyElevation.Size = ConfInstance.MyElevationSetting.DefaultLocationAndSize.Size;
					if(ConfInstance.MyElevationSetting.DefaultLocationAndSize.WasMaximized)this.MyElevation.WindowState = FormWindowState.Maximized;
				}
				this.MyElevation.FormClosing += MyElevation_FormClosing;
 			}
			MyElevation.setDevice(this.CurrentDevice);
			MyElevation.BringMetoFront();
		}
		#endregion
		/// <summary>
		/// Lets the open speed window re-read its settings after the options dialog closes; does
		/// nothing if it is closed.
		/// </summary>
		public void OptionsClosed(){
			if(this.MySpeedAndAccerlation != null){
				this.MySpeedAndAccerlation.reInit();
			}
		}
		/// <summary>
		/// Rebuilds the menu whenever it is positioned, so entries depend on which display the
		/// cursor was over when it opened.
		/// </summary>
		void contextMenuStrip1_LocationChanged(object sender, EventArgs e)
		{
			// Clearing first also drops the item added by InitializeComponent; the reset-all entry
			// is added again at the end.
			this.contextMenuStrip1.Items.Clear();
			try
			{
				// Region rectangles are in panel coordinates, so they are converted to screen
				// coordinates to compare with Cursor.Position.
				if(isPointinRectangle(System.Windows.Forms.Cursor.Position, this.RectangleToScreen(recDisplayDistance))){
					this.contextMenuStrip1.Items.Insert(0,this.tsmenuItemResetDistance);
				}else if(isPointinRectangle(System.Windows.Forms.Cursor.Position, this.RectangleToScreen(recDisplayTime))){
					this.contextMenuStrip1.Items.Insert(0,this.tsmenuItemResetTime);
					{
						CodeGenerator.IServiceObject TDC_Service = this.GetService(XDOP.schemas_galdevia_org.service.TreadmillDirectControl.CodeGeneratorServiceType);
						if(TDC_Service != null && !(TDC_Service is RalmeTro.Common.Directcontrol_Service_Simulation_V1_V2)){
							// The pace entry is offered only with a non-simulation direct-control
							// service, and its check mark shows whether the window is open.
							this.tsmenuItemShowPace.Checked = !(this.MyPaceWindow==null);
							// Inserted at index 0 after reset time, so the pace entry appears
							// above it.
							this.contextMenuStrip1.Items.Insert(0,this.tsmenuItemShowPace);
						}
					}
				}else if(isPointinRectangle(System.Windows.Forms.Cursor.Position, this.RectangleToScreen(recDisplayIndex))){
					this.contextMenuStrip1.Items.Insert(0,this.tsmenuItemResetEnergie);
				}else if(isPointinRectangle(System.Windows.Forms.Cursor.Position, this.RectangleToScreen(recbtStopCountDown))){
					this.contextMenuStrip1.Items.Insert(0,this.tsmenuItemStopCountDown);
				}
				// Reset all displays is appended last in every case, also when the cursor is over
				// no display.
				this.contextMenuStrip1.Items.Add(this.tsmenuItemResetDisplays);
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// These three forward a pressed or released state to the matching button so other code can
		/// drive the buttons as if clicked.
		/// </summary>
		internal void CoolDownButtonMouseClick(bool down)
		{
			this.coolDownButton.CoolDownButtonMouseClick(down);
		}
		internal void PauseButtonMouseClick(bool down)
		{
			this.pauseButton.PauseButtonMouseClick(down);
		}
		internal void QuickStopButtonMouseClick(bool down)
		{
			this.quickStopButton.QuickStopButtonMouseClick(down);
		}
	}
}
