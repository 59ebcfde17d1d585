/*
 * Draws a control panel of digit displays and keypad buttons over a language-specific background
 * image, and opens speed/acceleration and elevation windows when a display or a matching area of
 * the background is clicked. Configuration arrives through the constructor or
 * ConfigurationChanged, which also sets the failsafe timing and the visibility of the cool-down,
 * pause and quick-stop buttons. The visibility properties write back into that configuration and
 * save it, so a configuration must be present before they are set. The clickable areas are
 * rescaled on every size change, and each child window is held in a field from creation until its
 * FormClosing clears it.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;

using CommonClasses;
using WelreDor.GuiElements;
using pelroRix;


namespace WelreDor.GUiMCU2
{
	public partial class PanelMCU2 : GaldeviaPanel
	{
		//Container
		private System.ComponentModel.IContainer components;
		
		//Resourcenmanager
		private System.Resources.ResourceManager m_ResourceManager;
        #region buttons and displays
        private global::pelroRix._DigitDisplay _DigitDisplay1;
		private pelroRix._DigitDisplay _DigitDisplay2;
		private pelroRix._DigitDisplay _DigitDisplay3;
		private pelroRix._DigitDisplay _DigitDisplay4;
		private pelroRix.Buttons.UI_Button uI_Button1;
		private pelroRix.Buttons.UI_Button uI_Button2;
		private pelroRix.Buttons.UI_Button uI_Button3;
		private pelroRix.Buttons.UI_Button uI_Button4;
		private pelroRix.Buttons.UI_Button uI_Button5;
		private pelroRix.Buttons.UI_Button uI_Button6;
		private pelroRix.Buttons.UI_Button uI_Button7;
		private pelroRix.Buttons.UI_Button uI_Button8;
		private pelroRix.Buttons.UI_Button uI_Button9;
		private pelroRix.Buttons.UI_Button uI_Button10;
		private pelroRix.Buttons.UI_Button uI_Button11;
		private pelroRix.Buttons.UI_Button uI_Button12;
		private pelroRix.Buttons.UI_Button uI_Button13;
		private pelroRix.Buttons.UI_Button uI_Button14;
		private pelroRix.Buttons.UI_Button uI_Button15;
		private pelroRix.Buttons.UI_Button uI_Button16;
        internal FailSafeComponent failSafeComponent1;
        #endregion
        /// <summary>
        /// Starting click areas in pixels; PanelMCU2_SizeChanged replaces both location and size
        /// whenever the panel is resized.
        /// </summary>
        private Rectangle recDisplaySpeed = new Rectangle(139, 286, 244, 134);
		private Rectangle recDisplayElevation = new Rectangle(544, 508, 244, 134);

		/// <summary>
		/// Holds the open window or null; it is created on demand and reset to null when the window
		/// closes, so the next click builds a fresh one.
		/// </summary>
		private GuiElements.SpeedAndAcceleration MySpeedAndAccerlation=null;
		private GuiElements.Elevation MyElevation=null;
		/// <summary>
		/// Only the configuration constructor or ConfigurationChanged sets this; after the
		/// parameterless constructor it stays null until ConfigurationChanged supplies one.
		/// </summary>
		private Configuration MyConfiguration;

		#region Constructor
		public PanelMCU2()
		{
			m_ResourceManager = new System.Resources.ResourceManager("WelreDor.TextResource",Assembly.GetExecutingAssembly());
			InitializeComponent();

		}	
		public PanelMCU2(Configuration config)
		{
			m_ResourceManager = new System.Resources.ResourceManager("WelreDor.TextResource",Assembly.GetExecutingAssembly());
			InitializeComponent();

			MyConfiguration = config;
        }
        #endregion

        #region public
        public override void ConfigurationChanged(object configuration)
        {
            base.ConfigurationChanged(configuration);
            // Any other object type is passed to the base class only and leaves this panel
            // unchanged.
            if (configuration is Configuration)
            {
                Configuration myConfig = (Configuration)configuration;
                this.MyConfiguration = myConfig;
                // The handler swaps the background image whenever the configured language changes.
                this.MyConfiguration.LanguageChanged += new EventHandler(MyConfiguration_LanguageChanged);
                // The stored timeout is divided by 100 before the byte cast, so 3000 gives 30, the
                // value the designer sets by default.
                this.failSafeComponent1.Timeout = (byte)(myConfig.failsafeTimeout / 100);
                this.failSafeComponent1.TransmissionTime = myConfig.TransmissionTimeFailsafe;
                this.coolDownButton.Visible = myConfig.CoolDownButtonVisible;
                this.pauseButton.Visible = myConfig.PauseButtonVisible;
                this.quickStopButton.Visible = myConfig.QuickStopButtonVisible;
            }
        }

        void MyConfiguration_LanguageChanged(object sender, EventArgs e)
        {
            // Any language code starting with "de" selects the German image; every other code
            // falls back to the English one.
            if (MyConfiguration.Language.StartsWith("de"))
            {
                BackgroundImage = global::WelreDor.Properties.Resources.MCU2de;
            }
            else
            {
                BackgroundImage = global::WelreDor.Properties.Resources.MCU2eng;
            }
        }

        /// <summary>
        /// The getter reads the control; the setter also stores the value in the configuration and
        /// saves it, so each change persists.
        /// </summary>
        public bool CoolDownVisible
        {
            get
            {
                return coolDownButton.Visible;
            }
            set
            {
                coolDownButton.Visible = value;
                MyConfiguration.CoolDownButtonVisible = value;
                MyConfiguration.save();
            }
        }
        public bool PauseVisible
        {
            get
            {
                return pauseButton.Visible;
            }
            set
            {
                pauseButton.Visible = value;
                MyConfiguration.PauseButtonVisible = value;
                MyConfiguration.save();
            }
        }
        public bool QuickStopVisible
        {
            get
            {
                return quickStopButton.Visible;
            }
            set
            {
                quickStopButton.Visible = value;
                MyConfiguration.QuickStopButtonVisible = value;
                MyConfiguration.save();

            }
        }

        #endregion

        #region Events

        internal void _DigitDisplay1_Click(object sender, System.EventArgs e)
        {
            _DigitDisplaySpeed_MouseClick();
        }
        /// <summary>
        /// Reuses an open window and creates one only on the first click or after the previous one
        /// closed; setDevice runs on every call so the window follows the current device.
        /// </summary>
        private void _DigitDisplaySpeed_MouseClick()
        {
            if (MySpeedAndAccerlation == null)
            {
                MySpeedAndAccerlation = new WelreDor.GuiElements.SpeedAndAcceleration();
                MySpeedAndAccerlation.FormClosing += new FormClosingEventHandler(MySpeedAndAccerlation_FormClosing);
            }
            MySpeedAndAccerlation.setDevice(this.CurrentDevice);
            MySpeedAndAccerlation.BringMetoFront();
            MySpeedAndAccerlation.Show();
        }

        /// <summary>
        /// Same lazy creation and device hand-over as the speed window, keyed on MyElevation.
        /// </summary>
        private void _DigitDisplayElevation_MouseClick() {
            if (MyElevation == null)
            {
                MyElevation = new global::WelreDor.GuiElements.Elevation();
                MyElevation.FormClosing += new FormClosingEventHandler(MyElevation_FormClosing);

            }
            MyElevation.setDevice(this.CurrentDevice);
            MyElevation.BringMetoFront();

        }

        /// <summary>
        /// Both areas are tested separately, so a click inside an overlap would open both windows.
        /// </summary>
        private void PanelMCU2_MouseClick(object sender, MouseEventArgs e)
        {
            if (isPointinRectangle(e.Location, recDisplaySpeed))
            {
                _DigitDisplaySpeed_MouseClick();
            }
            if (isPointinRectangle(e.Location, recDisplayElevation))
            {
                _DigitDisplayElevation_MouseClick();
            }

        }
        private void MyElevation_FormClosing(object sender, FormClosingEventArgs e)
        {
            MyElevation = null;
        }

        private void MySpeedAndAccerlation_FormClosing(object sender, FormClosingEventArgs e)
        {
            MySpeedAndAccerlation = null;
        }
        #endregion

        #region private functions
        /// <summary>
        /// Uses strict comparisons, so points on the border count as outside; for the rectangle
        /// (139, 286, 244, 134), X must lie between 140 and 382.
        /// </summary>
        private bool isPointinRectangle (Point point, Rectangle rec){
			bool check1;
            bool check2;
			check1 = (rec.X<point.X)&&((rec.X+rec.Width)>point.X);
			check2 = (rec.Y+rec.Height)>point.Y&&((rec.Y)<point.Y);
			
			if(check1)
				if(check2)
					return true;
			return false;
			
		}


		/// <summary>
		/// Places both areas at fixed fractions of the panel size; for 1000 × 900 this gives speed
		/// at (155, 96), elevation at (521, 230) and size 329 × 74, the +1 before truncation making
		/// up for rounding down.
		/// </summary>
		private void PanelMCU2_SizeChanged(object sender, EventArgs e)
		{
			int SpeedX = (int)(0.15532735f * ((Control)sender).Width);
			int SpeedY = (int)(0.10666667f * ((Control)sender).Height);

			int ElevationX = (int)(0.52118100f * ((Control)sender).Width);
			int ElevationY = (int)(0.25555557f * ((Control)sender).Height);

			int DisplayWidth = (int)(0.32862645f * ((Control)sender).Width +1);
			int DisplayHeight = (int)(0.08222222f * ((Control)sender).Height +1);

			recDisplaySpeed.Size = new Size(DisplayWidth, DisplayHeight);
			// Both areas always share one size; only their locations differ.
			recDisplayElevation.Size = recDisplaySpeed.Size;

			recDisplaySpeed.Location = new Point (SpeedX, SpeedY);
			recDisplayElevation.Location = new Point (ElevationX, ElevationY);

		}

        #endregion

        /// <summary>
        /// Clicking the fourth display has the same effect as clicking the elevation area of the
        /// background.
        /// </summary>
        internal void _DigitDisplay4_Click(object sender, EventArgs e)
        {
            _DigitDisplayElevation_MouseClick();
        }

        /// <summary>
        /// Passes a press or release state to the quick-stop button, so code outside the panel can
        /// operate it; the two methods below do the same for cool-down and pause.
        /// </summary>
        internal void QuickStopButtonMouseClick(bool down)
        {
            quickStopButton.QuickStopButtonMouseClick(down);
        }

        internal void CoolDownButtonMouseClick(bool down)
        {
            coolDownButton.CoolDownButtonMouseClick(down);
        }

        internal void PauseButtonMouseClick(bool down)
        {
            pauseButton.PauseButtonMouseClick(down);
        }
        /// <summary>
        /// These three are created and added to Controls in InitializeComponent, and
        /// ConfigurationChanged and the visibility properties switch them on and off.
        /// </summary>
        private pelroRix.Buttons.CoolDownButton coolDownButton;
        private pelroRix.Buttons.PauseButton pauseButton;
        private pelroRix.Buttons.QuickStopButton quickStopButton;
    }
}
