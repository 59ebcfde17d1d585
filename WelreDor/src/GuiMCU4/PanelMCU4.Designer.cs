using pelroRix;
namespace WelreDor.GuiMCU4 {
	public partial class PanelMCU4 {
		#region Windows Form Designer generated members
		private pelroRix.Buttons.UI_Button uI_Button1;
		private pelroRix.Buttons.UI_Button uI_Button2;
		private pelroRix.Buttons.UI_Button uI_Button3;
		private pelroRix.Buttons.UI_Button uI_Button4;
		private pelroRix.Buttons.UI_Button uI_Button5;
		private pelroRix.Buttons.UI_Button uI_Button6;
		private _DigitDisplay _DigitDisplay1;
		private _DigitDisplay _DigitDisplay2;
		private _DigitDisplay _DigitDisplay3;
		private _DigitDisplay _DigitDisplay4;
		private _DigitDisplay _DigitDisplay5;
		private _DigitDisplay _DigitDisplay6;
		private pelroRix.Leds.LedControl ledControlMANUELL;
		private pelroRix.Leds.LedControl ledControlPROFILE;
		private pelroRix.Leds.LedControl ledControlCARDIO;
		private pelroRix.Leds.LedControl ledControlTEST;
		private pelroRix.Leds.LedControl ledControlMax;
		private pelroRix.Leds.LedControl ledControlMpMin;
		private pelroRix.Leds.LedControl ledControlKmpH;
		private pelroRix.Leds.LedControl ledControlmps;
		private pelroRix.Leds.LedControl ledControlmph;
		private pelroRix.Leds.LedControl ledControlm;
		private pelroRix.Leds.LedControl ledControlkm;
		private pelroRix.Leds.LedControl ledControlmiles;
		private pelroRix.Leds.LedControl ledControlpercent;
		private pelroRix.Leds.LedControl ledControlgrade;
		private pelroRix.Leds.LedControl ledControlstep;
		private pelroRix.Leds.LedControl ledControlnumber;
		private pelroRix.Leds.LedControl ledControlENERGIE;
		private pelroRix.Leds.LedControl ledControlPOWER;
		private pelroRix.Leds.LedControl ledControlMET;
		private pelroRix.Leds.LedControl ledControl20;
		private pelroRix.Leds.LedControl ledControl21;
		private pelroRix.Leds.LedControl ledControlSEX;
		private pelroRix.Leds.LedControl ledControlYEARS;
		private pelroRix.Leds.LedControl ledControlKG;
		private pelroRix.BuzzerComponent buzzerComponent1;
		internal pelroRix.FailSafeComponent failSafeComponent1;
		private pelroRix.Buttons.CoolDownButton coolDownButton;
		private pelroRix.Buttons.PauseButton pauseButton;
		private pelroRix.Buttons.QuickStopButton quickStopButton;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem resetAllToolStripMenuItem;
		private pelroRix.Buttons.PrgButtons prgButtons1;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;
		#endregion

		#region Designer funcs
		/// <summary>
		/// Disposing Recources
		/// </summary>
		/// <param name="disposing">bool disposing</param>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Methode for Initializing Components, forms etc.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanelMCU4));
			this.uI_Button1 = new pelroRix.Buttons.UI_Button();
			this.uI_Button2 = new pelroRix.Buttons.UI_Button();
			this.uI_Button3 = new pelroRix.Buttons.UI_Button();
			this.uI_Button4 = new pelroRix.Buttons.UI_Button();
			this.uI_Button5 = new pelroRix.Buttons.UI_Button();
			this.uI_Button6 = new pelroRix.Buttons.UI_Button();
			this._DigitDisplay1 = new _DigitDisplay();
			this._DigitDisplay2 = new _DigitDisplay();
			this._DigitDisplay3 = new _DigitDisplay();
			this._DigitDisplay4 = new _DigitDisplay();
			this._DigitDisplay5 = new _DigitDisplay();
			this._DigitDisplay6 = new _DigitDisplay();
			this.ledControlMANUELL = new pelroRix.Leds.LedControl();
			this.ledControlPROFILE = new pelroRix.Leds.LedControl();
			this.ledControlCARDIO = new pelroRix.Leds.LedControl();
			this.ledControlTEST = new pelroRix.Leds.LedControl();
			this.ledControlMax = new pelroRix.Leds.LedControl();
			this.ledControlMpMin = new pelroRix.Leds.LedControl();
			this.ledControlKmpH = new pelroRix.Leds.LedControl();
			this.ledControlmps = new pelroRix.Leds.LedControl();
			this.ledControlmph = new pelroRix.Leds.LedControl();
			this.ledControlm = new pelroRix.Leds.LedControl();
			this.ledControlkm = new pelroRix.Leds.LedControl();
			this.ledControlmiles = new pelroRix.Leds.LedControl();
			this.ledControlpercent = new pelroRix.Leds.LedControl();
			this.ledControlgrade = new pelroRix.Leds.LedControl();
			this.ledControlstep = new pelroRix.Leds.LedControl();
			this.ledControlnumber = new pelroRix.Leds.LedControl();
			this.ledControlENERGIE = new pelroRix.Leds.LedControl();
			this.ledControlPOWER = new pelroRix.Leds.LedControl();
			this.ledControlMET = new pelroRix.Leds.LedControl();
			this.ledControl20 = new pelroRix.Leds.LedControl();
			this.ledControl21 = new pelroRix.Leds.LedControl();
			this.ledControlSEX = new pelroRix.Leds.LedControl();
			this.ledControlYEARS = new pelroRix.Leds.LedControl();
			this.ledControlKG = new pelroRix.Leds.LedControl();
			this.buzzerComponent1 = new pelroRix.BuzzerComponent(this.components);
			this.failSafeComponent1 = new pelroRix.FailSafeComponent(this.components);
			this.coolDownButton = new pelroRix.Buttons.CoolDownButton();
			this.pauseButton = new pelroRix.Buttons.PauseButton();
			this.quickStopButton = new pelroRix.Buttons.QuickStopButton();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.resetAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.prgButtons1 = new pelroRix.Buttons.PrgButtons();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// uI_Button1
			// 
			this.uI_Button1.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.uI_Button1, "uI_Button1");
			this.uI_Button1.CommandChar = '-';
			this.uI_Button1.FlatAppearance.BorderSize = 0;
			this.uI_Button1.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.uI_Button1.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.uI_Button1.Name = "uI_Button1";
			this.uI_Button1.OnPressInvertBackGround = true;
			this.uI_Button1.UseVisualStyleBackColor = false;
			// 
			// uI_Button2
			// 
			this.uI_Button2.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.uI_Button2, "uI_Button2");
			this.uI_Button2.CommandChar = '+';
			this.uI_Button2.FlatAppearance.BorderSize = 0;
			this.uI_Button2.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.uI_Button2.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.uI_Button2.Name = "uI_Button2";
			this.uI_Button2.OnPressInvertBackGround = true;
			this.uI_Button2.UseVisualStyleBackColor = false;
			// 
			// uI_Button3
			// 
			this.uI_Button3.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.uI_Button3, "uI_Button3");
			this.uI_Button3.CommandChar = 'D';
			this.uI_Button3.FlatAppearance.BorderSize = 0;
			this.uI_Button3.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.uI_Button3.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.uI_Button3.Name = "uI_Button3";
			this.uI_Button3.OnPressInvertBackGround = true;
			this.uI_Button3.UseVisualStyleBackColor = false;
			// 
			// uI_Button4
			// 
			this.uI_Button4.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.uI_Button4, "uI_Button4");
			this.uI_Button4.CommandChar = 'U';
			this.uI_Button4.FlatAppearance.BorderSize = 0;
			this.uI_Button4.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.uI_Button4.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.uI_Button4.Name = "uI_Button4";
			this.uI_Button4.OnPressInvertBackGround = true;
			this.uI_Button4.UseVisualStyleBackColor = false;
			// 
			// uI_Button5
			// 
			this.uI_Button5.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.uI_Button5, "uI_Button5");
			this.uI_Button5.CommandChar = 'E';
			this.uI_Button5.FlatAppearance.BorderSize = 0;
			this.uI_Button5.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.uI_Button5.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.uI_Button5.Name = "uI_Button5";
			this.uI_Button5.OnPressInvertBackGround = true;
			this.uI_Button5.UseVisualStyleBackColor = false;
			// 
			// uI_Button6
			// 
			this.uI_Button6.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.uI_Button6, "uI_Button6");
			this.uI_Button6.CommandChar = 'S';
			this.uI_Button6.FlatAppearance.BorderSize = 0;
			this.uI_Button6.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.uI_Button6.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.uI_Button6.Name = "uI_Button6";
			this.uI_Button6.OnPressInvertBackGround = true;
			this.uI_Button6.UseVisualStyleBackColor = false;
			// 
			// _DigitDisplay1
			// 
			this._DigitDisplay1.BackColor = System.Drawing.Color.White;
			this._DigitDisplay1.DisplayString = _DigitDisplay.Displays.Speed;
			resources.ApplyResources(this._DigitDisplay1, "_DigitDisplay1");
			this._DigitDisplay1.Name = "_DigitDisplay1";
			this._DigitDisplay1.MouseClick += new System.Windows.Forms.MouseEventHandler(this._DigitDisplaySpeed_MouseClick);
			// 
			// _DigitDisplay2
			// 
			this._DigitDisplay2.BackColor = System.Drawing.Color.White;
			this._DigitDisplay2.DisplayString = _DigitDisplay.Displays.Distance;
			resources.ApplyResources(this._DigitDisplay2, "_DigitDisplay2");
			this._DigitDisplay2.Name = "_DigitDisplay2";
			// 
			// _DigitDisplay3
			// 
			this._DigitDisplay3.BackColor = System.Drawing.Color.White;
			this._DigitDisplay3.DisplayString = _DigitDisplay.Displays.Time;
			resources.ApplyResources(this._DigitDisplay3, "_DigitDisplay3");
			this._DigitDisplay3.Name = "_DigitDisplay3";
			// 
			// _DigitDisplay4
			// 
			this._DigitDisplay4.BackColor = System.Drawing.Color.White;
			this._DigitDisplay4.DisplayString = _DigitDisplay.Displays.ElevationInPercent;
			resources.ApplyResources(this._DigitDisplay4, "_DigitDisplay4");
			this._DigitDisplay4.Name = "_DigitDisplay4";
			this._DigitDisplay4.MouseClick += new System.Windows.Forms.MouseEventHandler(this._DigitDisplayElevation_MouseClick);
			// 
			// _DigitDisplay5
			// 
			this._DigitDisplay5.BackColor = System.Drawing.Color.White;
			this._DigitDisplay5.DisplayString = _DigitDisplay.Displays.Csafe;
			resources.ApplyResources(this._DigitDisplay5, "_DigitDisplay5");
			this._DigitDisplay5.Name = "_DigitDisplay5";
			// 
			// _DigitDisplay6
			// 
			this._DigitDisplay6.BackColor = System.Drawing.Color.White;
			this._DigitDisplay6.DisplayString = _DigitDisplay.Displays.ElevationInDegree;
			resources.ApplyResources(this._DigitDisplay6, "_DigitDisplay6");
			this._DigitDisplay6.Name = "_DigitDisplay6";
			// 
			// ledControlMANUELL
			// 
			this.ledControlMANUELL.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlMANUELL.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlMANUELL.LedGroup = 0;
			this.ledControlMANUELL.LedIndex = 5;
			resources.ApplyResources(this.ledControlMANUELL, "ledControlMANUELL");
			this.ledControlMANUELL.Name = "ledControlMANUELL";
			this.ledControlMANUELL.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlMANUELL.ShowStartDialogs = true;
			// 
			// ledControlPROFILE
			// 
			this.ledControlPROFILE.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlPROFILE.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlPROFILE.LedGroup = 0;
			this.ledControlPROFILE.LedIndex = 4;
			resources.ApplyResources(this.ledControlPROFILE, "ledControlPROFILE");
			this.ledControlPROFILE.Name = "ledControlPROFILE";
			this.ledControlPROFILE.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlPROFILE.ShowStartDialogs = true;
			// 
			// ledControlCARDIO
			// 
			this.ledControlCARDIO.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlCARDIO.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlCARDIO.LedGroup = 0;
			this.ledControlCARDIO.LedIndex = 3;
			resources.ApplyResources(this.ledControlCARDIO, "ledControlCARDIO");
			this.ledControlCARDIO.Name = "ledControlCARDIO";
			this.ledControlCARDIO.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlCARDIO.ShowStartDialogs = true;
			// 
			// ledControlTEST
			// 
			this.ledControlTEST.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlTEST.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlTEST.LedGroup = 0;
			this.ledControlTEST.LedIndex = 2;
			resources.ApplyResources(this.ledControlTEST, "ledControlTEST");
			this.ledControlTEST.Name = "ledControlTEST";
			this.ledControlTEST.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlTEST.ShowStartDialogs = true;
			// 
			// ledControlMax
			// 
			this.ledControlMax.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlMax.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlMax.LedGroup = 1;
			this.ledControlMax.LedIndex = 5;
			resources.ApplyResources(this.ledControlMax, "ledControlMax");
			this.ledControlMax.Name = "ledControlMax";
			this.ledControlMax.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlMax.ShowStartDialogs = true;
			// 
			// ledControlMpMin
			// 
			this.ledControlMpMin.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlMpMin.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlMpMin.LedGroup = 2;
			this.ledControlMpMin.LedIndex = 4;
			resources.ApplyResources(this.ledControlMpMin, "ledControlMpMin");
			this.ledControlMpMin.Name = "ledControlMpMin";
			this.ledControlMpMin.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlMpMin.ShowStartDialogs = true;
			// 
			// ledControlKmpH
			// 
			this.ledControlKmpH.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlKmpH.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlKmpH.LedGroup = 2;
			this.ledControlKmpH.LedIndex = 3;
			resources.ApplyResources(this.ledControlKmpH, "ledControlKmpH");
			this.ledControlKmpH.Name = "ledControlKmpH";
			this.ledControlKmpH.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlKmpH.ShowStartDialogs = true;
			// 
			// ledControlmps
			// 
			this.ledControlmps.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlmps.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlmps.LedGroup = 2;
			this.ledControlmps.LedIndex = 2;
			resources.ApplyResources(this.ledControlmps, "ledControlmps");
			this.ledControlmps.Name = "ledControlmps";
			this.ledControlmps.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlmps.ShowStartDialogs = true;
			// 
			// ledControlmph
			// 
			this.ledControlmph.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlmph.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlmph.LedGroup = 2;
			this.ledControlmph.LedIndex = 1;
			resources.ApplyResources(this.ledControlmph, "ledControlmph");
			this.ledControlmph.Name = "ledControlmph";
			this.ledControlmph.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlmph.ShowStartDialogs = true;
			// 
			// ledControlm
			// 
			this.ledControlm.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlm.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlm.LedGroup = 3;
			this.ledControlm.LedIndex = 5;
			resources.ApplyResources(this.ledControlm, "ledControlm");
			this.ledControlm.Name = "ledControlm";
			this.ledControlm.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlm.ShowStartDialogs = true;
			// 
			// ledControlkm
			// 
			this.ledControlkm.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlkm.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlkm.LedGroup = 3;
			this.ledControlkm.LedIndex = 4;
			resources.ApplyResources(this.ledControlkm, "ledControlkm");
			this.ledControlkm.Name = "ledControlkm";
			this.ledControlkm.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlkm.ShowStartDialogs = true;
			// 
			// ledControlmiles
			// 
			this.ledControlmiles.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlmiles.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlmiles.LedGroup = 3;
			this.ledControlmiles.LedIndex = 3;
			resources.ApplyResources(this.ledControlmiles, "ledControlmiles");
			this.ledControlmiles.Name = "ledControlmiles";
			this.ledControlmiles.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlmiles.ShowStartDialogs = true;
			// 
			// ledControlpercent
			// 
			this.ledControlpercent.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlpercent.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlpercent.LedGroup = 4;
			this.ledControlpercent.LedIndex = 5;
			resources.ApplyResources(this.ledControlpercent, "ledControlpercent");
			this.ledControlpercent.Name = "ledControlpercent";
			this.ledControlpercent.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlpercent.ShowStartDialogs = true;
			// 
			// ledControlgrade
			// 
			this.ledControlgrade.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlgrade.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlgrade.LedGroup = 4;
			this.ledControlgrade.LedIndex = 4;
			resources.ApplyResources(this.ledControlgrade, "ledControlgrade");
			this.ledControlgrade.Name = "ledControlgrade";
			this.ledControlgrade.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlgrade.ShowStartDialogs = true;
			// 
			// ledControlstep
			// 
			this.ledControlstep.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlstep.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlstep.LedGroup = 5;
			this.ledControlstep.LedIndex = 2;
			resources.ApplyResources(this.ledControlstep, "ledControlstep");
			this.ledControlstep.Name = "ledControlstep";
			this.ledControlstep.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlstep.ShowStartDialogs = true;
			// 
			// ledControlnumber
			// 
			this.ledControlnumber.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlnumber.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlnumber.LedGroup = 5;
			this.ledControlnumber.LedIndex = 1;
			resources.ApplyResources(this.ledControlnumber, "ledControlnumber");
			this.ledControlnumber.Name = "ledControlnumber";
			this.ledControlnumber.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlnumber.ShowStartDialogs = true;
			// 
			// ledControlENERGIE
			// 
			this.ledControlENERGIE.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlENERGIE.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlENERGIE.LedGroup = 6;
			this.ledControlENERGIE.LedIndex = 2;
			resources.ApplyResources(this.ledControlENERGIE, "ledControlENERGIE");
			this.ledControlENERGIE.Name = "ledControlENERGIE";
			this.ledControlENERGIE.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlENERGIE.ShowStartDialogs = true;
			// 
			// ledControlPOWER
			// 
			this.ledControlPOWER.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlPOWER.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlPOWER.LedGroup = 6;
			this.ledControlPOWER.LedIndex = 1;
			resources.ApplyResources(this.ledControlPOWER, "ledControlPOWER");
			this.ledControlPOWER.Name = "ledControlPOWER";
			this.ledControlPOWER.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlPOWER.ShowStartDialogs = true;
			// 
			// ledControlMET
			// 
			this.ledControlMET.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlMET.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlMET.LedGroup = 6;
			this.ledControlMET.LedIndex = 5;
			resources.ApplyResources(this.ledControlMET, "ledControlMET");
			this.ledControlMET.Name = "ledControlMET";
			this.ledControlMET.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlMET.ShowStartDialogs = true;
			// 
			// ledControl20
			// 
			this.ledControl20.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControl20.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControl20.LedGroup = 7;
			this.ledControl20.LedIndex = 5;
			resources.ApplyResources(this.ledControl20, "ledControl20");
			this.ledControl20.Name = "ledControl20";
			this.ledControl20.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControl20.ShowStartDialogs = true;
			// 
			// ledControl21
			// 
			this.ledControl21.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControl21.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControl21.LedGroup = 7;
			this.ledControl21.LedIndex = 4;
			resources.ApplyResources(this.ledControl21, "ledControl21");
			this.ledControl21.Name = "ledControl21";
			this.ledControl21.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControl21.ShowStartDialogs = true;
			// 
			// ledControlSEX
			// 
			this.ledControlSEX.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlSEX.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlSEX.LedGroup = 8;
			this.ledControlSEX.LedIndex = 3;
			resources.ApplyResources(this.ledControlSEX, "ledControlSEX");
			this.ledControlSEX.Name = "ledControlSEX";
			this.ledControlSEX.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlSEX.ShowStartDialogs = true;
			// 
			// ledControlYEARS
			// 
			this.ledControlYEARS.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlYEARS.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlYEARS.LedGroup = 8;
			this.ledControlYEARS.LedIndex = 2;
			resources.ApplyResources(this.ledControlYEARS, "ledControlYEARS");
			this.ledControlYEARS.Name = "ledControlYEARS";
			this.ledControlYEARS.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlYEARS.ShowStartDialogs = true;
			// 
			// ledControlKG
			// 
			this.ledControlKG.ActiveLedColor = System.Drawing.Color.Yellow;
			this.ledControlKG.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			this.ledControlKG.LedGroup = 8;
			this.ledControlKG.LedIndex = 1;
			resources.ApplyResources(this.ledControlKG, "ledControlKG");
			this.ledControlKG.Name = "ledControlKG";
			this.ledControlKG.PassivLedColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.ledControlKG.ShowStartDialogs = true;
			// 
			// failSafeComponent1
			// 
			this.failSafeComponent1.FailsafeRunning = false;
			this.failSafeComponent1.Timeout = ((byte)(10));
			this.failSafeComponent1.TransmissionTime = 500;
			// 
			// coolDownButton
			// 
			this.coolDownButton.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.coolDownButton, "coolDownButton");
			this.coolDownButton.FlatAppearance.BorderSize = 0;
			this.coolDownButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.coolDownButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.coolDownButton.Name = "coolDownButton";
			this.coolDownButton.OnPressInvertBackGround = true;
			this.coolDownButton.UseVisualStyleBackColor = false;
			// 
			// pauseButton
			// 
			this.pauseButton.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pauseButton, "pauseButton");
			this.pauseButton.FlatAppearance.BorderSize = 0;
			this.pauseButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.pauseButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.pauseButton.Name = "pauseButton";
			this.pauseButton.OnPressInvertBackGround = true;
			this.pauseButton.UseVisualStyleBackColor = false;
			// 
			// quickStopButton
			// 
			this.quickStopButton.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.quickStopButton, "quickStopButton");
			this.quickStopButton.FlatAppearance.BorderSize = 0;
			this.quickStopButton.Name = "quickStopButton";
			this.quickStopButton.OnPressInvertBackGround = true;
			this.quickStopButton.UseVisualStyleBackColor = false;
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.resetAllToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			this.contextMenuStrip1.LocationChanged += new System.EventHandler(this.contextMenuStrip1_LocationChanged);
			// 
			// resetAllToolStripMenuItem
			// 
			this.resetAllToolStripMenuItem.Name = "resetAllToolStripMenuItem";
			resources.ApplyResources(this.resetAllToolStripMenuItem, "resetAllToolStripMenuItem");
			// 
			// prgButtons1
			// 
			this.prgButtons1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(105)))), ((int)(((byte)(177)))));
			resources.ApplyResources(this.prgButtons1, "prgButtons1");
			this.prgButtons1.Name = "prgButtons1";
			this.prgButtons1.OnPressInvertBackGround = true;
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 1000;
			this.toolTip1.InitialDelay = 1500;
			this.toolTip1.ReshowDelay = 0;
			this.toolTip1.ShowAlways = true;
			// 
			// PanelMCU4
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this, "$this");
			this.ContextMenuStrip = this.contextMenuStrip1;
			this.Controls.Add(this.quickStopButton);
			this.Controls.Add(this.pauseButton);
			this.Controls.Add(this.prgButtons1);
			this.Controls.Add(this.coolDownButton);
			this.Controls.Add(this.ledControlKG);
			this.Controls.Add(this.ledControlYEARS);
			this.Controls.Add(this.ledControlSEX);
			this.Controls.Add(this.ledControl21);
			this.Controls.Add(this.ledControl20);
			this.Controls.Add(this.ledControlMET);
			this.Controls.Add(this.ledControlPOWER);
			this.Controls.Add(this.ledControlENERGIE);
			this.Controls.Add(this.ledControlnumber);
			this.Controls.Add(this.ledControlstep);
			this.Controls.Add(this.ledControlgrade);
			this.Controls.Add(this.ledControlpercent);
			this.Controls.Add(this.ledControlmiles);
			this.Controls.Add(this.ledControlkm);
			this.Controls.Add(this.ledControlm);
			this.Controls.Add(this.ledControlmph);
			this.Controls.Add(this.ledControlmps);
			this.Controls.Add(this.ledControlKmpH);
			this.Controls.Add(this.ledControlMpMin);
			this.Controls.Add(this.ledControlMax);
			this.Controls.Add(this.ledControlTEST);
			this.Controls.Add(this.ledControlCARDIO);
			this.Controls.Add(this.ledControlPROFILE);
			this.Controls.Add(this.ledControlMANUELL);
			this.Controls.Add(this._DigitDisplay6);
			this.Controls.Add(this._DigitDisplay5);
			this.Controls.Add(this._DigitDisplay4);
			this.Controls.Add(this._DigitDisplay3);
			this.Controls.Add(this._DigitDisplay2);
			this.Controls.Add(this._DigitDisplay1);
			this.Controls.Add(this.uI_Button6);
			this.Controls.Add(this.uI_Button5);
			this.Controls.Add(this.uI_Button4);
			this.Controls.Add(this.uI_Button3);
			this.Controls.Add(this.uI_Button2);
			this.Controls.Add(this.uI_Button1);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.PanelMCU4_MouseClick);
			this.SizeChanged += new System.EventHandler(this.PanelMCU4_SizeChanged);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
