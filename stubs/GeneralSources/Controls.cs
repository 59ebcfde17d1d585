// Replacement of the maker's helper library: the throttle slider control.
using System;
using System.Windows.Forms;

namespace GeneralSources.Controls
{
    /// <summary>A slider for a whole number between Minimum and Maximum.</summary>
    public class ThrottleControl : Control
    {
        private readonly TrackBar trackBar = new TrackBar();

        public event EventHandler ValueChanged;

        public ThrottleControl()
        {
            trackBar.Dock = DockStyle.Fill;
            trackBar.ValueChanged += (s, e) => { if (ValueChanged != null) ValueChanged(this, e); };
            Controls.Add(trackBar);
            Size = trackBar.Size;
        }

        public int Minimum
        {
            get { return trackBar.Minimum; }
            set { trackBar.Minimum = value; }
        }

        public int Maximum
        {
            get { return trackBar.Maximum; }
            set { trackBar.Maximum = value; }
        }

        /// <summary>A value outside Minimum..Maximum is set to the nearest end.</summary>
        public int Value
        {
            get { return trackBar.Value; }
            set { trackBar.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        }
    }
}
