// Tests of the program's start (safety notes), a connect through the New connection dialog, and the connection file
// written on quit, through Form1 and DKForm1 as a user drives them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommonClasses;
using NUnit.Framework;
using WelreDor;
using WelreDor.Connection;
using WelreDor.GuiElements;

namespace Tests
{
    /// <summary>
    /// Each test runs with the shared Configuration singleton's DataFolder pointed at a fresh temp
    /// folder, so the recent-files list and autosaved connection files land there and not in the
    /// real data folder.
    /// </summary>
    [TestFixture]
    public class WelreDorStartTests
    {
        /// <summary>
        /// previousDataFolder keeps the singleton's value so Cleanup can put it back; without that,
        /// later tests would keep using a deleted folder.
        /// </summary>
        private string folder, previousDataFolder;

        [SetUp]
        public void DataFolder()
        {
            folder = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            previousDataFolder = Configuration.getInstance().DataFolder;
            Configuration.getInstance().DataFolder = folder;
        }

        [TearDown]
        public void Cleanup()
        {
            Configuration.getInstance().DataFolder = previousDataFolder;
            // The delete is recursive because the quit writes files under "Recent files" in this
            // folder.
            Directory.Delete(folder, true);
        }

        /// <summary>Answers the first shown window of type T from another thread, as a user does.</summary>
        private static Thread Answer<T>(Action<T> answer) where T : Form
        {
            Thread answering = new Thread(() =>
            {
                // Polls about every 100 ms for up to 600 passes (about 60 s), checking once at the
                // start before any sleep; the OpenForms snapshot is taken with ToList because
                // forms can open or close during the scan. The answer runs on the form's own
                // thread through Invoke, then the thread ends, so only the first visible form of
                // type T is answered.
                for (int i = 0; i < 600; i++, Thread.Sleep(100))
                    foreach (T f in Application.OpenForms.Cast<Form>().ToList().OfType<T>())
                        if (f.IsHandleCreated && f.Visible) { f.Invoke(new Action(() => answer(f))); return; }
            });
            answering.Start();
            return answering;
        }

        /// <summary>The New connection dialog with the port typed in and OK pressed.</summary>
        private static Thread AnswerNewConnection(string port)
        {
            return Answer<NewConnectionDlg>(f =>
            {
                // The port is typed into the first ComboBox of the dialog's first
                // TableLayoutPanel, so this depends on the dialog's control layout.
                f.Controls.OfType<TableLayoutPanel>().First().Controls.OfType<ComboBox>().First().Text = port;
                f.AcceptButton.PerformClick();
            });
        }

        /// <summary>DKForm1's observer reasons, as Form1 gets them.</summary>
        private class Reasons : List<object>, GeneralSources.Observer.Complex.IObserver
        {
            /// <summary>
            /// Updates can arrive from another thread, so adds lock the list and the test reads it
            /// under the same lock.
            /// </summary>
            public void Update(GeneralSources.Observer.Complex.Subject subject, object reason) { lock (this) Add(reason); }
        }

        [TestCase(true)]
        [TestCase(false)]
        public void SafetyNotesDecideWhetherTheMainWindowRuns(bool accept)
        {
            // The answerer starts before Form1 is built because the constructor brings up the
            // safety notes and waits; pressing Accept or Cancel must give SafetyAccepted true or
            // false.
            Thread answering = Answer<ShowSafetyNotes>(f => (accept ? f.AcceptButton : f.CancelButton).PerformClick());
            using (Form1 form = new Form1())
                Assert.AreEqual(accept, form.SafetyAccepted);
            // Join keeps the answering thread from outliving the test.
            answering.Join();
        }

        [Test]
        public void NewConnectionFindsTheV2Board()
        {
            using (StandIn standIn = new StandIn())
            {
                string port = standIn.Start("v2");
                DKForm1 dk = new DKForm1();
                Reasons reasons = new Reasons();
                dk.AddObserver(reasons);
                // Connect shows the New connection dialog and blocks, so the answerer has to be
                // running first.
                Thread answering = AnswerNewConnection(port);
                try
                {
                    Assert.IsTrue(dk.Connect(new Rectangle(0, 0, 800, 600), false));
                }
                finally
                {
                    // Joining in finally ends the answerer even when Connect fails; the connection
                    // file is read only after Dispose.
                    answering.Join();
                    dk.Dispose();
                }
                lock (reasons) CollectionAssert.Contains(reasons, DKForm1.NEWDEVICE);
                // the connection written on quit holds the protocol found
                Assert.AreEqual(ConnectionClass.ProtocolVersion.coscom_v2,
                    ConnectionClass.CreateConnectionFromFile(Configuration.getInstance().LastUsedConnectionFiles[0]).MyProtocolVersion);
            }
        }

        [Test]
        public void UnsavedConnectionIsWrittenOnQuitAndLoadsAgain()
        {
            string port = Path.Combine(folder, "port");
            DKForm1 dk = new DKForm1();
            Thread answering = AnswerNewConnection(port);
            bool autosearch;
            Assert.IsTrue(dk.CreateNewConnection(out autosearch));
            answering.Join();
            dk.Dispose();

            string file = Configuration.getInstance().LastUsedConnectionFiles[0];
            StringAssert.StartsWith(Path.Combine(folder, "Recent files", "autosave_"), file);
            ConnectionClass loaded = ConnectionClass.CreateConnectionFromFile(file);
            Assert.AreEqual(port, loaded.Port);
            Assert.AreEqual(file, loaded.FileName);
            // Nothing was searched, so the saved protocol stays at autodetect.
            Assert.AreEqual(ConnectionClass.ProtocolVersion.autodetect, loaded.MyProtocolVersion);
        }
    }
}
