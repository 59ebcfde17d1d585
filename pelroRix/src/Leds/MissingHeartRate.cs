using System;
using System.Windows.Forms;

using XDOP.schemas_galdevia_org.service;
using CommonClasses;

namespace pelroRix.Leds
{
    /// <summary>
    /// One shared notice window lives in a static field. CloseWindow disposes it and sets the field
    /// to null, and ShowWindow builds a new one on its next call.
    /// </summary>
    internal class MissingHeartRate : Form
    {
        private System.ComponentModel.IContainer components;
        private Label label1;

        // global object locking for syncronisation purposes
        private static object lockme = new object();

        private static ISTreadmillMeasures sMyMeasuresService = null;

        private static MissingHeartRate MyWindow = new MissingHeartRate ();

        // Delegate to the Dispose function of the Form Window.
        // Since the Window is created an managed in a differtant thread than the service memberfunctions are called,
        // it is necesserray to execute Window functions like Dispose or Hide in the thread which created the Window.
        private delegate void VoidDelegate();

        public MissingHeartRate ()
        {
            InitializeComponent ();
        }

        // Static external interface to start the Window if it has not been started before
        public static void ShowWindow(ISTreadmillMeasures measuresService,ISTreadmillUserControl usercontrolService)
        {
            // The lock keeps the null check, creation and Show from interleaving with CloseWindow
            // running on another thread.
            lock (lockme)
            {
                // if the Window is not open, open it and set the EventMask in the control
                if (MyWindow == null)
                {
                    MyWindow = new MissingHeartRate ();
                }

                // save the services
                sMyMeasuresService = measuresService;

                // show the Window with the MissingHeartRate text
                MyWindow.Show();

                // add the EventID for HeartRateChange to the EventMask and tell it to the service
                // so now these events will be send.
                CommonFunctions.AddToEventMask(16);
                // Bit 16 goes into the shared mask before the mask is sent, so the service starts
                // raising heart-rate events. Both close paths remove the same bit.
                measuresService.SetEventMask(CommonFunctions.EventMask);
                measuresService.HeartRateChanged += new OnChangeTreadmillMeasuresHeartRate(measuresService_HeartRateChanged);
                usercontrolService.ModeChanged += new OnChangeTreadmillUserControlMode(usercontrolService_ModeChanged);
            }
        }

        // Close the Window when the mode changes to another mode than 4.
        private static void usercontrolService_ModeChanged(byte newValue)
        {
            // Only mode 4 keeps the notice open; any other mode closes it.
            if (newValue != 4)
            {
                // Close the Window.
                CloseWindow ();

                // remove the HeartRateEVentID from the EventMask and tell it to the service,
                // so the service will stop sending these events.
                CommonFunctions.RemoveFromEventMask(16);

                // A failing service call is ignored here, because the window is already closed and
                // the bit is already removed locally.
                try
                {
                    if (sMyMeasuresService != null)
                    {
                        sMyMeasuresService.SetEventMask(CommonFunctions.EventMask);
                    }
                }
                catch (Exception )
                {
                    // nothing to do in this case
                }
            }
        }

        static void measuresService_HeartRateChanged(byte newValue)
        {
            // Zero still counts as no pulse; the first nonzero reading closes the notice.
            if (newValue > 0)
            {
                // Close the Window.
                CloseWindow();

                // remove the HeartRateEVentID from the EventMask and tell it to the service,
                // so the service will stop sending these events.
                CommonFunctions.RemoveFromEventMask(16);

                try
                {
                    if (sMyMeasuresService != null)
                    {
                        sMyMeasuresService.SetEventMask(CommonFunctions.EventMask);
                    }

                }
                catch (Exception )
                {
                    // nothing to do in this case
                }
            }
        }

        static public void CloseWindow ()
        {
            MissingHeartRate window;
            lock (lockme)
            {
                window = MyWindow;
                // The field is cleared before Invoke runs, so the next ShowWindow always
                // creates a fresh form.
                MyWindow = null;
            }
            if (window != null)
            {
                // These handlers are raised on service threads, so Invoke runs Hide and
                // Dispose on the thread that created the window handle.
                try
                {
                    // Hide and Dispose Window using the Delegate
                    window.Invoke(new VoidDelegate(window.Hide));
                    window.Invoke(new VoidDelegate(window.Dispose));
                }
                catch (Exception)
                {
                    // nothing to do in this case
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MissingHeartRate));
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // MissingHeartRate
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Font = null;
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.Icon = null;
            this.Name = "MissingHeartRate";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
