/*
 * Tests for CommonClasses: the two configurations are saved to a fresh temporary folder and read
 * back, a display update string is turned into digits and flags, and setOption is run against an
 * options service that always fails with code 800. Each round trip resets or overwrites the values
 * after saving, so the assertions can only pass on values read back from the file.
 */
using System.Drawing;
using System.IO;
using CommonClasses;
using NUnit.Framework;

namespace Tests
{
    public class CommonClassesTests
    {
        static string NewFolder()
        {
            // A random name under the temp path gives each call its own empty folder, so no file
            // from an earlier run can satisfy a load.
            string dir = Path.Combine(Path.GetTempPath(), "cc" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Test]
        public void ConfigurationIsSavedAndLoadedAgain()
        {
            string dataFolder = NewFolder();
            Configuration cfg = Configuration.getInstance(dataFolder);
            cfg.RestoreDefault();
            cfg.StartUpAction = Configuration.eStartUpAction.WaitForUser;
            cfg.CurrentHR_Selection = Configuration.HR_Selection.Off;
            cfg.failsafeTimeout = 1500;
            Assert.That(cfg.save(), Is.True);
            Assert.That(File.Exists(Path.Combine(dataFolder, "Settings", "Configuration.xml")), Is.True);

            // Defaults are restored and CurrentHR_Selection is set to a different value before
            // loading, so Off and 1500 can only come from the saved file.
            cfg.RestoreDefault();
            cfg.CurrentHR_Selection = Configuration.HR_Selection.HR_FixedID;
            // The test expects load to return false here, while save above returned true.
            Assert.That(cfg.load(), Is.False);
            Assert.That(cfg.StartUpAction, Is.EqualTo(Configuration.eStartUpAction.WaitForUser));
            Assert.That(cfg.CurrentHR_Selection, Is.EqualTo(Configuration.HR_Selection.Off));
            Assert.That(cfg.failsafeTimeout, Is.EqualTo(1500));
        }

        [Test]
        public void ControlConfigurationIsSavedAndLoadedAgain()
        {
            Configuration conf = Configuration.getInstance();
            conf.load();
            string oldFolder = conf.DataFolder;
            // The new folder is set only while ControlConfiguration.getInstance runs, and the old
            // folder is put back at once, so the shared Configuration keeps its folder for the
            // rest of the run.
            conf.DataFolder = NewFolder();
            ControlConfiguration cc = ControlConfiguration.getInstance();
            conf.DataFolder = oldFolder;

            cc.PaceUnit = ControlConfiguration.PaceUnitEnum.minMiles;
            // A negative X and WasMaximized set to true check that values outside the plain
            // defaults survive the round trip.
            cc.PaceDefaultLocationAndSize = new DefaultLocationAndSize(new Point(-20, 30), new Size(300, 200), true);
            cc.MyCooldownSetting.duration = 240;
            cc.save();
            // Restoring defaults between save and load makes every assertion below depend on the
            // file just written.
            cc.RestoreDefault();

            Assert.That(cc.load(), Is.False);
            Assert.That(cc.PaceUnit, Is.EqualTo(ControlConfiguration.PaceUnitEnum.minMiles));
            Assert.That(cc.PaceDefaultLocationAndSize.Location, Is.EqualTo(new Point(-20, 30)));
            Assert.That(cc.PaceDefaultLocationAndSize.Size, Is.EqualTo(new Size(300, 200)));
            Assert.That(cc.PaceDefaultLocationAndSize.WasMaximized, Is.True);
            Assert.That(cc.MyCooldownSetting.duration, Is.EqualTo(240));
        }

        [Test]
        public void DisplayUpdateStringFillsTheDisplay()
        {
            // "05:30" with the first digit and the colon blinking and the first dot shown.
            Display d = new Display(' ', ' ', ' ', ' ');
            CommonFunctions.ConvertDisplayUpdateStringTo(ref d, "0530198");

            Assert.That(new string(new[] { d.digit1.digit, d.digit2.digit, d.digit3.digit, d.digit4.digit }), Is.EqualTo("0530"));
            Assert.That(d.digit1.blinking && !d.digit2.blinking, Is.True);
            Assert.That(d.middlepoint.colon && !d.middlepoint.middlePoint && d.middlepoint.blinkingColon, Is.True);
            Assert.That(d.Points[(int)PointsEnum.Point1].isVisible && !d.Points[(int)PointsEnum.Point2].isVisible, Is.True);
        }

        /// <summary>
        /// Every SetOption call is counted and throws a device exception with code 800; the other
        /// members do nothing.
        /// </summary>
        class BusyOptions : XDOP.schemas_galdevia_org.service.ISTreadmillOptions
        {
            public int Calls;
            public void SetOption(char level, byte number, int value, byte key1, byte key2)
            {
                Calls++;
                throw new XDOP.XDOPDeviceException(800, "busy");
            }
            public void GetOption(char level, byte number, ref int value, ref int min, ref int max) { }
            public void GetListSize(char level, byte number, ref byte size) { }
            public void GetListEntry(char level, byte number, byte index, ref int value) { }
            public void GetVersion(ref string version) { }
        }

        [Test]
        public void SetOptionOnABusyDeviceWithoutPanelGivesUp()
        {
            BusyOptions options = new BusyOptions();
            int errorCode = 0;

            // With null as the second argument, setOption is expected to give up after a single
            // call, return false and pass the device's code 800 out through errorCode.
            Assert.That(CommonFunctions.setOption(options, null, 'A', 3, 5, ref errorCode), Is.False);
            Assert.That(errorCode, Is.EqualTo(800));
            Assert.That(options.Calls, Is.EqualTo(1));
        }
    }
}
