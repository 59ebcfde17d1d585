// Replacement of the maker's helper library: delegates, the splash window, ASCII codes and the
// serial port list.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace GeneralSources.Delegates
{
    public delegate void DelegateVoid();
    public delegate void DelegateSetControlText(Control control, string text);
    public delegate void DelegateSetControlVisible(Control control, bool visible);

    public static class DelegateImplementations
    {
        public static void SetControlText(Control control, string text) { control.Text = text; }
        public static void SetControlVisible(Control control, bool visible) { control.Visible = visible; }
    }
}

namespace GeneralSources.Splash
{
    public static class Splash
    {
        /// <summary>Shows the image centred on the screen on a thread of its own for the given
        /// time, then closes it and calls back.</summary>
        public static void ShowSplash(Image image, int milliseconds, Delegates.DelegateVoid done)
        {
            Thread t = new Thread(() =>
            {
                using (Form f = new Form())
                {
                    f.FormBorderStyle = FormBorderStyle.None;
                    f.StartPosition = FormStartPosition.CenterScreen;
                    f.ShowInTaskbar = false;
                    f.BackgroundImage = image;
                    f.ClientSize = image.Size;
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                    timer.Interval = Math.Max(1, milliseconds);
                    timer.Tick += (s, e) => { timer.Stop(); f.Close(); };
                    timer.Start();
                    Application.Run(f);
                }
                done();
            });
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
        }
    }
}

namespace GeneralSources.Special
{
    public static class ASCII
    {
        public const byte _GS = 0x1D;
    }
}

namespace GeneralSources.Com
{
    public static class ComPortLister
    {
        /// <summary>The port names listed under HKLM\HARDWARE\DEVICEMAP\SERIALCOMM, sorted.</summary>
        public static List<string> ListComPorts()
        {
            List<string> ports = new List<string>();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
            {
                if (key != null)
                    foreach (string name in key.GetValueNames())
                        ports.Add(key.GetValue(name).ToString());
            }
            ports.Sort();
            return ports;
        }
    }
}
