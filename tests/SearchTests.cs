// Tests of the automatic search (DKForm1.AutoSearch) over the listed ports and of WhoUsesSerialPort.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GeneralSources.Observer.Complex_With_Args;
using NUnit.Framework;
using WelreDor;
using WelreDor.Connection;
using WhoUsesSerialPort;

namespace Tests
{
    [TestFixture]
    public class SearchTests
    {
        /// <summary>Another program holding the port as Linux serial programs do (flock), running as "sleep".</summary>
        private static Process Hold(string port)
        {
            // flock -F executes sleep without forking, so the sleep process itself holds the lock.
            // The loop waits until /proc/<pid>/comm reads sleep, meaning flock has exec'd with the
            // lock taken.
            Process holder = Process.Start(new ProcessStartInfo("flock", "-F " + port + " sleep 60") { UseShellExecute = false });
            while (File.ReadAllText("/proc/" + holder.Id + "/comm").Trim() != "sleep")
                Thread.Sleep(20);
            return holder;
        }

        /// <summary>Each port's search result as the Search dialog gets it: "protocol model" or the failure text.</summary>
        private class Results : Dictionary<string, string>, IObserver
        {
            public List<CodeGenerator.IDeviceObject> Devices = new List<CodeGenerator.IDeviceObject>();

            public void Update(Subject subject, object reason, object[] args)
            {
                // The dictionary and list are not thread-safe, so each Update is serialized.
                lock (this)
                    if (reason.Equals(DKForm1.AUTOSEARCHNEWDEVICE))
                    {
                        ConnectionClass con = (ConnectionClass)args[0];
                        // Stored as protocol version, a space and oemcode, for example "coscom_v3
                        // MCU5Treadmill". An empty oemcode leaves a trailing space, as in
                        // "coscom_v2 ".
                        this[con.Port] = con.MyProtocolVersion + " " + con.oemcode;
                        Devices.Add((CodeGenerator.IDeviceObject)args[1]);
                    }
                    else if (reason.Equals(DKForm1.AUTOSEARCHNODEVICE))
                        this[((ConnectionClass)args[0]).Port] = (string)args[1] ?? "none";
            }
        }

        [Test]
        public void WhoUsesNamesTheProgramHoldingThePort()
        {
            using (StandIn standIn = new StandIn())
            {
                string port = standIn.Start("v2");
                string bin = TestContext.CurrentContext.TestDirectory;
                // Before Hold, no holding program may be named.
                Assert.AreEqual("", new WhoUses().WhoUsesSerialPort(port, bin));
                Process holder = Hold(port);
                try
                {
                    // While the port is held, the holder's process name must be returned. After
                    // flock's exec that is sleep.
                    Assert.AreEqual(Process.GetProcessById(holder.Id).ProcessName, new WhoUses().WhoUsesSerialPort(port, bin));
                }
                finally
                {
                    holder.Kill();
                }
            }
        }

        [Test]
        public void AutomaticSearchFindsBothBoardsAndDeniesAHeldPort()
        {
            using (StandIn v2 = new StandIn())
            using (StandIn mcu5 = new StandIn())
            using (StandIn held = new StandIn())
            {
                string[] ports = { v2.Start("v2"), mcu5.Start("mcu5"), held.Start("mcu5") };
                Process holder = Hold(ports[2]);
                Results results = new Results();
                try
                {
                    DKForm1 dk = new DKForm1();
                    dk.AddObserver(results);
                    // The assertions read results right after AutoSearch returns, so every port's
                    // report must arrive before then.
                    dk.AutoSearch(new object[] { null, true });
                }
                finally
                {
                    holder.Kill();
                    // Each device the search connected is disposed, even when AutoSearch throws.
                    foreach (CodeGenerator.IDeviceObject device in results.Devices)
                        device.DisposeDevice();
                }
                Assert.AreEqual("coscom_v2 ", results[ports[0]]);
                Assert.AreEqual("coscom_v3 MCU5Treadmill", results[ports[1]]);
                Assert.AreEqual("Access Denied", results[ports[2]]);
            }
        }
    }
}
