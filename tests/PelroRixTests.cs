// Tests of the keypad panel's parts (pelroRix) against the V1/V2 board stand-in.
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using CodeGenerator;
using GeneralSources.ListView;
using NUnit.Framework;
using pelroRix;
using pelroRix.Buttons;
using RalmeTro;
using RalmeTro.Common;

namespace Tests
{
    public class PelroRixTests
    {
        /// <summary>A panel holding a failsafe in its designer container, as PanelMCU2/PanelMCU4 do.</summary>
        private class Panel : GaldeviaPanel
        {
            /// <summary>
            /// Handing components to the constructor puts the failsafe into this container, as
            /// designer-generated code does.
            /// </summary>
            private IContainer components = new Container();
            public FailSafeComponent Failsafe;
            public Panel() { Failsafe = new FailSafeComponent(components) { Timeout = 10, TransmissionTime = 500 }; }
        }

        /// <summary>Joins the board as DKForm1 does (without polling where the test says so).</summary>
        private static IDeviceObject Connect(string kind, string port, bool polling = true)
        {
            // kind "v1" selects the MCU3 V1 simulation; any other value selects the MCU4 V2
            // simulation. polling is passed straight to the link.
            RalmeTro.RalmeTro link = new RalmeTro.RalmeTro(port, true, polling);
            return kind == "v1" ? (IDeviceObject)new Treadmill_MCU3_DeviceSimulation_V1(link) : new Treadmill_MCU4__Device_Simulation_V2(link);
        }

        /// <summary>
        /// Returns the first Directcontrol_Service_Simulation_V1_V2 among the device's services, or
        /// null if there is none.
        /// </summary>
        private static Directcontrol_Service_Simulation_V1_V2 Drive(IDeviceObject device)
        {
            foreach (IServiceObject o in device.Services)
                if (o is Directcontrol_Service_Simulation_V1_V2) return (Directcontrol_Service_Simulation_V1_V2)o;
            return null;
        }

        /// <summary>Shows control on a form, enters value in the named field, presses btSet and answers any
        /// message box; returns whether a message box came.</summary>
        private static bool EnterAndSet(UserControl control, IDeviceObject device, string field, double value)
        {
            // message is set by the timer handler, which runs on this same UI thread, so no
            // locking is needed.
            bool message = false;
            using (Form form = new Form())
            using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                form.Controls.Add(control);
                form.Show();
                ((IGaldeviaControl)control).setDevice(device);
                ((MyOwnNumericUpAndDown)control.Controls.Find(field, true)[0]).value = value;
                // The timer ticks only while messages are pumped, for instance while a modal
                // message box raised by btSet is open. It flags and closes the first form whose
                // type name is Poruka.
                answer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms)
                        if (f.GetType().Name == "Poruka") { message = true; f.Close(); return; }
                };
                answer.Start();
                ((Button)control.Controls.Find("btSet", true)[0]).PerformClick();
            }
            // If btSet shows no message box, the click returns before the timer can tick, and the
            // result stays false.
            return message;
        }

        [Test]
        public void FailsafeKeepsSendingTheTimeout()
        {
            using (StandIn standIn = new StandIn())
            {
                // without polling: its traffic alone keeps the board's failsafe alive, and the component waits
                IDeviceObject device = Connect("v2", standIn.Start("v2"), false);
                Panel panel = new Panel();
                int sent = 0;
                // The test thread sleeps while the events are raised elsewhere, so the count is
                // raised with Interlocked.
                panel.Failsafe.OnChangeFailesafeSet += () => Interlocked.Increment(ref sent);
                try
                {
                    panel.SetDevice(device, false);
                    Thread.Sleep(2500);
                    // At least three OnChangeFailesafeSet events must arrive within the 2.5 s
                    // sleep.
                    Assert.GreaterOrEqual(sent, 3);
                }
                finally
                {
                    panel.Failsafe.Dispose();
                    device.DisposeDevice();
                }
            }
        }

        /// <summary>
        /// Each case gives the value entered, the grade expected on the board (within 0.01) and
        /// whether a message box must appear. The refused value 120 leaves the grade at 0.
        /// </summary>
        [TestCase(12.5, 12.5, false)]
        [TestCase(120, 0, true)]
        public void ElevationSetReachesTheBoard(double entered, double onBoard, bool refused)
        {
            using (StandIn standIn = new StandIn())
            {
                IDeviceObject device = Connect("v2", standIn.Start("v2"));
                try
                {
                    Assert.AreEqual(refused, EnterAndSet(new ElevationControl(), device, "nupElevationValue", entered));
                    Assert.AreEqual(onBoard, Drive(device).FinalGrade, 0.01);
                }
                finally
                {
                    device.DisposeDevice();
                }
            }
        }

        /// <summary>
        /// 7.2 entered in the km/h field must reach the board as 2.0, which is 7.2 / 3.6. The
        /// refused 80 leaves the speed at 0.
        /// </summary>
        [TestCase(7.2, 2.0, false)]
        [TestCase(80, 0, true)]
        public void SpeedSetReachesTheBoard(double enteredKmh, double onBoard, bool refused)
        {
            using (StandIn standIn = new StandIn())
            {
                IDeviceObject device = Connect("v2", standIn.Start("v2"));
                try
                {
                    Assert.AreEqual(refused, EnterAndSet(new SpeedAndAccelerationControl(), device, "nupSpeed", enteredKmh));
                    Assert.AreEqual(onBoard, Drive(device).FinalSpeed, 0.01);
                }
                finally
                {
                    device.DisposeDevice();
                }
            }
        }

        /// <summary>
        /// A v1 board must leave the button disabled, and a v2 board must enable it.
        /// </summary>
        [TestCase("v1", false)]
        [TestCase("v2", true)]
        public void QuickStopOnlyFromProtocolV203(string board, bool enabled)
        {
            using (StandIn standIn = new StandIn())
            {
                IDeviceObject device = Connect(board, standIn.Start(board));
                // a new connection builds the new panel's button before it disposes the old one
                QuickStopButton old = new QuickStopButton();
                QuickStopButton button = new QuickStopButton { Size = new System.Drawing.Size(67, 98) };
                old.Dispose();
                using (Form form = new Form())
                try
                {
                    // laid out as the panel's designer does; a change of Enabled scales the button by its parent
                    form.Controls.Add(button);
                    button.afterDesignerInit();
                    button.setDevice(device);
                    Assert.AreEqual(enabled, button.Enabled);
                    // Enabled is switched away and back, so the scaling runs on both changes. The
                    // width must still be at least the designer's 67.
                    button.Enabled = !enabled;
                    button.Enabled = enabled;
                    Assert.GreaterOrEqual(button.Width, 67);
                    // The v1 case ends here; finally still disposes the button and the device.
                    if (!enabled) return;
                    // A nonzero speed is set first so the quick stop has something to stop.
                    Drive(device).SetDriveSpeed(3f, 1, 0f);
                    button.QuickStopButtonMouseClick(true);
                    // Polls up to 30 × 100 ms = 3 s for FinalSpeed to reach 0.
                    for (int i = 0; i < 30 && Drive(device).FinalSpeed != 0; i++) Thread.Sleep(100);
                    Assert.AreEqual(0f, Drive(device).FinalSpeed);
                }
                finally
                {
                    button.Dispose();
                    device.DisposeDevice();
                }
            }
        }
    }
}
