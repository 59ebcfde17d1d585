/*
 * A top-most dialog without a control box that reports a disturbed connection and offers two ways
 * out, each forwarded as a string to the observers registered through AddObserver. Both buttons go
 * through Notify, which hides the form before notifying, so an observer that shows it again is not
 * undone by the hide.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using GeneralSources.Observer.Complex;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// Shown while the connection is disturbed. Its observer gets "TRYRECONNECT" or
    /// "ABORTINGCONNECTION". The dialog only hides itself, because Form1 keeps the instance and
    /// shows it again while the connection stays disturbed.
    /// </summary>
    public class ConnectionDisturbed : Form
    {
        /// <summary>
        /// The values passed to observers; receivers compare against these constants.
        /// </summary>
        public const string TRYRECONNECT = "TRYRECONNECT";
        public const string ABORTINGCONNECTION = "ABORTINGCONNECTION";

        private Subject MySubject = new Subject();

        public ConnectionDisturbed()
        {
            ResourceManager m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            Label lbMessage = new Label();
            lbMessage.Text = m_ResourceManager.GetString("StatusDisturbed");
            lbMessage.Dock = DockStyle.Fill;
            lbMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            Button btReconnect = new Button();
            btReconnect.Text = "Reconnect";
            // Anonymous handlers let both buttons share Notify and differ only in the reason
            // passed.
            btReconnect.Click += delegate { Notify(TRYRECONNECT); };
            Button btAbort = new Button();
            btAbort.Text = m_ResourceManager.GetString("Abort");
            btAbort.Click += delegate { Notify(ABORTINGCONNECTION); };
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 35;
            buttons.Controls.Add(btAbort);
            buttons.Controls.Add(btReconnect);
            this.Controls.Add(lbMessage);
            this.Controls.Add(buttons);
            this.Text = m_ResourceManager.GetString("StatusDisturbed");
            this.ClientSize = new System.Drawing.Size(300, 100);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            // Without a control box the title bar has no close button, so the user can leave only
            // through one of the two buttons.
            this.ControlBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
        }

        public void AddObserver(IObserver observer)
        {
            MySubject.AddObserver(observer);
        }

        private void Notify(string reason)
        {
            // Hides rather than closes, so the instance stays usable and can be shown again.
            Hide();
            MySubject.UpdateObservers(reason);
        }
    }
}
