/*
 * Turns left-button presses and releases, plus keyboard and remote key-state input, into KeyDown
 * and KeyUp calls on up to two terminal panel services. UI-thread handlers only enqueue
 * ActionCommand items and pulse the queue. One worker thread, shared by every runtime UI_Button,
 * dequeues the items in order, calls the services and raises ActionCompleted on the owning button.
 * A static counter starts the worker in the first runtime constructor, and the Dispose that brings
 * the count to zero stops it. While a button is held, the parent form's Deactivate is hooked so a
 * release still gets sent.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;
using GeneralSources.Logging;
using CommonClasses;
using log4net;
using System.Security.Permissions;

namespace pelroRix.Buttons
{
    [CommonClasses.MyButton(typeof(UI_Button))]
    public class UI_Button : MyButtonBase
    {
        /// <summary>
        /// Shared by all instances. The worker checks it at the top of each loop and after every
        /// one-second idle wait. The Dispose that brings the count to zero sets it, and each
        /// runtime constructor resets it to false.
        /// </summary>
        private static bool abortThread = false;
        /// <summary>
        /// Guards CountButtonsForWorkerThread and the start and stop of MyWorkerThread. The queue
        /// is locked separately, on ActionUPandDowns itself.
        /// </summary>
        private static object LockObject = new object();

        /// <summary>
        /// Counts runtime-constructed buttons not yet disposed. When Dispose brings it to zero, the
        /// worker is told to end.
        /// </summary>
        private static int CountButtonsForWorkerThread = 0;
        private static Thread MyWorkerThread = null;
        /// <summary>
        /// FIFO of presses and releases from every button. It is also the monitor that the worker
        /// waits on and that the mouse handlers pulse, so items are processed in the order they
        /// were enqueued.
        /// </summary>
        private static Queue<ActionCommand> ActionUPandDowns = new Queue<ActionCommand>();
        /// <summary>
        /// Holds one press or release, with the char and both service references taken at the
        /// moment the mouse event fires. Owner is not set by the constructor: both enqueue sites
        /// assign it with an initializer, and the worker uses it to raise ActionCompleted.
        /// </summary>
        private struct ActionCommand
        {
            public bool mousedown;
            public UI_Button Owner;
            public char CommandChar;
            public XDOP.schemas_galdevia_org.service.ISTerminalLCD4x4Panel MyUserInterfaceService_V1;
            public XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel MyUserInterfaceService_V3;

            /// <summary>
            /// The V3 panel comes before the V1 panel in the parameter list. Callers pass
            /// Service_userinterfaceService first and Service_userinterfaceServiceMCU2 second, so
            /// the former lands in MyUserInterfaceService_V3 and the latter in
            /// MyUserInterfaceService_V1.
            /// </summary>
            public ActionCommand(bool mousedown,
                char CommandChar,
                XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel user_V3,
                XDOP.schemas_galdevia_org.service.ISTerminalLCD4x4Panel user_V1)
            {
                this.mousedown = mousedown;
                this.CommandChar = CommandChar;
                MyUserInterfaceService_V1 = user_V1;
                MyUserInterfaceService_V3 = user_V3; 
            }
        }
        private ILog log;
        private char MyCommandChar;
        /// <summary>
        /// True between an accepted left press and its release. It stops a second press from being
        /// enqueued, and it lets the lost-focus path send a release only when one is pending.
        /// </summary>
        private bool isButtonDown;
        private bool disposed;
        

        /// <summary>
        /// success is true when every non-null service call for the item returned normally. On
        /// failure, the exception is passed as failure.
        /// </summary>
        public delegate void ActionCompletedEventHanler(bool success, char CommandChar, Exception failure);
        /// <summary>
        /// Raised on the worker thread, not the UI thread, so handlers that touch controls must
        /// marshal back themselves.
        /// </summary>
        public event ActionCompletedEventHanler ActionCompleted;

        /// <summary>
        /// This method marks the arrow keys (Left, Right, Down, Up), the Enter key
        /// and the Escape key as input keys of the control.
        /// </summary>
        protected override bool IsInputKey(System.Windows.Forms.Keys keyData)
        {
            
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Return:
                case Keys.Escape:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        public char CommandChar
        {
            get
            {
                return MyCommandChar;
            }
            set
            {
                MyCommandChar = value;
            }
        }
        private bool isDesignmode()
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return true;
            }
            return false;
        }
        public UI_Button()
        {
            // At design time the logger and worker are not set up and the instance is not counted.
            // The style and mouse wiring below still run.
            if (!isDesignmode())
            {
                // Leaving the control with the mouse is handled like losing focus: a held button
                // gets a synthetic release.
                this.MouseLeave += new EventHandler(UI_Button_LostFocus);
                GeneralSources.Logging.LoggerConfig.configLogger(CommonClasses.CommonFunctions.LoggerPath);
                log = GeneralSources.Logging.Logger.GetLogger(typeof(ElevationControl));
                lock (LockObject)
                {
                    CountButtonsForWorkerThread++;
                    // Cleared so a button created after a stop request does not find the flag
                    // still set by an earlier Dispose.
                    abortThread = false;
                    // Only the first live button starts the worker. The worker runs as this
                    // instance's WorkerThread method, so it writes to this instance's log field.
                    if (MyWorkerThread == null)
                    {
                        MyWorkerThread = new Thread(WorkerThread);
                        // Copies the UI culture so culture-dependent work on the worker matches
                        // the creating thread.
                        MyWorkerThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                        MyWorkerThread.Name = "WorkerThread UIBUtton";
                        MyWorkerThread.Start();
                    }
                }
            }
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.MouseUp +=new MouseEventHandler(MouseUpMethod);
            this.MouseDown +=new MouseEventHandler(MouseDownMethod);
            this.BackgroundImageLayout = ImageLayout.Stretch;
        }
        /// <summary>
        /// Consumer loop. For a press it calls KeyDown on each non-null service, and for a release
        /// it calls KeyUp. The V1 panel gets a mapped char and skips some chars. Each item that is
        /// processed ends with one ActionCompleted call on its Owner: true on success, or false
        /// with the exception.
        /// </summary>
        private void WorkerThread()
        {
            try
            {
                while (!abortThread)
                {
                    ActionCommand action;
                    lock (ActionUPandDowns)
                    {
                        // Monitor.Wait releases the queue lock while waiting and returns false on
                        // each 1000 ms timeout, which is when abortThread is checked. A Pulse from
                        // an enqueue wakes it with the lock held again.
                        if (ActionUPandDowns.Count == 0)
                        {
                            while (!Monitor.Wait(ActionUPandDowns, 1000))
                            {
                                if (abortThread) return;
                            }
                        }
                        // Taken under the lock, but the service calls below run outside it, so the
                        // UI thread can keep enqueuing during a slow call.
                        action = ActionUPandDowns.Dequeue();
                    }
                    if (action.mousedown)
                    {
                        try
                        {
                            if (action.MyUserInterfaceService_V1 != null)
                            {
                                // V1 is called before V3, so if V1 throws, V3 gets no KeyDown for
                                // this item.
                                action.MyUserInterfaceService_V1.KeyDown(action.CommandChar);
                            }
                            if (action.MyUserInterfaceService_V3 != null)
                            {
                                action.MyUserInterfaceService_V3.KeyDown(action.CommandChar);
                            }

                            if (action.Owner.ActionCompleted != null)
                            {
                                action.Owner.ActionCompleted(true, action.CommandChar, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            if (action.Owner.ActionCompleted != null)
                            {
                                action.Owner.ActionCompleted(false, action.CommandChar, ex);
                            }
                            // After a failed key-down, all queued presses and releases are
                            // dropped, so no release is sent later for a key whose press never
                            // arrived. This runs under the queue lock.
                            lock (ActionUPandDowns)
                            {
                                ActionUPandDowns.Clear();
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            // Only releases that pass IsCommandCharKeyUpAble reach V1, and they
                            // carry the char from getUpCommandChar. For example, a release of 'U'
                            // sends KeyUp('E') to V1 while V3 still gets 'U'. A release of '5'
                            // sends nothing to V1.
                            if (action.MyUserInterfaceService_V1 != null && IsCommandCharKeyUpAble(action.CommandChar))
                            {
                                action.MyUserInterfaceService_V1.KeyUp(getUpCommandChar(action.CommandChar));
                            }
                            if (action.MyUserInterfaceService_V3 != null)
                            {
                                action.MyUserInterfaceService_V3.KeyUp(action.CommandChar);
                            }
                            if (action.Owner.ActionCompleted != null)
                            {
                                action.Owner.ActionCompleted(true, action.CommandChar, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Unlike a failed press, a failed release leaves the rest of the queue
                            // in place.
                            if (action.Owner.ActionCompleted != null)
                            {
                                action.Owner.ActionCompleted(false, action.CommandChar, ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                 // Logging here ends the worker without rethrowing. The finally block
                 // clears MyWorkerThread, so the next button constructed starts a new worker.
                 log.Error("error in worker thread", ex);
            }
            finally
            {
                MyWorkerThread = null;
            }
        }
        
        /// <summary>
        /// Runs for the parent form's KeyDown once setMyDeviceCode has subscribed it. When the test
        /// of e.KeyCode against MyCommandChar passes, it hands a synthetic left click at (0,0) to
        /// MyButtonBase_MouseDown rather than to MouseDownMethod.
        /// </summary>
        internal override void parentcontrol_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode.Equals(MyCommandChar))
            {
                MyButtonBase_MouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
        }

        /// <summary>
        /// Release counterpart of parentcontrol_KeyDown. It forwards to MyButtonBase_MouseUp under
        /// the same test.
        /// </summary>
        internal override void parentcontrol_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode.Equals(MyCommandChar))
            {
                MyButtonBase_MouseUp(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
        }

        /// <summary>
        /// This method handles mouse up event of controls.
        /// </summary>
        void MouseUpMethod(object sender, MouseEventArgs args)
        {
            // Any exception in this handler, including from FindForm or the enqueue, is caught and
            // dropped.
            try
            {
                // Only the left button counts. Other buttons leave isButtonDown untouched.
                if (args.Button != MouseButtons.Left) return;
                if (isButtonDown)
                {
                    Form ParentForm = this.FindForm();
                    if (ParentForm != null)
                    {
                        // Removes the Deactivate subscription made by the matching press. Delegate
                        // equality on method and target lets a new EventHandler instance remove
                        // it.
                        ParentForm.Deactivate -= new EventHandler(UI_Button_LostFocus);
                    }
                    lock (ActionUPandDowns)
                    {
                        ActionUPandDowns.Enqueue(new ActionCommand(false, MyCommandChar, Service_userinterfaceService, Service_userinterfaceServiceMCU2) { Owner = this });
                        // Wakes the worker if it is waiting. Pulse must be called while holding
                        // the queue lock.
                        Monitor.Pulse(ActionUPandDowns);
                    }
                }
                // Reset even when no press was pending, so extra releases enqueue nothing.
                isButtonDown = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns false for digits and 'S', 'H', 'R', 'E', and true for every other char. Only the
        /// V1 release path uses it.
        /// </summary>
        bool IsCommandCharKeyUpAble(char inCommand)
        {
            switch (inCommand)
            {
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                case 'S':
                case 'H':
                case 'R':
                case 'E':
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Maps 'U' and 'D' to 'E', '+' and '-' to 'R', and returns any other char unchanged. Used
        /// only for V1 releases.
        /// </summary>
        char getUpCommandChar(char inCommand)
        {
            switch (inCommand)
            {
                case 'U':
                case 'D':
                    return 'E';
                case '+':
                case '-':
                    return 'R';
                default:
                    return inCommand;
            }
        }
        /// <summary>
        /// This method handles mouse down event of controls.
        /// </summary>
        void MouseDownMethod(object sender, MouseEventArgs args)
        {
            if (args.Button != MouseButtons.Left) return;
            // A press while already down is ignored, so repeated or duplicate down events give one
            // KeyDown per release.
            if (!isButtonDown)
            {
                isButtonDown = true;
                Form ParentForm = this.FindForm();
                if (ParentForm != null)
                {
                    // If the form is deactivated while the button is held, UI_Button_LostFocus
                    // sends the release. MouseUpMethod removes this subscription again.
                    ParentForm.Deactivate += new EventHandler(UI_Button_LostFocus);
                }
                lock (ActionUPandDowns)
                {
                    ActionUPandDowns.Enqueue(new ActionCommand(true, MyCommandChar, Service_userinterfaceService, Service_userinterfaceServiceMCU2) { Owner = this });
                    Monitor.Pulse(ActionUPandDowns);
                }
            }
        }
        #region LookAndFeelSupport
        /// <summary>
        /// This method handles losing focus of button.
        /// </summary>
        void UI_Button_LostFocus(object sender, EventArgs e)
        {
            // Only a held button gets a synthetic release. The disposed checks skip calling into a
            // control that is being torn down.
            if (isButtonDown)
            {
                if (!disposed && !this.Disposing)
                {
                    // Off the UI thread, the release is queued to the control's thread with
                    // BeginInvoke and runs later. On the UI thread, it runs at once.
                    if (this.InvokeRequired)
                    {
                        BeginInvoke(new MouseEventHandler(MouseUpMethod) ,this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                    }
                    else
                    {
                        MouseUpMethod(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                    }
                }
            }
        }
      
        /// <summary>
        /// This method sets button's fields in runtime.
        /// </summary>
        public override void setMyDeviceCode()
        {
            // FindForm returns null until the control sits on a form, and in that case no keyboard
            // handlers are added.
            Form ParentForm = this.FindForm();

            if (ParentForm != null)
            {
                ParentForm.KeyDown += new KeyEventHandler(parentcontrol_KeyDown);
                ParentForm.KeyUp += new KeyEventHandler(parentcontrol_KeyUp);
            }
            if (Service_userinterfaceService != null)
            {
                // Key-state reports are taken from Service_userinterfaceService only, which is the
                // service passed into the V3 slot.
                Service_userinterfaceService.KeyStateChanged += new XDOP.schemas_galdevia_org.service.OnChangeTerminalLCD6x4PanelKeyState(MyUserInterfaceService_V3_Update_KeyState);
            }
            // Detaches MyButtonBase_MouseDown and MyButtonBase_MouseUp from this control's mouse
            // events. MouseDownMethod and MouseUpMethod, added in the constructor, stay attached.
            this.MouseDown -= new MouseEventHandler(MyButtonBase_MouseDown);
            this.MouseUp -= new MouseEventHandler(MyButtonBase_MouseUp);
        }

        /// <summary>
        /// This method handles keystate of controls.
        /// </summary>
        void MyUserInterfaceService_V3_Update_KeyState(byte[] newValue)
        {
            try
            {
                // Each of the six command chars is tied to one bit of newValue[0]. For 'U', a
                // value of 0x05 has bit 0x04 set and triggers a remote press, while 0x01 does not.
                // Other chars never take this branch. An empty array throws, and the exception is
                // logged below.
                if ((CommandChar == 'S' && ((newValue[0] & 0x01) == 0x01))
                    || (CommandChar == 'E' && ((newValue[0] & 0x02) == 0x02))
                    || (CommandChar == '+' && ((newValue[0] & 0x10) == 0x10))
                    || (CommandChar == '-' && ((newValue[0] & 0x20) == 0x20))
                    || (CommandChar == 'U' && ((newValue[0] & 0x04) == 0x04))
                    || (CommandChar == 'D' && ((newValue[0] & 0x08) == 0x08)))
                {
                    // remote mousedown
                    if (!disposed && !this.Disposing)
                    {
                        // The base handler is queued to the control's thread with BeginInvoke
                        // instead of running on the calling thread.
                        BeginInvoke(new MouseEventHandler(MyButtonBase_MouseDown) , this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                    }
                }
                else if (isMouseDown && OnPressInvertBackGround)
                {
                    if (!disposed && !this.Disposing)
                    {
                        BeginInvoke(new MouseEventHandler(MyButtonBase_MouseUp) ,this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("error update keystate", ex);
            }
        }
        #endregion
        /// <summary>
        /// This method invokes dispose of control
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // The disposed flag makes repeated Dispose calls decrement the count only once.
                if (disposing)
                {
                    // Release the managed resources you added in
                    // this derived class here.
                    disposed = true;
                    lock (LockObject)
                    {
                        CountButtonsForWorkerThread--;
                        // For the last button, abortThread is seen by the worker after its current
                        // item or at its next one-second wait timeout. Items still queued are then
                        // not processed.
                        if ((CountButtonsForWorkerThread == 0) && (MyWorkerThread != null))
                        {
                            abortThread = true;
                            // The worker locks only the queue, never LockObject, so it can reach
                            // its exit while this lock is held.
                            MyWorkerThread.Join();
                            MyWorkerThread = null;
                        }
                    }
                }
            }
            // Call Dispose on your base class.
            base.Dispose(disposing);
        }
    }
}
