using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// Window around one of the panel's device controls (elevation, speed and acceleration). The panel
    /// keeps one instance and passes the device on every click.
    /// </summary>
    public class ControlWindow : Form
    {
        private pelroRix.IGaldeviaControl control;

        protected ControlWindow(Control control, string textKey)
        {
            ResourceManager m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            this.control = (pelroRix.IGaldeviaControl)control;
            control.Dock = DockStyle.Fill;
            this.ClientSize = control.Size;
            this.Controls.Add(control);
            this.Text = m_ResourceManager.GetString(textKey);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
        }

        public void setDevice(CodeGenerator.IDeviceObject device)
        {
            control.setDevice(device);
        }

        /// <summary>
        /// Shows the window (again) in front, restored if it was minimized.
        /// </summary>
        public void BringMetoFront()
        {
            Show();
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
            BringToFront();
            Activate();
        }
    }

    public class Elevation : ControlWindow
    {
        public Elevation() : base(new pelroRix.ElevationControl(), "Elevation") { }
    }
}
