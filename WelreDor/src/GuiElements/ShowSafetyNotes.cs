/*
 * Shows a read-only safety text with OK and Cancel buttons whose DialogResult values close a modal
 * showing and report the choice; SetShowOnly hides Cancel and makes Escape act as OK.
 */
using System;
using System.Windows.Forms;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// The safety notes. OK accepts them, Cancel declines; SetShowOnly leaves only OK for showing
    /// them again from the help menu.
    /// </summary>
    public class ShowSafetyNotes : Form
    {
        private Button btOK;
        private Button btCancel;

        public ShowSafetyNotes()
        {
            TextBox tbNotes = new TextBox();
            tbNotes.Multiline = true;
            tbNotes.ReadOnly = true;
            tbNotes.TabStop = false;
            tbNotes.Dock = DockStyle.Fill;
            tbNotes.Text = "Before using the treadmill with this program, read and follow the safety instructions in the treadmill's user manual."
                + Environment.NewLine + Environment.NewLine + "Press OK to accept them.";
            this.btOK = new Button();
            this.btOK.Text = "OK";
            // With DialogResult set, a click closes the dialog shown by ShowDialog and returns
            // that result without any click handler.
            this.btOK.DialogResult = DialogResult.OK;
            this.btCancel = new Button();
            this.btCancel.Text = "Cancel";
            this.btCancel.DialogResult = DialogResult.Cancel;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 35;
            // Added first in a right-to-left flow, Cancel sits at the far right with OK to its
            // left.
            buttons.Controls.Add(this.btCancel);
            buttons.Controls.Add(this.btOK);
            this.Controls.Add(tbNotes);
            this.Controls.Add(buttons);
            this.AcceptButton = this.btOK;
            this.CancelButton = this.btCancel;
            this.Text = "Safety instructions";
            this.ClientSize = new System.Drawing.Size(420, 200);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MinimizeBox = false;
        }

        public void SetShowOnly()
        {
            btCancel.Visible = false;
            // Escape now triggers the OK button, since the Cancel button is hidden.
            CancelButton = btOK;
        }
    }
}
