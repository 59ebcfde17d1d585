/*
 * A fixed about box showing the product name and a version text, closed by OK or Enter.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// About box. Its resources hold the program's version as "label2.Text", which the state
    /// report reads as well.
    /// </summary>
    public class InfoDlg : Form
    {
        private Label label1;
        private Label label2;
        private Button btOK;

        public InfoDlg()
        {
            // Reads the form's own resources by type, so label2's text comes from the
            // "label2.Text" entry belonging to this class rather than from code.
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InfoDlg));
            this.label1 = new Label();
            this.label1.Text = Application.ProductName;
            this.label1.Dock = DockStyle.Top;
            this.label2 = new Label();
            this.label2.Text = resources.GetString("label2.Text");
            this.label2.Dock = DockStyle.Top;
            this.btOK = new Button();
            this.btOK.Text = "OK";
            this.btOK.DialogResult = DialogResult.OK;
            this.btOK.Dock = DockStyle.Bottom;
            // Docking is laid out from the last-added control back, so the button takes the
            // bottom, label1 the top, and label2 sits just below label1.
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btOK);
            this.AcceptButton = this.btOK;
            this.Text = "Info";
            this.ClientSize = new System.Drawing.Size(280, 90);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
        }
    }
}
