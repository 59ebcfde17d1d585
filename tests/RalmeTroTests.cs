// Tests of RalmeTro: the V1/V2 board adapters against the board stand-ins, connected as the program does.
using System;
using System.Linq;
using NUnit.Framework;
using RalmeTro;
using XDOP.schemas_galdevia_org.service;

namespace RalmeTro
{
    /// <summary>NUnitTest.cs talks to a V2 board on COM1: the stand-in, linked as COM1 in the working folder.</summary>
    [SetUpFixture]
    public class NUnitTestBoard
    {
        /// <summary>
        /// As a SetUpFixture in the RalmeTro namespace, it starts this board once, before any
        /// fixture in that namespace runs, and stops it after they all finish.
        /// </summary>
        private Tests.StandIn board = new Tests.StandIn();

        [OneTimeSetUp]
        public void Start() { board.Start("v2", "COM1"); }

        [OneTimeTearDown]
        public void Stop() { board.Dispose(); }
    }
}

namespace Tests
{
    [TestFixture]
    public class RalmeTroTests
    {
        private StandIn board;
        private CodeGenerator.IDeviceObject device;

        private void Connect(string kind, Func<RalmeTro.RalmeTro, CodeGenerator.IDeviceObject> create)
        {
            board = new StandIn();
            device = create(new RalmeTro.RalmeTro(board.Start(kind), true, true));
            Service<ISTreadmillGeneralConfig>(TreadmillGeneralConfig.CodeGeneratorServiceType);
            Service<ISTreadmillUserControl>(TreadmillUserControl.CodeGeneratorServiceType);
        }

        /// <summary>Found by service type, as the panel's controls find them.</summary>
        private T Service<T>(string serviceType)
        {
            return (T)device.Services.First(s => s.ServiceType.Equals(serviceType));
        }

        [TearDown]
        public void Stop()
        {
            // The lost-board test sets device to null after handing it off, so it is not disposed
            // twice. The board is disposed in every case.
            if (device != null) device.DisposeDevice();
            device = null;
            board.Dispose();
        }

        [Test]
        public void V1Board_DriveSpeedReachesBoardAndSpeedDisplay()
        {
            Connect("v1", r => new Treadmill_MCU3_DeviceSimulation_V1(r));
            ISTreadmillDirectControl drive = Service<ISTreadmillDirectControl>(TreadmillDirectControl.CodeGeneratorServiceType);
            string shown = null;
            Service<ISTerminalLCD4x4Panel>(TerminalLCD4x4Panel.CodeGeneratorServiceType).ULDisplayChanged += v => shown = v;

            // The V1 adapter must show the same string as the V2 one for the same speed.
            drive.SetDriveSpeed(5.5f, 1, 0);

            // FinalSpeed is read straight after the set, and the test expects 5.5 exactly.
            Assert.AreEqual(5.5f, drive.FinalSpeed);
            // Polls every 50 ms for up to 3 s, because the display event comes from the board
            // later.
            Assert.That(() => shown, Is.EqualTo(" 550020").After(3000, 50));
        }

        [Test]
        public void V2Board_DriveSpeedReachesBoardAndSpeedDisplay_KeyRaisesIt()
        {
            Connect("v2", r => new Treadmill_MCU4__Device_Simulation_V2(r));
            ISTreadmillDirectControl drive = Service<ISTreadmillDirectControl>(TreadmillDirectControl.CodeGeneratorServiceType);
            ISTerminalLCD6x4Panel panel = Service<ISTerminalLCD6x4Panel>(TerminalLCD6x4Panel.CodeGeneratorServiceType);
            string shown = null;
            panel.ULDisplayChanged += v => shown = v;

            drive.SetDriveSpeed(5.5f, 0, 1f);

            Assert.AreEqual(5.5f, drive.FinalSpeed);
            Assert.That(() => shown, Is.EqualTo(" 550020").After(3000, 50));
            // One press and release of '+' raises 5.5 to 5.6, the same 0.1 step as the panel test.
            panel.KeyDown('+');
            panel.KeyUp('+');
            Assert.That(() => drive.FinalSpeed, Is.EqualTo(5.6f).After(3000, 100));
        }

        [Test]
        public void LostBoardIsClosedWhileTheFailsafeGoesOnSending()
        {
            Connect("v2", r => new Treadmill_MCU4__Device_Simulation_V2(r));
            ISTreadmillGeneralConfig config = Service<ISTreadmillGeneralConfig>(TreadmillGeneralConfig.CodeGeneratorServiceType);
            bool closed = false;
            // Sends failsafe timeouts without pause until closed is set. It is a background
            // thread, so it cannot keep the test process alive.
            System.Threading.Thread failsafe = new System.Threading.Thread(() =>
            {
                byte old = 0;
                while (!closed) config.SetFailSafeTimeout(10, ref old);
            }) { IsBackground = true };
            failsafe.Start();
            // The board stops answering. The 2 s sleep lets the failsafe calls fail against the
            // lost line before disposal starts.
            board.StopDevice();
            System.Threading.Thread.Sleep(2000);
            // as the program's reconnect does: the lost device is disposed while the failsafe still sends
            CodeGenerator.IDeviceObject lost = device;
            device = null;
            System.Threading.Tasks.Task close = System.Threading.Tasks.Task.Run(() => lost.DisposeDevice());
            bool done = close.Wait(30000);
            // closed is set only after the wait, so the failsafe keeps sending for the whole of
            // the dispose.
            closed = true;
            Assert.IsTrue(done);
        }

        [Test]
        public void AnswerUnderAnotherHeader_ClosesTheLineAndLaterCallsReturn()
        {
            Connect("v2", r => new Treadmill_MCU4__Device_Simulation_V2(r));
            ISTreadmillDirectControl drive = Service<ISTreadmillDirectControl>(TreadmillDirectControl.CodeGeneratorServiceType);
            board.Command("rename S02 S01");
            // Runs on a task, so a call that never returns fails the wait instead of blocking the
            // test.
            System.Threading.Tasks.Task set = System.Threading.Tasks.Task.Run(() =>
            {
                try { float read = drive.FinalSpeed; } catch (Exception) { } // its answer comes under S01
                drive.SetDriveSpeed(5f, 0, 1f);
            });
            // ContinueWith completes even when the task faults, so an exception still counts as a
            // return. Only a hang fails the test.
            Assert.IsTrue(set.ContinueWith(t => { }).Wait(10000), "the call after the failed exchange does not return");
        }

        [Test]
        public void AnswerWithWrongChecksum_IsRefusedWithNackAndSentAgain()
        {
            Connect("v2", r => new Treadmill_MCU4__Device_Simulation_V2(r));
            ISTreadmillDirectControl drive = Service<ISTreadmillDirectControl>(TreadmillDirectControl.CodeGeneratorServiceType);
            // The speed is set before the corruption is armed, so the correct value is known to be
            // 7.25.
            drive.SetDriveSpeed(7.25f, 0, 1f);

            board.Command("corrupt S02"); // the next S02 answer reads 6.25 under the checksum of 7.25

            // The corrupted answer must be refused and asked for again; reading 6.25 would mean it
            // was accepted.
            Assert.AreEqual(7.25f, drive.FinalSpeed);
        }
    }
}
