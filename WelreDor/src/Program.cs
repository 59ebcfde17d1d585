using System;
using System.Threading;
using System.Windows.Forms;

namespace WelreDor
{
    static class Program
    {
        /// <summary>
        /// Form1 shows the splash and the safety notes itself; the window runs only when they were accepted.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = CommonClasses.Configuration.getInstance().GetCurrentCultureInfo();
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            Form1 form = args.Length > 0 ? new Form1(args[0]) : new Form1();
            if (form.SafetyAccepted) Application.Run(form);
        }
    }
}
