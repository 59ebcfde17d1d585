// Tests of Device > Firmware update (FlashUpdateDialog, its core and ProgramForm) against the mcu5 stand-in,
// with a made-up firmware file.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using NUnit.Framework;
using XDOP;
using XDOP.schemas_galdevia_org.device;
using XDOP.schemas_galdevia_org.service;
using XDOPLib;
using WelreDor.GuiElements;

namespace Tests
{
    [TestFixture]
    public class FlashTests
    {
        private StandIn standIn;
        private MCU5Treadmill device;
        private FlashUpdateDialog dialog;
        private bool message;

        [SetUp]
        public void Connect()
        {
            standIn = new StandIn();
            device = new MCU5Treadmill { AcceptNewerVersions = true, LazyLoading = true };
            device.Connect(TransportObjectCOM.getIXDOPComs(new ConnectionParameterCOM(standIn.Start("mcu5"), 9600, 8))[0], new ProtocolParameter(true, true, 6500, 3500, 22000, 0, 0));
            dialog = new FlashUpdateDialog();
            dialog.SetDevice(device);
        }

        [TearDown]
        public void Disconnect()
        {
            try
            {
                dialog?.Dispose();
                device?.DisposeDevice();
            }
            finally
            {
                standIn.Dispose();
            }
        }

        /// <summary>A firmware file: pages 0, 1, 2 (the first begins with the version text) in the b01 hex entry
        /// (omitted if hexName is null, its hex digits in lower case if asked) and the info file.</summary>
        private static string MakeFile(string version, string hexName, bool lowerCase = false)
        {
            StringBuilder hex = new StringBuilder();
            for (int page = 0; page < 3; page++)
            {
                byte[] data = Enumerable.Range(0, 128).Select(i => (byte)(page * 31 + i * 7)).ToArray();
                if (page == 0) { Encoding.ASCII.GetBytes(version).CopyTo(data, 0); data[version.Length] = 0xFF; }
                hex.AppendFormat(":80{0:D4}00{1}\r\n", page, BitConverter.ToString(data).Replace("-", ""));
            }
            hex.Append(":00000001FF\r\n");
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
            {
                if (hexName != null) Put(zip, hexName, lowerCase ? hex.ToString().ToLowerInvariant() : hex.ToString());
                Put(zip, "info.txt", "Applicationversion:1.0\nSoftwareVersion:" + version + "\nDefaultType:5\nDefaultSubType:0\n");
            }
            return path;
        }

        private static void Put(ZipOutputStream zip, string name, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            zip.PutNextEntry(new ZipEntry(name) { Size = bytes.Length });
            zip.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Checks the file as the dialog's Browse does; returns the reason given when it is refused.</summary>
        private string Select(string file)
        {
            object core = typeof(FlashUpdateDialog).GetField("MyCore", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
            object[] args = { file, Application.ProductVersion, null };
            bool valid = (bool)core.GetType().GetMethod("verifyFile").Invoke(core, args);
            File.Delete(file);
            return valid ? null : (string)args[2];
        }

        /// <summary>Shows the dialog, enters the key and presses Program device; a message box is noted and closed,
        /// and ends the dialog.</summary>
        private DialogResult Program(string key)
        {
            Timer answer = new Timer { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().Name == "Poruka") { message = true; f.Close(); dialog.Close(); return; }
            };
            dialog.Shown += (s, e) =>
            {
                dialog.Controls.Find("tbUpdateKey", true)[0].Text = key;
                answer.Start();
                ((Button)dialog.Controls.Find("btProgramDevice", true)[0]).PerformClick();
            };
            using (answer)
                return dialog.ShowDialog();
        }

        [TestCase(false)]
        [TestCase(true)]
        public void UpdateWritesThePagesInOrderAndTheDeviceRunsTheNewFirmware(bool lowerCaseHex)
        {
            Assert.IsNull(Select(MakeFile("5.3.0.0", "mcu5_b01.hex", lowerCaseHex)));
            // the key the dialog accepts for this device: derived from its serial number and the file's version, as the dialog does
            ISTreadmillGeneralConfig config = (ISTreadmillGeneralConfig)device.Services.First(s => s.ServiceType == TreadmillGeneralConfig.CodeGeneratorServiceType);
            char os = ' ', head = ' ', type = ' ';
            uint serial = 1;
            config.GetSerialNumber(ref os, ref head, ref type, ref serial);

            Assert.AreEqual(DialogResult.Yes, Program(CommonClasses.CommonFunctions.getSerialKey(os, head, type, serial, "5.3.0.0", true)));
            Assert.IsFalse(message);
            Assert.AreEqual("pages 0 1 2", standIn.Command("pages"));
            string version = "";
            config.GetFirmwareVersion(ref version);
            Assert.AreEqual("5.3.0.0", version);
        }

        [Test]
        public void WrongKeyIsRefusedAndNothingIsWritten()
        {
            Assert.IsNull(Select(MakeFile("5.3.0.0", "mcu5_b01.hex")));
            Program("12345");
            Assert.IsTrue(message);
            Assert.AreEqual("pages ", standIn.Command("pages"));
        }

        [Test]
        public void FileWithoutHexEntryIsRefused()
        {
            Assert.AreEqual("File is missing", Select(MakeFile("5.3.0.0", null)));
        }
    }
}
