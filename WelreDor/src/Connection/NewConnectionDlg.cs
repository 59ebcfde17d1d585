/*
 * Collects a port and a protocol version for a new connection and reports the choice through the
 * dialog result: OK from btOK_Click once a port is given, Retry from the search button, and Cancel
 * from the cancel button or Escape. Callers read Port and PVersion after the dialog closes; both
 * read the combo boxes directly. Texts come from the WelreDor.TextResource resources.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using CommonClasses;

namespace WelreDor.Connection
{
    /// <summary>
    /// Asks for the port and protocol of a new connection. OK connects to them, Retry asks for an
    /// automatic search over all ports instead, Cancel does neither.
    /// </summary>
    public class NewConnectionDlg : Form
    {
        private ComboBox cbPort;
        private ComboBox cbProtocol;
        private ResourceManager m_ResourceManager;

        public string Port
        {
            // Trimmed, so a port made only of blanks counts as empty in btOK_Click.
            get { return cbPort.Text.Trim(); }
        }

        public ConnectionClass.ProtocolVersion PVersion
        {
            // The list holds only values of the enum and cannot be typed into, so the cast gets
            // back a value that was added in the constructor.
            get { return (ConnectionClass.ProtocolVersion)cbProtocol.SelectedItem; }
        }

        public NewConnectionDlg()
        {
            m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            this.cbPort = new ComboBox();
            // A port may also be typed, e.g. the path of a serial device.
            this.cbPort.DropDownStyle = ComboBoxStyle.DropDown;
            foreach (string port in GeneralSources.Com.ComPortLister.ListComPorts())
            {
                this.cbPort.Items.Add(port);
            }
            // With no serial ports found the box starts empty, and the user must type a port or OK
            // refuses to close.
            if (this.cbPort.Items.Count > 0) this.cbPort.SelectedIndex = 0;
            this.cbProtocol = new ComboBox();
            this.cbProtocol.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (ConnectionClass.ProtocolVersion version in Enum.GetValues(typeof(ConnectionClass.ProtocolVersion)))
            {
                this.cbProtocol.Items.Add(version);
            }
            // Preselects autodetect, so the dialog opens with a protocol already chosen.
            this.cbProtocol.SelectedItem = ConnectionClass.ProtocolVersion.autodetect;

            Button btOK = new Button();
            btOK.Text = "OK";
            // OK has no DialogResult of its own: the click handler sets it only after checking the
            // port, so an empty port keeps the dialog open.
            btOK.Click += new EventHandler(btOK_Click);
            Button btSearch = new Button();
            btSearch.Text = m_ResourceManager.GetString("SearchInfo");
            btSearch.AutoSize = true;
            // Retry closes the dialog without any port check; the caller takes it as a request for
            // a search.
            btSearch.DialogResult = DialogResult.Retry;
            Button btCancel = new Button();
            btCancel.Text = "Cancel";
            btCancel.DialogResult = DialogResult.Cancel;

            TableLayoutPanel table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;
            table.Controls.Add(new Label() { Text = "Port", AutoSize = true }, 0, 0);
            table.Controls.Add(this.cbPort, 1, 0);
            table.Controls.Add(new Label() { Text = "Protocol", AutoSize = true }, 0, 1);
            table.Controls.Add(this.cbProtocol, 1, 1);
            this.cbPort.Dock = this.cbProtocol.Dock = DockStyle.Fill;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 35;
            // With RightToLeft flow the first control added sits at the right, so the buttons read
            // search, OK, Cancel from left to right.
            buttons.Controls.AddRange(new Control[] { btCancel, btOK, btSearch });
            this.Controls.Add(table);
            this.Controls.Add(buttons);
            this.AcceptButton = btOK;
            this.CancelButton = btCancel;
            this.Text = m_ResourceManager.GetString("MustSelectProtocol");
            this.ClientSize = new System.Drawing.Size(380, 110);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // Example: a port of "   " trims to "", so the error box is shown and DialogResult
            // stays unset.
            if (Port.Length == 0)
            {
                MyMessageBox.Show(m_ResourceManager.GetString("MustSelectPort"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                                  MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }
    }
}
