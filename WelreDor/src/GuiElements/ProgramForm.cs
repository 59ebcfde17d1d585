/*
 * Drives a three-step firmware update from a background thread while the form shows progress: step
 * one writes the pages, step two starts the update, then the thread waits for the device's page
 * countdown before step three checks the version. The core reports through Update, which both
 * wakes the waiting thread via an AutoResetEvent and posts label and progress changes to the
 * window's thread. The abort button sets the core's flag and signals the event so the wait ends at
 * once. When the thread finishes it closes the form and calls the end delegate with the result.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using GeneralSources.Observer.Complex;
using XDOP.schemas_galdevia_org.service;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// Runs the firmware update steps of ProgramFormCore on a worker thread and shows their
    /// progress: write the pages, start the update, wait until the device has counted its pages
    /// down, check the new version, reset. The end delegate gets whether the update was done.
    /// </summary>
    class ProgramForm : Form, IObserver
    {
        public delegate void DelegateEndProccessing(bool updateDone);

        private ProgramFormCore MyCore;
        private DelegateEndProccessing MyEnd;
        private pelroRix.FailSafeComponent MyFailsafeComponent;
        private ResourceManager m_ResourceManager;
        private ProgressBar pbProgress;
        private Label lbStep;
        /// <summary>
        /// Signalled for each countdown report and by Abort; being auto-reset, a signal given
        /// before the thread waits is kept for the next WaitOne.
        /// </summary>
        private AutoResetEvent PageCountdownEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set from Update when the core reports the countdown as finished; read by the worker
        /// thread after each wake.
        /// </summary>
        private bool PageCountdownDone;

        public ProgramForm(CodeGenerator.IDeviceObject device, ISMCU5FlashUpdate flashUpdateService, List<Page> pages, DelegateEndProccessing endProcessing)
        {
            m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
            ISTerminalLCD6x4Panel userInterface = null;
            // If several services match, the last one wins; with none the core gets null.
            foreach (CodeGenerator.IServiceObject o in device.Services)
            {
                if (o.ServiceType.Equals(TerminalLCD6x4Panel.CodeGeneratorServiceType))
                {
                    userInterface = (ISTerminalLCD6x4Panel)o;
                }
            }
            MyCore = new ProgramFormCore(device, flashUpdateService, userInterface, pages);
            MyCore.AddObserver(this);
            MyEnd = endProcessing;

            this.lbStep = new Label();
            this.lbStep.Dock = DockStyle.Top;
            this.pbProgress = new ProgressBar();
            this.pbProgress.Dock = DockStyle.Top;
            Button btAbort = new Button();
            btAbort.Text = m_ResourceManager.GetString("Abort");
            btAbort.Dock = DockStyle.Bottom;
            btAbort.Click += delegate { MyCore.abort = true; PageCountdownEvent.Set(); };
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.lbStep);
            this.Controls.Add(btAbort);
            this.Text = m_ResourceManager.GetString("Firmware");
            this.ClientSize = new System.Drawing.Size(320, 90);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            // Without a control box the user cannot close the window; it closes when the worker
            // thread ends.
            this.ControlBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
        }

        public void setFailsafeComponent(pelroRix.FailSafeComponent failsafe)
        {
            MyFailsafeComponent = failsafe;
        }

        /// <summary>
        /// Starts the update to the given firmware version and returns at once.
        /// </summary>
        public void Program(string swVersion, byte defaultType, byte defaultSubType)
        {
            Thread t = new Thread(delegate() { ProgramThread(swVersion, defaultType, defaultSubType); });
            t.Name = "Flash update";
            t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            t.Start();
        }

        private void ProgramThread(string swVersion, byte defaultType, byte defaultSubType)
        {
            // No keep-alive is sent while the device is being updated.
            if (MyFailsafeComponent != null) MyFailsafeComponent.StopFailsafe();
            MyCore.initUpdate();
            bool written = false, done = false;
            try
            {
                written = MyCore.InvokeStep1();
                // Only a countdown reported after StartUpdate counts; subscribing reports the idle 0.
                PageCountdownDone = false;
                // Step two runs only after step one wrote the pages; the && short-circuits, so a
                // failed write skips it.
                done = written && MyCore.InvokeStep2(swVersion);
                // Each page the device has taken over is reported by the countdown; a minute
                // without any report ends the wait.
                while (done && !PageCountdownDone && !MyCore.abort)
                {
                    // Sixty seconds without a signal marks the update as failed; an abort leaves
                    // done unchanged but PageCountdownDone false, so the next line still gives
                    // false.
                    if (!PageCountdownEvent.WaitOne(60000)) done = false;
                }
                done = done && PageCountdownDone && MyCore.InvokeStep3(swVersion, defaultType, defaultSubType);
            }
            catch (Exception)
            {
                done = false;
            }
            MyCore.setProcessingAllDone(done, true, !written);
            // The failsafe is restarted only after a failed or aborted update.
            if (!done && MyFailsafeComponent != null) MyFailsafeComponent.StartFailsafe();
            try
            {
                // Invoke throws when the window handle is gone, so the end delegate is then called
                // on this worker thread instead.
                Invoke(new MethodInvoker(delegate { Close(); MyEnd(done); }));
            }
            catch (Exception)
            {
                MyEnd(done);
            }
        }

        public void Update(Subject subject, object reason)
        {
            // The flag is set before the event below, so the woken thread sees it.
            if (reason.Equals(ProgramFormCore.UPDATE_PROGRAM_EVENT_COUNT_DONE)) PageCountdownDone = true;
            if (reason.Equals(ProgramFormCore.UPDATE_PROGRAM_EVENT_COUNT) || reason.Equals(ProgramFormCore.UPDATE_PROGRAM_EVENT_COUNT_DONE)) PageCountdownEvent.Set();
            // The signalling above happens even without a window handle, so the worker never waits
            // on a window that is not shown.
            if (!IsHandleCreated || IsDisposed) return;
            BeginInvoke(new MethodInvoker(delegate
            {
                if (reason.Equals(ProgramFormCore.UPDATE_MAX_PAGES))
                {
                    // At least 1, so the bar never gets a zero maximum.
                    pbProgress.Maximum = Math.Max(1, MyCore.maxPages);
                }
                else if (reason.Equals(ProgramFormCore.UPDATE_STEP_1))
                {
                    pbProgress.Value = Math.Min(pbProgress.Maximum, MyCore.MyStepWriteACCCounter);
                    lbStep.Text = m_ResourceManager.GetString("Page") + " " + MyCore.MyStepWriteACCCounter + " " + m_ResourceManager.GetString("Of") + " " + MyCore.maxPages;
                }
                else if (reason.Equals(ProgramFormCore.UPDATE_PROGRAM_EVENT_COUNT))
                {
                    // The bar fills as the pending count falls: with 40 pages and 10 pending it
                    // shows 30; a count above the maximum is clamped to 0.
                    pbProgress.Value = Math.Max(0, pbProgress.Maximum - Math.Min(pbProgress.Maximum, MyCore.MyStepUdpateACCCounter));
                    lbStep.Text = m_ResourceManager.GetString("Pending") + " " + MyCore.MyStepUdpateACCCounter;
                }
            }));
        }
    }
}
