using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;
using XDOP.schemas_galdevia_org.service;
using CommonClasses;


namespace pelroRix.Buttons
{
	/// <summary>
	/// UiButton that pauses the treadmill drive
	/// </summary>
	[MyButton(typeof(pelroRix.Buttons.PauseButton))]
	public partial class PauseButton : MyButtonBase
	{
		private bool disposed = false;
		private static Thread MyWorkerThread = null;
		private static Object LockObject = new Object();
		private static int CountButtonsForWorkerThread = 0;
		private static bool abortThread = false;
		/// <summary>
		/// Serves as both the lock and the Monitor wait/pulse object. It holds, for each press not
		/// yet handled, the button that was pressed.
		/// </summary>
		private static Queue<PauseButton> CountActionsToWork = new Queue<PauseButton>();
		//7.7.2012: the worker thread has been introduced because in HMI-V1 MCU or Treadmill might not respond
		//immediately and the HMI hangs because of this.
		//Instead of directly calling methods in Treadmill (or MCU) this worker thread is doing
		//all the work and the button is not hanging.
		//Pushing pulse controls in a loop can still block HMI after a while, but we assume that this
		//is good enough, because persons will at least be able to press other buttons.

		public delegate void ActionCompletedEventHanler(bool success, Exception failure);

		public new event ActionCompletedEventHanler ActionCompleted;

		private bool isDesignmode()
		{
			System.ComponentModel.LicenseUsageMode usageMode = System.ComponentModel.LicenseManager.UsageMode;
			if (usageMode == LicenseUsageMode.Designtime)
			{
				return true;
			}
			return false;
		}

		public PauseButton() : base()
		{
			InitializeComponent();

			// No worker thread is started inside the designer.
			if (!isDesignmode())
			{
				lock (LockObject)
				{
					CountButtonsForWorkerThread++;

					if (MyWorkerThread == null)
					{
						//Singleton
						abortThread = false;
						MyWorkerThread = new Thread(WorkerThread);
						MyWorkerThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture; //7.10.2015: crash in case of child exception "OperationNotSupportedException", see TRR1618
						MyWorkerThread.Name = "WorkerThread UIBUtton";
						MyWorkerThread.Start();
					}
				}
			}
			this.MouseDown += new MouseEventHandler(PauseButton_MouseDown);
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					lock (LockObject)
					{
						CountButtonsForWorkerThread--;
						if (CountButtonsForWorkerThread == 0)
						{
							//the last PauseButton is being disposed.
							if (MyWorkerThread != null)
							{
								abortThread = true;
								// Joining can take up to the 1000 ms wait timeout, because the
								// worker only sees abortThread after Wait returns.
								MyWorkerThread.Join();
								MyWorkerThread = null; //we will need a new worker thread.
							}
						}
					}
				}
				disposed = true;
			}
			base.Dispose(disposing);
		}

		
		private void PauseButton_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				lock (CountActionsToWork)
				{
					CountActionsToWork.Enqueue(this);
					Monitor.Pulse(CountActionsToWork); //wake up some waiting worker thread which - hopefully - is the one currently in "Wait"
				}
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PauseButton));
			this.SuspendLayout();
			// 
			// PauseButton
			// 
			this.BackgroundImage = (Image)resources.GetObject("$this.BackgroundImage");
			this.BackgroundImageLayout = ImageLayout.Stretch;
			this.FlatAppearance.BorderSize = 0; //7.10.2015: when flat border is visible, it can get marked by pressing a "PANIC"-marked button.
			this.ResumeLayout(false);
		}


		#region WorkerThread
		/// <summary>
		/// This runs on the button instance that created the thread. Each press is handled with
		/// the services and ActionCompleted listeners of the button that was pressed.
		/// </summary>
		private void WorkerThread()
		{
			while (!abortThread)
			{
				PauseButton button;
				lock (CountActionsToWork)
				{
					if (CountActionsToWork.Count == 0)
					{
						//Wait() needs the lock. Wait releases the lock. 
						while (!Monitor.Wait(CountActionsToWork, 1000))
						{
							//wait for a pulse from an MouseDown(). After 1000 ms, wakeup by itself because Pulse might have happened immediately after the if(), i.e. before this Wait()
							if (abortThread) return;
						}
					}
					// Each pass consumes exactly one queued press, so several quick presses give
					// several pause actions.
					button = CountActionsToWork.Dequeue();
					//Wait gets the lock back at this point. Thus, can take the press.
				}
				try
				{
					if (button.Service_usercontrol != null && button.Service_usercontrol is XDOP.schemas_galdevia_org.service.TreadmillUserControl)
					{
						byte Mode = 0;
					    Mode = button.Service_usercontrol.Mode;
						button.Service_userinterfaceService.Beep(10);
						if (Mode == 1 /*ManualMode*/)
						{
							// In mode 1 the beep still sounds but the speed is left unchanged.
							continue;
						}
						button.Service_usercontrol.DecSpeed(7);
					}
					else if (button.Service_directControlService != null)
					{
						//MCU-V2
						Byte driveStatusFlags = 0;
						float driveDistance = 0;
						float driveSpeed = 0;
						float driveInfoSpeed = 0;
						button.Service_directControlService.GetDriveStatus(ref driveStatusFlags, ref driveDistance, ref driveSpeed, ref driveInfoSpeed);
						// The drive is paused only if it reports a positive distance.
						if (driveDistance > 0)
						{
							button.Service_directControlService.SetDriveSpeed(0, /*setPause=*/3, 0);
						}
					}
				}
				catch (Exception e)
				{
          // Copying to a local keeps a listener that unsubscribes after the null check from
          // causing a NullReferenceException. Listeners are called on the worker thread, not the
          // UI thread.
          ActionCompletedEventHanler AC = button.ActionCompleted;
          if (AC != null)
          {
            AC(false, e);
          }
				}
			}
		}

		#endregion WorkerThread


		public override void setMyDeviceCode()
		{
			//nothing to do.
		}

        #region Fremde Methoden

        // No User-Code:
        // Funktionalität zum Fernauslösen von MouseEvent-Aktionen des Buttons
        internal override void parentcontrol_KeyDown(object sender, KeyEventArgs e)
        {
        }

        internal override void parentcontrol_KeyUp(object sender, KeyEventArgs e)
        {
        }

        public void PauseButtonMouseClick(bool down)
        {
            if (down)
            {
                MyButtonBase_MouseDown(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                // Both handlers are called directly because a synthetic press raises no MouseDown
                // event. A release only reaches the base handler.
                PauseButton_MouseDown(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
            else
            {
                MyButtonBase_MouseUp(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
        }

        #endregion Fremde Methoden
    }
}
