// Tests of the keypad panel's jobs (keys and displays, programs from the LED panel, stop countdown, failsafe) against the
// device stand-ins, through the panel's own classes as PanelMCU4 joins them.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CodeGenerator;
using NUnit.Framework;
using pelroRix;
using pelroRix.Buttons;
using XDOP;
using XDOP.schemas_galdevia_org.device;
using XDOP.schemas_galdevia_org.service;

namespace Tests
{
    public class PanelTests
    {
        /// <summary>An on-screen key pressed and released as a mouse does.</summary>
        private class Key : UI_Button
        {
            /// <summary>
            /// Calls the protected mouse handlers directly, first down and then up, with the left
            /// button and one click at (0,0). The key sends its command without a real click, a
            /// visible position or a focused window.
            /// </summary>
            public void Press()
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
        }

        /// <summary>A panel holding a failsafe in its designer container, as PanelMCU4 does.</summary>
        private class Panel : GaldeviaPanel
        {
            private IContainer components = new Container();
            public FailSafeComponent Failsafe;
            /// <summary>
            /// The failsafe is built with this container, as generated designer code builds its
            /// components.
            /// </summary>
            public Panel() { Failsafe = new FailSafeComponent(components); }
        }

        /// <summary>Joins the MCU5 stand-in as DKForm1 does.</summary>
        private static IDeviceObject Mcu5(string port)
        {
            IDeviceObject device = new MCU5Treadmill { AcceptNewerVersions = true, LazyLoading = true };
            device.Connect(TransportObjectCOM.getIXDOPComs(new ConnectionParameterCOM(port, 9600, 8))[0], new ProtocolParameter(true, true, 6500, 3500, 22000, 0, 0));
            return device;
        }

        /// <summary>
        /// Returns the first service whose type string matches. If T is not an interface that
        /// service implements, the cast throws InvalidCastException. A missing service throws with
        /// its type in the message, so the failing test names it.
        /// </summary>
        private static T Service<T>(IDeviceObject device, string serviceType)
        {
            foreach (IServiceObject service in device.Services)
                if (service.ServiceType.Equals(serviceType)) return (T)service;
            throw new Exception(serviceType + " missing");
        }

        /// <summary>
        /// Created and started in AnswerMessages and disposed in StopAnswering. A Windows Forms
        /// timer ticks only while this thread pumps messages, as it does in Until's DoEvents or in
        /// a modal dialog.
        /// </summary>
        private System.Windows.Forms.Timer answer;
        /// <summary>
        /// Counts the message boxes closed since the test began; tests compare it with the number
        /// of refusals they expect.
        /// </summary>
        private int messages;

        /// <summary>Message boxes that come (on any thread) are answered and counted.</summary>
        [SetUp]
        public void AnswerMessages()
        {
            messages = 0;
            // A box stays in OpenForms until its queued Close runs, so later ticks can see it
            // again; this list keeps it from being counted twice.
            System.Collections.Generic.List<Form> answered = new System.Collections.Generic.List<Form>();
            answer = new System.Windows.Forms.Timer { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().Name == "Poruka" && !answered.Contains(f)) { answered.Add(f); messages++; f.BeginInvoke(new MethodInvoker(f.Close)); }
            };
            answer.Start();
        }

        [TearDown]
        public void StopAnswering()
        {
            answer.Dispose();
        }

        /// <summary>Waits up to 10 s for the condition, keeping the forms alive.</summary>
        private static bool Until(Func<bool> condition)
        {
            // At most 100 waits of 100 ms. The condition is checked once more after the loop, so
            // it still counts if it became true during the last sleep.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                // Pumping messages here keeps the forms shown on this thread and the answering
                // timer working while the test waits.
                Application.DoEvents();
                Thread.Sleep(100);
            }
            return condition();
        }

        private static Form OpenForm(string typeName)
        {
            foreach (Form f in Application.OpenForms)
                if (f.GetType().Name == typeName) return f;
            return null;
        }

        private static object Field(object o, string name)
        {
            // If the field is absent, GetField returns null and GetValue then throws
            // NullReferenceException, which fails the test at that point.
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>The four characters the display shows.</summary>
        private static string Shown(_DigitDisplay display)
        {
            // Joins the "digit" fields of the four digit objects in order. A speed of 0.10 reads "
            // 010": a blank and then three digits.
            object digits = Field(display, "MyDisplay");
            return "" + Field(Field(digits, "digit1"), "digit") + Field(Field(digits, "digit2"), "digit") + Field(Field(digits, "digit3"), "digit") + Field(Field(digits, "digit4"), "digit");
        }

        [Test]
        public void KeyReachesTheBoardAndTheDisplayShowsIt()
        {
            using (StandIn standIn = new StandIn())
            using (Form form = new Form())
            {
                IDeviceObject device = new RalmeTro.Treadmill_MCU4__Device_Simulation_V2(new RalmeTro.RalmeTro(standIn.Start("v2"), true, true));
                GaldeviaPanel panel = new GaldeviaPanel();
                Key plus = new Key { CommandChar = '+' };
                _DigitDisplay speed = new _DigitDisplay { DisplayString = _DigitDisplay.Displays.UpperLeft };
                panel.Controls.Add(plus);
                panel.Controls.Add(speed);
                form.Controls.Add(panel);
                // The form is shown before SetDevice, so the panel's controls have their window
                // handles when device events arrive.
                form.Show();
                try
                {
                    panel.SetDevice(device, false);
                    plus.Press();
                    // 0.1 m/s more on the board, shown as 0.10
                    Assert.IsTrue(Until(() => Shown(speed) == " 010"), "shown: " + Shown(speed));
                }
                finally
                {
                    device.DisposeDevice();
                }
            }
        }

        /// <summary>
        /// With mask 00000000 the dialog opens, and starting gives mode 3 for a profile or 5 for a
        /// test, with no message. With mask 20000000 the profile LED gives no dialog, one message
        /// box and mode 0.
        /// </summary>
        [TestCase(4, "StartProfile", "cbNumber", "btOk", "00000000", 3, 0)]
        [TestCase(4, "StartProfile", "cbNumber", "btOk", "20000000", 0, 1)]
        [TestCase(2, "StartTest", "cbTestName", "btStart", "00000000", 5, 0)]
        public void ProgramStartsFromItsLedUnlessLocked(int led, string dialogType, string list, string start, string lockMask, int mode, int refused)
        {
            using (StandIn standIn = new StandIn())
            using (Form form = new Form())
            {
                IDeviceObject device = Mcu5(standIn.Start("mcu5"));
                standIn.Command("lockmask " + lockMask);
                ISTreadmillUserControl control = Service<ISTreadmillUserControl>(device, TreadmillUserControl.CodeGeneratorServiceType);
                // the mode LED as PanelMCU4's designer sets it up
                pelroRix.Leds.LedControl modeLed = new pelroRix.Leds.LedControl { LedGroup = 0, LedIndex = led, ShowStartDialogs = true };
                form.Controls.Add(modeLed);
                form.Show();
                try
                {
                    modeLed.setDevice(device);
                    // Calls the click handler directly, as a click on the LED would.
                    modeLed.LedControl_Click(this, EventArgs.Empty);
                    if (refused == 0)
                    {
                        Form dialog = null;
                        // The dialog may fill its list and enable its start button after it
                        // appears, so the test waits for both before pressing.
                        Assert.IsTrue(Until(() => (dialog = OpenForm(dialogType)) != null && dialog.Controls.Find(start, true)[0].Enabled
                            && dialog.Controls.Find(list, true)[0].Text != ""));
                        Button button = (Button)dialog.Controls.Find(start, true)[0];
                        // Invoke runs the click on the thread that owns the dialog.
                        dialog.Invoke(new MethodInvoker(button.PerformClick));
                    }
                    // The result of the wait is ignored, so the assertions that follow report the
                    // actual mode and message count.
                    Until(() => control.Mode == mode && messages == refused);
                    Assert.AreEqual(mode, control.Mode);
                    Assert.AreEqual(refused, messages);
                }
                finally
                {
                    device.DisposeDevice();
                }
            }
        }

        [Test]
        public void ProfileStepShowsItsRemainingDistance()
        {
            using (StandIn standIn = new StandIn())
            using (PrgButtons buttons = new PrgButtons())
            {
                IDeviceObject device = Mcu5(standIn.Start("mcu5"));
                ISTreadmillUserControl control = Service<ISTreadmillUserControl>(device, TreadmillUserControl.CodeGeneratorServiceType);
                try
                {
                    buttons.setDevice(device);
                    control.StartProfile(1, 100, 100, 100);
                    // the stand-in's steps are measured by distance and end 200 on
                    Form dialog = null;
                    // The countdown window runs on its own thread, so its label is read through
                    // Invoke.
                    Func<string> shown = () => (string)dialog.Invoke(new Func<string>(() => dialog.Controls.Find("label1", true)[0].Text));
                    int first = 0, later = 0;
                    Assert.IsTrue(Until(() => (dialog = OpenForm("DisplayCountDown")) != null && int.TryParse(shown(), out first)));
                    // A second number below the first shows that the label counts down as distance
                    // is run.
                    Assert.IsTrue(Until(() => int.TryParse(shown(), out later) && later < first));
                    // A value above zero shows the step had not ended when it was read.
                    Assert.Greater(later, 0);
                    // the end of the profile closes the window (and its thread)
                    control.Stop();
                    Assert.IsTrue(Until(() => OpenForm("DisplayCountDown") == null));
                }
                finally
                {
                    device.DisposeDevice();
                }
            }
        }

        [TestCase(false)]
        [TestCase(true)]
        public void PauseFreezesTheStepAndContinueResumesIt(bool cooper)
        {
            PrgButtons old = new PrgButtons();
            using (StandIn standIn = new StandIn())
            {
                PrgButtons buttons = new PrgButtons();
                // a new connection builds the new panel's buttons before it disposes the old ones
                old.Dispose();
                IDeviceObject device = Mcu5(standIn.Start("mcu5"));
                ISTreadmillUserControl control = Service<ISTreadmillUserControl>(device, TreadmillUserControl.CodeGeneratorServiceType);
                Button pause = (Button)buttons.Controls.Find("btPause", true)[0];
                // Only the step's end is returned. The other status values go into the shared
                // dummies b and f, which are overwritten.
                Func<ushort> stepEnd = () =>
                {
                    byte b = 0; float f = 0; ushort start = 0, end = 0;
                    control.GetProfileStatus(ref b, ref b, ref f, ref f, ref b, ref start, ref end);
                    return end;
                };
                try
                {
                    buttons.setDevice(device);
                    if (cooper) control.StartTestCooper(); else control.StartProfile(1, 100, 100, 100);
                    Assert.IsTrue(Until(() => pause.Enabled));
                    ushort before = stepEnd();
                    // pressed twice before the first press is handled
                    pause.PerformClick();
                    pause.PerformClick();
                    // The two quick presses leave the program paused, so the second press does not
                    // undo the first. While the step is frozen, its end reads as 65535, the
                    // largest ushort.
                    Assert.IsTrue(Until(() => (bool)Field(buttons, "MyPaused") && stepEnd() == 65535));
                    // A third press resumes the program.
                    pause.PerformClick();
                    Assert.IsTrue(Until(() => !(bool)Field(buttons, "MyPaused")));
                    // the step ends where it did, moved by the distance run while it was frozen
                    Assert.That(stepEnd(), Is.InRange(before, before + 100));
                }
                finally
                {
                    device.DisposeDevice();
                    // the last buttons disposed stop the shared worker
                    Assert.IsTrue(System.Threading.Tasks.Task.Run(() => buttons.Dispose()).Wait(10000));
                }
            }
        }

        [Test]
        public void PauseStopsTheBelt()
        {
            // Same order as in the test above: the old button is disposed after the new one is
            // built, and the new one must keep working.
            PauseButton old = new PauseButton();
            using (StandIn standIn = new StandIn())
            using (PauseButton pause = new PauseButton())
            {
                // a new connection builds the new panel's button before it disposes the old one
                old.Dispose();
                IDeviceObject device = Mcu5(standIn.Start("mcu5"));
                ISTreadmillDirectControl drive = Service<ISTreadmillDirectControl>(device, TreadmillDirectControl.CodeGeneratorServiceType);
                try
                {
                    pause.setDevice(device);
                    Service<ISTreadmillUserControl>(device, TreadmillUserControl.CodeGeneratorServiceType).StartManual();
                    Assert.IsTrue(Until(() => drive.ActualSpeed > 0));
                    // Calls the button's click handler directly, with true.
                    pause.PauseButtonMouseClick(true);
                    Assert.IsTrue(Until(() => drive.ActualSpeed == 0));
                }
                finally
                {
                    device.DisposeDevice();
                }
            }
        }

        [Test]
        public void StopCountdownByDistanceStopsTheBelt()
        {
            using (StandIn standIn = new StandIn())
            {
                IDeviceObject device = Mcu5(standIn.Start("mcu5"));
                ISTreadmillUserControl control = Service<ISTreadmillUserControl>(device, TreadmillUserControl.CodeGeneratorServiceType);
                ISTreadmillDirectControl drive = Service<ISTreadmillDirectControl>(device, TreadmillDirectControl.CodeGeneratorServiceType);
                try
                {
                    using (WelreDor.GuiElements.CountDownDialog dialog = new WelreDor.GuiElements.CountDownDialog())
                    {
                        control.StartManual();
                        // The belt must already be running when the dialog gets the device, so the
                        // countdown has distance to measure.
                        Assert.IsTrue(Until(() => drive.ActualSpeed > 0));
                        dialog.setDevice(device);
                        dialog.Show();
                        ((RadioButton)dialog.Controls.Find("rbDistance", true)[0]).Checked = true;
                        ((NumericUpDown)dialog.Controls.Find("nupDistance", true)[0]).Value = 2;
                        ((Button)dialog.Controls.Find("btOk", true)[0]).PerformClick();
                        // 0.5 m/s: 2 m take 4 s
                        Assert.IsTrue(Until(() => control.Mode == 0 && drive.FinalSpeed == 0));
                    }
                }
                finally
                {
                    device.DisposeDevice();
                }
            }
        }

        [Test]
        public void LapsedFailsafeIsReported()
        {
            using (StandIn standIn = new StandIn())
            {
                IDeviceObject device = Mcu5(standIn.Start("mcu5"));
                // 0.5 s on the device, renewed only 1 s after the last message: it lapses before each renewal
                Panel panel = new Panel();
                panel.Failsafe.Timeout = 5;
                panel.Failsafe.TransmissionTime = -1000;
                int set = 0, lapsed = 0;
                // Interlocked is used because the failsafe's events may be raised on threads other
                // than the test thread.
                panel.Failsafe.OnChangeFailesafeSet += () => Interlocked.Increment(ref set);
                panel.Failsafe.OnChangeFailesafeOccured += () => Interlocked.Increment(ref lapsed);
                try
                {
                    panel.SetDevice(device, false);
                    // the belt starts once the failsafe is running (its timeout set twice)
                    Assert.IsTrue(Until(() => set >= 2));
                    Service<ISTreadmillUserControl>(device, TreadmillUserControl.CodeGeneratorServiceType).StartManual();
                    // The test needs both the failsafe's lapse event and a message box reporting
                    // it.
                    Assert.IsTrue(Until(() => lapsed > 0 && messages > 0));
                }
                finally
                {
                    panel.Failsafe.Dispose();
                    device.DisposeDevice();
                }
            }
        }
    }
}
