// Tests of the device framework replacement (stubs/XDOP) and the XDOP device classes, joined to the XDOP stand-ins
// the way DKForm1.ConnectToParameters joins a device.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using CodeGenerator;
using NUnit.Framework;
using XDOP;
using XDOP.schemas_galdevia_org.device;
using XDOP.schemas_galdevia_org.service;
using XDOPLib;

namespace Tests
{
    [TestFixture]
    public class XdopTests
    {
        // as DKForm1 builds them
        private static readonly ProtocolParameter Parameters = new ProtocolParameter(true, true, 6500, 3500, 22000, 0, 0);

        /// <summary>
        /// The finder adds each failure to errors, which is passed by ref; the result is indexed by
        /// a device class's type and tells whether that device answered on the port.
        /// </summary>
        private static IDevicesInformation FindAll(string port, List<Exception> errors)
        {
            return new DeviceFinderClass().FindAllDevices(TransportObjectCOM.getIXDOPComs(new ConnectionParameterCOM(port, 9600, 8)), ref errors, Parameters);
        }

        private static IDeviceObject Connect(IDeviceObject device, string port)
        {
            // Both flags are set before Connect, which opens the first transport built for the
            // port with the same settings FindAll uses.
            device.AcceptNewerVersions = true;
            device.LazyLoading = true;
            device.Connect(TransportObjectCOM.getIXDOPComs(new ConnectionParameterCOM(port, 9600, 8))[0], Parameters);
            return device;
        }

        private static T Service<T>(IDeviceObject device, string serviceType)
        {
            // Services are matched by their ServiceType string and cast to the interface asked
            // for; a missing service fails the test with its name.
            foreach (IServiceObject service in device.Services)
                if (service.ServiceType.Equals(serviceType))
                    return (T)service;
            throw new Exception(serviceType + " missing");
        }

        [Test]
        public void Mcu5TreadmillIsFoundAndItsSpeedIsSetAndReported()
        {
            using (StandIn standIn = new StandIn())
            {
                string port = standIn.Start("mcu5");
                List<Exception> errors = new List<Exception>();
                IDevicesInformation found = FindAll(port, errors);
                Assert.IsTrue(found[MCU5Treadmill.ClassDeviceType]);
                Assert.IsFalse(found[MCU4Treadmill.ClassDeviceType]);
                IDeviceObject device = Connect(new MCU5Treadmill(), port);
                try
                {
                    ISTreadmillDirectControl drive = Service<ISTreadmillDirectControl>(device, TreadmillDirectControl.CodeGeneratorServiceType);
                    // The event is set only when exactly 3 is reported, and WaitOne gives the
                    // device 5 s to get there.
                    ManualResetEvent reached = new ManualResetEvent(false);
                    drive.ActualSpeedChanged += speed => { if (speed == 3f) reached.Set(); };
                    drive.SetDriveSpeed(3f, 0, 5f);
                    Assert.IsTrue(reached.WaitOne(5000), "no speed event");
                    byte status = 0;
                    float actual = 0, final = 0, acceleration = 0;
                    drive.GetDriveStatus(ref status, ref actual, ref final, ref acceleration);
                    // The checks show that SetDriveSpeed's first argument becomes the final speed
                    // and its third the acceleration.
                    Assert.AreEqual(new[] { 3f, 3f, 5f }, new[] { actual, final, acceleration });
                    Assert.AreEqual(ConnectionStatus.ConnectionStatusFlag.Connected, device.ConnectionStatus.Status);
                }
                finally
                {
                    device.DisposeDevice();
                }
            }
        }

        [Test]
        public void Mcu4TreadmillIsNotTakenForAnMcu5AndItsErrorsComeBack()
        {
            using (StandIn standIn = new StandIn())
            {
                string port = standIn.Start("mcu4");
                Assert.Throws<Exception>(() => Connect(new MCU5Treadmill(), port));
                IDeviceObject device = Connect(new MCU4Treadmill(), port);
                try
                {
                    ISTreadmillOptions options = Service<ISTreadmillOptions>(device, TreadmillOptions.CodeGeneratorServiceType);
                    Assert.AreEqual(127, Assert.Throws<XDOPDeviceException>(() => options.SetOption('A', 1, 300, 0, 0)).ErrorCode);
                }
                finally
                {
                    device.DisposeDevice();
                }
            }
        }

        [Test]
        public void NoXdopDeviceWhereAnotherBoardAnswers()
        {
            using (StandIn standIn = new StandIn())
            {
                List<Exception> errors = new List<Exception>();
                // The v2 board does not answer XDOP, so the finder's first recorded error wraps a
                // timeout.
                IDevicesInformation found = FindAll(standIn.Start("v2"), errors);
                Assert.IsFalse(found[MCU4Treadmill.ClassDeviceType]);
                Assert.IsInstanceOf<TimeoutException>(errors[0].InnerException);
            }
        }

        [Test]
        public void PortHeldByAnotherProcessIsDenied()
        {
            using (StandIn standIn = new StandIn())
            {
                string port = standIn.Start("mcu5");
                // flock takes a lock on the port for the shell command; sleep 30 keeps the lock
                // held for the duration of the test.
                Process holder = Process.Start(new ProcessStartInfo("flock", port + " -c \"echo held; sleep 30\"") { UseShellExecute = false, RedirectStandardOutput = true });
                try
                {
                    // Reading the "held" line waits until the lock is actually taken, so the
                    // search below always meets a locked port.
                    holder.StandardOutput.ReadLine();
                    List<Exception> errors = new List<Exception>();
                    Assert.IsFalse(FindAll(port, errors)[MCU5Treadmill.ClassDeviceType]);
                    // DKForm1 reports SerialPortAccessDenied on exactly this
                    Assert.IsTrue(errors.Count == 1 && errors[0].InnerException is UnauthorizedAccessException);
                }
                finally
                {
                    // Killing in finally ends the holder at once, whether or not the asserts
                    // passed.
                    holder.Kill();
                }
            }
        }
    }
}
