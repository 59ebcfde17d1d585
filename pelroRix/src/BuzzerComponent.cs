/*
 * Plays a looping beep from an embedded WAV resource when the panel service reports a buzzer time,
 * and stops it when a one-shot timer fires. setDevice must run first: it creates the SoundPlayer
 * and subscribes to BuzzerTimeChanged on the first matching panel service.
 */
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Media;
using System.Threading;

namespace pelroRix
{
    /// <summary>
    ///This  class generates a buzzersound in runtime.
    /// </summary>
    public class BuzzerComponent : System.ComponentModel.Component , IGaldeviaControl
    {
        #region Designer Component
        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        private XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel My_UI_Service;
        private System.Media.SoundPlayer p;
        private System.Threading.Timer t;
        /// <summary>
        /// Set while a beep is looping. Further buzzer reports are ignored until t_Tick clears it.
        /// </summary>
        bool nowPlaying;
        bool PlayBuzzerSound = true;

        public BuzzerComponent()
        {
            InitializeComponent();
            // Created without a due time, so it does not fire until
            // My_UI_Service_Update_BuzzerTime arms it.
            t = new System.Threading.Timer(new TimerCallback(t_Tick));
        }

        /// <summary>
        /// This method sets buzzer to play.
        /// </summary>
        public void setPlayBuzzerSound(bool play)
        {
            PlayBuzzerSound = play;
        }

        /// <summary>
        /// This method gets buzzertime from treadmill.
        /// </summary>
        void My_UI_Service_Update_BuzzerTime(byte newValue)
        {
            if (PlayBuzzerSound && !nowPlaying)
            {
                nowPlaying = true;
                p.PlayLooping();
                // The due time is newValue times 10 ms: 50 gives 500 ms, and 255 gives 2550 ms.
                // The 3000 ms period is never reached, because t_Tick disarms the timer on its
                // first run.
                t.Change(newValue*10, 3000);
            }
        }

        /// <summary>
        /// This method reset's timer settings in case of timer time's elapsed.
        /// </summary>
        private void t_Tick(object o)
        {
            // Runs on a thread-pool thread. Change(-1, -1) disarms the timer before the sound is
            // stopped and nowPlaying is cleared.
            t.Change(-1, -1);
            p.Stop();
            nowPlaying = false;
        }

        public BuzzerComponent(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            InitializeComponent();
            t = new System.Threading.Timer( new TimerCallback( t_Tick ) );

        }

        /// <summary>
        /// This method sets device.
        /// </summary>
        public void setDevice(CodeGenerator.IDeviceObject device)
        {
            System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
            // Loaded before the service search, so p exists even if setDevice then throws.
            Stream stream = a.GetManifestResourceStream("pelroRix.Beep.wav");
            p = new SoundPlayer(stream);

            ICollection<CodeGenerator.IServiceObject> services = device.Services;
            foreach (CodeGenerator.IServiceObject service in services)
            {
                if (service.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TerminalLCD6x4Panel.CodeGeneratorServiceType))
                {
                    My_UI_Service = (XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel)service;
                    My_UI_Service.BuzzerTimeChanged  += new XDOP.schemas_galdevia_org.service.OnChangeTerminalLCD6x4PanelBuzzerTime(My_UI_Service_Update_BuzzerTime);
                    // Only the first matching service is used and subscribed.
                    break;
                }
            }
            // Throws when no service matched. No handler has been subscribed in that case.
            if (My_UI_Service == null)
            {
                throw new System.Exception("Specified device hasn't serviceType (" + XDOP.schemas_galdevia_org.service.TerminalLCD6x4Panel.CodeGeneratorServiceType + ")");
            }

        }

        public void afterDesignerInit()
        {
        }

        public void scale(object sender, EventArgs e)
        {
        }
    }
}
