/*
 * Builds a small dialog with a sex list and three number fields, fills them from the treadmill
 * service in setService, and on OK checks the size and writes all four values back through the
 * same service. setService must run before OK is pressed, because the write uses the service it
 * stores; Cancel only closes the window.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using CommonClasses;
using XDOP.schemas_galdevia_org.service;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// Shows the person data stored in the treadmill (sex, age, weight, size) and writes the
    /// edited data back.
    /// </summary>
    public class PersonDataDialog : Form
    {
        /// <summary>
        /// Set by setService; until then it is null, and OK then fails inside the try, so only the
        /// error message appears.
        /// </summary>
        private ISTreadmillUserControl MyService;
        private ResourceManager m_ResourceManager;
        private ComboBox cbSex;
        private NumericUpDown nudAge, nudWeight, nudSize;

        public PersonDataDialog()
        {
            m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            this.cbSex = new ComboBox();
            this.cbSex.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are boxed chars, which lets btOK_Click cast SelectedItem straight back to
            // char; with DropDownList and index 0 an item is always selected.
            this.cbSex.Items.AddRange(new object[] { 'M', 'F' });
            this.cbSex.SelectedIndex = 0;
            this.nudAge = new NumericUpDown();
            this.nudWeight = new NumericUpDown();
            this.nudSize = new NumericUpDown();
            TableLayoutPanel table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;
            // Only three resource keys: the fourth row, the size, gets the fixed label from the
            // ternary below because i reaches names.Length there.
            string[] names = { "currentSex", "currentAge", "currentWeight" };
            Control[] fields = { this.cbSex, this.nudAge, this.nudWeight, this.nudSize };
            for (int i = 0; i < fields.Length; i++)
            {
                // Raising the default maximum of 100 to 255 lets every byte from the service be
                // shown without Value throwing, and keeps the later casts to byte from
                // overflowing.
                if (fields[i] is NumericUpDown) ((NumericUpDown)fields[i]).Maximum = byte.MaxValue;
                table.Controls.Add(new Label() { Text = i < names.Length ? m_ResourceManager.GetString(names[i]) : "Size (cm)", AutoSize = true }, 0, i);
                table.Controls.Add(fields[i], 1, i);
            }
            Button btOK = new Button();
            btOK.Text = "OK";
            btOK.Click += new EventHandler(btOK_Click);
            Button btCancel = new Button();
            btCancel.Text = "Cancel";
            btCancel.Click += delegate { Close(); };
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 35;
            buttons.Controls.AddRange(new Control[] { btCancel, btOK });
            this.Controls.Add(table);
            this.Controls.Add(buttons);
            this.AcceptButton = btOK;
            this.CancelButton = btCancel;
            this.Text = "Person data";
            this.ClientSize = new System.Drawing.Size(300, 160);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
        }

        /// <summary>
        /// Reads the person data from the service.
        /// </summary>
        public void setService(ISTreadmillUserControl service)
        {
            MyService = service;
            char sex = 'M';
            byte age = 0, weight = 0, size = 0;
            // The service fills the four locals through ref; the initial values are what stays if
            // it leaves one unassigned.
            MyService.GetPersonData(ref sex, ref age, ref weight, ref size);
            // As in the test dialogs, any sex other than 'M' or 'm' is shown as 'F'.
            cbSex.SelectedIndex = (sex == 'M' || sex == 'm') ? 0 : 1;
            nudAge.Value = age;
            nudWeight.Value = weight;
            nudSize.Value = size;
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // A size of 50 or less is refused before anything is sent, e.g. 50 is rejected and 51
            // goes through; the dialog stays open for correction.
            if (nudSize.Value <= 50)
            {
                MyMessageBox.Show(m_ResourceManager.GetString("EnterSizeOver50"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                                  MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            try
            {
                MyService.SetPersonData((char)cbSex.SelectedItem, (byte)nudAge.Value, (byte)nudWeight.Value, (byte)nudSize.Value);
                // Closing only after a successful write keeps the entered values in the dialog
                // when the service throws.
                Close();
            }
            catch (Exception)
            {
                MyMessageBox.Show(m_ResourceManager.GetString("ErrorSettingData"), m_ResourceManager.GetString("Error"), MessageBoxButtons.OK,
                                  MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
    }
}
