/*
 * Read-only text view of a connection's settings: it starts with a "no connection chosen" text,
 * and setConnectionToDisplay replaces it with one line per setting. Callers create it, set the
 * connection and show it.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using WelreDor.Connection;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// Shows the current connection's settings (the lines of its .ccc file) and whether it is saved.
    /// </summary>
    public class ConnectionProperties : Form
    {
        private TextBox tbProperties;
        private ResourceManager m_ResourceManager;

        public ConnectionProperties()
        {
            m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            this.tbProperties = new TextBox();
            this.tbProperties.Multiline = true;
            this.tbProperties.ReadOnly = true;
            this.tbProperties.TabStop = false;
            this.tbProperties.Dock = DockStyle.Fill;
            // Shown until setConnectionToDisplay receives a connection.
            this.tbProperties.Text = m_ResourceManager.GetString("NOConnectionChosen");
            Button btOK = new Button();
            btOK.Text = "OK";
            btOK.DialogResult = DialogResult.OK;
            btOK.Dock = DockStyle.Bottom;
            this.Controls.Add(this.tbProperties);
            this.Controls.Add(btOK);
            this.AcceptButton = btOK;
            this.Text = m_ResourceManager.GetString("Settings");
            this.ClientSize = new System.Drawing.Size(360, 150);
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
        }

        public void setConnectionToDisplay(ConnectionClass connection)
        {
            // Null leaves the current text, either the start text or the last connection shown.
            if (connection == null) return;
            // Example: a protocol value named a_b shows as "a b". The status line looks up the
            // enum value's name as a resource key; a missing key yields null, which concatenates
            // to just "Status: ".
            tbProperties.Lines = new string[] {
                "File: " + connection.FileName,
                "Port: " + connection.Port,
                "Protocol: " + connection.MyProtocolVersion.ToString().Replace('_', ' '),
                "Serial number: " + connection.serialnumber,
                "Model: " + connection.oemcode,
                "Status: " + m_ResourceManager.GetString(connection.Status.ToString())
            };
        }
    }
}
