/*
 * Shows a small fixed dialog with a folder text box, a browse button and OK, and hands the chosen
 * path to the caller through DataFolder. The text box is the only store of the path: DataFolder
 * reads and writes it, and the browse handler starts from it and writes the picked folder back, so
 * a typed path and a browsed one end up in the same place.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace InstallHelper
{
    /// <summary>
    /// Asks where the user data (settings, logs, cache) is kept. DataFolder is the folder chosen
    /// when the dialog closes.
    /// </summary>
    public class SelectUserDataFolder : Form
    {
        private TextBox textBoxFolder = new TextBox();
        private Button buttonBrowse = new Button();
        private Button buttonOK = new Button();

        public SelectUserDataFolder()
        {
            Text = "User data folder";
            ClientSize = new System.Drawing.Size(420, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            textBoxFolder.SetBounds(10, 12, 320, 22);
            // The default is a subfolder of the machine-wide application data folder, shown until
            // the caller sets DataFolder or the user edits it.
            textBoxFolder.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WelreDor");
            buttonBrowse.SetBounds(336, 10, 74, 24);
            buttonBrowse.Text = "...";
            buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
            buttonOK.SetBounds(336, 46, 74, 24);
            buttonOK.Text = "OK";
            // As AcceptButton with DialogResult OK, Enter or a click closes a modal ShowDialog
            // with OK; the path itself is not checked here.
            buttonOK.DialogResult = DialogResult.OK;
            AcceptButton = buttonOK;
            Controls.AddRange(new Control[] { textBoxFolder, buttonBrowse, buttonOK });
        }

        public string DataFolder
        {
            get { return textBoxFolder.Text; }
            set { textBoxFolder.Text = value; }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.SelectedPath = DataFolder;
                // On Cancel in the folder browser the text box keeps its previous value.
                if (fbd.ShowDialog(this) == DialogResult.OK) DataFolder = fbd.SelectedPath;
            }
        }
    }
}
