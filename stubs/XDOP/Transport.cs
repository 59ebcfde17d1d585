// Replacement of the maker's device framework: the serial transport and its wire format (the replacement's own).
//
// Wire: text lines ending in "\n", fields separated by one space, each field percent-encoded (Uri.EscapeDataString).
// Values: numbers in invariant culture, bool True/False, char as itself, byte[] as hex digits.
//   program -> device                          device -> program
//   DESCRIBE <n>                               OK <n> <deviceType> <serviceId> <serviceType> <serviceId> <serviceType> ...
//   CALL <n> <serviceId> <name> <values...>    OK <n> <the values of all arguments after the call> [<return value>]
//   CALL <n> device <attribute>                OK <n> <value>        (a property read is a call without values)
//   SUBSCRIBE <n> <serviceId>                  OK <n> <names of the service's members>; from then on events:
//                                              EVENT <serviceId> <name> <value>
//   any request may be answered ERR <n> <errorCode> <text>  (-> XDOPDeviceException)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using XDOPLib;

namespace XDOP
{
    public class TransportObjectCOM : ITransportObject
    {
        private ConnectionParameterCOM MyParameter;
        private SerialPort MyPort;
        private int MyLock = -1;
        private Thread MyReader;
        private int MyNextRequest;
        private Dictionary<int, string[]> MyAnswers = new Dictionary<int, string[]>();
        private BlockingCollection<string[]> MyEvents = new BlockingCollection<string[]>();
        internal ConnectionStatus Status;
        internal int CallTimeout = 6500;
        internal DeviceDescription Description;
        /// <summary>An event line arrived: service id, name, value.</summary>
        internal event Action<string, string, string> EventReceived;

        private TransportObjectCOM(ConnectionParameterCOM parameter, int transportId)
        {
            MyParameter = parameter;
            Status = new ConnectionStatus(ConnectionStatus.ConnectionStatusFlag.Disconnected, transportId);
        }

        /// <summary>The core's transport for this port and baud rate (made on first use; the port opens when used).</summary>
        public static List<ITransportObject> getIXDOPComs(ConnectionParameterCOM parameter)
        {
            List<TransportObjectCOM> transports = XDOPCore.GetInstance().Transports;
            lock (transports)
            {
                TransportObjectCOM transport = transports.Find(t => t.MyParameter.Port == parameter.Port && t.MyParameter.BaudRate == parameter.BaudRate);
                if (transport == null)
                {
                    transport = new TransportObjectCOM(parameter, transports.Count);
                    transports.Add(transport);
                }
                return new List<ITransportObject> { transport };
            }
        }

        public ConnectionParameterCOM COMParameter { get { return MyParameter; } }

        public string Parameter { get { return MyParameter.Port + "," + MyParameter.BaudRate + "," + MyParameter.DataBits; } }

        internal bool IsOpen { get { return MyPort != null; } }

        internal void Open()
        {
            lock (this)
            {
                if (MyPort != null) return;
                // As a serial port under Windows, a port serves one process at a time: another holder is refused.
                int fd = open(MyParameter.Port, 2 | 0x100);
                if (fd >= 0 && flock(fd, 2 | 4) != 0)
                {
                    close(fd);
                    throw new UnauthorizedAccessException("Access to the port '" + MyParameter.Port + "' is denied.");
                }
                MyLock = fd;
                SerialPort port = new SerialPort(MyParameter.Port, MyParameter.BaudRate, Parity.None, MyParameter.DataBits, StopBits.One);
                port.ReadTimeout = 200;
                try
                {
                    port.Open();
                }
                catch (Exception)
                {
                    Unlock();
                    throw;
                }
                MyPort = port;
                Status.Status = ConnectionStatus.ConnectionStatusFlag.Open;
                MyReader = new Thread(Read);
                MyReader.IsBackground = true;
                MyReader.Name = "XDOP " + MyParameter.Port;
                MyReader.Start(port);
                Thread dispatcher = new Thread(Dispatch);
                dispatcher.IsBackground = true;
                dispatcher.Name = "XDOP events " + MyParameter.Port;
                dispatcher.Start(port);
            }
        }

        internal void Close()
        {
            SerialPort port;
            lock (this)
            {
                if (MyPort == null) return;
                port = MyPort;
                MyPort = null;
                EventReceived = null;
            }
            // The reader ends first: a closed port's number may be reused by the next port opened.
            MyReader.Join();
            port.Close();
            Unlock();
            Status.Status = ConnectionStatus.ConnectionStatusFlag.Disconnected;
        }

        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int flock(int fd, int operation);
        [DllImport("libc")] private static extern int close(int fd);

        private void Unlock()
        {
            if (MyLock >= 0) close(MyLock);
            MyLock = -1;
        }

        /// <summary>Sends one request and waits for its answer; returns the answer's values.</summary>
        internal string[] Request(int timeout, string kind, params string[] fields)
        {
            int n;
            lock (this)
            {
                if (MyPort == null)
                    throw new XDOPAPIException("Port " + MyParameter.Port + " is not open");
                n = ++MyNextRequest;
                StringBuilder line = new StringBuilder(kind + " " + n);
                foreach (string field in fields) line.Append(' ').Append(Uri.EscapeDataString(field ?? ""));
                MyPort.Write(line.Append('\n').ToString());
                Status.LastMessageSent = DateTime.Now;
            }
            string[] answer;
            lock (MyAnswers)
            {
                DateTime end = DateTime.Now.AddMilliseconds(timeout);
                while (!MyAnswers.TryGetValue(n, out answer) && DateTime.Now < end)
                    Monitor.Wait(MyAnswers, end - DateTime.Now);
                MyAnswers.Remove(n);
            }
            if (answer == null)
            {
                if (IsOpen) Status.Status = ConnectionStatus.ConnectionStatusFlag.Disturbed;
                throw new XDOPAPIException("No answer on " + MyParameter.Port + " to " + kind + " " + string.Join(" ", fields), new TimeoutException());
            }
            Status.Status = ConnectionStatus.ConnectionStatusFlag.Connected;
            if (answer[0] == "ERR")
                throw new XDOPDeviceException(int.Parse(answer[2]), answer.Length > 3 ? answer[3] : "");
            string[] values = new string[answer.Length - 2];
            Array.Copy(answer, 2, values, 0, values.Length);
            return values;
        }

        private void Read(object portObject)
        {
            SerialPort port = (SerialPort)portObject;
            byte[] buffer = new byte[4096];
            StringBuilder line = new StringBuilder();
            while (port == MyPort)
            {
                int count;
                try
                {
                    count = port.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException) { continue; }
                catch (Exception)
                {
                    // The port failed while in use (device gone): the connection is given up.
                    lock (this)
                        if (port == MyPort)
                        {
                            MyPort = null;
                            Unlock();
                            Status.Status = ConnectionStatus.ConnectionStatusFlag.Aborted;
                        }
                    return;
                }
                for (int i = 0; i < count; i++)
                    if (buffer[i] != '\n') line.Append((char)buffer[i]);
                    else
                    {
                        Received(Array.ConvertAll(line.ToString().Trim().Split(' '), Uri.UnescapeDataString));
                        line.Length = 0;
                    }
            }
        }

        /// <summary>An event goes to the events; an answer to the request waiting for it; anything else is not ours.</summary>
        private void Received(string[] fields)
        {
            int n;
            if (fields[0] == "EVENT" && fields.Length == 4)
                MyEvents.Add(fields);
            else if ((fields[0] == "OK" || fields[0] == "ERR") && fields.Length > 1 && int.TryParse(fields[1], out n))
                lock (MyAnswers)
                {
                    MyAnswers[n] = fields;
                    Monitor.PulseAll(MyAnswers);
                }
        }

        /// <summary>Hands the events on outside the reader, so that a handler may call the device.</summary>
        private void Dispatch(object port)
        {
            string[] fields;
            while (port == MyPort)
                if (MyEvents.TryTake(out fields, 200))
                {
                    Action<string, string, string> handler = EventReceived;
                    // A handler's failure must not end the events of the port.
                    try { if (handler != null) handler(fields[1], fields[2], fields[3]); }
                    catch (Exception) { }
                }
        }
    }

    /// <summary>Values on the wire (see the top of this file).</summary>
    internal static class Wire
    {
        public static string Encode(object value)
        {
            if (value is byte[]) return BitConverter.ToString((byte[])value).Replace("-", "");
            if (value is float) return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static object Decode(string text, Type type)
        {
            if (type == typeof(byte[]))
            {
                byte[] bytes = new byte[text.Length / 2];
                for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(text.Substring(2 * i, 2), 16);
                return bytes;
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
