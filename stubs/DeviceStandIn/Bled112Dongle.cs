// Stands in for the BLED112 dongle (BGAPI, as BGAPIMessage and BLED112_ frame it) with one heart-rate sensor in range.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    /// <summary>
    /// A packet is four header bytes (0x00 for a command and its response, 0x80 for an event, ORed with the payload
    /// length's high bits; the length's low byte; class; id) and the payload, numbers low byte first. Each command
    /// is answered with a response of its class and id, then the events that follow from it. While discovering, the
    /// sensor's named advertising packet comes every second; once connected it has a heart-rate service (0x180D:
    /// 0x2A37 with its 0x2902 configuration) and a battery service (0x180F: 0x2A19), and with notifications on it
    /// sends its heart rate every second. Standard input: "hr &lt;bpm&gt;" sets the heart rate, "drop" ends the link
    /// from the sensor's side.
    /// </summary>
    class Bled112Dongle
    {
        const byte SystemClass = 0, ConnectionClass = 3, AttClientClass = 4, GapClass = 6, Event = 0x80;
        const byte Link = 0; // the connection handle of the one link
        const ushort PrimaryService = 0x2800, HeartRateValue = 3, HeartRateConfig = 4, BatteryValue = 9;
        static readonly byte[] SensorAddress = { 0x21, 0x43, 0x65, 0x87, 0xA9, 0xCB };
        const string SensorName = "HRM 4711";
        /// <summary>The sensor's attributes: handle, 16-bit type.</summary>
        static readonly ushort[,] Attributes = { { 1, 0x2800 }, { 2, 0x2803 }, { 3, 0x2A37 }, { 4, 0x2902 }, { 5, 0x2803 }, { 6, 0x2A38 }, { 7, 0x2800 }, { 8, 0x2803 }, { 9, 0x2A19 } };
        /// <summary>The sensor's services: first handle, last handle, uuid.</summary>
        static readonly ushort[,] Groups = { { 1, 6, 0x180D }, { 7, 9, 0x180F } };
        /// <summary>Versions of software (major, minor, patch, build), link layer, protocol, hardware.</summary>
        static readonly byte[] Info = { 1, 0, 3, 0, 1, 0, 143, 0, 3, 0, 1, 1 };

        Stream output;
        bool scanning, connected, notifying;
        byte heartRate = 72, battery = 90;

        public static void Run(string port)
        {
            Bled112Dongle dongle = new Bled112Dongle();
            dongle.output = new FileStream(port, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            using (Stream input = new FileStream(port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Console.WriteLine("listening on " + port);
                new Thread(dongle.ReadCommands) { IsBackground = true }.Start();
                new Thread(dongle.Radio) { IsBackground = true }.Start();
                byte[] header = new byte[4];
                while (Read(input, header))
                {
                    byte[] payload = new byte[(header[0] & 7) * 256 + header[1]];
                    if (!Read(input, payload))
                        break;
                    lock (dongle) dongle.Command(header[2], header[3], payload);
                }
            }
        }

        static bool Read(Stream input, byte[] buffer)
        {
            for (int n = 0, got; n < buffer.Length; n += got)
                if ((got = input.Read(buffer, n, buffer.Length - n)) <= 0)
                    return false;
            return true;
        }

        void ReadCommands()
        {
            for (string line; (line = Console.In.ReadLine()) != null; )
            {
                lock (this)
                {
                    if (line.StartsWith("hr "))
                        heartRate = byte.Parse(line.Substring(3).Trim());
                    else if (line.Trim() == "drop" && connected)
                        Disconnected(0x08);
                }
                Console.WriteLine("done " + line);
            }
        }

        /// <summary>Every second: the boot event while idle (Mono's SerialPort.ReadExisting, called when the port is
        /// opened, waits for a byte), the advertising packet while discovering and not connected, the heart rate while
        /// notifying.</summary>
        void Radio()
        {
            while (true)
            {
                lock (this)
                {
                    if (!scanning && !connected)
                        Send(Event, SystemClass, 0, Info);
                    if (scanning && !connected)
                    {
                        List<byte> p = new List<byte> { unchecked((byte)-60), 0 };
                        p.AddRange(SensorAddress);
                        p.AddRange(new byte[] { 0, 0xFF, (byte)(SensorName.Length + 8), 2, 0x01, 0x06, 3, 0x03, 0x0D, 0x18, (byte)(SensorName.Length + 1), 0x09 });
                        p.AddRange(Encoding.ASCII.GetBytes(SensorName));
                        Send(Event, GapClass, 0, p.ToArray());
                    }
                    if (connected && notifying)
                        Send(Event, AttClientClass, 5, new byte[] { Link, Lo(HeartRateValue), Hi(HeartRateValue), 1, 2, 0x00, heartRate });
                }
                Thread.Sleep(1000);
            }
        }

        void Command(byte cls, byte id, byte[] p)
        {
            byte[] ok = { 0, 0 };
            byte[] linkOk = { Link, 0, 0 };
            if (cls == SystemClass && id == 8) // get info
                Send(0, cls, id, Info);
            else if (cls == SystemClass && id == 6) // get connections: how many links it can hold, then the open one
            {
                Send(0, cls, id, new byte[] { 1 });
                if (connected)
                    Status();
            }
            else if (cls == GapClass && (id == 7 || id == 2 || id == 4)) // scan parameters, discover, end procedure
            {
                if (id != 7)
                    scanning = id == 2;
                Send(0, cls, id, ok);
            }
            else if (cls == GapClass && id == 3) // connect to an address
            {
                if (connected || !Same(p, 0, SensorAddress))
                {
                    Send(0, cls, id, new byte[] { 0x81, 0x01, 0xFF }); // refused: nothing to connect to
                    return;
                }
                scanning = false;
                connected = true;
                Send(0, cls, id, new byte[] { 0, 0, Link });
                Status();
            }
            else if (cls == ConnectionClass && id == 0) // disconnect
            {
                bool open = connected && p[0] == Link;
                Send(0, cls, id, new byte[] { p[0], (byte)(open ? 0 : 0x86), (byte)(open ? 0 : 0x01) });
                if (open)
                    Disconnected(0x16);
            }
            else if (cls == AttClientClass && connected && p[0] == Link)
            {
                ushort start = (ushort)(p[1] + p[2] * 256), end = p.Length > 4 ? (ushort)(p[3] + p[4] * 256) : start;
                Send(0, cls, id, linkOk);
                if (id == 1 && p[5] == 2 && p[6] + p[7] * 256 == PrimaryService) // read by group type: the services
                {
                    for (int i = 0; i < Groups.GetLength(0); i++)
                        if (Groups[i, 0] >= start && Groups[i, 1] <= end)
                            Send(Event, cls, 2, new byte[] { Link, Lo(Groups[i, 0]), Hi(Groups[i, 0]), Lo(Groups[i, 1]), Hi(Groups[i, 1]), 2, Lo(Groups[i, 2]), Hi(Groups[i, 2]) });
                    Completed(0);
                }
                else if (id == 3) // find information: the attributes in a handle range
                {
                    for (int i = 0; i < Attributes.GetLength(0); i++)
                        if (Attributes[i, 0] >= start && Attributes[i, 0] <= end)
                            Send(Event, cls, 4, new byte[] { Link, Lo(Attributes[i, 0]), Hi(Attributes[i, 0]), 2, Lo(Attributes[i, 1]), Hi(Attributes[i, 1]) });
                    Completed(0);
                }
                else if (id == 4 && (start == BatteryValue || start == HeartRateValue)) // read by handle: the value
                    Send(Event, cls, 5, start == BatteryValue ? new byte[] { Link, Lo(start), Hi(start), 0, 1, battery } : new byte[] { Link, Lo(start), Hi(start), 0, 2, 0x00, heartRate });
                else if (id == 5 && start == HeartRateConfig && p[3] == 2) // attribute write: notifications on or off
                {
                    notifying = (p[4] & 1) == 1;
                    Completed(start);
                }
                else
                    Send(Event, cls, 1, new byte[] { Link, 0x01, 0x04, Lo(start), Hi(start) }); // procedure completed: failed
            }
            else if (cls == AttClientClass)
                Send(0, cls, id, new byte[] { p.Length > 0 ? p[0] : (byte)0, 0x86, 0x01 }); // no such link
        }

        /// <summary>Connection status: the link, flags (connected, completed), the sensor's address and type, interval, timeout, latency, bonding.</summary>
        void Status()
        {
            List<byte> p = new List<byte> { Link, 0x05 };
            p.AddRange(SensorAddress);
            p.AddRange(new byte[] { 0, 60, 0, 100, 0, 0, 0, 0xFF });
            Send(Event, ConnectionClass, 0, p.ToArray());
        }

        void Disconnected(ushort reason)
        {
            connected = notifying = false;
            Send(Event, ConnectionClass, 4, new byte[] { Link, Lo(reason), Hi(reason) });
        }

        /// <summary>Procedure completed on the link: result 0, the handle concerned.</summary>
        void Completed(ushort handle)
        {
            Send(Event, AttClientClass, 1, new byte[] { Link, 0, 0, Lo(handle), Hi(handle) });
        }

        void Send(byte type, byte cls, byte id, byte[] payload)
        {
            byte[] packet = new byte[payload.Length + 4];
            packet[0] = (byte)(type | (payload.Length >> 8));
            packet[1] = (byte)payload.Length;
            packet[2] = cls;
            packet[3] = id;
            payload.CopyTo(packet, 4);
            output.Write(packet, 0, packet.Length);
            output.Flush();
        }

        static bool Same(byte[] p, int at, byte[] address)
        {
            for (int i = 0; i < address.Length; i++)
                if (p.Length <= at + i || p[at + i] != address[i])
                    return false;
            return true;
        }

        static byte Lo(int n) { return (byte)n; }
        static byte Hi(int n) { return (byte)(n >> 8); }
    }
}
