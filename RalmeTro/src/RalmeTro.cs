using log4net.Appender;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using XDOP;

namespace RalmeTro
{
    public enum Priority
    {
        polling,
        normal,
        urgent
    }
    
    public delegate void CommunicationReply(ARalmeTro_Message response);
    public delegate void EventDelegateRalmeTro(string DataUnit);

    public interface IRalmeTro
    {
        String Port { get; }

        void SendGaldeviaMessageAsync(RalmeTro_Message request, Priority priority, CommunicationReply reply);

        ARalmeTro_Message SendGaldeviaMessageSync(RalmeTro_Message request, Priority priority);

        Int32 Open(bool QuickCheck);

        ConnectionStatus ConnectionStatus { get; }

        void Close();
    }

    public class RalmeTro : IRalmeTro
    {
        /// <summary>
        /// Target poll period in milliseconds; a poll that takes longer than this is followed by
        /// the next one with no pause.
        /// </summary>
        private const int PeriodTime = 200;


        private ConnectionStatus MyConnectionStatus;
        private bool DoPolling;

        private log4net.ILog logger;

        // Thread for doing the communication
        private Thread threadCommunication;


        #region Galdevia Members

        // Variable Definition
        private static byte ACK = 0x06;  //ASCII Control character for good response
        private static byte NACK = 0x15; //ASCII Control character for Checksum error

        
        private ARalmeTro_Message currentResponse;

        /// <summary>
        /// Each of the two worker threads sets the first free slot when it ends; Close reads the
        /// slots while it waits.
        /// </summary>
        private Boolean[] ThreadsAborted = new bool[2] { false, false };
        private Thread eventThread = null;
        private Boolean AbortThreads = false;

        #region Stuctures and Lists


        private struct CommunicationObject
        {
            public RalmeTro_Message message;
            public CommunicationReply callback;

            public CommunicationObject(RalmeTro_Message message, CommunicationReply callback)
            {
                // Only the message is checked; a null callback is allowed and is skipped when the
                // reply is dispatched.
                if (message == null)
                    throw new Exception("Callback must be present");

                this.message = message;
                this.callback = callback;
            }
        }
        
        private object lockObjectMessageExchangeSync = new object();

        private object SyncLockObject = new object();

        private object lockQueues = new object();
        private Queue<CommunicationObject> CommunicationQueue_Highest;
        private Queue<CommunicationObject> CommunicationQueue_Middle;
        private Queue<CommunicationObject> CommunicationQueue_Lowest;

        #endregion

        // Port information
        private SerialPort  MyPort;
        private String      PortName = "";

        // The negotiated protocol version for this communication.
        public Int32        ProtocolVersion = 1;

        #endregion

        #region Public members

        public ConnectionStatus ConnectionStatus
        {
            get
            {
                return this.MyConnectionStatus;
            }
        }

        public event EventDelegateRalmeTro GaldeviaEvent;
        
        private Boolean isClosing = false;

        #endregion

        #region Public methods

		/// Constructor
		public RalmeTro(String port, Boolean OpenAndQuickCheck, Boolean DoPolling)
		{
            // Port in use
			PortName = port;

			MyConnectionStatus = new ConnectionStatus(ConnectionStatus.ConnectionStatusFlag.Closed, -1);

            this.DoPolling = DoPolling;

            GeneralSources.Logging.LoggerConfig.configLogger(CommonClasses.CommonFunctions.LoggerPath);

            logger = GeneralSources.Logging.Logger.GetLogger(typeof(RalmeTro));

            // Initiate queues
            CommunicationQueue_Highest = new Queue<CommunicationObject>();
            CommunicationQueue_Middle  = new Queue<CommunicationObject>();
            CommunicationQueue_Lowest  = new Queue<CommunicationObject>();
			
			// 9600 baud, 8 data bits, no parity, 1 stop bit.
			MyPort = new SerialPort(port, 9600, Parity.None, 8, StopBits.One);

            // It is important to use a high read and write time-out so that we are sure that there are no problems when sending/receiving large commands.
            MyPort.ReadTimeout  = 3000;
            MyPort.WriteTimeout = 500;

            try
			{
                // Make sure this encoding is used for the serial port
				MyPort.Encoding = Encoding.ASCII;

                if (OpenAndQuickCheck)
                {
                    // Open already sets the status to Open on success; the assignment after it
                    // sets the same value again.
                    Open(true);
                    MyConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.Open;
                }

			}
			catch (Exception e)
			{
				if (MyPort.IsOpen) MyPort.Close();
                MyConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.Closed;
				// Rethrowing with "throw e" resets the stack trace to this point.
				throw e;
			}
        }

        /// <summary>
        /// Opens the port and sends a version request message to the unit to see if it is connected.
        /// When polling is enabled this is followed by the start of a polling thread.
        /// </summary>
        /// <param name="QuickCheck"></param>
        /// <returns>The version that has been negotiated.</returns>
        /// <exception cref="ConnectionException">If the unit does not respond.</exception>
		public Int32 Open(Boolean QuickCheck)
		{
            // An already open port returns the last negotiated version without sending the version
            // request.
            if (!MyPort.IsOpen)
            {
                MyPort.Open();
            }
            else
                return this.ProtocolVersion;

            try
            {
                // The V00 version request is sent here, before the communication thread starts, so
                // it runs directly on the calling thread.
                RalmeTro_Message response = DoMessageExchange(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.V00, ""), QuickCheck);
                
                // A new communication thread is started on every successful open.
                threadCommunication = new Thread(new ThreadStart(ThreadDoComm));
                threadCommunication.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                threadCommunication.Name = "threadCommunication";
                threadCommunication.Start();

                if (DoPolling)
                {
                    // Is the poll thread already running
                    if (eventThread != null)
                    {
                        if (eventThread.IsAlive)
                        {
                            // Abort lands in the event thread's ThreadAbortException handler,
                            // which sets a ThreadsAborted flag.
                            eventThread.Abort();
                            eventThread.Join();
                        }
                    }

                    if (response.DataUnit.StartsWith("2"))
                    {
                        // We are talking V2 protocol, do a conditional polling thread (on only one line)
                        this.ProtocolVersion = int.Parse(response.DataUnit);
                        eventThread = new Thread(new ParameterizedThreadStart(eventThread_6or4xDisplay));
                        eventThread.Name = "EventThread";
                        eventThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        eventThread.Start(RalmeTro_Message.Header_V1_V2.U18);
                    }
                    else
                    {
                        // We are talking V_1 protocol, do a polling thread (4-line|6-Line)
                        if (response.DataUnit.StartsWith("1"))
                        {
                            this.ProtocolVersion = int.Parse(response.DataUnit);
                            eventThread = new Thread(new ParameterizedThreadStart(eventThread_6or4xDisplay));
                            eventThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                            eventThread.Name = "EventThread";
                            eventThread.Start(RalmeTro_Message.Header_V1_V2.U05);
                        }
                    }
                }

                MyConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.Open;
                return this.ProtocolVersion;
            }
            catch (Exception e)
            {
                if (MyPort.IsOpen) MyPort.Close();
                MyConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.Closed;
                throw e;
            }
        }

        /// <summary>
        /// This method aborts all open threads and clears old responses, so 
        /// that if a new communication thread is created it starts with a clean object.
        /// </summary>
        public void Close()
		{
            // Close takes the ThreadsAborted lock, and the worker threads take the same lock to
            // report that they have ended.
            lock (ThreadsAborted)
            {
                if (isClosing)
                {
                    return;
                }
                isClosing = true;

                int NumberOpen = 0;
                int NumberThreads = 1;

                // Setting this stops the communication, event and retry loops, and makes pending
                // sync calls return null.
                AbortThreads = true;

                do
                {
                    // Wait til all threads are stopped...
                    Monitor.Wait(ThreadsAborted, 300);

                    //Determine if the total number of threads is closed.
                    NumberThreads = 0;
                    if (eventThread != null && eventThread.ThreadState != ThreadState.Aborted &&
                        eventThread.ThreadState != ThreadState.Unstarted && eventThread.ThreadState != ThreadState.Stopped)
                        NumberThreads++;
                    if (threadCommunication != null && threadCommunication.ThreadState != ThreadState.Aborted &&
                        threadCommunication.ThreadState != ThreadState.Unstarted && threadCommunication.ThreadState != ThreadState.Stopped)
                        NumberThreads++;

                    // Reset the flags
                    ThreadsAborted[0] = false;
                    ThreadsAborted[1] = false;

                    // Determine the number of closed threads via the array
                    NumberOpen = 0;
                    if (ThreadsAborted[0])
                        NumberOpen++;
                    if (ThreadsAborted[1])
                        NumberOpen++;

                    // If we have more threads than ThreadsAborted entries, just try again....
                } while (NumberOpen < NumberThreads);

                if (MyPort != null && MyPort.IsOpen)
                {
                    MyPort.Close();
                }

                // After Close the port is null and isClosing stays true, so the instance cannot be
                // opened or closed again.
                MyPort = null;
            }

            }

        public void SendGaldeviaMessageAsync(RalmeTro_Message request, Priority priority, CommunicationReply reply)
		{
            CommunicationObject communication = new CommunicationObject(request, reply);

            lock (lockQueues)
            {
                if (priority == Priority.urgent)
                    CommunicationQueue_Highest.Enqueue(communication);
                else if (priority == Priority.normal)
                    CommunicationQueue_Middle.Enqueue(communication);
                else
                    CommunicationQueue_Lowest.Enqueue(communication);
            }
		}

        public ARalmeTro_Message SendGaldeviaMessageSync(RalmeTro_Message request, Priority priority)
        {

            // Only one synchronous request is in flight at a time, because the single
            // currentResponse field carries the reply.
            lock (lockObjectMessageExchangeSync)
            {
                // Create a synchronous callback object
                CommunicationObject communication = new CommunicationObject(request, new CommunicationReply(CallbackSyncMessageCom));
                this.currentResponse = null;

                lock (lockQueues)
                {
                    if (priority == Priority.urgent)
                        CommunicationQueue_Highest.Enqueue(communication);
                    else if (priority == Priority.normal)
                        CommunicationQueue_Middle.Enqueue(communication);
                    else
                        CommunicationQueue_Lowest.Enqueue(communication);

                    Monitor.Pulse(lockQueues);
                }

                lock (SyncLockObject)
                {
                    // Waits in 1 second slices with no overall limit; only AbortThreads ends the
                    // wait without a reply. A reply that came before the wait (its Pulse past) is
                    // taken at once.
                    while (this.currentResponse == null && Monitor.Wait(SyncLockObject, 1000) == false)
                    {
                        // If the thread has been stopped return NULL
                        if (AbortThreads)
                        {
                            return null;
                        }
                    }


                    // The reply may be a RalmeTro_ErrorMessage instead of a RalmeTro_Message;
                    // callers have to check the type.
                    return this.currentResponse;
                }
            }
        }
	
        private void CallbackSyncMessageCom(ARalmeTro_Message response)
        {
            lock (SyncLockObject)
            {
                this.currentResponse = response;
                Monitor.Pulse(SyncLockObject);
            }
        }

	    #endregion

	    #region Private methods

        private void ThreadDoComm()
        {
            CommunicationObject communication;
            String MessageToLog;

            while (true)
            {
                lock (lockQueues)
                {
                    // Waits in 500 ms slices so that AbortThreads is checked at least twice a
                    // second while the queues are empty.
                    while ((CommunicationQueue_Highest.Count == 0) && (CommunicationQueue_Middle.Count == 0) && (CommunicationQueue_Lowest.Count == 0))
                    {
                        Monitor.Wait(lockQueues, 500);

                        // If the thread has been stopped
                        if (AbortThreads)
                        {
                            // Make sure we increment the counter
                            lock (ThreadsAborted)
                            {
                                if (ThreadsAborted[0])
                                {
                                    ThreadsAborted[1] = true;
                                    return;
                                }
                                else
                                {
                                    ThreadsAborted[0] = true;
                                    return;
                                }
                            }
                        }

                        // Make sure that if the communication queue has more elements it will encounter a running event thread
                        Monitor.Pulse(lockQueues);
                    }

                    // If the thread has been stopped
                    if (AbortThreads)
                    {
                        // Make sure we increment the counter
                        lock (ThreadsAborted)
                        {
                            if (ThreadsAborted[0])
                            {
                                ThreadsAborted[1] = true;
                            }
                            else
                            {
                                ThreadsAborted[0] = true;
                                return;
                            }
                            return;
                        }
                    }

                    // Prioritize communications
                    if (CommunicationQueue_Highest.Count > 0)
                    {
                        communication = CommunicationQueue_Highest.Dequeue();
                    }
                    else if (CommunicationQueue_Middle.Count > 0)
                    {
                        communication = CommunicationQueue_Middle.Dequeue();
                    }
                    else if (CommunicationQueue_Lowest.Count > 0)
                    {
                        communication = CommunicationQueue_Lowest.Dequeue();
                    }
                    else
                    {
                        throw new Exception("Queues went wrong way");
                    }

                    ARalmeTro_Message response = null;

                    try
                    {
                        response = DoMessageExchange(communication.message, false);
                        
                    }
                    catch (Exception e)
                    {
                        response = new RalmeTro_ErrorMessage(e.Message);

                        // Timeouts and exchange errors only mark the status and the loop goes on;
                        // other connection errors close the driver.
                        if ((e is System.ServiceProcess.TimeoutException ||
                            e is System.TimeoutException) && !AbortThreads)
                        {
                            this.MyConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.TimeOut;
                        }
                        else if (e is ConnectionException && !AbortThreads)
                        {
                            if (((ConnectionException)e).ErrorCode == ConnectionException.ErrorCodes.ExchangeError)
                            {
                                this.MyConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.TimeOut;
                            }
                            else
                            {
                                this.MyConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.Error;
                                // Close waits for this thread to end, so it runs on a thread of
                                // its own.
                                new Thread(Close).Start();
                            }
                        }
                        else
                        {
                            if (e is System.Threading.ThreadAbortException)
                            {
                                return;
                            }

                            if (!AbortThreads)
                            {
                                this.MyConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.Error;
                            }

                            // Make sure we increment the counter
                            if (AbortThreads)
                            {
                                lock (ThreadsAborted)
                                {
                                    if (ThreadsAborted[0])
                                    {
                                        ThreadsAborted[1] = true;
                                    }
                                    else
                                    {
                                        ThreadsAborted[0] = true;
                                    }
                                }
                            }
                            // An unexpected exception marks this thread in ThreadsAborted (when
                            // aborting) and starts Close on a thread of its own, as Close waits
                            // for this thread to end; then the thread ends.
                            new Thread(Close).Start();
                            return;
                        }

                        MessageToLog = "Error in DoMessageExchange in RalmeTro: " + e.Message;
                        this.logger.Error(MessageToLog);
                        // The finally block still passes the error message to the callback before
                        // the loop continues.
                        continue;
                    }
                    finally
                    {
                        // Call the callback method
                        try
                        {
                            if (communication.callback != null)
                            {
                                // The callback runs while lockQueues is held, so it must not wait
                                // on another thread that needs to enqueue.
                                communication.callback(response);
                            }
                        }
                        catch (Exception) // Fail silently on receive/handling errors of the response
                        { }
                    }
                }
            }
        }
        
        // started 30/08/2007
        // do message exchange, with retry using NAK and timeout
        private RalmeTro_Message DoMessageExchange(RalmeTro_Message message, Boolean QuickCheck)
        {
            // 12/12/2007, reduced polling speed immediately to QuickCheck count.
            Int32 totalCount = QuickCheck ? 1 : 5;

            Boolean acknowledged = false;
            Int32 count = 0;
            // Static counter shared by all instances; it is incremented without a lock.
            RalmeTro.count += 1;

            // Doing all read&writes in the same thread now
            lock (this)
            {
                // QuickCheck allows one write attempt and otherwise five; each attempt resends the
                // whole frame, and setting AbortThreads stops the retries early.
                while (!acknowledged && count < totalCount && (AbortThreads == false))
                {
                    if (count > 0 && !AbortThreads)
                    {
                        // Show communication error
                        this.MyConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.TimeOut;
                        Thread.Sleep(50);
                    }

                    // Write an acknowledge first to ensure that we do not miss any initial character ( ENQ and/or NAK )
                    MyPort.Write(new byte[] {ACK}, 0, 1);

                    MyPort.Write(message.ToString());

                    acknowledged = ReceiveAck();

                    count += 1;
                }

                if (!acknowledged)
                {
                    // The message says five, but with QuickCheck only one attempt is made.
                    throw new ConnectionException(ConnectionException.ErrorCodes.ExchangeError, "5 TimeOuts! or nacks ");
                }

                // if we received an Acknowledge, we are communicating
                this.MyConnectionStatus.LastMessageSent = DateTime.Now;

                if (this.MyConnectionStatus.Status == ConnectionStatus.ConnectionStatusFlag.TimeOut && !AbortThreads)
                {
                    this.MyConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.Communicating;
                }
            
                RalmeTro_Message response = ReceiveReply(QuickCheck);

                // A reply whose header differs from the request is treated as a failed exchange
                // even though it was acknowledged.
                if (message.Header != response.Header)
                    throw new Exception("Headers are not equal!");

                return response;
            }
        }

        private List<byte> buildBytes = new List<byte>();


        /// <summary>
        /// Tries to build a valid message according to the format of the Galdevia system.
        /// It starts looking for a message until a valid one is built or till a timeout.
        /// </summary>
        /// <returns>A valid message object or NULL.</returns>
        /// <exception cref="ConnectionException">No Reply was received or a valid reply could not be built.</exception>
        private RalmeTro_Message ReceiveReply(Boolean QuickCheck)
        {
            // 12/12/2007, reduced polling speed immediately to QuickCheck count.
            Int32 totalCount = QuickCheck ? 1 : 5;

            for (Int32 count = 0; count < totalCount; count++)
            {
                // Show the communication error
                if (count > 0)
                {
                    this.MyConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.TimeOut;
                }

                // Silent wait for the message/~10 secs
                DateTime now = DateTime.Now;

                // Reads until the last buffered byte is ETB or 11 seconds pass; a ReadByte timeout
                // throws out of this loop rather than ending the attempt.
                while ((buildBytes.Count == 0 ||
                        buildBytes[buildBytes.Count - 1] != RalmeTro_Message.ETB) &&
                        DateTime.Now.Subtract(now).TotalSeconds < 11)
                {
                    // Optimization, read all available bytes if available, and ReadBytes otherwise
                    if (MyPort.BytesToRead > 0)
                    {
                        Byte[] readbytes = new Byte[MyPort.BytesToRead];
                        MyPort.Read(readbytes, 0, readbytes.Length);
                        buildBytes.AddRange(readbytes);
                    }
                    else
                        buildBytes.Add((byte)MyPort.ReadByte());
                }


                if (buildBytes.Count == 0 || buildBytes[buildBytes.Count - 1] != RalmeTro_Message.ETB)
                {
                    buildBytes.Clear();
                    MyPort.DiscardInBuffer();
                    continue;
                }
                else
                {
                    // Build a message
                    try
                    {
                        // ParseMessage takes the frame length from characters 7-8 and subtracts
                        // 11, so a received length "12" with data starting at index 15 yields a
                        // one-character DataUnit.
                        RalmeTro_Message reply = RalmeTro_Message.ParseMessage(buildBytes);
                        
                        // Ack, reply received, clear the buffers
                        buildBytes.Clear();

                        MyPort.Write(new Byte[] { ACK }, 0, 1);

                        if (MyConnectionStatus.Status == ConnectionStatus.ConnectionStatusFlag.TimeOut)
                        {
                            MyConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.Communicating;
                        }

                        return reply;
                    }
                    catch (Exception e)
                    {
                        if (e is System.Threading.ThreadAbortException)
                            throw e;

                        // Only a checksum mismatch is answered with NACK; any other parse failure
                        // just clears the buffer and uses up one attempt.
                        if (e.Message.StartsWith("Checksums not equal!"))
                        {
                            // Nack, invalid reply received, clear the buffers
                            MyPort.Write(System.Text.Encoding.ASCII.GetChars(new Byte[] { NACK }), 0, 1);
                        }

                        // The partial frame is dropped so that the next attempt starts from an
                        // empty buffer, since the loop above ends on the first ETB it sees.
                        buildBytes.Clear();
                        continue;
                    }
                }
            }

            // Reached after QuickCheck's single attempt or five normal attempts without a frame
            // that parses.
            throw new ConnectionException(ConnectionException.ErrorCodes.ExchangeError, "No Reply received");
        }


        // started 30/08/2007
        // returns true if ACK is recieved and false is NAK is received
        // waits until it has received anything
        private Boolean ReceiveAck()
        {

            DateTime now = DateTime.Now;
            Int32 value = 0;
            // Try to receive an acknowledge until the timeout has passed
            while (DateTime.Now.Subtract(now).TotalMilliseconds < 10000)
            {
                try
                {
                    value = MyPort.ReadByte();
                }
                catch (TimeoutException)
                {
                    if (AbortThreads)
                        return false;
                }

                if (value == ACK) return true;

                if (value == NACK) return false;
            }

            // After the 10 second window this is true only if the last byte read was ACK, which
            // would already have returned; value starts at 0, so an empty line gives false.
            return value == 6;
        }

        #endregion

        #region Fire Event TalkThread

        // write status to registered 6 and 4 display           
        private void eventThread_6or4xDisplay(object param)
        {
            // param is the header to poll with
            RalmeTro_Message.Header_V1_V2 message = (RalmeTro_Message.Header_V1_V2)param;

            RalmeTro_Message request = RalmeTro_Message.CreateMessage(message, "");
            RalmeTro_Message response = null;

            try
            {
                while (!AbortThreads)
                {
                    DateTime dt = DateTime.Now;
                    try
                    {
                        ARalmeTro_Message tmp = this.SendGaldeviaMessageSync(request, Priority.polling);
                        
                        if (tmp is RalmeTro_Message)
                            response = (RalmeTro_Message)tmp;
                        else
                            continue;
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    // Inform the subscribers of a new event
                    if (GaldeviaEvent != null)
                        GaldeviaEvent(response.DataUnit);

                    int waittime = (int)DateTime.Now.Subtract(dt).TotalMilliseconds;
                    
                    // Sleeps for the rest of the 200 ms period, e.g. after a 50 ms exchange it
                    // sleeps 150 ms.
                    Thread.Sleep(waittime > PeriodTime ? 0 : PeriodTime - waittime);
                }

                lock (ThreadsAborted)
                {
                    if (ThreadsAborted[0])
                    {
                        ThreadsAborted[1] = true;
                        return;
                    }
                    else
                    {
                        ThreadsAborted[0] = true;
                        return;
                    }
                    
                    
                }

            }
            catch (ThreadAbortException)
            {
                lock (ThreadsAborted)
                {
                    if (ThreadsAborted[0])
                    {
                        ThreadsAborted[1] = true;
                        return;
                    }
                    else
                    {
                        ThreadsAborted[0] = true;
                        return;
                    }

                }
            }
        }
        #endregion


        public string Port
        {
            get
            {
                return this.PortName;
            }
        }
        
        private static Int32 count = 0;
    }
}
