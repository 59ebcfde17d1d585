/*
 * Edits the cool-down speed, acceleration, elevation and duration in a fixed-layout dialog built
 * in code. The constructor selects the saved units before it writes the values, so the unit
 * handlers first move the default limits into those units. SetService may then narrow the limits
 * from the device, taking its speed range as m/s and its grade range as percent. Changing a unit
 * converts the value and its limits together. Apply closes the dialog with Applied true once every
 * field passes its check, and the caller then reads the Current properties.
 */
using System;
using System.Windows.Forms;
using CommonClasses;
using GeneralSources.ListView;
using XDOP.schemas_galdevia_org.service;

namespace pelroRix.Buttons
{
    /// <summary>
    /// Settings of the cool-down button: speed, acceleration, elevation and duration. The values
    /// are read back after closing when Applied is true; speed and elevation are in the units
    /// shown in cbSpeedScaleUnit and cbElevationUnit.
    /// </summary>
    public class CoolDownSettings : Form
    {
        /// <summary>
        /// m/s to the unit at the same index of cbSpeedScaleUnit (km/h, m/s, mph).
        /// </summary>
        private static readonly double[] SpeedFactors = { 3.6, 1.0, 2.2369363 };

        private MyOwnNumericUpAndDown nupSpeed = new MyOwnNumericUpAndDown();
        private MyOwnNumericUpAndDown nupAcceleration = new MyOwnNumericUpAndDown();
        private MyOwnNumericUpAndDown nupElevation = new MyOwnNumericUpAndDown();
        private NumericUpDown tbMinutes = new NumericUpDown();
        private NumericUpDown tbSeconds = new NumericUpDown();
        public ComboBox cbSpeedScaleUnit = new ComboBox();
        public ComboBox cbElevationUnit = new ComboBox();
        private Button btApply = new Button();
        private Button btCancel = new Button();
        private System.Resources.ResourceManager m_ResourceManager;
        /// <summary>
        /// Index into SpeedFactors of the unit nupSpeed's value and limits are in now; 0 matches
        /// the km/h selected before the handler is attached.
        /// </summary>
        private int oldSpeedUnit;
        /// <summary>
        /// Whether nupElevation holds percent; true matches the index 0 selected before the handler
        /// is attached.
        /// </summary>
        private bool oldElevationWasPercent = true;
        /// <summary>
        /// Set only by a successful Apply; Abort, Escape or the title bar close leave it false.
        /// </summary>
        private bool MyApplied = false;

        public CoolDownSettings(int duration, float elevation, string elevationUnit, float speed, string speedUnit, float acceleration)
        {
            // Must exist before InitializeComponent, which reads every label text from it.
            m_ResourceManager = new System.Resources.ResourceManager("pelroRix.TextResource", System.Reflection.Assembly.GetExecutingAssembly());
            InitializeComponent();

            // The default limits are in km/h and percent; choosing the saved units converts them.
            cbSpeedScaleUnit.SelectedIndex = 0;
            cbElevationUnit.SelectedIndex = 0;
            cbSpeedScaleUnit.SelectedIndexChanged += new EventHandler(cbSpeedScaleUnit_SelectedIndexChanged);
            cbElevationUnit.SelectedIndexChanged += new EventHandler(cbElevationUnit_SelectedIndexChanged);
            // For any unit other than km/h this fires the handler, which converts the 0..30
            // default limits before the saved value is written.
            cbSpeedScaleUnit.SelectedItem = speedUnit;
            cbElevationUnit.SelectedItem = elevationUnit;

            nupSpeed.value = speed;
            nupElevation.value = elevation;
            nupAcceleration.value = acceleration;
            // A duration of 150 splits into 2 and 30; since tbMinutes allows at most 99, durations
            // above 5999 s are outside what NumericUpDown.Value accepts, and it throws.
            tbMinutes.Value = duration / 60;
            tbSeconds.Value = duration % 60;
        }

        private void InitializeComponent()
        {
            this.Text = m_ResourceManager.GetString("Settings");
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new System.Drawing.Size(300, 175);

            nupSpeed.DecimalDigits = 2;
            nupSpeed.min = 0;
            nupSpeed.max = 30;
            nupSpeed.Step = 0.1;
            nupAcceleration.DecimalDigits = 2;
            nupAcceleration.min = 0.01;
            nupAcceleration.max = 10;
            nupAcceleration.Step = 0.01;
            nupElevation.DecimalDigits = 1;
            nupElevation.min = 0;
            nupElevation.max = 99;
            nupElevation.Step = 0.5;
            tbMinutes.Maximum = 99;
            tbSeconds.Maximum = 59;
            cbSpeedScaleUnit.DropDownStyle = ComboBoxStyle.DropDownList;
            cbSpeedScaleUnit.Items.AddRange(new object[] { "km/h", "m/s", "mph" });
            cbElevationUnit.DropDownStyle = ComboBoxStyle.DropDownList;
            cbElevationUnit.Items.AddRange(new object[] { "%", "°" });

            AddRow(0, m_ResourceManager.GetString("Speed"), nupSpeed, cbSpeedScaleUnit);
            AddRow(1, m_ResourceManager.GetString("Acceleration"), nupAcceleration, new Label() { Text = "m/s²" });
            AddRow(2, m_ResourceManager.GetString("Elevation"), nupElevation, cbElevationUnit);
            AddRow(3, m_ResourceManager.GetString("Duration"), tbMinutes, tbSeconds);

            btApply.Text = m_ResourceManager.GetString("Apply");
            btApply.SetBounds(110, 140, 85, 25);
            btApply.Click += new EventHandler(btApply_Click);
            btCancel.Text = m_ResourceManager.GetString("Abort");
            btCancel.DialogResult = DialogResult.Cancel;
            btCancel.SetBounds(205, 140, 85, 25);
            btCancel.Click += new EventHandler(btCancel_Click);
            this.Controls.Add(btApply);
            this.Controls.Add(btCancel);
            this.AcceptButton = btApply;
            this.CancelButton = btCancel;
        }

        /// <summary>
        /// Places one row 32 pixels below the previous one, with the label at x 10, the value at
        /// 110 and the unit at 205; row 3 sits at y 106, above the buttons at 140.
        /// </summary>
        private void AddRow(int row, string text, Control value, Control unit)
        {
            Label label = new Label();
            label.Text = text;
            label.SetBounds(10, 12 + row * 32, 90, 20);
            value.SetBounds(110, 10 + row * 32, 85, 22);
            unit.SetBounds(205, 10 + row * 32, 85, 22);
            this.Controls.Add(label);
            this.Controls.Add(value);
            this.Controls.Add(unit);
        }

        /// <summary>
        /// Takes the limits of the connected device. A device that cannot report a range keeps the
        /// default limits.
        /// </summary>
        public void SetService(ISTreadmillDirectControl service)
        {
            // A failure while reading the speed range is swallowed and the speed limits stay as
            // they were; the acceleration and elevation part below is outside this try.
            try
            {
                float min = 0f, max = 0f;
                service.GetDriveSpeedRange(ref min, ref max);
                // The V1/V2 boards report no minimum (NaN).
                nupSpeed.min = (float.IsNaN(min) ? 0 : min) * SpeedFactors[cbSpeedScaleUnit.SelectedIndex];
                nupSpeed.max = max * SpeedFactors[cbSpeedScaleUnit.SelectedIndex];
            }
            catch (Exception)
            {
            }
            // Only the concrete TreadmillDirectControl class supplies these ranges; for other
            // implementations, acceleration and elevation keep their limits.
            if (service is TreadmillDirectControl)
            {
                byte minIndex = 0, maxIndex = 0;
                float minAcceleration = 0f, maxAcceleration = 0f, minGrade = 0f, maxGrade = 0f;
                service.GetDriveAccelDecelRange(ref minIndex, ref maxIndex, ref minAcceleration, ref maxAcceleration);
                // Acceleration has the single unit m/s², so the device limits are used as they
                // come.
                nupAcceleration.min = minAcceleration;
                nupAcceleration.max = maxAcceleration;
                ((TreadmillDirectControl)service).GetElevatorGradeRange(ref minGrade, ref maxGrade);
                // The grade range is taken as percent and converted when degrees are shown; 15 %
                // becomes about 8.53°.
                nupElevation.min = oldElevationWasPercent ? minGrade : ConvertPercentToGrade(minGrade);
                nupElevation.max = oldElevationWasPercent ? maxGrade : ConvertPercentToGrade(maxGrade);
            }
        }

        public bool Applied
        {
            get { return MyApplied; }
        }

        public int CurrentSeconds
        {
            // Minutes times 60 plus seconds, the inverse of the constructor's split: 2 and 30 give
            // 150.
            get { return (int)tbMinutes.Value * 60 + (int)tbSeconds.Value; }
        }

        public float CurrentElevation
        {
            // In whichever unit cbElevationUnit shows; not converted back to percent.
            get { return (float)nupElevation.value; }
        }

        public float CurrentSpeed
        {
            // In whichever unit cbSpeedScaleUnit shows; not converted back to m/s.
            get { return (float)nupSpeed.value; }
        }

        public float CurrentAcceleration
        {
            get { return (float)nupAcceleration.value; }
        }

        /// <summary>
        /// Also runs on Enter, as the AcceptButton. The first failing check shows its message, with
        /// the allowed range in the shown unit for speed and elevation, and returns with the dialog
        /// still open.
        /// </summary>
        private void btApply_Click(object sender, EventArgs e)
        {
            if (!nupSpeed.CorrectValue)
            {
                MyMessageBox.Show(m_ResourceManager.GetString("InvalidSpeedValue") + " " + nupSpeed.min.ToString("F2") + " - " + nupSpeed.max.ToString("F2") + " " + cbSpeedScaleUnit.Text, m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            if (!nupAcceleration.CorrectValue)
            {
                MyMessageBox.Show(m_ResourceManager.GetString("InvalidAccelerationValue"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            if (!nupElevation.CorrectValue)
            {
                MyMessageBox.Show(m_ResourceManager.GetString("InvalidElevationValue") + " " + nupElevation.min.ToString("F2") + " - " + nupElevation.max.ToString("F2") + " " + cbElevationUnit.Text, m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            MyApplied = true;
            Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The value and its limits are converted through m/s into the new unit.
        /// </summary>
        private void cbSpeedScaleUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The ratio of the new unit's factor to the old one, both taken from m/s: km/h to mph
            // gives 2.2369363 / 3.6 ≈ 0.6214, so a 30 km/h maximum becomes about 18.64 mph.
            double factor = SpeedFactors[cbSpeedScaleUnit.SelectedIndex] / SpeedFactors[oldSpeedUnit];
            // Read before the limits change and written back after them, so the value is set
            // against limits already in the new unit.
            double speed = nupSpeed.value * factor;
            nupSpeed.min *= factor;
            nupSpeed.max *= factor;
            nupSpeed.value = speed;
            // Recorded last, so the next change divides by the factor of the unit now shown.
            oldSpeedUnit = cbSpeedScaleUnit.SelectedIndex;
        }

        /// <summary>
        /// The value and its limits are converted between percent (index 0) and degrees.
        /// </summary>
        private void cbElevationUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool percent = cbElevationUnit.SelectedIndex == 0;
            // Only a switch between percent and degrees converts anything; any other selection
            // leaves the value and limits alone.
            if (percent != oldElevationWasPercent)
            {
                double elevation = percent ? ConvertGradeToPercent(nupElevation.value) : ConvertPercentToGrade(nupElevation.value);
                nupElevation.min = percent ? ConvertGradeToPercent(nupElevation.min) : ConvertPercentToGrade(nupElevation.min);
                nupElevation.max = percent ? ConvertGradeToPercent(nupElevation.max) : ConvertPercentToGrade(nupElevation.max);
                nupElevation.value = elevation;
                oldElevationWasPercent = percent;
            }
        }

        private double ConvertGradeToPercent(double doubleValue)
        {
            // Degrees to percent: 45° gives tan(45°) × 100 = 100 %.
            return Math.Tan(doubleValue * Math.PI / 180.0) * 100.0;
        }

        private double ConvertPercentToGrade(double doubleValue)
        {
            // Percent to degrees: 100 % gives atan(1) = 45°, and the default maximum of 99 % gives
            // about 44.71°.
            return Math.Atan(doubleValue / 100.0) * 180.0 / Math.PI;
        }
    }
}
