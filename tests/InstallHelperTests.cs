/*
 * Drives the after-install step of InstallHelper.InstallAction directly, in a temporary app/src
 * layout. SetUp fills that layout with two settings files from the repository's WelreDor folder
 * and with the InstallAdditionalFiles.exe tool. During the install a helper thread waits for the
 * first window and answers it on that window's own thread, so the modal folder dialog does not
 * block the test. One test picks a data folder and checks what lands there. The other leaves out
 * the language parameter and expects an abort before any configuration is written.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace Tests
{
    public class InstallHelperTests
    {
        string root;

        [SetUp]
        public void MakeFolders()
        {
            root = Path.Combine(Path.GetTempPath(), "inst" + Path.GetRandomFileName());
            // Four levels up from the test output directory is taken as the repository root. If
            // the layout differs, the copies below fail inside SetUp.
            string repo = Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "..", ".."));
            Directory.CreateDirectory(Path.Combine(root, "app", "Settings"));
            Directory.CreateDirectory(Path.Combine(root, "app", "html"));
            Directory.CreateDirectory(Path.Combine(root, "src", "html"));
            File.Copy(Path.Combine(repo, "WelreDor", "Settings", "ControlConfiguration.xml"), Path.Combine(root, "app", "Settings", "ControlConfiguration.xml"));
            File.Copy(Path.Combine(repo, "WelreDor", "html", "UserDimensions.xml"), Path.Combine(root, "app", "html", "UserDimensions.xml"));
            File.WriteAllText(Path.Combine(root, "src", "html", "Help_en.htm"), "help");
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "InstallAdditionalFiles.exe"), Path.Combine(root, "src", "InstallAdditionalFiles.exe"));
        }

        /// <summary>Runs OnAfterInstall as installutil does, while another thread answers the first
        /// window that opens.</summary>
        void RunInstall(string[] parameters, Action<Form> answer)
        {
            InstallHelper.InstallAction action = new InstallHelper.InstallAction();
            // InstallContext turns each name=value string into an entry of its Parameters.
            action.Context = new InstallContext(null, parameters);
            Thread answering = new Thread(() =>
            {
                // Polls up to 300 × 100 ms = 30 s. It answers only the first form it finds and
                // then returns. Invoke runs the answer on the thread that owns the form.
                for (int i = 0; i < 300; i++, Thread.Sleep(100))
                    foreach (Form f in Application.OpenForms) { f.Invoke(new Action(() => answer(f))); return; }
            });
            answering.Start();
            try
            {
                // OnAfterInstall is protected on Installer, so it is reached by reflection. A
                // reflected call wraps any exception in TargetInvocationException, and the catch
                // unwraps it so tests see the original type.
                typeof(Installer).GetMethod("OnAfterInstall", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(action, new object[] { new Hashtable() });
            }
            catch (TargetInvocationException e) { throw e.InnerException; }
            finally { answering.Join(); }
        }

        [Test]
        public void InstallSetsUpTheChosenDataFolder()
        {
            string data = Path.Combine(root, "data");
            RunInstall(new[] { "appdir=" + Path.Combine(root, "app"), "language=en-US", "sourcedir=" + Path.Combine(root, "src") },
                f => { ((InstallHelper.SelectUserDataFolder)f).DataFolder = data; f.DialogResult = DialogResult.OK; });

            StringAssert.Contains("<DataFolder>" + data + "</DataFolder>", File.ReadAllText(Path.Combine(data, "Settings", "Configuration.xml")));
            StringAssert.Contains(Path.Combine(data, "XDOP", "Log"), File.ReadAllText(Path.Combine(data, "XDOP", "Log", "LoggerConfig.xml")));
            Assert.That(File.Exists(Path.Combine(data, "Settings", "ControlConfiguration.xml")));
            Assert.That(File.Exists(Path.Combine(data, "Settings", "UserDimensions.xml")));
            Assert.That(Directory.Exists(Path.Combine(data, "XDOP", "Cache")));
            // Help_en.htm is written by the separate InstallAdditionalFiles.exe process rather
            // than by this test, so its arrival is polled for up to 100 × 100 ms = 10 s.
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(root, "app", "html", "Help_en.htm")); i++) Thread.Sleep(100);
            Assert.That(File.Exists(Path.Combine(root, "app", "html", "Help_en.htm")), "InstallAdditionalFiles ran");
        }

        [Test]
        public void MissingLanguageIsReportedAndAbortsTheInstall()
        {
            // The window is closed rather than answered with OK. The missing language must still
            // surface as ArgumentNullException, and no Configuration.xml may be left in the app's
            // Settings folder.
            Assert.Throws<ArgumentNullException>(() =>
                RunInstall(new[] { "appdir=" + Path.Combine(root, "app"), "sourcedir=" + Path.Combine(root, "src") }, f => f.Close()));
            Assert.That(File.Exists(Path.Combine(root, "app", "Settings", "Configuration.xml")), Is.False);
        }
    }
}
