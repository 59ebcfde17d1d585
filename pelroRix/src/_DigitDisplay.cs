/*
 * A Windows Forms control that draws one four-character LCD readout, with two decimal points and a
 * middle separator, from a device's panel service. setDevice finds a 6x4 or 4x4 panel service,
 * shows the current text of the display chosen by DisplayString, then subscribes to that display's
 * change event and to the shared blink event. Each update is parsed into MyDisplay and triggers a
 * repaint. On every resize the font is fitted by binary search, and the measurements are cached in
 * MyOnPaintArgs for OnPaint. scale moves and resizes the control in proportion to its parent,
 * using geometry captured by afterDesignerInit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using XDOP.schemas_galdevia_org.service;

using CodeGenerator;

using CommonClasses;


namespace pelroRix
{
	public class _DigitDisplay : UserControl, IGaldeviaControl
	{
		#region Displays Enum
		/// <summary>
		/// Aliases share values with the six position members, so setDevice, which compares only
		/// against positions, treats an alias exactly like its position, e.g. Distance behaves as
		/// UpperMiddle.
		/// </summary>
		public enum Displays { UpperLeft, UpperMiddle, UpperRight, LowerLeft, LowerMiddle, LowerRight,
			// The names the panels' designers use, each the position it stands at on its panel.
			Speed = UpperLeft, Distance = UpperMiddle, Csafe = UpperRight, Time = LowerLeft, ElevationInPercent = LowerMiddle, ElevationInDegree = LowerRight,
			/// <summary>
			/// A second alias set that does not agree with the one above: TimeDisplay equals
			/// UpperRight while Time equals LowerLeft, and DistanceDisplay equals LowerLeft while
			/// Distance equals UpperMiddle.
			/// </summary>
			SpeedDisplay = UpperLeft, TimeDisplay = UpperRight, DistanceDisplay = LowerLeft, ElevationAngle = LowerRight };
		/// <summary>
		/// Read only inside setDevice, so it must be set before that call; changing it afterwards
		/// does not move the subscription.
		/// </summary>
		Displays MyDisplayString;
		public Displays DisplayString
		{
			get { return MyDisplayString; }
			set { MyDisplayString = value; }
		}
		#endregion

		/// <summary>
		/// Upper bound of the width search; the search starts halfway, at 150.
		/// </summary>
		const int maxFontSize = 300;

		#region Private MyFontFamily
		/// <summary>
		/// Set to null in the constructor, so every Font built in this class falls back to
		/// MyFont.FontFamily.
		/// </summary>
		System.Drawing.Text.PrivateFontCollection MyFontFamily;
		#endregion

		#region Private Brush MyPaintBrush
		/// <summary>
		/// Every glyph, dot and colon is drawn with this brush, independent of ForeColor.
		/// </summary>
		System.Drawing.Brush MyPaintBrush=System.Drawing.Brushes.Black;
		#endregion

		#region Private struct OnPaintArgs
		/// <summary>
		/// Filled at the end of OnSizeChanged_EventHandler from the fitted font and read by
		/// OnPaint. deltaYPoint is only ever set to 0 in the shown code.
		/// </summary>
		internal struct OnPaintArgs
		{
			internal float Charwidth;
			internal int Ascent;
			internal int deltaYPoint;
			internal float dotWith;
		};
		#endregion

		#region Private Member OnPaintArgs MyOnPaintArgs;
		OnPaintArgs MyOnPaintArgs = new OnPaintArgs();
		#endregion

		#region Private Member Display MyDisplay;
		/// <summary>
		/// Parsed display state: four digits with blink flags, two points, the middle separator
		/// flags and the current blink phase.
		/// </summary>
		Display MyDisplay;
		#endregion

		#region Private Member XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel MyUserInterfaceService_V3
		/// <summary>
		/// At most one of these two fields gets set, by the first matching service found in
		/// setDevice; this one takes precedence when both are non-null.
		/// </summary>
		ISTerminalLCD6x4Panel MyUserInterfaceService_V3;
		#endregion

		#region Private Member XDOP.schemas_galdevia_org.service.ISTerminalLCD4x4Panel MyUserInterfaceService_V1
		ISTerminalLCD4x4Panel MyUserInterfaceService_V1;
		#endregion

		#region Private char cMeasure
		/// <summary>
		/// Reference glyph for the slot width: every digit slot is as wide as this character in the
		/// current font.
		/// </summary>
		char cMeasure = '0';
		#endregion

		#region Private Font MyFont
		Font MyFont;
		#endregion

		#region Private StringFormat MyStringFormat
		/// <summary>
		/// GenericTypographic leaves out glyph padding, so measured widths can be added up to
		/// predict the total line width.
		/// </summary>
		StringFormat MyStringFormat = StringFormat.GenericTypographic;
		#endregion

		#region Private Bitmap MyTempCharBitmap
		/// <summary>
		/// Scratch image for letters wider than a slot. It is disposed and replaced on each use, so
		/// it starts as a 1x1 placeholder.
		/// </summary>
		Bitmap MyTempCharBitmap = new Bitmap(1, 1);
		#endregion

		#region Private Member SizeChangedEventHandler
		/// <summary>
		/// Kept in a field so the handler can detach and reattach itself while it runs.
		/// </summary>
		EventHandler SizeChangedEventHandler;
		#endregion

		#region Private Member initialLocation
		/// <summary>
		/// This and the two sizes below stay empty until afterDesignerInit fills them, and scale
		/// divides by the parent size, so that call must come first.
		/// </summary>
		Point initalLocation = Point.Empty;
		#endregion

		#region Private Member initialSize
		Size initialSize = Size.Empty;
		#endregion

		#region Private Member initialParentSize
		Size initialParentSize = Size.Empty;
		#endregion

		#region Public Constructor _DigitDisplay
		public _DigitDisplay()
		{
			// InitializeComponent sets the 302x52 design size that the first font fit below works
			// against.
			InitializeComponent();
			DoubleBuffered = true;
			MyFontFamily = new System.Drawing.Text.PrivateFontCollection();
			// MyFont must exist before the size handler runs, because the handler takes its family
			// and style from it.
			MyFont = new Font("Arial", 24.0f, FontStyle.Bold);
			MyFontFamily = null;
			SizeChangedEventHandler = new EventHandler(OnSizeChanged_EventHandler);
			this.SizeChanged += SizeChangedEventHandler;
			// Runs the fit once by hand, because no SizeChanged fires for the initial size.
			OnSizeChanged_EventHandler(this, new EventArgs());
			// Starts with four blanks so OnPaint has state to draw before setDevice supplies text.
			MyDisplay = new Display(' ', ' ', ' ', ' ');
		}
		#endregion

		/// <summary>
		/// Returning true for arrows, Escape and Return makes WinForms deliver them to this
		/// control's key events instead of using them for focus navigation or default buttons.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData) {
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Escape:
				case Keys.Return:
					return true;
				default:
					break;
			}
			return base.IsInputKey(keyData);
		}

		#region Private Function OnSizeChanged_EventHandler
		/// <summary>
		/// Fits the font to the control in two phases. The first finds the size at which four
		/// reference glyphs plus three dots span the width. The second shrinks the font if its line
		/// height exceeds the control height.
		/// </summary>
		private void OnSizeChanged_EventHandler(object sender, EventArgs e)
		{
			float minFontSize = 1.0f;
			float maxFontSize = _DigitDisplay.maxFontSize;
			float fontSize = maxFontSize/2.0f;
			Graphics g = CreateGraphics();
			StringFormat format = StringFormat.GenericTypographic;
			MyFont = new Font(MyFontFamily != null ? MyFontFamily.Families[0] : MyFont.FontFamily, fontSize, MyFont.Style);
			float dotWidth = g.MeasureString(".", MyFont, 5000, format).Width;
			float cWidth = g.MeasureString(cMeasure.ToString(), MyFont, 5000, format).Width;
			// Four digit slots and three dot slots, matching the right-to-left layout in OnPaint.
			float curWidth = (dotWidth*3.0f) + (cWidth*4.0f);
			while (curWidth != Width) {
				// Exact pixel equality rarely happens, so the search normally ends when the
				// interval is narrower than 2. It keeps minFontSize, the last size that fitted, or
				// 1. Example for Width 302: 150 is too wide, so the search tries 75.5, then halves
				// toward the fitting size.
				if (maxFontSize - minFontSize < 2.0f) {
					MyFont = new Font(MyFontFamily != null ? MyFontFamily.Families[0] : MyFont.FontFamily, minFontSize, MyFont.Style);
					fontSize = minFontSize;
					break;
				}
				if (curWidth > Width) {
					maxFontSize = fontSize;
					fontSize -= (fontSize-minFontSize)/2.0f;
				} else {
					minFontSize = fontSize;
					fontSize += (maxFontSize-fontSize)/2.0f;
				}
				MyFont = new Font(MyFontFamily != null ? MyFontFamily.Families[0] : MyFont.FontFamily, fontSize, MyFont.Style);
				dotWidth = g.MeasureString(".", MyFont, 5000, format).Width;
				cWidth = g.MeasureString(cMeasure.ToString(), MyFont, 5000, format).Width;
				curWidth = (dotWidth*3.0f) + (cWidth*4.0f);
			}

			this.SizeChanged -= SizeChangedEventHandler;
			// Line height converted from design units to the font's size units, plus 3 as a
			// margin. With a spacing-to-em ratio of 1.15 and size 40, this gives 46 + 3 = 49,
			// which fits a 52-high control, so the height phase is skipped.
			double dCurHeight = (((MyFont.FontFamily.GetLineSpacing(FontStyle.Bold) * MyFont.Size) / MyFont.FontFamily.GetEmHeight(FontStyle.Bold)) + 3);
			int iCurHeight = (int)dCurHeight;

			// Second binary search, over 1 up to the width-fitted size, run only when the text is
			// too tall.
			if (iCurHeight > Height) {
				minFontSize = 1.0f;
				maxFontSize = MyFont.Size;
				fontSize = MyFont.Size/2.0f;

				MyFont = new Font(MyFontFamily != null ? MyFontFamily.Families[0] : MyFont.FontFamily, fontSize, MyFont.Style);
				dCurHeight = (((MyFont.FontFamily.GetLineSpacing(FontStyle.Bold) * MyFont.Size) / MyFont.FontFamily.GetEmHeight(FontStyle.Bold)) + 3);
				iCurHeight = (int)dCurHeight;
				while (iCurHeight != Height) {
					// On convergence fontSize becomes minFontSize - 1, and the step after the loop
					// takes off another 1. Example: minFontSize 20.3 leads to a final size of
					// 18.3. If the loop exits on exact equality, only the single step applies.
					if (maxFontSize - minFontSize < 2.0f) {
						MyFont = new Font(MyFontFamily != null ? MyFontFamily.Families[0] : MyFont.FontFamily, fontSize, MyFont.Style);
						if (minFontSize > 1) {
							fontSize = minFontSize - 1.0f;
						} else {
							fontSize = minFontSize;
						}
						break;
					}
					if (iCurHeight > Height) {
						maxFontSize = fontSize;
						fontSize -= (fontSize-minFontSize)/2.0f;
					} else {
						minFontSize = fontSize;
						fontSize += (maxFontSize-fontSize)/2.0f;
					}
					MyFont = new Font(MyFontFamily != null ? MyFontFamily.Families[0] : MyFont.FontFamily, fontSize, MyFont.Style);
					dCurHeight = (((MyFont.FontFamily.GetLineSpacing(FontStyle.Bold) * MyFont.Size) / MyFont.FontFamily.GetEmHeight(FontStyle.Bold)) + 3);
					iCurHeight = (int)dCurHeight;
				}
				// Sizes are never taken below 1.
				if (fontSize > 1.0f) {
					fontSize -= 1.0f;
				} else {
					fontSize = 1.0f;
				}

				MyFont = new Font(MyFontFamily != null ? MyFontFamily.Families[0] : MyFont.FontFamily, fontSize, MyFont.Style);
			}
			this.SizeChanged += SizeChangedEventHandler;
			// The cached metrics are measured with the final font. deltaYPoint is reset to 0, so
			// point positions depend only on textY and Ascent.
			MyOnPaintArgs.Charwidth = g.MeasureString(cMeasure.ToString(), MyFont, 5000, format).Width; 
			MyOnPaintArgs.deltaYPoint = 0; 
			MyOnPaintArgs.dotWith = g.MeasureString(".", MyFont, 5000, format).Width;
			// Cell ascent in the same units as MyFont.Size. OnPaint uses a third of it to space
			// the stacked separator dots.
			MyOnPaintArgs.Ascent = (int)((MyFont.FontFamily.GetCellAscent(FontStyle.Bold)*MyFont.Size)/MyFont.FontFamily.GetEmHeight(FontStyle.Bold));
			g.Dispose();
			Invalidate();
		}
		#endregion

		#region Private Function isChar
		/// <summary>
		/// ASCII letters only. Digits, blanks and other symbols always take the centred path in
		/// OnPaint.
		/// </summary>
		private bool isChar(char c)
		{
			return (((c>='A')&&(c<='Z'))||((c>='a')&&(c<='z')));
		}
		#endregion

		#region Protected Function OnPaint
		/// <summary>
		/// Draws from the right edge leftwards: digit4, Points[1], digit3, middle separator,
		/// digit2, Points[0], digit1. Each digit slot is Charwidth (truncated) wide and each dot
		/// slot dotWith wide. Slots are fixed, so the layout stays the same whatever the characters
		/// are.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			float textY = 0;
			float strPosX = Width;
			float cwidth4, cwidth3, cwidth2, cwidth1;
			SizeF s = g.MeasureString(MyDisplay.digit4.digit.ToString(), MyFont, 5000, MyStringFormat);
			cwidth4 = s.Width;
			s = g.MeasureString(MyDisplay.digit3.digit.ToString(), MyFont, 5000, MyStringFormat);
			cwidth3 = s.Width;
			s = g.MeasureString(MyDisplay.digit2.digit.ToString(), MyFont, 5000, MyStringFormat);
			cwidth2 = s.Width;
			s = g.MeasureString(MyDisplay.digit1.digit.ToString(), MyFont, 5000, MyStringFormat);
			cwidth1 = s.Width;
			// Vertical centring using the height of "0". Example: Height 52 and a text height of
			// 40 give textY 6.
			textY = ((Height-g.MeasureString("0", MyFont, 5000, MyStringFormat).Height)/2.0f);
			strPosX -= (int)MyOnPaintArgs.Charwidth;
			// A blinking digit is drawn only in the on phase; a steady digit is always drawn.
			if ((!MyDisplay.digit4.blinking)||(MyDisplay.blinkState)) {
				// A letter wider than its slot is rendered on its own bitmap over BackColor and
				// then drawn squeezed into a Charwidth-wide rectangle, so it cannot overlap the
				// neighbouring dot.
				if (isChar(MyDisplay.digit4.digit)&&(cwidth4>MyOnPaintArgs.Charwidth)){
					MyTempCharBitmap.Dispose();
					MyTempCharBitmap = new Bitmap((int)(cwidth4+1.0f), (int)(Height+1));
					Graphics TempCharGraphics = Graphics.FromImage(MyTempCharBitmap);
					using (System.Drawing.SolidBrush BackBrush = new System.Drawing.SolidBrush(BackColor))
						TempCharGraphics.FillRectangle(BackBrush, new Rectangle(0, 0, MyTempCharBitmap.Width, MyTempCharBitmap.Height));
					TempCharGraphics.DrawString(MyDisplay.digit4.digit.ToString(), MyFont, MyPaintBrush, 0.0f, 0.0f, MyStringFormat);
					TempCharGraphics.Dispose();
					g.DrawImage(MyTempCharBitmap, new RectangleF(strPosX, textY, MyOnPaintArgs.Charwidth, (float)Height));
				} else {
					// Glyphs that fit are centred in the slot. Example: Charwidth 30 and a glyph
					// 20 wide give an offset of 5.
					g.DrawString(MyDisplay.digit4.digit.ToString(), MyFont, MyPaintBrush, strPosX+((MyOnPaintArgs.Charwidth-cwidth4)/2.0f), textY, MyStringFormat);
				}
			}
			strPosX -= MyOnPaintArgs.dotWith;
			// The point shows while steadily visible, or while blinking during the on phase.
			if ((MyDisplay.Points[1].blinking && MyDisplay.blinkState)||
				(MyDisplay.Points[1].isVisible))
				g.DrawString(".", MyFont, MyPaintBrush, strPosX, MyOnPaintArgs.deltaYPoint+textY, MyStringFormat);
			strPosX -= (int)MyOnPaintArgs.Charwidth;
			if ((!MyDisplay.digit3.blinking)||(MyDisplay.blinkState)) {
				if (isChar(MyDisplay.digit3.digit)&&(cwidth3>MyOnPaintArgs.Charwidth)) {
					MyTempCharBitmap.Dispose();
					MyTempCharBitmap = new Bitmap((int)(cwidth3+1.0f), (int)(Height+1));
					Graphics TempCharGraphics = Graphics.FromImage(MyTempCharBitmap);
					using (System.Drawing.SolidBrush BackBrush = new System.Drawing.SolidBrush(BackColor))
						TempCharGraphics.FillRectangle(BackBrush, new Rectangle(0, 0, MyTempCharBitmap.Width, MyTempCharBitmap.Height));
					TempCharGraphics.DrawString(MyDisplay.digit3.digit.ToString(), MyFont, MyPaintBrush, 0.0f, 0.0f, MyStringFormat);
					TempCharGraphics.Dispose();
					g.DrawImage(MyTempCharBitmap, new RectangleF(strPosX, textY, MyOnPaintArgs.Charwidth, (float)Height));
				} else {
					g.DrawString(MyDisplay.digit3.digit.ToString(), MyFont, MyPaintBrush, strPosX+((MyOnPaintArgs.Charwidth-cwidth3)/2.0f), textY, MyStringFormat);
				}
			}
			strPosX -= MyOnPaintArgs.dotWith;
			// Blinking separator parts show only in the on phase. The steady ones below are drawn
			// independently, so both sets can paint the same position.
			if (MyDisplay.blinkState) {
				if (MyDisplay.middlepoint.blinkingMiddlePoint&&MyDisplay.middlepoint.blinkingColon) {
					// Three stacked dots at textY, textY - Ascent/3 and textY - 2*(Ascent/3), with
					// integer division. For Ascent 36 the offsets are 0, -12 and -24.
					g.DrawString(".", MyFont, MyPaintBrush, strPosX, (textY-MyOnPaintArgs.deltaYPoint-(MyOnPaintArgs.Ascent/3)), MyStringFormat);
					g.DrawString(".", MyFont, MyPaintBrush, strPosX, (textY-MyOnPaintArgs.deltaYPoint-(2*(MyOnPaintArgs.Ascent/3))), MyStringFormat);
					g.DrawString(".", MyFont, MyPaintBrush, strPosX, (textY-MyOnPaintArgs.deltaYPoint), MyStringFormat);
				} else if (MyDisplay.middlepoint.blinkingMiddlePoint) {
					g.DrawString(".", MyFont, MyPaintBrush, strPosX, (textY-MyOnPaintArgs.deltaYPoint), MyStringFormat);
				} else if (MyDisplay.middlepoint.blinkingColon) {
					g.DrawString(":", MyFont, MyPaintBrush, strPosX, textY, MyStringFormat);
				}
			}
			if (MyDisplay.middlepoint.colon && MyDisplay.middlepoint.middlePoint) {
				g.DrawString(".", MyFont, MyPaintBrush, strPosX, (textY-MyOnPaintArgs.deltaYPoint-(MyOnPaintArgs.Ascent/3)), MyStringFormat);
				g.DrawString(".", MyFont, MyPaintBrush, strPosX, (textY-MyOnPaintArgs.deltaYPoint-(2*(MyOnPaintArgs.Ascent/3))), MyStringFormat);
				g.DrawString(".", MyFont, MyPaintBrush, strPosX, (textY-MyOnPaintArgs.deltaYPoint), MyStringFormat);
			} else if (MyDisplay.middlepoint.middlePoint) {
				g.DrawString(".", MyFont, MyPaintBrush, strPosX, (textY-MyOnPaintArgs.deltaYPoint), MyStringFormat);
			} else if (MyDisplay.middlepoint.colon) {
				g.DrawString(":", MyFont, MyPaintBrush, strPosX, textY, MyStringFormat);
			}
			strPosX -= (int)MyOnPaintArgs.Charwidth;
			if ((!MyDisplay.digit2.blinking)||(MyDisplay.blinkState)) {
				if (isChar(MyDisplay.digit2.digit)&&(cwidth2>MyOnPaintArgs.Charwidth)) {
					MyTempCharBitmap.Dispose();
					MyTempCharBitmap = new Bitmap((int)(cwidth2+1.0f), (int)(Height+1));
					Graphics TempCharGraphics = Graphics.FromImage(MyTempCharBitmap);
					using (System.Drawing.SolidBrush BackBrush = new System.Drawing.SolidBrush(BackColor))
						TempCharGraphics.FillRectangle(BackBrush, new Rectangle(0, 0, MyTempCharBitmap.Width, MyTempCharBitmap.Height));
					TempCharGraphics.DrawString(MyDisplay.digit2.digit.ToString(), MyFont, MyPaintBrush, 0.0f, 0.0f, MyStringFormat);
					TempCharGraphics.Dispose();
					g.DrawImage(MyTempCharBitmap, new RectangleF(strPosX, textY, MyOnPaintArgs.Charwidth, (float)Height));
				} else {
					g.DrawString(MyDisplay.digit2.digit.ToString(), MyFont, MyPaintBrush, strPosX+((MyOnPaintArgs.Charwidth-cwidth2)/2.0f), textY, MyStringFormat);
				}
			}
			strPosX -= MyOnPaintArgs.dotWith;
			// Same rule as Points[1], written as two branches.
			if ((MyDisplay.Points[0].blinking && MyDisplay.blinkState)) {
				g.DrawString(".", MyFont, MyPaintBrush, strPosX, (textY-MyOnPaintArgs.deltaYPoint), MyStringFormat);
			} else if (MyDisplay.Points[0].isVisible) {
				g.DrawString(".", MyFont, MyPaintBrush, strPosX, (textY-MyOnPaintArgs.deltaYPoint), MyStringFormat);
			}
			strPosX -= (int)MyOnPaintArgs.Charwidth;
			if ((!MyDisplay.digit1.blinking)||(MyDisplay.blinkState)) {
				if (isChar(MyDisplay.digit1.digit)&&(cwidth1>MyOnPaintArgs.Charwidth)) {
					MyTempCharBitmap.Dispose();
					MyTempCharBitmap = new Bitmap((int)(cwidth1+1.0f), (int)(Height+1));
					Graphics TempCharGraphics = Graphics.FromImage(MyTempCharBitmap);
					using (System.Drawing.SolidBrush BackBrush = new System.Drawing.SolidBrush(BackColor))
						TempCharGraphics.FillRectangle(BackBrush, new Rectangle(0, 0, MyTempCharBitmap.Width, MyTempCharBitmap.Height));
					TempCharGraphics.DrawString(MyDisplay.digit1.digit.ToString(), MyFont, MyPaintBrush, 0.0f, 0.0f, MyStringFormat);
					TempCharGraphics.Dispose();
					g.DrawImage(MyTempCharBitmap, new RectangleF(strPosX, textY, MyOnPaintArgs.Charwidth, (float)Height));
				} else {
					g.DrawString(MyDisplay.digit1.digit.ToString(), MyFont, MyPaintBrush, strPosX+((MyOnPaintArgs.Charwidth-cwidth1)/2.0f), textY, MyStringFormat);
				}
			}
		}
		#endregion

		#region IGaldeviaControl Members

		/// <summary>
		/// Scans the device services and stops at the first one of either panel type; if neither
		/// type is found, it throws. The 6x4 service can feed all six positions, the 4x4 one only
		/// the four corners, so UpperMiddle or LowerMiddle with a 4x4 panel subscribes only to
		/// blinking. Each branch shows the current text before subscribing to its changes.
		/// </summary>
		public void setDevice(CodeGenerator.IDeviceObject device)
		{
			ICollection<IServiceObject> collection = device.Services;
			foreach (IServiceObject sc in collection)
			{
				if (sc.ServiceType.Equals(TerminalLCD6x4Panel.CodeGeneratorServiceType))
				{
					MyUserInterfaceService_V3 = (ISTerminalLCD6x4Panel)sc;
					break;
				}
				else if (sc.ServiceType.Equals(TerminalLCD4x4Panel.CodeGeneratorServiceType))
				{
					MyUserInterfaceService_V1 = (ISTerminalLCD4x4Panel)sc;
					break;
				}
			}
			if (MyUserInterfaceService_V3 == null && MyUserInterfaceService_V1 == null)
				throw new Exception("Specified device hasn't serviceType (" + TerminalLCD6x4Panel.CodeGeneratorServiceType + ")");

			if (MyUserInterfaceService_V3 != null)
			{
				MyUserInterfaceService_V3.BlinkStateChanged += MyUserInterfaceService_Update_BlinkState;
				if (MyDisplayString == Displays.LowerLeft)
				{
					MyUserInterfaceService_Update_Display(MyUserInterfaceService_V3.LLDisplay);
					MyUserInterfaceService_V3.LLDisplayChanged += MyUserInterfaceService_Update_Display;
				}
				if (MyDisplayString == Displays.LowerMiddle)
				{
					MyUserInterfaceService_Update_Display(MyUserInterfaceService_V3.LMDisplay);
					MyUserInterfaceService_V3.LMDisplayChanged += MyUserInterfaceService_Update_Display;
				}
				if (MyDisplayString == Displays.LowerRight)
				{
					MyUserInterfaceService_Update_Display(MyUserInterfaceService_V3.LRDisplay);
					MyUserInterfaceService_V3.LRDisplayChanged += MyUserInterfaceService_Update_Display;
				}
				if (MyDisplayString == Displays.UpperLeft)
				{
					MyUserInterfaceService_Update_Display(MyUserInterfaceService_V3.ULDisplay);
					MyUserInterfaceService_V3.ULDisplayChanged += MyUserInterfaceService_Update_Display;
				}
				if (MyDisplayString == Displays.UpperMiddle)
				{
					MyUserInterfaceService_Update_Display(MyUserInterfaceService_V3.UMDisplay);
					MyUserInterfaceService_V3.UMDisplayChanged += MyUserInterfaceService_Update_Display;
				}
				if (MyDisplayString == Displays.UpperRight)
				{
					MyUserInterfaceService_Update_Display(MyUserInterfaceService_V3.URDisplay);
					MyUserInterfaceService_V3.URDisplayChanged += MyUserInterfaceService_Update_Display;
				}
			}
			else if (MyUserInterfaceService_V1 != null)
			{
				MyUserInterfaceService_V1.BlinkStateChanged += MyUserInterfaceService_Update_BlinkState;
				if (MyDisplayString == Displays.UpperRight)
				{
					MyUserInterfaceService_Update_Display(MyUserInterfaceService_V1.URDisplay);
					MyUserInterfaceService_V1.URDisplayChanged += MyUserInterfaceService_Update_Display;
				} else if (MyDisplayString == Displays.UpperLeft) {
					MyUserInterfaceService_Update_Display(MyUserInterfaceService_V1.ULDisplay);
					MyUserInterfaceService_V1.ULDisplayChanged += MyUserInterfaceService_Update_Display;
				} else if (MyDisplayString == Displays.LowerLeft) {
					MyUserInterfaceService_Update_Display(MyUserInterfaceService_V1.LLDisplay);
					MyUserInterfaceService_V1.LLDisplayChanged += MyUserInterfaceService_Update_Display;
				} else if (MyDisplayString == Displays.LowerRight) {
					MyUserInterfaceService_Update_Display(MyUserInterfaceService_V1.LRDisplay);
					MyUserInterfaceService_V1.LRDisplayChanged += MyUserInterfaceService_Update_Display;
				}
			}
		}

		/// <summary>
		/// CommonFunctions.ConvertDisplayUpdateStringTo rewrites MyDisplay in place from the
		/// service string; the repaint then shows the result.
		/// </summary>
		private void MyUserInterfaceService_Update_Display(string newValue)
		{
			CommonFunctions.ConvertDisplayUpdateStringTo(ref MyDisplay, newValue);
			Invalidate();
		}

		/// <summary>
		/// Repaints only on an actual phase change, so repeated equal notifications cost nothing.
		/// </summary>
		private void MyUserInterfaceService_Update_BlinkState(bool newValue)
		{
			if (MyDisplay.blinkState != newValue)
			{
				MyDisplay.blinkState = newValue;
				Invalidate();
			}
		}
		#endregion

		#region Scaling Member Functions
		/// <summary>
		/// Needs Parent to be set. The captured size, parent size and location are the reference
		/// that every later scale call works from.
		/// </summary>
		public void afterDesignerInit()
		{
			initialSize = Size;
			initialParentSize = Parent.Size;
			initalLocation = Location;
		}

		/// <summary>
		/// sender must be the resized parent Control. Each coordinate keeps its initial share of
		/// the parent. Example: X 100 in a 400-wide parent becomes 200 when the parent is 800 wide.
		/// Setting Size raises SizeChanged and so refits the font.
		/// </summary>
		public void scale(object sender, EventArgs e)
		{
			// calculate the new size and location
			int newX = (int)((((float)initalLocation.X) / ((float)initialParentSize.Width)) * ((Control)sender).Width);
			int newY = (int)((((float)initalLocation.Y) / ((float)initialParentSize.Height)) * ((Control)sender).Height);
			int newWidth = (int)((((float)initialSize.Width) / ((float)initialParentSize.Width)) * ((Control)sender).Width);
			int newHeight = (int)((((float)initialSize.Height) / ((float)initialParentSize.Height)) * ((Control)sender).Height);

			// update the location
			Location = new Point(newX, newY);

			// update the size
			Size = new Size(newWidth, newHeight);
		}
		#endregion

		#region Component Disposing
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The 302x52 size set here is the design-time size that the constructor's first font fit
		/// uses.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "_DigitDisplay";
			this.Size = new System.Drawing.Size(302, 52);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
