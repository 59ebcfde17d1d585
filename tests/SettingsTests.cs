// Tests of Options > General settings and Language, the touch-mode key code and the disturbed-connection dialog.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonClasses;
using GeneralSources.Observer.Complex;
using NUnit.Framework;
using WelreDor;
using WelreDor.GuiElements;

namespace Tests
{
    /// <summary>
    /// Runs the tests on a single-threaded apartment thread, which Windows Forms needs for its
    /// dialogs and some controls.
    /// </summary>
    [TestFixture, Apartment(ApartmentState.STA)]
    public class SettingsTests
    {
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // The true argument searches all nested controls. A missing name throws on [0], and a
            // wrong type throws on the cast.
            return (T)parent.Controls.Find(name, true)[0];
        }

        [Test]
        public void GeneralSettingsOkSavesAndLoadsAgain()
        {
            string folder = NewFolder();
            Configuration cfg = Configuration.getInstance(folder);
            cfg.load();
            bool changed = false;
            using (GeneralSettings dlg = new GeneralSettings(cfg))
            {
                dlg.ConfigChanged += delegate { changed = true; };
                dlg.Show();
                Find<RadioButton>(dlg, "rbAutomaticSearch").Checked = true;
                Find<CheckBox>(dlg, "cbAutoConnect").Checked = false;
                Find<CheckBox>(dlg, "cbPlayBuzzerSound").Checked = false;
                Find<CheckBox>(dlg, "cbWindowsOnTop").Checked = false;
                Find<TextBox>(dlg, "tbConnectionFile").Text = "start.ccc";
                // The edits must have enabled Apply. Pressing OK must raise ConfigChanged, which
                // is checked after the dialog is disposed.
                Assert.That(Find<Button>(dlg, "btApply").Enabled, Is.True);
                Find<Button>(dlg, "btOK").PerformClick();
            }
            Assert.That(changed, Is.True);

            // a second folder holding the saved file, read as the program reads it at start
            string copy = NewFolder();
            Directory.CreateDirectory(Path.Combine(copy, "Settings"));
            File.Copy(Path.Combine(folder, "Settings", "Configuration.xml"), Path.Combine(copy, "Settings", "Configuration.xml"));
            Configuration again = Configuration.getInstance(copy);
            // load on the copied file must return false, and each value set in the dialog must
            // come back from it.
            Assert.That(again.load(), Is.False);
            Assert.That(again.StartUpAction, Is.EqualTo(Configuration.eStartUpAction.AutoSearch));
            Assert.That(again.Autoconnect || again.PlayBuzzerSound || again.WindowsAlwaysOnTop, Is.False);
            Assert.That(again.ConnectionFile, Is.EqualTo("start.ccc"));
        }

        [Test]
        public void GermanReTextsTheMenusAndIsSaved()
        {
            // accepts the safety notes with OK, as the user does
            System.Windows.Forms.Timer accept = new System.Windows.Forms.Timer { Interval = 200 };
            accept.Tick += delegate
            {
                // An index loop is used because setting DialogResult closes the form and changes
                // OpenForms.
                for (int i = 0; i < Application.OpenForms.Count; i++)
                    if (Application.OpenForms[i] is ShowSafetyNotes) Application.OpenForms[i].DialogResult = DialogResult.OK;
            };
            accept.Start();
            // Both thread cultures are saved because the language change alters them. finally puts
            // them back.
            CultureInfo ui = Thread.CurrentThread.CurrentUICulture, culture = Thread.CurrentThread.CurrentCulture;
            using (Form1 form = new Form1())
            {
                accept.Stop();
                Assert.That(form.SafetyAccepted, Is.True);
                DKForm1 dk = new DKForm1();
                Configuration config = Configuration.getInstance();
                // MyDk is private, so a fresh DKForm1 is placed in it by reflection.
                typeof(Form1).GetField("MyDk", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, dk);
                ToolStripMenuItem settings = Field(form, "generalSettingsToolStripMenuItem");
                // The text is cleared, so the assertion below passes only if the language handler
                // writes it again.
                settings.Text = "";
                // the program joins LanguageChanged to Form1's handler once its window is laid out
                EventHandler retext = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, "MyConfiguration_LanguageChanged");
                config.LanguageChanged += retext;
                try
                {
                    Field(form, "deutschToolStripMenuItem").PerformClick();
                    Assert.That(config.Language, Is.EqualTo("de-DE"));
                    Assert.That(Thread.CurrentThread.CurrentUICulture.Name, Is.EqualTo("de-DE"));
                    // no German texts ship: the neutral resources give the text
                    Assert.That(settings.Text, Is.EqualTo("General settings..."));
                    Assert.That(Field(form, "deutschToolStripMenuItem").Checked && !Field(form, "englishToolStripMenuItem").Checked, Is.True);
                }
                finally
                {
                    // The handler is detached and the shared configuration reset to en-US, so
                    // later tests start in English.
                    config.LanguageChanged -= retext;
                    config.Language = "en-US";
                    Thread.CurrentThread.CurrentUICulture = ui;
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }

        private static ToolStripMenuItem Field(Form1 form, string name)
        {
            // GetField returns null for an unknown name, so GetValue then throws.
            return (ToolStripMenuItem)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>PWForm as the keyboard reaches it: key down and up through the form's own events.</summary>
        private class Keypad : PWForm
        {
            public void Press(params Keys[] keys)
            {
                foreach (Keys k in keys)
                {
                    // Each key gets its down event and then its up event, in the order given.
                    OnKeyDown(new KeyEventArgs(k));
                    OnKeyUp(new KeyEventArgs(k));
                }
            }
        }

        [Test]
        public void TouchModeCodeAcceptsOnlyItsSequence()
        {
            using (Keypad pw = new Keypad())
            {
                // These ten keys do not form the accepted code and must leave DialogResult at No.
                pw.Press(Keys.F6, Keys.F5, Keys.F8, Keys.F8, Keys.F8, Keys.F8, Keys.F7, Keys.F8, Keys.F8, Keys.F8);
                Assert.That(pw.DialogResult, Is.EqualTo(DialogResult.No));
                // These six keys must be accepted and set DialogResult to OK.
                pw.Press(Keys.F5, Keys.F6, Keys.F8, Keys.F8, Keys.F8, Keys.F8);
                Assert.That(pw.DialogResult, Is.EqualTo(DialogResult.OK));
            }
        }

        private class Answers : IObserver
        {
            public List<object> Reasons = new List<object>();
            /// <summary>
            /// Records each notification's reason in arrival order.
            /// </summary>
            public void Update(Subject subject, object reason) { Reasons.Add(reason); }
        }

        [Test]
        public void DisturbedDialogAnswersReconnectOrAbort()
        {
            Answers answers = new Answers();
            using (ConnectionDisturbed dlg = new ConnectionDisturbed())
            {
                dlg.AddObserver(answers);
                // The same dialog is shown twice. Each press must hide it and notify once, so the
                // reasons arrive in press order.
                foreach (string text in new[] { "Reconnect", "Abort" })
                {
                    dlg.Show();
                    // Buttons are searched one level down, inside the dialog's direct child
                    // controls, and matched by their text.
                    foreach (Control c in dlg.Controls)
                        foreach (Control b in c.Controls)
                            if (b is Button && b.Text == text) ((Button)b).PerformClick();
                    Assert.That(dlg.Visible, Is.False);
                }
            }
            Assert.That(answers.Reasons, Is.EqualTo(new object[] { "TRYRECONNECT", "ABORTINGCONNECTION" }));
        }
    }
}
