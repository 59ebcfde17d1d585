using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// Window around the elevation control of the panel. The panel keeps one instance
    /// and passes the device on every click.
    /// </summary>
    public class Elevation : Form
    {
        private pelroRix.ElevationControl elevationControl1;

        public Elevation()
        {
            ResourceManager m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            this.elevationControl1 = new pelroRix.ElevationControl();
            this.elevationControl1.Dock = DockStyle.Fill;
            this.ClientSize = this.elevationControl1.Size;
            this.Controls.Add(this.elevationControl1);
            this.Text = m_ResourceManager.GetString("Elevation");
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
        }

        public void setDevice(CodeGenerator.IDeviceObject device)
        {
            elevationControl1.setDevice(device);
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
}
