/*
 * Shows a countdown, a distance or free text in large labels whose fonts are refitted to fill
 * their space, with optional skip and abort buttons that raise events. Callers push values through
 * setTime, setDistance, setRemainingLabelText and setDisplayText. Each setter that writes label1
 * switches its colour near the end, and every setter refits the fonts when the text length
 * changes. OnSizeChanged_EventHandler does the fitting for both labels and also runs on resize and
 * when the splitter moves. The form follows the configuration's always-on-top setting through an
 * event subscribed in init and removed in Dispose. When a terminal service was passed in, the last
 * seconds or short distances also make it beep.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using pelroRix;
using CommonClasses;
using XDOP.schemas_galdevia_org.service;

namespace pelroRix.Dialogs
{
    public class DisplayCountDown : Form
    {
        const Int32 maxFontSize = 400;

        /// <summary>
        /// Colour of label1 once the countdown is at ten seconds or less, or the distance is below
        /// 100.
        /// </summary>
        private Color LastTenSecondsColor = Color.Red;
        private Color NormalColor = Color.Black;

        private System.ComponentModel.IContainer components;
        private Button btAbort;
        private Label label1;
        private Label label2;
        private SplitContainer splitContainer1;
        private Button btSkip;
        private TableLayoutPanel TableLayout;
        Label testLabel = new Label();
        private CommonClasses.Configuration MyConfiguration;
        /// <summary>
        /// Used only for beeps; it stays null with the parameterless constructor, so that form
        /// never beeps.
        /// </summary>
        internal ISTerminalLCD6x4Panel Service_userinterfaceService;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <returns>true if managed resources should be disposed; otherwise, false./returns>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The configuration holds this form through the handler added in init; removing it
            // stops callbacks into a disposed form.
            if (disposing && MyConfiguration != null)
            {
                MyConfiguration.WindowsOnTopChangedChanged -= MyConfiguration_WindowsOnTopChangedChanged;
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplayCountDown));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btAbort = new System.Windows.Forms.Button();
            this.btSkip = new System.Windows.Forms.Button();
            this.TableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.TableLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.label2);
            this.splitContainer1.TabStop = false;
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            this.label1.Name = "label1";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // btAbort
            // 
            resources.ApplyResources(this.btAbort, "btAbort");
            this.btAbort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btAbort.Name = "btAbort";
            this.btAbort.UseVisualStyleBackColor = true;
            this.btAbort.Click += new System.EventHandler(this.btAbort_Click);
            // 
            // btSkip
            // 
            resources.ApplyResources(this.btSkip, "btSkip");
            this.btSkip.Name = "btSkip";
            this.btSkip.UseVisualStyleBackColor = true;
            this.btSkip.Click += new System.EventHandler(this.button1_Click);
            // 
            // TableLayout
            // 
            resources.ApplyResources(this.TableLayout, "TableLayout");
            this.TableLayout.BackColor = System.Drawing.SystemColors.Control;
            this.TableLayout.Controls.Add(this.btSkip, 0, 0);
            this.TableLayout.Controls.Add(this.btAbort, 1, 0);
            this.TableLayout.Name = "TableLayout";
            // 
            // DisplayCountDown
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btAbort;
            this.Controls.Add(this.TableLayout);
            this.Controls.Add(this.splitContainer1);
            this.DoubleBuffered = true;
            this.Name = "DisplayCountDown";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.TableLayout.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        public DisplayCountDown()
        {
            init();
            this.DoubleBuffered = true;
        }

        private void skipThread()
        {
            if (SkipCountDown != null)
            {
                SkipCountDown(this, new EventArgs());
            }
        }

        public DisplayCountDown(ISTerminalLCD6x4Panel service)
        {
            init();
            Service_userinterfaceService = service;
        }
        /// <summary>
        /// Shared by both constructors. InitializeComponent must run first because the font fitting
        /// reads label1 and label2; the direct call sizes the fonts once before any resize happens.
        /// </summary>
        private void init()
        {
            InitializeComponent();

            testLabel.Text = "4DIG";

            SizeChanged += new EventHandler(OnSizeChanged_EventHandler);
            OnSizeChanged_EventHandler(this, new EventArgs());

            MyConfiguration = Configuration.getInstance();
            TopMost = MyConfiguration.WindowsAlwaysOnTop;

            // suscribe to wendowsOnTop changed so that it changes immediately
            MyConfiguration.WindowsOnTopChangedChanged += MyConfiguration_WindowsOnTopChangedChanged;
        }

        private delegate void setTopmostDelegate(bool topmost);
        private void SetTopmost(bool topmost)
        {
            TopMost = topmost;
        }
        private void MyConfiguration_WindowsOnTopChangedChanged(object sender, EventArgs e)
        {
            // The configuration event can be raised on another thread; Invoke runs SetTopmost on
            // the form's thread and waits for it, because TopMost has to be set on that thread.
            if (this.InvokeRequired)
            {
                setTopmostDelegate dg = new setTopmostDelegate(SetTopmost);
                Invoke(dg, new object[] { MyConfiguration.WindowsAlwaysOnTop });
            }
            else
            {
                TopMost = MyConfiguration.WindowsAlwaysOnTop;
            }
        }

        public delegate void SetTimeDelegate(Int32 min, Int32 sec);
        /// <summary>
        /// Shows mm:ss in label1, red at zero minutes and ten seconds or less. The terminal beeps
        /// on every call from 0:05 down to 0:00. The "00" format keeps the text at five characters,
        /// so fonts are refitted only when the minutes change digit count, e.g. from 100:00 to
        /// 99:59.
        /// </summary>
        public void setTime(Int32 min, Int32 sec)
        {
            if (IsDisposed)
            {
                return;
            }

            if ((min == 0) && (sec <= 10))
            {
                label1.ForeColor = LastTenSecondsColor;
            }
            else
            {
                label1.ForeColor = NormalColor;
            }

            Int32 len = label1.Text.Length;
            label1.Text = min.ToString("00") + ":" + sec.ToString("00");

            if (len != label1.Text.Length)
            {
                OnSizeChanged_EventHandler(this, new EventArgs());
            }

            // Beep failures are swallowed so a terminal error does not stop the display update.
            try
            {
                if ((min == 0) && (sec <= 5) && Service_userinterfaceService != null)
                {
                    Service_userinterfaceService.Beep((byte)(CommonClasses.Enums.Key_Tone.Keydown));
                }
            }
            catch (Exception)
            {

            }
        }

        public delegate void SetTimeWithHourDelegate(Int32 hour, Int32 min, Int32 sec);
        /// <summary>
        /// Same logic as the two-argument overload with hh:mm:ss text; the colour and beep
        /// thresholds also require zero hours.
        /// </summary>
        public void setTime(Int32 hours, Int32 min, Int32 sec)
        {
            if (IsDisposed)
            {
                return;
            }

            if ((hours == 0) && (min == 0) && (sec <= 10))
            {
                label1.ForeColor = LastTenSecondsColor;
            }
            else
            {
                label1.ForeColor = NormalColor;
            }

            Int32 len = label1.Text.Length;
            label1.Text = hours.ToString("00") + ":" + min.ToString("00") + ":" + sec.ToString("00");

            if (len != label1.Text.Length)
            {
                OnSizeChanged_EventHandler(this, new EventArgs());
            }

            if ((hours == 0) && (min == 0) && (sec <= 5) && Service_userinterfaceService != null)
            {
                Service_userinterfaceService.Beep((byte)(CommonClasses.Enums.Key_Tone.Keydown));
            }
        }

        public delegate void SetDisplayText(String text);
        /// <summary>
        /// Writes the second label; the old label length is compared with the new text's length to
        /// decide whether to refit.
        /// </summary>
        public void setDisplayText(String text)
        {
            if (IsDisposed)
            {
                return;
            }

            Int32 len = label2.Text.Length;
            label2.Text = text;

            if (len != text.Length)
            {
                OnSizeChanged_EventHandler(this, new EventArgs());
            }
        }


        public void setSkipVisible(bool visible)
        {
            btSkip.Visible = visible;
            CalculateNewWidth();
        }

        /// <summary>
        /// Gives the whole table width to the one visible button, halves it when both show, and
        /// zeroes both columns when neither does. It then centres the table horizontally: a
        /// 600-pixel client area and a 300-pixel table put it at x = 150.
        /// </summary>
        private void CalculateNewWidth()
        {
            if (btSkip.Visible && btAbort.Visible)
            {
                TableLayout.ColumnStyles[0].Width = TableLayout.Width / 2;
                TableLayout.ColumnStyles[1].Width = TableLayout.Width / 2;
            }
            else if (btSkip.Visible)
            {
                TableLayout.ColumnStyles[0].Width = TableLayout.Width;
                TableLayout.ColumnStyles[1].Width = 0;
            }
            else if (btAbort.Visible)
            {
                TableLayout.ColumnStyles[0].Width = 0;
                TableLayout.ColumnStyles[1].Width = TableLayout.Width;
            }
            else
            {
                TableLayout.ColumnStyles[0].Width = 0;
                TableLayout.ColumnStyles[1].Width = 0;
            }
            int width = TableLayout.Width;
            TableLayout.Location = new Point(this.ClientSize.Width / 2 - width / 2, TableLayout.Location.Y);
        }

        public delegate void SetDistanceDelegate(Int32 distance);
        /// <summary>
        /// Shows the distance as a plain integer. Below 100 it turns red and beeps on each call
        /// while a terminal service is set. Going from 100 to 99 shortens the text and triggers a
        /// refit.
        /// </summary>
        public void setDistance(Int32 distance)
        {
            if (IsDisposed)
            {
                return;
            }

            if ((distance < 100))
            {
                label1.ForeColor = LastTenSecondsColor;
            }
            else
            {
                label1.ForeColor = NormalColor;
            }

            Int32 len = label1.Text.Length;
            label1.Text = distance.ToString();

            if (len != label1.Text.Length)
            {
                OnSizeChanged_EventHandler(this, new EventArgs());
            }

            if ((distance < 100) && Service_userinterfaceService != null)
            {
                Service_userinterfaceService.Beep((byte)(CommonClasses.Enums.Key_Tone.Keydown));
            }
        }

        public delegate void SetTextDelegate(String text);
        public void setRemainingLabelText(String text)
        {
            Int32 len = label1.Text.Length;
            label1.Text = text;

            if (len != label1.Text.Length)
            {
                OnSizeChanged_EventHandler(this, new EventArgs());
            }
        }

        public void setAbortVisible(bool visible)
        {
            btAbort.Visible = visible;
            CalculateNewWidth();
        }

        public void setControlBoxVisible(bool visible)
        {
            ControlBox = visible;
        }

        #region eventhandlers

        public event EventHandler Abort;
        /// <summary>
        /// Only raises Abort; the button's Cancel DialogResult is what closes a modally shown form.
        /// </summary>
        private void btAbort_Click(object sender, EventArgs e)
        {
            if (Abort != null)
            {
                Abort(this, e);
            }
        }
        public void setTitle(String title)
        {
            if (IsDisposed)
            {
                return;
            }

            this.Text = title;
        }
        /// <summary>
        /// Fits label1 and then label2 by bisecting the font size. The width search starts at 200
        /// between 1 and 400 points and stops when the preferred width equals the label width or
        /// when the bounds are less than 2 apart. Example: if 200 is too wide, high becomes 200 and
        /// the next try is 200 - (200 - 1)/2 = 100.5.
        /// </summary>
        private void OnSizeChanged_EventHandler(object sender, System.EventArgs e)
        {
            Label l = label1;
            for (int iteration = 0; iteration < 2; iteration++)
            {
                if (iteration == 1)
                    l = label2;

                float low = 1;
                float high = 400;
                float test = 200;
                l.Font = new Font(l.Font.FontFamily, test);

                int looped = 0;
                // try to scale with respect to width
                while (l.PreferredWidth != l.Width)
                {
                    // Exact pixel equality may never occur, so the narrowing interval is the real
                    // exit. low is the largest size tried that was not too wide, or 1.
                    if ((high - low) < 2.0)
                    {
                        //result is not exact but an good estimation
                        l.Font = new Font(l.Font.FontFamily, low);
                        test = low;
                        break;
                    }
                    looped++;
                    if (l.PreferredWidth > l.Width)
                    {
                        high = test;
                        test = (float)(test - ((test - low) / 2));
                    }
                    else
                    {
                        low = test;
                        test = (float)(test + ((high - test) / 2));
                    }
                    l.Font = new Font(l.Font.FontFamily, test);
                }
                {
                    //scale with respect to the height
                    if (l.PreferredHeight > l.Height)
                    {
                        // The width fit can still leave the text too tall. This second search runs
                        // between 1 and the width-fitted size, so it can only shrink the font.
                        low = 1;
                        high = l.Font.Size;
                        test = l.Font.Size / 2;
                        l.Font = new Font(l.Font.FontFamily, test);
                        while (l.PreferredHeight != l.Height)
                        {
                            looped++;
                            if ((high - low) < 2.0)
                            {
                                l.Font = new Font(l.Font.FontFamily, low);
                                test = low;
                                break;
                            }
                            looped++;
                            if (l.PreferredHeight > l.Height)
                            {
                                high = test;
                                test = (float)(test - ((test - low) / 2));
                            }
                            else
                            {
                                low = test;
                                test = (float)(test + ((high - test) / 2));
                            }
                            l.Font = new Font(l.Font.FontFamily, test);
                        }
                    }
                }
            }
        }
        public event EventHandler SkipCountDown;
        /// <summary>
        /// Raises SkipCountDown; this button has no DialogResult, so the form stays open.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (SkipCountDown != null)
            {
                SkipCountDown(this, new EventArgs());
            }
        }

        #endregion eventhandlers

        /// <summary>
        /// Moving the splitter resizes both labels, so the fonts are refitted.
        /// </summary>
        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            this.OnSizeChanged_EventHandler(sender, e);
        }
    }

}
