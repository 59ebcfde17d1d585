// Replacement of the maker's helper library: the input controls (numeric field, combo box, list view with cell controls).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace GeneralSources.ListView
{
    /// <summary>Shared part of the value fields: number limits, format, colour of a correct or a
    /// wrong entry, input lock and the event raised when the focus leaves the field.</summary>
    public class ValueControlBase : Control
    {
        protected static readonly Color WrongValueBackColor = Color.LightSalmon;
        private Color correctValueBackColor = SystemColors.Window;
        private double myMin, myMax = 100;
        private int decimalDigits;
        private bool myOwnEnabled = true;

        public event EventHandler LeaveInputFocus;

        public Color CorrectValueBackColor
        {
            get { return correctValueBackColor; }
            set { correctValueBackColor = value; ShowState(false); }
        }

        public double min
        {
            get { return myMin; }
            set { myMin = value; ShowState(false); }
        }

        public double max
        {
            get { return myMax; }
            set { myMax = value; ShowState(false); }
        }

        public int DecimalDigits
        {
            get { return decimalDigits; }
            set { decimalDigits = value; ShowState(true); }
        }

        /// <summary>False locks the input while the control itself stays enabled.</summary>
        public bool MyOwnEnabled
        {
            get { return myOwnEnabled; }
            set { myOwnEnabled = value; ShowState(false); }
        }

        /// <summary>Shows the current state (colour, lock and, after a change of the number
        /// format, the text) after a setting changed.</summary>
        protected virtual void ShowState(bool formatChanged) { }

        /// <summary>True when the text is a number of the UI culture that lies within min..max
        /// at the shown number of decimal digits.</summary>
        protected bool IsNumberInRange(string text, out double number)
        {
            if (!double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentUICulture, out number)) return false;
            double shown = Math.Round(number, DecimalDigits);
            return shown >= Math.Round(min, DecimalDigits) && shown <= Math.Round(max, DecimalDigits);
        }

        protected string FormatNumber(double number, int minIntegralDigits)
        {
            string format = new string('0', Math.Max(1, minIntegralDigits)) + (DecimalDigits > 0 ? "." + new string('0', DecimalDigits) : "");
            return number.ToString(format, CultureInfo.CurrentUICulture);
        }

        protected Color StateBackColor(bool correct)
        {
            return correct ? CorrectValueBackColor : WrongValueBackColor;
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            if (LeaveInputFocus != null) LeaveInputFocus(this, e);
        }
    }

    /// <summary>A number field with up/down buttons (and the arrow keys) that step by Step within
    /// min..max.</summary>
    public class MyOwnNumericUpAndDown : ValueControlBase
    {
        public TextBox textBox1 = new TextBox();
        private readonly StepButton upButton = new StepButton(ScrollButton.Up);
        private readonly StepButton downButton = new StepButton(ScrollButton.Down);
        private double myValue;
        private int minIntegralDigits = 1;
        private bool readOnly;
        private bool showingValue;

        public event EventHandler ValueChanged;

        public MyOwnNumericUpAndDown()
        {
            Step = 1;
            textBox1.TextChanged += textBox1_TextChanged;
            textBox1.KeyDown += (s, e) => { if (e.KeyCode == Keys.Up) StepBy(Step); else if (e.KeyCode == Keys.Down) StepBy(-Step); };
            upButton.Click += (s, e) => StepBy(Step);
            downButton.Click += (s, e) => StepBy(-Step);
            Controls.AddRange(new Control[] { textBox1, upButton, downButton });
            Size = new Size(120, textBox1.PreferredHeight);
            ShowState(true);
        }

        public double Step { get; set; }

        /// <summary>Setting it shows the value (even outside min..max, then in the warning colour)
        /// and raises ValueChanged when it differs.</summary>
        public double value
        {
            get { return myValue; }
            set
            {
                bool changed = value != myValue;
                myValue = value;
                ShowState(true);
                if (changed && ValueChanged != null) ValueChanged(this, EventArgs.Empty);
            }
        }

        public int MinIntegralDigits
        {
            get { return minIntegralDigits; }
            set { minIntegralDigits = value; ShowState(true); }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; ShowState(false); }
        }

        /// <summary>True when the text is a number within min..max.</summary>
        public bool CorrectValue
        {
            get { double number; return IsNumberInRange(textBox1.Text, out number); }
        }

        public override string Text
        {
            get { return textBox1.Text; }
            set { textBox1.Text = value; }
        }

        public void SetValueToNearestAllowed(float newValue)
        {
            value = Math.Min(Math.Max(newValue, min), max);
        }

        private void StepBy(double delta)
        {
            if (MyOwnEnabled && !ReadOnly) value = Math.Min(Math.Max(myValue + delta, min), max);
        }

        protected override void ShowState(bool formatChanged)
        {
            if (formatChanged)
            {
                showingValue = true;
                textBox1.Text = FormatNumber(myValue, minIntegralDigits);
                showingValue = false;
            }
            bool editable = MyOwnEnabled && !readOnly;
            textBox1.ReadOnly = !editable;
            upButton.Enabled = downButton.Enabled = editable;
            textBox1.BackColor = StateBackColor(CorrectValue);
        }

        /// <summary>Typed text that is a number within min..max becomes the value.</summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            if (showingValue) return;
            textBox1.BackColor = StateBackColor(CorrectValue);
            double number;
            if (IsNumberInRange(textBox1.Text, out number) && number != myValue)
            {
                myValue = number;
                if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>A correct entry is shown in the number format when the focus leaves.</summary>
        protected override void OnLeave(EventArgs e)
        {
            if (CorrectValue) ShowState(true);
            base.OnLeave(e);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int buttonWidth = 16;
            textBox1.SetBounds(0, 0, Math.Max(0, Width - buttonWidth), Height);
            upButton.SetBounds(Width - buttonWidth, 0, buttonWidth, Height / 2);
            downButton.SetBounds(Width - buttonWidth, Height / 2, buttonWidth, Height - Height / 2);
        }

        private class StepButton : Button
        {
            private readonly ScrollButton direction;

            public StepButton(ScrollButton direction)
            {
                this.direction = direction;
                SetStyle(ControlStyles.Selectable, false);
                TabStop = false;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                ControlPaint.DrawScrollButton(e.Graphics, ClientRectangle, direction, Enabled ? ButtonState.Normal : ButtonState.Inactive);
            }
        }
    }

    /// <summary>A combo box whose text is either one of its items or, with ListMode off, a number
    /// within min..max.</summary>
    public class MyOwnComboBox : ValueControlBase
    {
        private readonly ComboBox comboBox = new ComboBox();
        private bool listMode = true;
        private double myValue;

        public event EventHandler SelectedIndexChanged;

        public MyOwnComboBox()
        {
            comboBox.Dock = DockStyle.Fill;
            comboBox.TextChanged += (s, e) => ShowState(false);
            comboBox.SelectedIndexChanged += (s, e) => { ShowState(false); if (SelectedIndexChanged != null) SelectedIndexChanged(this, e); };
            Controls.Add(comboBox);
            Size = new Size(121, comboBox.Height);
            ShowState(false);
        }

        public ComboBox.ObjectCollection Items
        {
            get { return comboBox.Items; }
        }

        public object SelectedItem
        {
            get { return comboBox.SelectedItem; }
            set { comboBox.SelectedItem = value; }
        }

        public int[] SelectIndices
        {
            get { return comboBox.SelectedIndex < 0 ? new int[0] : new int[] { comboBox.SelectedIndex }; }
        }

        public ComboBoxStyle DropDownStyle
        {
            get { return comboBox.DropDownStyle; }
            set { comboBox.DropDownStyle = value; ShowState(false); }
        }

        public bool ListMode
        {
            get { return listMode; }
            set { listMode = value; ShowState(false); }
        }

        /// <summary>The typed number, or the one set last; with free text it is shown.</summary>
        public double value
        {
            get { double number; return double.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentUICulture, out number) ? number : myValue; }
            set
            {
                myValue = value;
                if (!listMode && DropDownStyle == ComboBoxStyle.DropDown) Text = FormatNumber(value, 1);
            }
        }

        public override string Text
        {
            get { return comboBox.Text; }
            set { comboBox.Text = value; }
        }

        protected override void ShowState(bool formatChanged)
        {
            double number;
            bool correct = comboBox.DropDownStyle == ComboBoxStyle.DropDownList || comboBox.FindStringExact(comboBox.Text) >= 0
                || (!listMode && IsNumberInRange(comboBox.Text, out number));
            comboBox.BackColor = StateBackColor(correct);
            comboBox.Enabled = MyOwnEnabled;
        }
    }

    /// <summary>A list view that shows controls over its cells; they follow the cells when the
    /// columns change or the list scrolls.</summary>
    public class ListViewWithControls : System.Windows.Forms.ListView
    {
        private class CellControl
        {
            public Control Control;
            public int Column;
            public int Row;
        }

        private readonly List<CellControl> cellControls = new List<CellControl>();

        public void AddCellControl(Control c, int column, int row)
        {
            cellControls.RemoveAll(cell => cell.Control == c);
            cellControls.Add(new CellControl { Control = c, Column = column, Row = row });
            if (c.Parent != this) Controls.Add(c);
            c.BringToFront();
            PlaceCellControls();
        }

        public void RemoveEmbeddedControl(Control c)
        {
            cellControls.RemoveAll(cell => cell.Control == c);
            Controls.Remove(c);
        }

        private void PlaceCellControls()
        {
            foreach (CellControl cell in cellControls)
            {
                if (cell.Row >= Items.Count || cell.Column >= Columns.Count) continue;
                Rectangle row = GetItemRect(cell.Row);
                int x = row.Left;
                foreach (ColumnHeader column in Columns)
                {
                    if (column.DisplayIndex < Columns[cell.Column].DisplayIndex) x += column.Width;
                }
                Rectangle bounds = new Rectangle(x, row.Top, Columns[cell.Column].Width, row.Height);
                // A row scrolled above the first shown one would cover the column headers, so its
                // control is moved out of sight (under Mono a control hidden and shown again in a
                // list stays behind the list's items).
                if (TopItem != null && cell.Row < TopItem.Index) bounds.Y = -bounds.Height;
                if (cell.Control.Bounds != bounds) cell.Control.Bounds = bounds;
            }
        }

        // The list draws and scrolls in ways that raise no common event (under Mono in child
        // windows), so the controls are placed again whenever the message queue is empty.
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Application.Idle += Application_Idle;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            Application.Idle -= Application_Idle;
            base.OnHandleDestroyed(e);
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            PlaceCellControls();
        }
    }
}
