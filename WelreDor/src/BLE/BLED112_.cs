/*
 * Runs a framed serial protocol over a SerialPort using three background threads. Start opens the
 * port and launches them: ParserMethod copies incoming bytes into CurrentResponseBytes,
 * MyPort_DataReceived cuts complete frames from that buffer with ParseMessages, and
 * EventThreadMethod raises NewEventMessage for queued events. Frames typed Command are handed to
 * whichever caller is blocked in SendAndReceiveCommand through the static LockSendAndReceive
 * monitor. Frames typed Event go into the Events queue. Close sets Abort so every loop exits, then
 * waits briefly for each thread.
 */
namespace WelreDor.BLE
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Threading;

    public class BLED112_
    {
        /// <summary>
        /// Static, so every instance shares it and only one command at a time can be in flight
        /// across all of them. It guards CurrentResponse and is also the monitor a waiting caller
        /// sleeps on.
        /// </summary>
        private static object LockSendAndReceive = new object();
        /// <summary>
        /// Bytes read but not yet parsed. The reader thread appends to the end and ParseMessages
        /// removes whole frames from the front. Its monitor wakes the parse loop when new bytes
        /// arrive.
        /// </summary>
        private List<byte> CurrentResponseBytes = new List<byte>();
        /// <summary>
        /// Parsed events waiting to be raised on the event thread. Its monitor wakes that thread.
        /// </summary>
        private Queue<BGAPIMessage> Events = new Queue<BGAPIMessage>();
        private SerialPort MyPort;
        private Thread T1;
        private Thread T2;
        private Thread T3;
        /// <summary>
        /// Reply slot. It is cleared before each send, filled by the parse loop, and read by
        /// SendAndReceiveCommand after its wait.
        /// </summary>
        private BGAPIMessage CurrentResponse;
        /// <summary>
        /// Polled by all three loops. Once it is true, each loop ends at its next check.
        /// </summary>
        private bool Abort;

        public delegate void NewMessageDelegate(BGAPIMessage message);

        public event NewMessageDelegate NewEventMessage;

        /// <summary>
        /// The port must not already be open. Stale input is discarded before any reader starts, so
        /// the first frame is parsed from a clean boundary.
        /// </summary>
        public void Start(SerialPort port)
        {
            this.MyPort = port;
            this.MyPort.RtsEnable = true;
            this.MyPort.Open();
            this.MyPort.DiscardInBuffer();
            this.MyPort.ReadExisting();
            // T1 runs the frame-parsing loop, and T2 (started next) is the one that reads the
            // port.
            this.T1 = new Thread(new ThreadStart(this.MyPort_DataReceived));
            this.T1.Start();
            this.T2 = new Thread(new ThreadStart(this.ParserMethod));
            this.T2.Start();
            this.T3 = new Thread(new ThreadStart(this.EventThreadMethod));
            this.T3.Start();
        }

        /// <summary>
        /// Blocks for at most 8000 ms. It returns the parsed reply, or null if the write throws or
        /// no Command-typed frame arrives in time.
        /// </summary>
        public BGAPIMessage SendAndReceiveCommand(BGAPIMessage message)
        {
            BGAPIMessage currentResponse;
            lock (LockSendAndReceive)
            {
                // Cleared first, so a reply left over from an earlier SendCommand is not mistaken
                // for this command's reply.
                this.CurrentResponse = null;
                try
                {
                    this.MyPort.Write(message.MessageBytes, 0, message.MessageBytes.Length);
                }
                catch (Exception)
                {
                    this.CurrentResponse = null;
                    return null;
                }
                // Wait releases LockSendAndReceive, which lets the parse thread take it, store the
                // reply and Pulse. The lock is taken again before the stored reply is read.
                Monitor.Wait(LockSendAndReceive, 8000);
                currentResponse = this.CurrentResponse;
            }
            return currentResponse;
        }

        /// <summary>
        /// Fire-and-forget variant. Write errors are swallowed, and any reply that arrives later
        /// sits in CurrentResponse until the next send clears it.
        /// </summary>
        public void SendCommand(BGAPIMessage message)
        {
            lock (LockSendAndReceive)
            {
                this.CurrentResponse = null;
                try
                {
                    this.MyPort.Write(message.MessageBytes, 0, message.MessageBytes.Length);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns one complete frame, or null when the buffer holds too few bytes or parsing
        /// throws. On success the frame's bytes are removed from the front of the buffer.
        /// </summary>
        public BGAPIMessage ParseMessages()
        {
            try
            {
                if (this.CurrentResponseBytes.Count < 4)
                {
                    return null;
                }
                // Payload length is an 11-bit value: the low 3 bits of byte 0 are the high part
                // and byte 1 is the low part. For example, bytes 0x00 0x05 give 5, so 9 bytes must
                // be buffered.
                int num = ((this.CurrentResponseBytes[0] & 7) * 0x100) + this.CurrentResponseBytes[1];
                if (this.CurrentResponseBytes.Count < (4 + num))
                {
                    return null;
                }
                // The whole first byte is cast, so its length bits also take part in the later
                // comparison against Event.
                BGAPIMessage.MessageType type = (BGAPIMessage.MessageType)this.CurrentResponseBytes[0];
                BGAPIMessage.CommandIDs commandID = (BGAPIMessage.CommandIDs)this.CurrentResponseBytes[3];
                BGAPIMessage.CommandClassID classID = (BGAPIMessage.CommandClassID)this.CurrentResponseBytes[2];
                BGAPIMessage message = null;
                // An Event frame with class System and command System_MessageID is rebuilt as
                // Command type. It is therefore delivered to a caller waiting for a reply instead
                // of to the event queue.
                message = ((type == BGAPIMessage.MessageType.Event) && ((classID == BGAPIMessage.CommandClassID.System) && (commandID == BGAPIMessage.CommandIDs.System_MessageID))) ? new BGAPIMessage(BGAPIMessage.MessageType.Command, (byte)(this.CurrentResponseBytes[0] & 7), this.CurrentResponseBytes[1], (BGAPIMessage.CommandClassID)this.CurrentResponseBytes[2], commandID, this.CurrentResponseBytes.GetRange(4, num).ToArray(), null, false) : new BGAPIMessage(type, (byte)(this.CurrentResponseBytes[0] & 7), this.CurrentResponseBytes[1], (BGAPIMessage.CommandClassID)this.CurrentResponseBytes[2], commandID, this.CurrentResponseBytes.GetRange(4, num).ToArray(), null, false);
                lock (this.CurrentResponseBytes)
                {
                    // Removes exactly the 4 header bytes plus the payload, so any next frame now
                    // starts at index 0.
                    this.CurrentResponseBytes.RemoveRange(0, 4 + num);
                }
                return message;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Each thread is joined for at most 1000 ms, and only if Start ran. Errors from joining or
        /// closing the port are ignored.
        /// </summary>
        internal void Close()
        {
            this.Abort = true;
            try
            {
                if (this.T1 != null)
                {
                    this.T1.Join(0x3e8);
                    this.T2.Join(0x3e8);
                    this.T3.Join(0x3e8);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                this.MyPort.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Renders bytes as uppercase hex, two digits per byte with no separator. For example,
        /// {0x0A, 0xFF} becomes "0AFF", and an empty array gives "".
        /// </summary>
        public static string ToSBinarytring(byte[] o)
        {
            string str = "";
            foreach (byte num in o)
            {
                str = str + num.ToString("X2");
            }
            return str;
        }

        /// <summary>
        /// Reader loop. It polls the port every 50 ms and appends whatever is available. Any
        /// exception ends the loop for good, because the try encloses the whole loop.
        /// </summary>
        private void ParserMethod()
        {
            try
            {
                byte[] buffer = new byte[0];
                while (!this.Abort)
                {
                    if (this.MyPort.BytesToRead == 0)
                    {
                        Thread.Sleep(50);
                        continue;
                    }
                    // The buffer is sized to the bytes reported as available.
                    buffer = new byte[this.MyPort.BytesToRead];
                    int count = this.MyPort.Read(buffer, 0, buffer.Length);
                    if (count == buffer.Length)
                    {
                        lock (this.CurrentResponseBytes)
                        {
                            this.CurrentResponseBytes.AddRange(buffer);
                            // Wakes the parse loop if it is waiting on this buffer.
                            Monitor.Pulse(this.CurrentResponseBytes);
                        }
                    }
                    else
                    {
                        // Read may return fewer bytes than requested, so only the count actually
                        // read is appended.
                        byte[] received = new byte[count];
                        Array.Copy(buffer, 0, received, 0, count);
                        lock (this.CurrentResponseBytes)
                        {
                            this.CurrentResponseBytes.AddRange(received);
                            Monitor.Pulse(this.CurrentResponseBytes);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Raises NewEventMessage on this thread, not the UI thread. Handlers must marshal
        /// themselves to the UI.
        /// </summary>
        private void EventThreadMethod()
        {
            while (!this.Abort)
            {
                BGAPIMessage message = null;
                lock (this.Events)
                {
                    if (this.Events.Count > 0)
                    {
                        message = this.Events.Dequeue();
                    }
                    else
                    {
                        // Waiting at most 5000 ms lets the loop see Abort even if nothing is ever
                        // enqueued.
                        Monitor.Wait(this.Events, 5000);
                    }
                }
                // The handler is copied and called outside the queue lock. This way a slow handler
                // does not block enqueueing, and an unsubscribe between the check and the call
                // cannot turn it null.
                NewMessageDelegate handler = this.NewEventMessage;
                if ((message != null) && (handler != null))
                {
                    handler(message);
                }
            }
        }

        /// <summary>
        /// Parse-and-route loop. Exceptions are caught per pass so the loop keeps running. Frames
        /// of any type other than Command or Event are dropped.
        /// </summary>
        private void MyPort_DataReceived()
        {
            while (!this.Abort)
            {
                try
                {
                    BGAPIMessage message = this.ParseMessages();
                    if (message != null)
                    {
                        if (message.Type == BGAPIMessage.MessageType.Command)
                        {
                            lock (LockSendAndReceive)
                            {
                                this.CurrentResponse = message;
                                Monitor.Pulse(LockSendAndReceive);
                            }
                        }
                        else if (message.Type == BGAPIMessage.MessageType.Event)
                        {
                            lock (this.Events)
                            {
                                this.Events.Enqueue(message);
                                Monitor.Pulse(this.Events);
                            }
                        }
                    }
                    else
                    {
                        // With fewer than 4 bytes no header exists, so the loop waits up to 2000
                        // ms for a pulse. Otherwise a partial frame is pending and it rechecks
                        // after 50 ms.
                        lock (this.CurrentResponseBytes)
                        {
                            if (this.CurrentResponseBytes.Count < 4)
                            {
                                Monitor.Wait(this.CurrentResponseBytes, 2000);
                            }
                            else
                            {
                                Monitor.Wait(this.CurrentResponseBytes, 50);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
	}
}
