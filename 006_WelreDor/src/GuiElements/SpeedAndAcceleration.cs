using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// Window around the speed and acceleration control of the panel. The panel keeps one instance
    /// and passes the device on every click.
    /// </summary>
    public class SpeedAndAcceleration : Form
    {
        private pelroRix.SpeedAndAccelerationControl speedAndAccelerationControl1;

        public SpeedAndAcceleration()
        {
            ResourceManager m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            this.speedAndAccelerationControl1 = new pelroRix.SpeedAndAccelerationControl();
            this.speedAndAccelerationControl1.Dock = DockStyle.Fill;
            this.ClientSize = this.speedAndAccelerationControl1.Size;
            this.Controls.Add(this.speedAndAccelerationControl1);
            this.Text = m_ResourceManager.GetString("Speed");
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
        }

        public void setDevice(CodeGenerator.IDeviceObject device)
        {
            speedAndAccelerationControl1.setDevice(device);
        }

        /// <summary>
        /// Reads the services and limits again from the device, e.g. after the options changed.
        /// </summary>
        public void reInit()
        {
            speedAndAccelerationControl1.ReInit();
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
