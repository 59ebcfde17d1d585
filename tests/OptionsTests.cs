// Tests of Device > Options (OptionsDialog, OptionMapXml), the units file and Help > Generate state report, joined to
// the MCU5 stand-in the way DKForm1 joins a device.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CodeGenerator;
using CommonClasses;
using ICSharpCode.SharpZipLib.Zip;
using NUnit.Framework;
using WelreDor.GuiElements;
using WelreDor.PropertyControl;
using XDOP;
using XDOP.schemas_galdevia_org.device;
using XDOP.schemas_galdevia_org.service;
using XDOPLib;

namespace Tests
{
    [TestFixture]
    public class OptionsTests
    {
        /// <summary>
        /// folder is the per-test data folder. The previous values are kept so TearDown can restore
        /// the shared configuration and the thread culture for later tests.
        /// </summary>
        private string folder, previousDataFolder;
        private CultureInfo previousCulture;
        private System.Windows.Forms.Timer answer;

        [SetUp]
        public void DataFolder()
        {
            folder = Path.Combine(Path.GetTempPath(), "options-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Settings"));
            // Configuration.getInstance() hands out one shared object, so its DataFolder must be
            // saved before this test points it at the temporary folder.
            previousDataFolder = Configuration.getInstance().DataFolder;
            // as Program.Main sets it (the code changes its number format)
            previousCulture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            Configuration.getInstance().DataFolder = folder;
            // the test host runs from the SDK, not from the program's folder
            OptionsDialog.MapFile = Path.Combine(TestContext.CurrentContext.TestDirectory, "html", "MCU4-5 Options Map.xml");
            // answers OK to the message boxes and file dialogs the program shows
            answer = new System.Windows.Forms.Timer() { Interval = 300 };
            // A Windows Forms timer ticks only while the UI thread pumps messages, which happens
            // while a modal dialog runs. Setting DialogResult on a modal form closes it and
            // removes it from OpenForms. ToList copies the list first so that enumeration is not
            // broken.
            answer.Tick += delegate { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.DialogResult = DialogResult.OK; };
            answer.Start();
        }

        [TearDown]
        public void Cleanup()
        {
            // The timer is disposed first, so no tick can touch a dialog while the culture, data
            // folder and files are being restored.
            answer.Dispose();
            Thread.CurrentThread.CurrentUICulture = previousCulture;
            Configuration.getInstance().DataFolder = previousDataFolder;
            Directory.Delete(folder, true);
        }

        /// <summary>Runs job with an MCU5 stand-in connected as DKForm1 connects it.</summary>
        private static T Connected<T>(Func<IDeviceObject, T> job)
        {
            // The StandIn is disposed only after the finally block has run DisposeDevice, so the
            // device is closed before the other end goes away.
            using (StandIn standIn = new StandIn())
            {
                string port = standIn.Start("mcu5");
                IDeviceObject device = new MCU5Treadmill() { AcceptNewerVersions = true, LazyLoading = true };
                // getIXDOPComs returns a list of transports; the first one, for the port Start
                // returned, is used at 9600 baud with 8 data bits.
                device.Connect(TransportObjectCOM.getIXDOPComs(new ConnectionParameterCOM(port, 9600, 8))[0], new ProtocolParameter(true, true, 6500, 3500, 22000, 0, 0));
                try
                {
                    return job(device);
                }
                finally
                {
                    device.DisposeDevice();
                }
            }
        }

        /// <summary>A backup of the device's options, U2 and A2 edited in the file, restored and applied; the device's
        /// U2 and A2 afterwards.</summary>
        private static int[] RestoreEditedBackup(string file)
        {
            return Connected(device =>
                {
                    OptionsDialog dialog = new OptionsDialog();
                    dialog.setDevice(device);
                    dialog.Backup(file);
                    XmlDocument doc = new XmlDocument();
                    doc.Load(file);
                    // Picks the Property whose Option has Number 2 and isAdmin False, the user
                    // option U2, and sets it to 150. The next line does the same for admin option
                    // A2 with 100.
                    doc.SelectSingleNode("/Options/Property[Option/@Number='2' and Option/@isAdmin='False']/Value").InnerText = "150";
                    doc.SelectSingleNode("/Options/Property[Option/@Number='2' and Option/@isAdmin='True']/Value").InnerText = "100";
                    doc.Save(file);
                    // The edited file is loaded into the dialog and Apply writes it to the device.
                    // Afterwards both values are read straight from the ISTreadmillOptions
                    // service, so the device's state is checked, not the dialog's.
                    dialog.LoadRestoreFile(file);
                    dialog.Apply();
                    ISTreadmillOptions options = device.Services.OfType<ISTreadmillOptions>().First();
                    int user = 0, admin = 0, min = 0, max = 0;
                    // min and max are shared scratch outputs. Only the values are returned, as
                    // [U2, A2].
                    options.GetOption('U', 2, ref user, ref min, ref max);
                    options.GetOption('A', 2, ref admin, ref min, ref max);
                    return new[] { user, admin };
                });
        }

        [Test]
        public void RestoredBackupIsWrittenToTheDevice()
        {
            Assert.AreEqual(150, RestoreEditedBackup(Path.Combine(folder, "backup.cco"))[0]);
        }

        [Test]
        public void AdminOptionsStayLockedWithoutTheAdminPassword()
        {
            // The backup set A2 to 100, yet the device must still report 250. So a restore without
            // the admin password leaves A2 unwritten.
            Assert.AreEqual(250, RestoreEditedBackup(Path.Combine(folder, "backup.cco"))[1]);
        }

        [Test]
        public void PersonDataIsWrittenToTheDevice()
        {
            byte weight = Connected(device =>
                {
                    ISTreadmillUserControl user = device.Services.OfType<ISTreadmillUserControl>().First();
                    using (PersonDataDialog dialog = new PersonDataDialog())
                    {
                        dialog.setService(user);
                        dialog.Show();
                        // Relies on control order: the second NumericUpDown in the dialog's first
                        // TableLayoutPanel is set to 80. After AcceptButton, the weight is read
                        // back from the device service, not from the dialog.
                        dialog.Controls.OfType<TableLayoutPanel>().First().Controls.OfType<NumericUpDown>().ElementAt(1).Value = 80;
                        dialog.AcceptButton.PerformClick();
                    }
                    char sex = ' ';
                    byte age = 0, kg = 0, size = 0;
                    user.GetPersonData(ref sex, ref age, ref kg, ref size);
                    return kg;
                });
            Assert.AreEqual(80, weight);
        }

        [Test]
        public void PreferredUnitIsKeptInUserDimensions()
        {
            string map = OptionsDialog.MapFile, units = Path.Combine(folder, @"Settings\UserDimensions.xml");
            OptionMapXml first = new OptionMapXml();
            first.ReadXMLFile(map, units);
            Option speed = first.OptionsUser.Single(o => o.OptionNumber == 2);
            speed.Format.PreferedDimensionUnit = "mph";
            first.setPreferedUnit(speed);
            // A second OptionMapXml reads the files afresh. So the assertion sees only what
            // setPreferedUnit wrote to the units file, not state kept in the first object.
            OptionMapXml second = new OptionMapXml();
            second.ReadXMLFile(map, units);
            Assert.AreEqual("mph", second.OptionsUser.Single(o => o.OptionNumber == 2).Format.PreferedDimensionUnit);
        }

        [Test]
        public void MapWithThreeOptionListsIsRefusedAndTheLoadedOneKept()
        {
            string units = Path.Combine(folder, @"Settings\UserDimensions.xml"), bad = Path.Combine(folder, "bad.xml");
            OptionMapXml map = new OptionMapXml();
            map.ReadXMLFile(OptionsDialog.MapFile, units);
            // The map holds three optionList elements and must be refused.
            File.WriteAllText(bad, "<optionMap xmlns='www.h-p-cosmos.de/MCU4Options'><optionList/><optionList/><optionList/></optionMap>");
            // Assert.Throws<Exception> demands exactly System.Exception; a derived exception type
            // would fail the test.
            Assert.Throws<Exception>(() => map.ReadXMLFile(bad, units));
            // The four admin options from the earlier, valid read must survive the failed read.
            Assert.AreEqual(4, map.OptionsAdmin.Count);
        }

        [Test]
        public void StateReportZipHoldsTheTextsAndTheLogs()
        {
            Directory.CreateDirectory(Path.Combine(folder, "XDOP", "Log"));
            File.WriteAllText(Path.Combine(folder, "XDOP", "Log", "log.txt"), "log");
            using (StateReport report = new StateReport())
            {
                report.setDeviceInfo("Firmware: 5.2.1.0");
                report.Show();
                ((Button)report.Controls.Find("buttonGenerateFile", true)[0]).PerformClick();
            }
            // The report goes to the data folder as "para control report.zip".
            using (ZipFile zip = new ZipFile(Path.Combine(folder, "para control report.zip")))
            {
                // AreEquivalent ignores order but requires exactly these two names. ZipEntry.Name
                // includes the path inside the archive, so both entries must sit at its root.
                CollectionAssert.AreEquivalent(new[] { "Report.txt", "log.txt" }, zip.Cast<ZipEntry>().Select(e => e.Name));
                // The text given to setDeviceInfo must appear in Report.txt.
                StringAssert.Contains("Firmware: 5.2.1.0", new StreamReader(zip.GetInputStream(zip.GetEntry("Report.txt"))).ReadToEnd());
            }
        }
    }
}
