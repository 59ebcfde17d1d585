using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GeneralSources;

namespace WelreDor
{
    public partial class PWForm : Form
    {
        Queue<Keys> Last6PressedKey = new Queue<Keys>();
        bool F5Pressed = false;
        bool F6Pressed = false;
        int countF8 = 0;

        public PWForm()
        {
            InitializeComponent();
            this.DialogResult = DialogResult.No;
        }

        private void PWForm_KeyDown(object sender, KeyEventArgs e)
        {
            #region last 6 keys
            if (e.KeyCode == Keys.ShiftKey)
            {
                return;
            }
            if (Last6PressedKey.Count < 6)
            {
                Last6PressedKey.Enqueue(e.KeyCode);
            }
            else
            {
                Last6PressedKey.Dequeue();
                Last6PressedKey.Enqueue(e.KeyCode);
            }

            if (Last6PressedKey.Count == 6)
            {
                Keys[] keys = Last6PressedKey.ToArray();
                if (
                    keys[0] == Keys.F5 &&
                    keys[1] == Keys.F6 &&
                    keys[2] == Keys.F8 &&
                    keys[3] == Keys.F8 &&
                    keys[4] == Keys.F8 &&
                    keys[5] == Keys.F8)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }

            #endregion 
            if (e.KeyCode == Keys.F6)
            {
                F6Pressed = true;
                return;
            }
            if (e.KeyCode == Keys.F5)
            {
                F5Pressed = true;
                return;
            }
            if (e.KeyCode == Keys.F8 && F5Pressed && F6Pressed)
            {
                countF8++;
                if (countF8 == 4)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                    return;
                }
            }
            else
            {
                countF8 = 0;
            }

        }

        private void PWForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F6)
            {
                F6Pressed = false;
            }
            if (e.KeyCode == Keys.F5)
            {
                F5Pressed = false;
            }

        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Abort;
            this.Close();
        }

        private void buttonF1_MouseDown(object sender, MouseEventArgs e)
        {
            if (sender.Equals(this.buttonF1))
            {
                this.PWForm_KeyDown(sender, new KeyEventArgs(Keys.F1));
            }
            if (sender.Equals(this.buttonF2))
            {
                this.PWForm_KeyDown(sender, new KeyEventArgs(Keys.F2));
            }
            if (sender.Equals(this.buttonF3))
            {
                this.PWForm_KeyDown(sender, new KeyEventArgs(Keys.F3));
            }
            if (sender.Equals(this.buttonF4))
            {
                this.PWForm_KeyDown(sender, new KeyEventArgs(Keys.F4));
            }
            if (sender.Equals(this.buttonF5))
            {
                this.PWForm_KeyDown(sender, new KeyEventArgs(Keys.F5));
            }
            if (sender.Equals(this.buttonF6))
            {
                this.PWForm_KeyDown(sender, new KeyEventArgs(Keys.F6));
            }
            if (sender.Equals(this.buttonF7))
            {
                this.PWForm_KeyDown(sender, new KeyEventArgs(Keys.F7));
            }
            if (sender.Equals(this.buttonF8))
            {
                this.PWForm_KeyDown(sender, new KeyEventArgs(Keys.F8));
            }
            if (sender.Equals(this.buttonF9))
            {
                this.PWForm_KeyDown(sender, new KeyEventArgs(Keys.F9));
            }
            if (sender.Equals(this.buttonF10))
            {
                this.PWForm_KeyDown(sender, new KeyEventArgs(Keys.F10));
            }
            if (sender.Equals(this.buttonF11))
            {
                this.PWForm_KeyDown(sender, new KeyEventArgs(Keys.F11));
            }
            if (sender.Equals(this.buttonF12))
            {
                this.PWForm_KeyDown(sender, new KeyEventArgs(Keys.F12));
            }

        }

        private void buttonF1_MouseUp(object sender, MouseEventArgs e)
        {
            if (sender.Equals(this.buttonF1))
            {
                this.PWForm_KeyUp(sender, new KeyEventArgs(Keys.F1));
            }
            if (sender.Equals(this.buttonF2))
            {
                this.PWForm_KeyUp(sender, new KeyEventArgs(Keys.F2));
            }
            if (sender.Equals(this.buttonF3))
            {
                this.PWForm_KeyUp(sender, new KeyEventArgs(Keys.F3));
            }
            if (sender.Equals(this.buttonF4))
            {
                this.PWForm_KeyUp(sender, new KeyEventArgs(Keys.F4));
            }
            if (sender.Equals(this.buttonF5))
            {
                this.PWForm_KeyUp(sender, new KeyEventArgs(Keys.F5));
            }
            if (sender.Equals(this.buttonF6))
            {
                this.PWForm_KeyUp(sender, new KeyEventArgs(Keys.F6));
            }
            if (sender.Equals(this.buttonF7))
            {
                this.PWForm_KeyUp(sender, new KeyEventArgs(Keys.F7));
            }
            if (sender.Equals(this.buttonF8))
            {
                this.PWForm_KeyUp(sender, new KeyEventArgs(Keys.F8));
            }
            if (sender.Equals(this.buttonF8))
            {
                this.PWForm_KeyUp(sender, new KeyEventArgs(Keys.F9));
            }
            if (sender.Equals(this.buttonF10))
            {
                this.PWForm_KeyUp(sender, new KeyEventArgs(Keys.F10));
            }
            if (sender.Equals(this.buttonF11))
            {
                this.PWForm_KeyUp(sender, new KeyEventArgs(Keys.F11));
            }
            if (sender.Equals(this.buttonF12))
            {
                this.PWForm_KeyUp(sender, new KeyEventArgs(Keys.F12));
            }


        }


    }
}
