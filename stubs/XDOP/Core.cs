// Replacement of the maker's device framework, namespace XDOP: connection status, parameters, exceptions, the core.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using XDOPLib;

namespace XDOP
{
    public class ConnectionStatus
    {
        /// <summary>
        /// The four vocabularies of the callers name the same states: names with the same value are one state
        /// (device framework, serial protocol, failsafe worker, main window).
        /// </summary>
        public enum ConnectionStatusFlag
        {
            Connected = 0, CONNECTED = 0, CONNECTION_OPENED = 0, Communicating = 0,
            Open = 1, CONNECTION_OPENING = 1,
            Disturbed = 2, RECONNECT = 2, TimeOut = 2,
            Disconnected = 3, CONNECTION_CLOSED = 3, Closed = 3,
            Aborted = 4, Disposed = 5, Error = 6, TRY_RECONNECT = 7, Not_Updated_Yet = 8, UPDATED = 9
        }

        public delegate void ConnectionStatusFlagChangedHandler(ConnectionStatus status, ConnectionStatusFlag flag);
        public event ConnectionStatusFlagChangedHandler ConnectionStatusFlagChanged;

        private ConnectionStatusFlag MyStatus;
        /// <summary>Id of the transport this status belongs to (-1: none of the core's).</summary>
        public readonly int TransportId;

        public ConnectionStatus(ConnectionStatusFlag status, int transportId)
        {
            MyStatus = status;
            TransportId = transportId;
        }

        public ConnectionStatusFlag Status
        {
            get { return MyStatus; }
            set
            {
                if (MyStatus == value) return;
                MyStatus = value;
                ConnectionStatusFlagChangedHandler handler = ConnectionStatusFlagChanged;
                if (handler != null) handler(this, value);
            }
        }

        public DateTime LastMessageSent { get; set; }
    }

    /// <summary>Times (ms) the wire waits for an answer: to a call, to the question which device is there, to loading a
    /// service (the other values are not used by this replacement).</summary>
    public class ProtocolParameter
    {
        public readonly int CallTimeout, FindTimeout, LoadTimeout;

        public ProtocolParameter(bool flag1, bool flag2, int callTimeout, int findTimeout, int loadTimeout, int value1, int value2)
        {
            CallTimeout = callTimeout;
            FindTimeout = findTimeout;
            LoadTimeout = loadTimeout;
        }
    }

    /// <summary>An error the device answered to a call.</summary>
    public class XDOPDeviceException : Exception
    {
        private int MyErrorCode;
        public XDOPDeviceException(int errorCode, string message) : base(message) { MyErrorCode = errorCode; }
        public int ErrorCode { get { return MyErrorCode; } }
    }

    /// <summary>An error of the framework itself (nothing found, port not usable, ...).</summary>
    public class XDOPAPIException : Exception
    {
        public XDOPAPIException(string message) : base(message) { }
        public XDOPAPIException(string message, Exception inner) : base(message, inner) { }
    }

    public class ConnectionException : Exception
    {
        public enum ErrorCodes { ExchangeError }
        private ErrorCodes MyErrorCode;
        public ConnectionException(ErrorCodes errorCode, string message) : base(message) { MyErrorCode = errorCode; }
        public ErrorCodes ErrorCode { get { return MyErrorCode; } }
    }

    public class ConnectionParameterCOM
    {
        public readonly int BaudRate, DataBits;
        private string MyPort;
        public ConnectionParameterCOM(string port, int baudRate, int dataBits)
        {
            MyPort = port; BaudRate = baudRate; DataBits = dataBits;
        }
        public string Port { get { return MyPort; } }
    }

    /// <summary>What a device told about itself: its type and its services.</summary>
    public class DeviceDescription : IDeviceInformation
    {
        public class Service
        {
            public string ServiceId;
            public string ServiceType { get; set; }
            public int ServiceIndex { get; set; }
        }

        public string DeviceType { get; set; }
        public string DeviceIndex { get; set; }
        public IEnumerable<Service> ServiceList { get; set; }
    }

    /// <summary>Holds the open transports; their index is the transport id.</summary>
    public class XDOPCore
    {
        private static XDOPCore MyInstance = new XDOPCore();
        internal readonly List<TransportObjectCOM> Transports = new List<TransportObjectCOM>();

        public static XDOPCore GetInstance() { return MyInstance; }

        /// <summary>Device descriptions are kept as .bin files in DescriptionCachePath.</summary>
        public bool UseDescriptionCache { get; set; }
        public string DescriptionCachePath { get; set; }

        public int GetTransportId(ITransportObject transport)
        {
            lock (Transports) return Transports.IndexOf(transport as TransportObjectCOM);
        }

        /// <summary>Asks the device again for the events of one of its services.</summary>
        public void Subscribe(int transportId, int deviceIndex, int serviceIndex)
        {
            TransportObjectCOM transport;
            lock (Transports) transport = Transports[transportId];
            foreach (DeviceDescription.Service service in transport.Description.ServiceList)
                if (service.ServiceIndex == serviceIndex)
                    transport.Request(transport.CallTimeout, "SUBSCRIBE", service.ServiceId);
        }

        public void DisposeAllTransportObjects()
        {
            lock (Transports)
            {
                foreach (TransportObjectCOM transport in Transports) transport.Close();
                Transports.Clear();
            }
        }

        /// <summary>Stands in for the maker's diagnosis tool: lists the transports and their state.</summary>
        public void ShowDiagnoseTool()
        {
            string text = "";
            lock (Transports)
                foreach (TransportObjectCOM transport in Transports)
                    text += GetTransportId(transport) + ": " + transport.Parameter + " " + (transport.IsOpen ? transport.Status.Status.ToString() : "closed") + Environment.NewLine;
            MessageBox.Show(text.Length > 0 ? text : "No transports.", "XDOP");
        }
    }
}
