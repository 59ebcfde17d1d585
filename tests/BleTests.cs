// Tests of heart rate from a BLE sensor through the BLED112 dongle (BLED112_API against the bled112 stand-in,
// found the way the program finds it), passed on to an MCU5 treadmill.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using NUnit.Framework;
using XDOP;
using XDOP.schemas_galdevia_org.device;
using XDOP.schemas_galdevia_org.service;
using XDOPLib;
using WelreDor.BLE;

namespace Tests
{
    [TestFixture]
    public class BleTests
    {
        private const string UsbDevice = @"SYSTEM\CurrentControlSet\Enum\USB\VID_2458&PID_0001";
        private StandIn dongle;
        private string node, instance;
        private BLED112_API api = BLED112_API.Instance;

        /// <summary>
        /// The dongle's port is a serial device node (Mono's SerialPort.GetPortNames lists /dev/ttyACM*; a link to the
        /// pty, made as root) named as PortName of the USB device VID_2458&amp;PID_0001. Once the dongle is open its
        /// entry goes again at once, so that other programs on this machine looking for a dongle do not take it as well.
        /// </summary>
        [OneTimeSetUp]
        public void OpenDongle()
        {
            dongle = new StandIn();
            string port = dongle.Start("bled112");
            int n = 0;
            while (File.Exists("/dev/ttyACM" + n) || Directory.Exists("/dev/ttyACM" + n)) n++;
            node = "/dev/ttyACM" + n;
            instance = UsbDevice + @"\standin" + n;
            ManualResetEvent open = new ManualResetEvent(false);
            api.HeartRateAvailibilityChanged += delegate { open.Set(); };
            // the first look meets an entry of the device without its port (one that is gone); the dongle comes later
            Registry.LocalMachine.CreateSubKey(instance).Close();
            api.Open();
            Thread.Sleep(1000);
            Registry.LocalMachine.DeleteSubKeyTree(instance, false);
            Process.Start(new ProcessStartInfo("ln", "-s " + port + " " + node) { UseShellExecute = false }).WaitForExit();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(instance + @"\Device Parameters"))
                key.SetValue("PortName", node);
            Until(() => api.IsHeartRateFunctionAvailable);
            Thread.Sleep(300);
            Unregister();
            Assert.IsTrue(open.WaitOne(15000), "dongle not opened");
        }

        private void Unregister()
        {
            Registry.LocalMachine.DeleteSubKeyTree(instance, false);
            File.Delete(node);
        }

        [OneTimeTearDown]
        public void CloseDongle()
        {
            api.ApplicationClosing();
            dongle.Dispose();
        }

        private static bool Until(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        /// <summary>The sensor in range, made the source (as HeartRateSelection does) and connected.</summary>
        private HeartRateSender ConnectedSensor()
        {
            HeartRateSender sensor = null;
            Assert.IsTrue(Until(() => (sensor = api.DevicesInRange.Values.FirstOrDefault(s => s.DisplayName == "HRM 4711")) != null), "sensor not found");
            if (api.GetSource() != sensor) api.SetSource(sensor);
            Assert.IsTrue(Until(() => sensor.ConnectionState == HeartRateSender.ConnectionStateEnum.Connected), "not connected");
            return sensor;
        }

        [Test]
        public void SensorIsFoundConnectedAndItsHeartRateGoesToTheTreadmill()
        {
            using (StandIn treadmill = new StandIn())
            {
                string port = treadmill.Start("mcu5");
                MCU5Treadmill device = new MCU5Treadmill();
                device.LazyLoading = true;
                device.Connect(TransportObjectCOM.getIXDOPComs(new ConnectionParameterCOM(port, 9600, 8))[0], new ProtocolParameter(true, true, 6500, 3500, 22000, 0, 0));
                try
                {
                    api.setDevice(device);
                    ManualResetEvent shown = new ManualResetEvent(false), sent = new ManualResetEvent(false);
                    api.HeartRateChanged += (s, e) => { if (e.NewHeartRate.Value == 97) shown.Set(); };
                    ((ISTreadmillMeasures)device.Services.First(o => o.ServiceType == TreadmillMeasures.CodeGeneratorServiceType)).HeartRateChanged += v => { if (v == 97) sent.Set(); };
                    HeartRateSender sensor = ConnectedSensor();
                    Assert.AreEqual(90, sensor.BatteryLevel);
                    dongle.Command("hr 97");
                    Assert.IsTrue(shown.WaitOne(5000), "heart rate not received");
                    Assert.IsTrue(sent.WaitOne(5000), "heart rate not sent to the treadmill");
                }
                finally
                {
                    api.setDevice(null);
                    device.DisposeDevice();
                }
            }
        }

        [Test]
        public void DroppedSensorGivesZeroAndTheSourceIsConnectedAgain()
        {
            HeartRateSender sensor = ConnectedSensor();
            List<string> seen = new List<string>();
            sensor.IsConnectedChanged += delegate { lock (seen) seen.Add(sensor.ConnectionState.ToString()); };
            sensor.HeartRateChanged += (s, e) => { lock (seen) seen.Add("hr " + e.NewHeartRate.Value); };
            dongle.Command("drop");
            Assert.IsTrue(Until(() => { lock (seen) return seen.Contains("Connected") && (seen.Last().StartsWith("hr ") && seen.Last() != "hr 0"); }), "no heart rate after the drop");
            lock (seen) CollectionAssert.IsSubsetOf(new[] { "hr 0", "Disconnected", "Connected" }, seen);
        }
    }
}
