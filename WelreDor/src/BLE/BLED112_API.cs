/*
 * Drives a BLED112_ serial transport to find, connect and read Bluetooth Low Energy heart rate
 * senders, and exposes the chosen sender's reading through one shared instance. Open finds the
 * serial port on a background thread, sends the setup commands and starts a watchdog thread that
 * restarts discovery and drops silent devices. MyTransport_NewEventMessage fills MyDevicesInRange
 * from scan responses and walks each connecting sender through service discovery, battery read and
 * notification setup. SetSource picks the current sender, falling back to a fixed "5 KHz" sender,
 * and readings go to events and to an attached TreadmillMeasures service. Close stops both threads
 * through the Abort flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Threading;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.Win32;


namespace WelreDor.BLE
{
    /// <summary>
    /// Singleton: the constructor is private and the one instance comes from Instance. Nothing
    /// touches the hardware until Open is called, and until then MyTransport is null and
    /// IsHeartRateFunctionAvailable is false.
    /// </summary>
    public class BLED112_API : IHeartRate
    {
        /// <summary>
        /// Guards only the lazy creation in Instance, so two threads asking for Instance at the
        /// same moment get the same object.
        /// </summary>
        private static object LockMe = new object(); // object for locking
        private static BLED112_API MyInstance = null;
        /// <summary>
        /// Set by setDevice and cleared when the device is null or disconnects; while it is
        /// non-null and its SetHeartRateAvailable is true, readings of the current source are also
        /// written to it as a byte.
        /// </summary>
        internal XDOP.schemas_galdevia_org.service.ISTreadmillMeasures Service_Measures = null;
        /// <summary>
        /// Null until Open has found a port and Start has succeeded; the command methods below all
        /// send through it, so they need Open to have set it first.
        /// </summary>
        BLED112_ MyTransport;
        /// <summary>
        /// Set by Close to end both the port-polling loop in Open and the watchdog loop; Open sets
        /// it back to false once a port has been found.
        /// </summary>
        bool Abort = false;
        /// <summary>
        /// The sender whose readings CurrentHeartRate returns and HeartRateChanged reports; null
        /// until the first SetSource, afterwards either a device from MyDevicesInRange or
        /// MyFiveKHz.
        /// </summary>
        HeartRateSender MyCurrentSource = null;

        /// <summary>
        /// Raised at the end of every SetSource call, whether or not the source actually changed.
        /// </summary>
        public event EventHandler CurrentSenderChanged;


        /// <summary>
        /// Time of the last discovery start or scan response; the watchdog restarts discovery when
        /// it is more than 10 seconds old. Read and written under lockRestartDiscovering everywhere
        /// except in Open.
        /// </summary>
        DateTime LastDiscoveryMessage = DateTime.MinValue;
        /// <summary>
        /// Time of the last GetConnections request from the watchdog, which sends it at most every
        /// 10 seconds; starting at MinValue makes the first watchdog pass send it at once.
        /// </summary>
        DateTime LastGetConnectionsMessage = DateTime.MinValue;
        DateTime LastScanMessage = DateTime.MinValue;
        /// <summary>
        /// Held while LastDiscoveryMessage is updated and StartDiscover is called, so the watchdog
        /// and the event handler do not restart discovery at the same time or overwrite each
        /// other's timestamp.
        /// </summary>
        private Object lockRestartDiscovering = new Object();

        /// <summary>
        /// Creates the instance on first use under LockMe; every later call returns the same
        /// object.
        /// </summary>
        public static BLED112_API Instance
        {
            get
            {
                lock (LockMe)
                {
                    if (MyInstance == null)
                        MyInstance = new BLED112_API();
                    return MyInstance;
                }
            }
        }

        /// <summary>
        /// In any case this sender must exist and will be selectable!
        /// It however will be only connected, if no other device has been selected!
        /// </summary>
        public HeartRateSender FiveKHzSender { get { return MyFiveKHz; } }

        /// <summary>
        /// Attaches the treadmill device whose TreadmillMeasures service receives heart rate
        /// values. Each non-null call subscribes the status handler to the device again, and among
        /// its services the last one whose ServiceType matches becomes Service_Measures; if none
        /// matches, the previous value is kept.
        /// </summary>
        public void setDevice(CodeGenerator.IDeviceObject device)
        {
            if (device == null) // If device got invalid
            {
                Service_Measures = null;
                return;
            }
            device.ConnectionStatus.ConnectionStatusFlagChanged += ConnectionStatus_ConnectionStatusFlagChanged;
            // Get services from device
            foreach (CodeGenerator.IServiceObject var in device.Services)
            {
                // Matching goes by ServiceType, then the object is cast to the concrete
                // TreadmillMeasures class, the same class the SetHeartRateAvailable checks
                // elsewhere cast to.
                if (var.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillMeasures.CodeGeneratorServiceType))
                {
                    // Assign service
                    Service_Measures = (XDOP.schemas_galdevia_org.service.TreadmillMeasures)var;
                }
            }
        }

        /// <summary>
        /// On a disconnect of the attached device the service is dropped, so no further heart rates
        /// are written to it until setDevice is called again; all other status flags are ignored.
        /// </summary>
        void ConnectionStatus_ConnectionStatusFlagChanged(XDOP.ConnectionStatus connectionStatus, XDOP.ConnectionStatus.ConnectionStatusFlag newStatus)
        {
            if (newStatus == XDOP.ConnectionStatus.ConnectionStatusFlag.Disconnected)
            {
                Service_Measures = null;
            }
        }

        /// <summary>
        /// True as soon as Open has created the transport; if Start throws, MyTransport is reset to
        /// null and this reads false again.
        /// </summary>
        public bool IsHeartRateFunctionAvailable
        {
            get
            {
                return !(MyTransport == null);
            }
        }

        /// <summary>
        /// Never returns null: without a source, or when the source has no reading yet, a new zero
        /// reading with a null RR list and null address is returned. The setter ignores its value;
        /// readings change only through transport events and SetFiveKHzHeartRate.
        /// </summary>
        public SingleHeartRate CurrentHeartRate
        {
            get
            {
                if ((MyCurrentSource == null) || (MyCurrentSource.CurrentHeartRate == null))
                    return new SingleHeartRate(0, null,true, null);
                return MyCurrentSource.CurrentHeartRate;
            }

            set
            {
                // Not possible
            }
        }

        public Dictionary<string, HeartRateSender> DevicesInRange
        {
            get
            {
                // Copies the pairs under the MyDevicesInRange lock so callers can enumerate the
                // result while the event handler and watchdog keep changing the live dictionary.
                // The HeartRateSender objects are shared with the live dictionary, so their state
                // can still change after the copy.
                Dictionary<string, HeartRateSender> result = new Dictionary<string, HeartRateSender>();
                lock (MyDevicesInRange)
                {
                    foreach (string key in MyDevicesInRange.Keys)
                    {
                        result.Add(key, MyDevicesInRange[key]);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Stamped on every message the transport raises, before any parsing, so it records receive
        /// activity even for messages the handler then drops.
        /// </summary>
        public DateTime LastEventMessage = DateTime.MinValue;

        /// <summary>
        /// Fixed sender used when no device is selected: it has no address and is created
        /// Connected, so the connect step in SetSource never sends a request for it. It is not
        /// placed in MyDevicesInRange, and SetFiveKHzHeartRate feeds its readings.
        /// </summary>
        HeartRateSender MyFiveKHz = new HeartRateSender(null, "5 KHz", new SingleHeartRate(0, null,true, null), HeartRateSender.ConnectionStateEnum.Connected, 100, 0, null, 0);
        /// <summary>
        /// Keyed by the string from CommonBLE.Sender_Address_String; also the lock object for every
        /// device-list access. Entries are added from scan responses that carry a name record and
        /// removed by the watchdog.
        /// </summary>
        public Dictionary<string, HeartRateSender> MyDevicesInRange = new Dictionary<string, HeartRateSender>();



        private BLED112_API()
        {
        }

        /// <summary>
        /// Disconnects every device first, while the transport can still send, then raises Abort
        /// and closes the transport. Each step swallows its own exception so a failing disconnect
        /// does not keep the transport open.
        /// </summary>
        private void Close()
        {
            try
            {
                // SetSource(null) disconnects the current sender and all other connected devices
                // and switches to the 5 KHz sender.
                SetSource(null);
            }
            catch (Exception)
            {
                // nothing to do
            }
            try
            {
                Abort = true;
                if (MyTransport != null)
                    MyTransport.Close();
            }
            catch (Exception)
            {
                // nothing to do
            }
        }

        /// <summary>
        /// Returns at once; all work runs on a new thread. That thread polls GetPort every 3
        /// seconds until a port appears or Abort is set, starts the transport and subscribes to its
        /// events, then sends GetInfo, the scan parameters, the disconnect of handles 0 to 9 and a
        /// discovery start, in that order. Afterwards it raises HeartRateAvailibilityChanged and
        /// starts the watchdog thread.
        /// </summary>
        public void Open()
        {
            Thread t = new Thread(new ParameterizedThreadStart(delegate(object o)
            {
                SerialPort port = null;
                // Abort is checked before each search, so a Close during this wait ends the thread
                // without opening anything.
                while (port == null)
                {
                    if (Abort)
                        return;
                    port = GetPort();
                    if (port == null)
                        System.Threading.Thread.Sleep(3000);
                }

                if (port != null)
                {
                    Abort = false;
                    try
                    {
                        // A failing Start leaves MyTransport null, so IsHeartRateFunctionAvailable
                        // stays false, and the thread ends without searching again.
                        MyTransport = new BLED112_();
                        MyTransport.Start(port);
                    }
                    catch (Exception)
                    {
                        MyTransport = null;
                        port = null;
                        return;
                    }
                    // Subscribed after Start, so messages the transport raises before this line do
                    // not reach the handler.
                    MyTransport.NewEventMessage += new BLED112_.NewMessageDelegate(MyTransport_NewEventMessage);
                    UInt16 majorSoftware;
                    UInt16 minorSoftware;
                    UInt16 patchID;
                    UInt16 build;
                    UInt16 linkLayer;
                    byte bgapi;
                    byte hardwareVersion;
                    GetInfo(out majorSoftware, out minorSoftware, out patchID, out build, out linkLayer, out bgapi, out hardwareVersion);
                    SetScanParameter();
                    // Asks the dongle to close connection handles 0 to 9, so any connection it
                    // still holds on those handles is closed before scanning starts.
                    InitDisconnect();
                    StartDiscover();
                    // Both stamps start now, so the watchdog waits a full 10 seconds before its
                    // first discovery restart.
                    LastDiscoveryMessage = DateTime.Now;
                    LastScanMessage = DateTime.Now;
                    if (HeartRateAvailibilityChanged != null)
                        HeartRateAvailibilityChanged(this, new EventArgs());
                    ParameterizedThreadStart checkConnectionDeleg = null;
                    if (checkConnectionDeleg == null)
                        checkConnectionDeleg = new ParameterizedThreadStart(delegate(object o1)
                        {
                            // Watchdog loop, once per second until Abort: restarts discovery when
                            // no discovery start or scan response has been seen for over 10
                            // seconds, requests the connection list every 10 seconds, and drops
                            // devices that are Disconnected and have not advertised for over 6
                            // seconds. Any exception ends the loop for good.
                            try
                            {
                                List<string> toRemoveList = new List<string>();
                                while (!Abort)
                                {
                                    lock (lockRestartDiscovering)
                                    {
                                        // Example: a scan response at second 0 sets
                                        // LastDiscoveryMessage; if none follows, the first pass
                                        // after second 10 restarts discovery and resets the stamp,
                                        // so restarts come at most about every 10 seconds.
                                        if ((DateTime.Now.Subtract(LastDiscoveryMessage).TotalSeconds > 10))
                                        {
                                            LastDiscoveryMessage = DateTime.Now;
                                            StartDiscover();
                                        }
                                        if (DateTime.Now.Subtract(LastGetConnectionsMessage).TotalSeconds > 10)
                                        {
                                            LastGetConnectionsMessage = DateTime.Now;
                                            GetConnections();
                                        }
                                    }
                                    lock (MyDevicesInRange)
                                    {
                                        // Keys are collected first and removed afterwards, because
                                        // a Dictionary cannot be changed while its Values are
                                        // being enumerated.
                                        toRemoveList.Clear();
                                        foreach (HeartRateSender sender in MyDevicesInRange.Values)
                                        {
                                            // Connected and pending senders stay listed however
                                            // long they are silent; only Disconnected ones age
                                            // out.
                                            if ((DateTime.Now.Subtract(sender.LastAdvertisingPacket).TotalSeconds > 6) && (sender.ConnectionState == HeartRateSender.ConnectionStateEnum.Disconnected))
                                                toRemoveList.Add(sender.Address);
                                        }
                                        foreach (string s in toRemoveList)
                                            MyDevicesInRange.Remove(s);
                                    }
                                    // Raised outside the device lock and only when at least one
                                    // device was removed.
                                    if ((toRemoveList.Count > 0) && (DevicesChanged != null))
                                        DevicesChanged(this, new EventArgs());
                                    Thread.Sleep(1000);

                                }
                            }
                            catch (Exception)
                            {
                                // nothing to do
                            }

                        });
                    Thread t1 = new Thread(checkConnectionDeleg);
                    t1.Start();
                }

            }));
            t.Start();
        }

        /// <summary>
        /// Looks up the port name of a USB device whose Enum registry key name matches the VID/PID
        /// pattern, and returns a SerialPort, not yet opened, for the first such name that
        /// SerialPort.GetPortNames lists now. Returns null when nothing matches, and Open then
        /// retries after 3 seconds.
        /// </summary>
        private SerialPort GetPort()
        {
            List<List<string>> deviceNames = new List<List<string>>();
            try
            {
                // Get device ids
                string strDev = "^VID_" + "2458" + ".PID_" + "0001";
                // The pattern is anchored at the start and case-insensitive; the '.' between the
                // two parts matches any single character, so any separator there is accepted.
                Regex ourLibRegex = new Regex(strDev, RegexOptions.IgnoreCase);
                List<string> device_IDs = new List<string>();

                RegistryKey OurKey = Registry.LocalMachine;
                OurKey = OurKey.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum");
                if (OurKey == null) return null; // no device registered (Mono): look again later
                // Walks three levels: each bus key under Enum, each device key matching the
                // pattern, and each instance key below it, whose Device Parameters subkey holds
                // PortName.
                foreach (string subkeyname in OurKey.GetSubKeyNames())
                {
                    RegistryKey subkeytemp = OurKey.OpenSubKey(subkeyname);
                    foreach (string subkeyname53 in subkeytemp.GetSubKeyNames())
                    {
                        if (ourLibRegex.Match(subkeyname53).Success)
                        {
                            RegistryKey subkeytemp52 = subkeytemp.OpenSubKey(subkeyname53);
                            foreach (string subkeyname52 in subkeytemp52.GetSubKeyNames())
                            {
                                RegistryKey subkeytemp51 = subkeytemp52.OpenSubKey(subkeyname52);
                                RegistryKey subkeytemp50 = subkeytemp51.OpenSubKey("Device Parameters");
                                String RegPortName = (String)subkeytemp50.GetValue("PortName");

                                // The registry name is used only if it is also among the port
                                // names present now; otherwise the search goes on with the next
                                // instance.
                                foreach (string strValue in SerialPort.GetPortNames())
                                {
                                    if (strValue.Equals(RegPortName))
                                    {
                                        SerialPort MyPort = new SerialPort(RegPortName);
                                        return MyPort;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A key that is missing or may not be read: no port this time, looked for again later.
                return null;
            }
            return null;
        }

        /// <summary>
        /// Sends the stop command and ignores the answer and any exception; StartDiscover calls it
        /// first, so a running scan is ended before a new discovery starts.
        /// </summary>
        private void StopScanning()
        {
            try
            {
                MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateStopScanning());
            }
            catch (Exception)
            {
                // don't care!
            }
        }

        /// <summary>
        /// Sends the get-connections request and discards the answer and any exception; the
        /// watchdog calls it at most every 10 seconds.
        /// </summary>
        private void GetConnections()
        {
            try
            {
                MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateGetConnections());
            }
            catch (Exception)
            {
                // don't care!
            }
        }

        /// <summary>
        /// Sends the fixed scan parameters 200, 200 and true, and reports success only when the
        /// answer has at least two payload bytes and both are zero. Example: an answer payload 00
        /// 00 returns true; 01 00 or a one-byte payload returns false.
        /// </summary>
        public bool SetScanParameter()
        {
            BGAPIMessage answer = MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateSetScanParameters(200, 200, true));
            if (answer == null || answer.Payload.Length < 2)
                return false;
            if (answer.Payload[0] != 0)
                return false;
            if (answer.Payload[1] != 0)
                return false;

            return true;
        }

        /// <summary>
        /// Starts the read-by-group request on a connection; its results arrive later as events
        /// that add entries to MyServices, followed by a completion event that drives the
        /// Pending_GetServices step. True only if the answer has three or more bytes and bytes 1
        /// and 2 are zero; byte 0 is not checked.
        /// </summary>
        public bool StartGetServices(byte connectionhandle)
        {
            BGAPIMessage answer = MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateReadByGroup(connectionhandle));
            if (answer == null || answer.Payload.Length < 3)
                return false;
            if (answer.Payload[1] != 0)
                return false;
            if (answer.Payload[2] != 0)
                return false;
            return true;
        }

        /// <summary>
        /// All outputs are zeroed first so they are set even on a false return. Multi-byte values
        /// are little-endian: bytes 0x05 and 0x01 at indexes 0 and 1 give majorSoftware 0x0105,
        /// which is 261. At least 12 payload bytes are needed; a shorter or missing answer returns
        /// false with every output zero.
        /// </summary>
        public bool GetInfo(out UInt16 majorSoftware, out UInt16 minorSoftware, out UInt16 patchID, out UInt16 build, out UInt16 linkLayer, out byte bgapi, out byte hardwareVersion)
        {
            majorSoftware = minorSoftware = patchID = build = linkLayer = 0;
            bgapi = hardwareVersion = 0;
            BGAPIMessage answer = MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateGetInfo());
            if (answer == null || answer.Payload.Length < 12)
                return false;

            majorSoftware = (UInt16)(answer.Payload[0] + (answer.Payload[1] << 8));
            minorSoftware = (UInt16)(answer.Payload[2] + (answer.Payload[3] << 8));
            patchID = (UInt16)(answer.Payload[4] + (answer.Payload[5] << 8));
            build = (UInt16)(answer.Payload[6] + (answer.Payload[7] << 8));
            linkLayer = (UInt16)(answer.Payload[8] + (answer.Payload[9] << 8));
            bgapi = (byte)answer.Payload[10];
            hardwareVersion = (byte)answer.Payload[11];
            return true;
        }

        /// <summary>
        /// Asks for the attributes between start and end on a connection; each one found arrives as
        /// an AttributeClient_FindInformation event that appends to MyCharacteristics, and a later
        /// completion event advances the sender's state. The answer is checked as in
        /// StartGetServices.
        /// </summary>
        public bool StartFindInformation(byte connectionhandle, UInt16 start, UInt16 end)
        {
            BGAPIMessage answer = MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateFindInformation(connectionhandle, start, end));
            if (answer == null || answer.Payload.Length < 3)
                return false;
            if (answer.Payload[1] != 0)
                return false;
            if (answer.Payload[2] != 0)
                return false;
            return true;
        }

        /// <summary>
        /// Requests the value of one attribute; the value arrives as an attribute-client event with
        /// ID ChracteristicDiscovery. True only if bytes 1 and 2 of an answer of three or more
        /// bytes are zero.
        /// </summary>
        public bool StartReadByHandle(byte connectionhandle, UInt16 handle)
        {
            BGAPIMessage answer = MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateReadByHandl(connectionhandle, handle));
            if (answer == null || answer.Payload.Length < 3)
                return false;
            if (answer.Payload[1] != 0)
                return false;
            if (answer.Payload[2] != 0)
                return false;
            return true;
        }

        /// <summary>
        /// Stops any running scan, then starts discovery in observation mode; true only if the
        /// answer's first two bytes are zero. The watchdog and the event handler call it under
        /// lockRestartDiscovering and set LastDiscoveryMessage alongside it; Open does so without
        /// the lock.
        /// </summary>
        public bool StartDiscover()
        {
            StopScanning();
            BGAPIMessage answer = MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateStartDiscovery(BGAPIMessage.DiscoveryMode.gap_discover_observation));
            if (answer == null || answer.Payload.Length < 2)
                return false;
            if (answer.Payload[0] != 0)
                return false;
            if (answer.Payload[1] != 0)
                return false;
            return true;
        }

        /// <summary>
        /// Sends the reset without waiting for an answer and always returns true.
        /// </summary>
        public bool ResetBLED112()
        {
            MyTransport.SendCommand(BGAPIMessage.CreateReset());
            return true;
        }

        /// <summary>
        /// Sends a connect request for a six-byte address and an address type; on success the
        /// handle from answer byte 2 is returned, otherwise handle stays 0xff and false is
        /// returned. SetSource and ConnectToSender build the same request themselves rather than
        /// calling this.
        /// </summary>
        public bool Connect(byte[] address, byte type, out byte handle)
        {
            handle = 0xff;
            BGAPIMessage answer = MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateConnect(address, type));
            if (answer == null || answer.Payload.Length < 3)
                return false;
            if (answer.Payload[0] != 0)
                return false;
            if (answer.Payload[1] != 0)
                return false;
            handle = answer.Payload[2];
            return true;
        }

        /// <summary>
        /// Sends the start-notify request for an attribute handle. Unlike the other Start methods
        /// it also accepts 0x81 in byte 1 and 1 in byte 2: byte pairs 00 00, 81 00, 00 01 and 81 01
        /// all return true, while 02 00 returns false.
        /// </summary>
        public bool StartNotify(byte connectionhandle, UInt16 atthandle)
        {
            BGAPIMessage answer = MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateStartNotify(connectionhandle, atthandle));
            if (answer == null || answer.Payload.Length < 3)
                return false;
            if (answer.Payload[1] != 0 && answer.Payload[1] != 0x81)
                return false;
            if (answer.Payload[2] != 0 && answer.Payload[2] != 1)
                return false;

            return true;
        }

        /// <summary>
        /// HeartRateChanged reports readings of the current source only; DevicesChanged reports
        /// additions, removals and name changes in MyDevicesInRange; HeartRateAvailibilityChanged
        /// is raised by Open once setup commands have been sent.
        /// </summary>
        public event EventHandler<HeartRateEventArgs> HeartRateChanged;
        public event EventHandler DevicesChanged;
        public event EventHandler HeartRateAvailibilityChanged;




        /// <summary>
        /// Dispatches each transport message by class and command ID; this is where the connection
        /// state of each sender advances. Only Event messages are handled, senders are matched by
        /// payload byte 0 as the connection handle, and most branches hold the MyDevicesInRange
        /// lock. Any exception while parsing is swallowed, so such a message is dropped without
        /// effect beyond the changes already made.
        /// </summary>
        void MyTransport_NewEventMessage(BGAPIMessage message)
        {
            LastEventMessage = DateTime.Now;
            try
            {
                // Set when an attribute value for a 2a19 characteristic is found; it triggers the
                // search for the notification handle further down.
                bool foundBatteryLevel = false;
                if (message.Type == BGAPIMessage.MessageType.Event) // It must be an event message!!!
                {
                    if (message.Class == BGAPIMessage.CommandClassID.Connection)
                    {
                        // A Connection-class event with this ID is treated as the end of a
                        // connection: the sender whose handle matches byte 0 gets a zero reading
                        // with an empty RR list, listeners hear of it if that sender is current,
                        // and discovery restarts if it was not already Disconnected.
                        if (message.CommandID == BGAPIMessage.CommandIDs.AttributeClient_FindInformation)
                        {
                            lock (MyDevicesInRange)
                            {
                                foreach (HeartRateSender sender in MyDevicesInRange.Values)
                                {
                                    if (sender.connectionHandle == message.Payload[0])
                                    {
                                        sender.SetHeartRate(new SingleHeartRate(0, new List<ushort>(), false, sender.Address));
                                        if ((MyCurrentSource == sender) && (HeartRateChanged != null))
                                            HeartRateChanged(this, new HeartRateEventArgs(sender.CurrentHeartRate));
                                        // Only a real state change restarts discovery, so a
                                        // repeated event for a sender already Disconnected does
                                        // not restart scanning again.
                                        if (sender.ConnectionState != HeartRateSender.ConnectionStateEnum.Disconnected)
                                        {
                                            sender.ConnectionState = HeartRateSender.ConnectionStateEnum.Disconnected;
                                            lock (lockRestartDiscovering)
                                            {
                                                LastDiscoveryMessage = DateTime.Now;
                                                StartDiscover();
                                            }

                                        }
                                        else
                                            sender.ConnectionState = HeartRateSender.ConnectionStateEnum.Disconnected;
                                        // Only the first sender with this handle is updated.
                                        break;
                                    }
                                }
                            }
                        }
                        // Connection event: byte 0 is the handle, byte 1 the flags and bytes 2 to
                        // 7 the address, which is turned into the dictionary key.
                        if (message.CommandID == 0) // connect
                        {
                            byte[] address = new byte[6];
                            Array.Copy(message.Payload, 2, address, 0, 6);
                            byte connectionhandle = message.Payload[0];
                            byte flags = message.Payload[1];
                            // Flag bit 0 is tested alone: flags 0x05 give true, 0x04 give false.
                            bool connectiononly = ((flags & (0x01)) == 1);
                            lock (MyDevicesInRange)
                            {
                                if (MyDevicesInRange.ContainsKey(CommonBLE.Sender_Address_String(address)))
                                {
                                    // A sender already Connected keeps its handle and state, so a
                                    // repeated connection event does not restart its setup.
                                    if (MyDevicesInRange[CommonBLE.Sender_Address_String(address)].ConnectionState == HeartRateSender.ConnectionStateEnum.Connected)
                                        return;
                                    MyDevicesInRange[CommonBLE.Sender_Address_String(address)].connectionHandle = connectionhandle;
                                    // Only a sender that SetSource or ConnectToSender marked
                                    // Pending starts setup here: it moves to Pending_GetServices
                                    // and service discovery begins, and a failed request
                                    // disconnects it again.
                                    if (MyDevicesInRange[CommonBLE.Sender_Address_String(address)].ConnectionState == HeartRateSender.ConnectionStateEnum.Pending)
                                    {
                                        MyDevicesInRange[CommonBLE.Sender_Address_String(address)].ConnectionState = HeartRateSender.ConnectionStateEnum.Pending_GetServices;
                                        if (!StartGetServices(connectionhandle))
                                            DisconnectSender(MyDevicesInRange[CommonBLE.Sender_Address_String(address)].Address);
                                    }
                                }
                                else if (connectiononly)
                                {
                                    // A connection to a device that is not in the list is closed
                                    // at once when flag bit 0 is set.
                                    MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateDisconnect(connectionhandle));
                                }
                            }
                        }
                    }
                    else if (message.Class == BGAPIMessage.CommandClassID.Attribute_client)
                    {
                        // Attribute value event: byte 0 is the connection handle, bytes 1 and 2
                        // the attribute handle little-endian, and the value starts at index 5. The
                        // handle is looked up in the sender's characteristic list to decide
                        // whether the value is a heart rate (2a37) or a battery level (2a19).
                        if (message.CommandID == BGAPIMessage.CommandIDs.ChracteristicDiscovery)
                        {
                            lock (MyDevicesInRange)
                            {
                                foreach (HeartRateSender sender in MyDevicesInRange.Values)
                                {
                                    if (sender.connectionHandle == message.Payload[0])
                                    {
                                        // Example: bytes 0x12 and 0x00 give handle 18.
                                        UInt16 handle = (UInt16)(message.Payload[1] + message.Payload[2] * 256);
                                        lock (sender.MyCharacteristics)
                                        {
                                            for (int i = 0; i < sender.MyCharacteristics.Count; i++)
                                            {
                                                HeartRateSender.CharacteristicsInfo charact = sender.MyCharacteristics[i];
                                                if (charact.Handle == handle)
                                                {
                                                    if (CommonBLE.GetString(charact.UUID, true).ToLower() == "2a37")
                                                    {
                                                        // Flag bit 0 selects a 16-bit heart rate in bytes 6
                                                        // and 7, otherwise one byte at index 6; bit 4 means
                                                        // RR values follow as 16-bit little-endian pairs.
                                                        // Example: flags 0x10 with an 11-byte payload give
                                                        // an 8-bit rate at index 6 and two RR values from
                                                        // bytes 7-8 and 9-10.
                                                        byte flags = message.Payload[5];
                                                        bool heartRateIs16BitValue = ((flags & 0x01) == 0x01);
                                                        System.Collections.Generic.List<UInt16> rr = new List<UInt16>();
                                                        UInt16 hearRateValue = 0;
                                                        if (heartRateIs16BitValue)
                                                            hearRateValue = (UInt16)(message.Payload[6] + message.Payload[7] * 256);
                                                        else
                                                            hearRateValue = (byte)message.Payload[6];
                                                        if ((flags & 0x10) == 0x10)
                                                        {
                                                            // RR pairs start right after the heart rate field,
                                                            // at index 8 after a 16-bit rate and at 7 after an
                                                            // 8-bit one.
                                                            for (int a = heartRateIs16BitValue ? 8 : 7; a < message.Payload.Length; a += 2)
                                                                rr.Add((UInt16)(message.Payload[a] + message.Payload[a + 1] * 256));
                                                        }
                                                        // Each connected sender stores its own reading, but
                                                        // only the current source's reading goes to the
                                                        // service and to HeartRateChanged.
                                                        sender.SetHeartRate(new SingleHeartRate(hearRateValue, rr, false, sender.Address));
                                                        if (MyCurrentSource == sender)
                                                        {
                                                            // Update HR value in service
                                                            if (Service_Measures != null)
                                                                if (((XDOP.schemas_galdevia_org.service.TreadmillMeasures)Service_Measures).SetHeartRateAvailable != null)
                                                                    if (((XDOP.schemas_galdevia_org.service.TreadmillMeasures)Service_Measures).SetHeartRateAvailable.Value)
                                                                        try                                                                  
                                                                        {    
                                                                            // Written only when the attached service reports
                                                                            // SetHeartRateAvailable as true; a failing write is
                                                                            // swallowed, so the GUI event below still fires.
                                                                            Service_Measures.SetHeartRate((byte) sender.CurrentHeartRate.Value);
                                                                        }
                                                                catch (Exception) { }
                                                            // Raise heart rate changed event in GUI
                                                            if (HeartRateChanged != null)
                                                                HeartRateChanged(this, new HeartRateEventArgs(sender.CurrentHeartRate));
                                                        }
                                                        // A heart rate value ends processing of this
                                                        // message, so the battery and notification steps
                                                        // below run only for other values.
                                                        return;
                                                    }
                                                    if (CommonBLE.GetString(charact.UUID, true).ToLower() == "2a19")
                                                    {
                                                        // The value byte is stored as a signed byte in
                                                        // BatteryLevel.
                                                        int batteryLevel = message.Payload[5];
                                                        sender.BatteryLevel = (sbyte)batteryLevel;
                                                        foundBatteryLevel = true;
                                                    }
                                                }
                                            }
                                            // After the battery value is read during setup,
                                            // notifications are switched on for the 2902 entry
                                            // that directly follows the 2a37 entry in the list,
                                            // which relies on find-information results being
                                            // appended in handle order. Example: entries (0x0010,
                                            // 2a37) and (0x0011, 2902) in sequence lead to
                                            // StartNotify on 0x0011.
                                            if (foundBatteryLevel)
                                            {
                                                for (int b = 0; b < sender.MyCharacteristics.Count; ++b)
                                                {
                                                    HeartRateSender.CharacteristicsInfo charact1 = sender.MyCharacteristics[b];
                                                    // The state check limits this to the
                                                    // Pending_ReadBatteryValue step; once StartNotify is
                                                    // sent the state changes, so later 2902 entries are
                                                    // not used.
                                                    if ((CommonBLE.GetString(charact1.UUID, true).ToLower()) == "2902" && (sender.ConnectionState == HeartRateSender.ConnectionStateEnum.Pending_ReadBatteryValue))
                                                    {
                                                        for (int j = 0; j < sender.MyCharacteristics.Count; j++)
                                                        {
                                                            HeartRateSender.CharacteristicsInfo charact = sender.MyCharacteristics[j];
                                                            if (CommonBLE.GetString(charact.UUID, true).ToLower() == "2a37")
                                                            {
                                                                if (sender.MyCharacteristics.Count > j + 1)
                                                                {
                                                                    if (sender.MyCharacteristics[j + 1].Handle == charact1.Handle)
                                                                    {
                                                                        // The state is set before the request so the
                                                                        // completion event that follows is handled as the
                                                                        // notify acknowledgement.
                                                                        sender.ConnectionState = HeartRateSender.ConnectionStateEnum.Pending_WaitingForNotifyAck;
                                                                        if (!StartNotify(sender.connectionHandle, charact1.Handle))
                                                                        {
                                                                            DisconnectSender(sender.Address);
                                                                            return;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                return;
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        else if (message.CommandID == BGAPIMessage.CommandIDs.AttributeClient_ReadByGroupType)
                        {
                            // Procedure-completed event for a sender: a nonzero result in byte 1
                            // disconnects it, otherwise its current state picks the next setup
                            // step, in the order Pending_GetServices, Pending_FindInfoHR,
                            // Pending_FindInfoBattery, then Pending_WaitingForNotifyAck.
                            // Pending_ReadBatteryValue has no step here; it continues in the value
                            // branch above.
                            lock (MyDevicesInRange)
                            {
                                foreach (HeartRateSender sender in MyDevicesInRange.Values)
                                {
                                    if (sender.connectionHandle == message.Payload[0])
                                    {
                                        if (message.Payload[1] != 0)
                                        {
                                            DisconnectSender(sender.Address);
                                            sender.ConnectionState = HeartRateSender.ConnectionStateEnum.Disconnected;

                                        }
                                        else
                                        {
                                            // The heart rate attributes are known now, and the
                                            // search moves to the handle range of the 180f
                                            // service. If no such service was listed, the state
                                            // still changes but no request is sent.
                                            if (sender.ConnectionState == HeartRateSender.ConnectionStateEnum.Pending_FindInfoHR)
                                            {
                                                sender.ConnectionState = HeartRateSender.ConnectionStateEnum.Pending_FindInfoBattery;
                                                lock (sender.MyServices)
                                                {
                                                    foreach (HeartRateSender.Services service in sender.MyServices)
                                                    {
                                                        if (service.GetUUIDString.ToLower() == "180f")
                                                        {
                                                            if (!StartFindInformation(sender.connectionHandle, service.StartingHandle, service.EndHandle))
                                                                DisconnectSender(sender.Address);
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (sender.ConnectionState == HeartRateSender.ConnectionStateEnum.Pending_FindInfoBattery)
                                            {
                                                // The battery attributes are known now; the first
                                                // 2a19 entry is read, and its value event in the
                                                // branch above continues the setup.
                                                lock (sender.MyCharacteristics)
                                                {
                                                    foreach (HeartRateSender.CharacteristicsInfo charact in sender.MyCharacteristics)
                                                    {
                                                        // Entries with a null UUID are skipped, and the
                                                        // break after the first match starts only one read.
                                                        if (charact.UUID != null)
                                                        {
                                                            if (CommonBLE.GetString(charact.UUID, true).ToLower() == "2a19")
                                                            {
                                                                if (sender.ConnectionState == HeartRateSender.ConnectionStateEnum.Pending_FindInfoBattery)
                                                                {
                                                                    sender.ConnectionState = HeartRateSender.ConnectionStateEnum.Pending_ReadBatteryValue;
                                                                    if (!StartReadByHandle(sender.connectionHandle, charact.Handle))
                                                                        DisconnectSender(sender.Address);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if (sender.ConnectionState == HeartRateSender.ConnectionStateEnum.Pending_WaitingForNotifyAck)
                                            {
                                                // The notify request completed: the sender is fully
                                                // set up and its value events now carry heart rates.
                                                // Discovery is restarted under
                                                // lockRestartDiscovering with a fresh timestamp.
                                                sender.ConnectionState = HeartRateSender.ConnectionStateEnum.Connected;
                                                lock (lockRestartDiscovering)
                                                {
                                                    LastDiscoveryMessage = DateTime.Now;
                                                    StartDiscover();
                                                }

                                            }
                                            else if (sender.ConnectionState == HeartRateSender.ConnectionStateEnum.Pending_GetServices)
                                            {
                                                // The services are known now, and the attribute
                                                // search starts in the handle range of the 180d
                                                // service. The loop does not stop after a successful
                                                // request, so each 180d entry in the list gets its
                                                // own request.
                                                lock (sender.MyServices)
                                                {
                                                    foreach (HeartRateSender.Services service in sender.MyServices)
                                                    {
                                                        if (service.GetUUIDString.ToLower() == "180d")
                                                        {
                                                            sender.ConnectionState = HeartRateSender.ConnectionStateEnum.Pending_FindInfoHR;
                                                            if (!StartFindInformation(sender.connectionHandle, service.StartingHandle, service.EndHandle))
                                                            {
                                                                DisconnectSender(sender.Address);
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                        // Only the first sender with a matching handle is handled.
                                        break;
                                    }
                                }
                            }
                        }
                        else if (message.CommandID == BGAPIMessage.CommandIDs.AttributeClient_FindInformation)
                        {
                            lock (MyDevicesInRange)
                            {
                                foreach (HeartRateSender sender in MyDevicesInRange.Values)
                                {
                                    if (sender.connectionHandle == message.Payload[0])
                                    {
                                        // Each found attribute: bytes 1 and 2 give the handle
                                        // little-endian, byte 3 the UUID length, and the UUID
                                        // bytes start at index 4. Entries are appended, so the
                                        // list keeps the order in which the events arrive.
                                        UInt16 atthandle = (UInt16)(message.Payload[1] + (message.Payload[2] * 256));
                                        // A zero length gives an empty UUID array rather than
                                        // null.
                                        byte[] uuid = new byte[message.Payload[3]];
                                        if (uuid.Length > 0)
                                            Array.Copy(message.Payload, 4, uuid, 0, uuid.Length);
                                        HeartRateSender.CharacteristicsInfo info = new HeartRateSender.CharacteristicsInfo(atthandle, uuid);
                                        lock (sender.MyCharacteristics)
                                        {
                                            sender.MyCharacteristics.Add(info);
                                        }
                                        return;
                                    }
                                }
                            }
                        }
                        else if (message.CommandID == BGAPIMessage.CommandIDs.AttributeClient_StartDiscovery)
                        {
                            lock (MyDevicesInRange)
                            {
                                foreach (HeartRateSender sender in MyDevicesInRange.Values)
                                {
                                    if (sender.connectionHandle == message.Payload[0])
                                    {
                                        // Each service from the read-by-group request: bytes 1-2
                                        // start handle, bytes 3-4 end handle, byte 5 UUID length,
                                        // UUID bytes from index 6. Example: bytes 01 00 05 00 02
                                        // 0d 18 after the handle give the range 1 to 5 and UUID
                                        // bytes 0d 18.
                                        byte[] uuid = new byte[message.Payload[7 - 2]];
                                        if (uuid.Length > 0)
                                            Array.Copy(message.Payload, 6, uuid, 0, uuid.Length);
                                        HeartRateSender.Services serv = new HeartRateSender.Services((UInt16)(message.Payload[1] + (message.Payload[2] << 8)), (UInt16)(message.Payload[3] + (message.Payload[4] << 8)), uuid);
                                        lock (sender.MyServices)
                                        {
                                            sender.MyServices.Add(serv);
                                        }
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    else if (message.Class == BGAPIMessage.CommandClassID.Generic_Access_Profile)
                    {
                        // Scan response: byte 0 is the RSSI as a signed byte, byte 1 is compared
                        // with 2 below, bytes 2 to 7 are the address, byte 8 is passed on to a new
                        // sender, and the advertising records start at index 11.
                        if (message.CommandID == 0) // gap_scan_responses
                        {
                            ParameterizedThreadStart checkIDSelectedDeleg = null;
                            lock (lockRestartDiscovering)
                            {
                                // Every scan response counts as discovery activity, so the
                                // watchdog restarts discovery only after 10 seconds without one.
                                LastDiscoveryMessage = DateTime.Now;
                            }
                            LastScanMessage = DateTime.Now;
                            byte[] address = new byte[6];
                            Array.Copy(message.Payload, 2, address, 0, 6);
                            String addressString = CommonBLE.Sender_Address_String(address);
                            int pos = 10; // 2 (RSSI & Packetsize) + 6 (address) + 1 (addresstype) + 1 (bond)
                            bool somethingChanged = false;
                            if (message.Payload.Length - pos > 1) //if longer than length, advertising packet payload empty
                            {
                                // Record walk: the length byte at pos + i counts the type byte
                                // plus data, so a name is length - 1 bytes starting at 10 + i + 2.
                                // Example: i = 1, length 5 at index 11, type at 12, name bytes 13
                                // to 16, next record at i = 7, index 17.
                                int i = 1;
                                do
                                {
                                    var length = message.Payload[pos + i];
                                    var type = message.Payload[pos + i + 1];
                                    if (type == 0x09) //name//truncated or complete name
                                    {
                                        lock (MyDevicesInRange)
                                        {
                                            // Responses whose byte 1 equals 2 neither add nor
                                            // update devices.
                                            if (message.Payload[1] != 2)
                                            {
                                                lock (DevicesInRange)
                                                {
                                                    if (!MyDevicesInRange.ContainsKey(addressString))
                                                    {
                                                        somethingChanged = true;
                                                        // A new device enters as Disconnected with a zero
                                                        // reading, the RSSI from byte 0, its address bytes
                                                        // and byte 8 of the payload.
                                                        MyDevicesInRange.Add(addressString,
                                                                             new HeartRateSender(CommonBLE.Sender_Address_String(address),
                                                                             System.Text.Encoding.ASCII.GetString(message.Payload, 10 + i + 2, length - 1).Trim(new char[] { '\0' }), new SingleHeartRate(0, null, false, null),
                                                                             HeartRateSender.ConnectionStateEnum.Disconnected, -1,
                                                                               (sbyte)message.Payload[0], address, message.Payload[8]));
                                                        // check if this is the selected HR and connect
                                                        if (CommonClasses.Configuration.getInstance().CurrentHR_Selection == CommonClasses.Configuration.HR_Selection.HR_FixedID)
                                                            if (CommonClasses.Configuration.getInstance().HR_CurrentID.Contains(MyDevicesInRange[addressString].DisplayName))
                                                            {
                                                                // SetSource, which sends commands and waits for
                                                                // their answers, runs on its own thread; it blocks
                                                                // on MyDevicesInRange until this handler releases
                                                                // the lock, and looks the device up again by address
                                                                // when it runs.
                                                                if (checkIDSelectedDeleg == null)
                                                                    checkIDSelectedDeleg = new ParameterizedThreadStart(delegate(object o) { SetSource(MyDevicesInRange[addressString]); });
                                                                Thread t = new Thread(checkIDSelectedDeleg);
                                                                t.Start();

                                                            }
                                                    }
                                                    else
                                                    {
                                                        // The flag is reset for each name record, so only a
                                                        // changed display name or a newly added device
                                                        // raises DevicesChanged.
                                                        somethingChanged = false;
                                                        string s = System.Text.Encoding.ASCII.GetString(message.Payload, 10 + i + 2, length - 1).Trim(new char[] { '\0' });
                                                        if (MyDevicesInRange[addressString].DisplayName != s)
                                                        {
                                                            somethingChanged = true;
                                                            MyDevicesInRange[addressString].DisplayName = s;
                                                        }
                                                        // Refreshing this timestamp keeps the watchdog from
                                                        // removing the device for another 6 seconds.
                                                        MyDevicesInRange[addressString].LastAdvertisingPacket = DateTime.Now;
                                                        MyDevicesInRange[addressString].AddRSSI((sbyte)message.Payload[0]);
                                                        // A Disconnected sender that is heard again is
                                                        // connected when it matches the fixed ID selection
                                                        // or when the current source's name contains its
                                                        // name, which brings a dropped current source back.
                                                        // Example: a current source named "HR 12" also
                                                        // matches a device named "HR".
                                                        if (MyDevicesInRange[addressString].ConnectionState == HeartRateSender.ConnectionStateEnum.Disconnected)
                                                        {
                                                            if ((CommonClasses.Configuration.getInstance().CurrentHR_Selection == CommonClasses.Configuration.HR_Selection.HR_FixedID
                                                                && CommonClasses.Configuration.getInstance().HR_CurrentID.Contains(MyDevicesInRange[addressString].DisplayName))
                                                                || ((MyCurrentSource != null) && (MyCurrentSource.DisplayName.Contains(MyDevicesInRange[addressString].DisplayName))))
                                                            {
                                                                if (checkIDSelectedDeleg == null)
                                                                    checkIDSelectedDeleg = new ParameterizedThreadStart(delegate(object o) { SetSource(MyDevicesInRange[addressString]); });
                                                                Thread t = new Thread(checkIDSelectedDeleg);
                                                                t.Start();

                                                            }
                                                        }

                                                    }

                                                }
                                            }

                                        }
                                    }


                                    // Skips the length byte and the record; the loop ends once i
                                    // reaches Payload.Length - 10.
                                    i += length + 1;
                                } while (i < message.Payload.Length - 10);
                            }
                            // Raised at most once per scan response, outside the device lock.
                            if (somethingChanged && (DevicesChanged != null))
                                DevicesChanged(this, new EventArgs());
                        }
                    }
                }
            }
            catch (Exception)
            {
                // nothing to do
            }
        }

        /// <summary>
        /// Returns null before the first SetSource, afterwards a device or MyFiveKHz.
        /// </summary>
        public HeartRateSender GetSource()
        {
            return MyCurrentSource;
        }

        /// <summary>
        /// Abort stays true afterwards, and the polling loop in Open checks it first, so a later
        /// Open ends at once without searching for a port.
        /// </summary>
        public void ApplicationClosing()
        {
            Close();
        }

        /// <summary>
        /// Makes sender the current source, or the 5 KHz sender when null. In order: disconnect the
        /// previous real device if it differs from sender by address; send a connect for sender if
        /// it is Disconnected; disconnect every other listed device that is not Disconnected;
        /// update the service and MyCurrentSource; raise CurrentSenderChanged. The connection
        /// handle is not stored here; it comes with the connection event, which moves Pending to
        /// Pending_GetServices.
        /// </summary>
        public void SetSource(HeartRateSender sender)
        {
            if ((MyCurrentSource != null) && (!MyCurrentSource.Equals(FiveKHzSender)))
            {
                // Example: switching from device A to device B, to null or to the 5 KHz sender
                // disconnects A; passing A again keeps its connection.
                if ((sender == null) || (sender.Equals(FiveKHzSender)) || (!MyCurrentSource.Address.Equals(sender.Address)))
                {
                    try
                    {
                        DisconnectSender(MyCurrentSource.Address);
                    }
                    catch (Exception)
                    {
                        // nothing to do
                    }
                }
            }
            if (sender != null)
            {
                // Only a Disconnected sender is connected; a sender already Pending or Connected
                // is left as it is. A failed answer returns it to Disconnected, where the scan
                // handler's reconnect rule can pick it up again since it becomes the current
                // source below.
                if (sender.ConnectionState == HeartRateSender.ConnectionStateEnum.Disconnected)
                    try
                    {
                        sender.ConnectionState = HeartRateSender.ConnectionStateEnum.Pending;
                        BGAPIMessage answer = MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateConnect(sender.AddressBytes, sender.AddressType));
                        if (answer == null || answer.Payload.Length < 3)
                            sender.ConnectionState = HeartRateSender.ConnectionStateEnum.Disconnected;
                        else if (answer.Payload[0] != 0)
                            sender.ConnectionState = HeartRateSender.ConnectionStateEnum.Disconnected;
                        else if (answer.Payload[1] != 0)
                            sender.ConnectionState = HeartRateSender.ConnectionStateEnum.Disconnected;
                    }
                    catch (Exception)
                    {
                        // nothing to do
                    }
            }
            // Leaves only sender connected: with null or the 5 KHz sender, every connected device
            // is disconnected. Devices are compared by address string.
            lock (MyDevicesInRange)
            {
                foreach (HeartRateSender var in MyDevicesInRange.Values)
                {
                    if (var.ConnectionState != HeartRateSender.ConnectionStateEnum.Disconnected)
                        if (var.Address != null)
                            if ((sender == null) || (sender == FiveKHzSender) || (sender.Address != var.Address))
                                try
                                {
                                    DisconnectSender(var.Address);
                                }
                                catch (Exception)
                                {
                                    // nothing to do
                                }
                }
            }
            // With no sender the service gets 0, MyFiveKHz becomes current and its reading is
            // announced; a non-null sender raises no HeartRateChanged here and only has its value
            // written to the service.
            if (sender == null)
            {
                if (Service_Measures != null)
                    if (((XDOP.schemas_galdevia_org.service.TreadmillMeasures)Service_Measures).SetHeartRateAvailable != null)
                        if (((XDOP.schemas_galdevia_org.service.TreadmillMeasures)Service_Measures).SetHeartRateAvailable.Value)
                            try
                            {
                                Service_Measures.SetHeartRate(0);
                            }
                            catch (Exception)
                            {
                                // do nothing
                            }
                MyCurrentSource = MyFiveKHz;
                if (HeartRateChanged != null)
                    HeartRateChanged(this, new HeartRateEventArgs(MyFiveKHz.CurrentHeartRate));
            }
            else
            {
                MyCurrentSource = sender;
                // Service
                if (Service_Measures != null)
                    if (((XDOP.schemas_galdevia_org.service.TreadmillMeasures)Service_Measures).SetHeartRateAvailable != null)
                        if (((XDOP.schemas_galdevia_org.service.TreadmillMeasures)Service_Measures).SetHeartRateAvailable.Value)
                            try
                            {
                                Service_Measures.SetHeartRate((byte)sender.CurrentHeartRate.Value);
                            }
                            catch (Exception)
                            {
                                // do nothing
                            }
            }
            if (CurrentSenderChanged != null)
                CurrentSenderChanged(this, new EventArgs());
        }

        /// <summary>
        /// Connects a listed device by address without changing the current source; unknown
        /// addresses are ignored. The state goes to Pending before the request, back to
        /// Disconnected on a failed answer, and on success the handle from answer byte 2 is stored.
        /// </summary>
        public void ConnectToSender(string address)
        {
            lock (MyDevicesInRange)
            {
                if (MyDevicesInRange.ContainsKey(address))
                {
                    MyDevicesInRange[address].ConnectionState = HeartRateSender.ConnectionStateEnum.Pending;
                    BGAPIMessage answer = MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateConnect(MyDevicesInRange[address].AddressBytes, MyDevicesInRange[address].AddressType));
                    if (answer == null)
                        MyDevicesInRange[address].ConnectionState = HeartRateSender.ConnectionStateEnum.Disconnected;
                    else if (answer.Payload[0] != 0)
                        MyDevicesInRange[address].ConnectionState = HeartRateSender.ConnectionStateEnum.Disconnected;
                    else if (answer.Payload[1] != 0)
                        MyDevicesInRange[address].ConnectionState = HeartRateSender.ConnectionStateEnum.Disconnected;
                    else
                        MyDevicesInRange[address].connectionHandle = answer.Payload[2];
                }
            }
        }

        /// <summary>
        /// Sends a disconnect for each handle 0 through 9, waiting for each answer; the first
        /// exception stops the rest of the loop and is swallowed.
        /// </summary>
        public void InitDisconnect()
        {
            try
            {
                for (byte i = 0; i < 10; i++)
                    MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateDisconnect(i));
            }
            catch (Exception)
            {
                // nothing to do
            }
        }


        /// <summary>
        /// Closes the stored connection handle of a listed device and resets the sender:
        /// Disconnected, no services or characteristics, and a zero reading with an empty RR list.
        /// Clearing the lists lets the next connection rebuild them from fresh discovery events.
        /// Unknown addresses are ignored.
        /// </summary>
        public void DisconnectSender(string address)
        {
            lock (MyDevicesInRange)
            {
                if (MyDevicesInRange.ContainsKey(address))
                {
                    MyTransport.SendAndReceiveCommand(BGAPIMessage.CreateDisconnect(MyDevicesInRange[address].connectionHandle));
                    MyDevicesInRange[address].ConnectionState = HeartRateSender.ConnectionStateEnum.Disconnected;
                    lock (MyDevicesInRange[address].MyCharacteristics)
                    {
                        MyDevicesInRange[address].MyCharacteristics.Clear();
                    }
                    lock (MyDevicesInRange[address].MyServices)
                    {
                        MyDevicesInRange[address].MyServices.Clear();
                    }
                    MyDevicesInRange[address].SetHeartRate(new SingleHeartRate(0, new List<ushort>(), false, address));
                }
            }
        }
        /// <summary>
        /// Stores a reading in the 5 KHz sender from outside the radio path; HeartRateChanged is
        /// raised only when that sender is current, and the TreadmillMeasures service is not
        /// written here.
        /// </summary>
        public void SetFiveKHzHeartRate(SingleHeartRate newHR)
        {
            MyFiveKHz.SetHeartRate(newHR);
            if (MyCurrentSource != null)
            {
                if (MyCurrentSource == MyFiveKHz)
                    HeartRateChanged(this, new HeartRateEventArgs(MyFiveKHz.CurrentHeartRate));
            }
        }
    }
}
