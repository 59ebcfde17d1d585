// Stands in for the treadmill's V1 (MCU2/3) or V2 (MCU4) board: the RalmeTro serial protocol, its keys, displays and LEDs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace DeviceStandIn
{
    /// <summary>
    /// A frame is SOH, a three-character header, the data, two checksum digits (the sum of header and
    /// data bytes modulo 100) and ETB. A frame received is answered with NACK on a wrong checksum, else
    /// with ACK and a frame of the same header; a NACK to that frame has it sent again. A value sent with
    /// a command is kept (numbers only) and is the answer when the command comes without data.
    /// </summary>
    public class RalmeTroBoard
    {
        private const byte SOH = 0x01, ACK = 0x06, NACK = 0x15, ETB = 0x17, GS = 0x1D;
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        private static readonly Regex Number = new Regex(@"^-?\d*\.?\d+$");

        private readonly SerialPort port;
        private readonly int version;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private char heldKey;
        private byte[] lastAnswer;
        private string corruptNext;
        private string[] renameNext;

        public RalmeTroBoard(string portName, int version)
        {
            port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
            this.version = version;
            values["V00"] = version + "03";
            values["S01"] = values["S02"] = "0.00";
            values["S04"] = "20.00";
            values["E01"] = values["E03"] = "0.0";
            values["T00"] = values["T10"] = "00:00:00";
        }

        /// <summary>Answers frames until the port goes away. A line "corrupt &lt;header&gt;" on standard
        /// input spoils one data byte of the next answer to that header (its checksum no longer fits); a line
        /// "rename &lt;header&gt; &lt;other&gt;" sends the next answer to that header under the other one.</summary>
        public void Run()
        {
            new Thread(ReadCommands) { IsBackground = true }.Start();
            port.Open();
            Console.WriteLine("listening on " + port.PortName);
            List<byte> frame = null;
            try
            {
                while (true)
                {
                    byte b = (byte)port.ReadByte();
                    if (b == SOH)
                        frame = new List<byte>();
                    else if (frame == null && b == NACK && lastAnswer != null)
                        port.Write(lastAnswer, 0, lastAnswer.Length);
                    if (frame == null)
                        continue;
                    frame.Add(b);
                    if (b == ETB)
                    {
                        Answer(frame);
                        frame = null;
                    }
                }
            }
            catch (IOException)
            {
                // the other end of the line is gone
            }
        }

        private void ReadCommands()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.StartsWith("corrupt "))
                    lock (values) corruptNext = line.Substring(8).Trim();
                if (line.StartsWith("rename "))
                    lock (values) renameNext = line.Substring(7).Trim().Split(' ');
                Console.WriteLine("done " + line);
            }
        }

        private void Answer(List<byte> frame)
        {
            int n = frame.Count;
            string text = Encoding.ASCII.GetString(frame.ToArray());
            if (n < 7 || Checksum(frame, n - 3) != text.Substring(n - 3, 2))
            {
                port.Write(new byte[] { NACK }, 0, 1);
                return;
            }
            port.Write(new byte[] { ACK }, 0, 1);
            string header = text.Substring(1, 3);
            byte[] answer;
            lock (values)
            {
                string framed = header;
                if (renameNext != null && header == renameNext[0])
                {
                    framed = renameNext[1];
                    renameNext = null;
                }
                answer = lastAnswer = Frame(framed, Handle(header, text.Substring(4, n - 7)));
                if (header == corruptNext)
                {
                    corruptNext = null;
                    answer = (byte[])answer.Clone();
                    answer[4] ^= 1;
                }
            }
            port.Write(answer, 0, answer.Length);
        }

        private static string Checksum(IList<byte> frame, int end)
        {
            int sum = 0;
            for (int i = 1; i < end; i++)
                sum += frame[i];
            return (sum % 100).ToString("D2");
        }

        private static byte[] Frame(string header, string data)
        {
            List<byte> frame = new List<byte> { SOH };
            foreach (char c in header + data)
                frame.Add((byte)c);
            frame.AddRange(Encoding.ASCII.GetBytes(Checksum(frame, frame.Count)));
            frame.Add(ETB);
            return frame.ToArray();
        }

        private string Handle(string header, string data)
        {
            switch (header)
            {
                case "U00": // V1 key: + - U D S pressed, R E H released
                case "U10": // V2 key: the key and P (pressed) or R (released)
                    if (data.Length > 0)
                        Key(data[0], header == "U10" ? data.EndsWith("R") : "REH".IndexOf(data[0]) >= 0);
                    return data;
                case "U01": case "U02": case "U03": case "U04":
                case "U11": case "U12": case "U13": case "U14": case "U15": case "U16":
                    return Display(header[2] - '1');
                case "U05":
                    return Display(0) + Display(1) + Display(2) + Display(3);
                case "U17":
                    return Leds();
                case "U18":
                    return Display(0) + Display(1) + Display(2) + Display(3) + Display(4) + Display(5) + Leds();
                case "S00":
                    return Speed > 0 ? "1" : "0";
                case "T00":
                case "T10":
                    return values[header];
            }
            if (data.Length > 0 && Number.IsMatch(data))
                Set(header, data);
            string value;
            return values.TryGetValue(header, out value) ? value : "0";
        }

        private double Speed { get { return double.Parse(values["S02"], Invariant); } }
        private double Grade { get { return double.Parse(values["E03"], Invariant); } }

        private void Set(string header, string value)
        {
            values[header] = value;
            // the belt and the elevator reach their targets at once
            if (header == "S02") values["S01"] = value;
            if (header == "E03") values["E01"] = value;
        }

        private void Key(char key, bool released)
        {
            heldKey = released ? ' ' : key;
            if (released) return;
            switch (key)
            {
                case '+': Set("S02", (Speed + 0.1).ToString("0.00", Invariant)); break;
                case '-': Set("S02", Math.Max(0, Speed - 0.1).ToString("0.00", Invariant)); break;
                case 'U': Set("E03", (Grade + 0.5).ToString("0.0", Invariant)); break;
                case 'D': Set("E03", Math.Max(0, Grade - 0.5).ToString("0.0", Invariant)); break;
                case 'S': Set("S02", "0.00"); break;
            }
        }

        /// <summary>Display i, in the order U01-U04 (V1: UL UR LL LR) and U11-U16 (V2: UL LL UM LM UR LR):
        /// speed, time, distance, grade in percent, (blank), grade in degrees. Speed blinks while + or -
        /// is held, the grade while U or D is held.</summary>
        private string Display(int i)
        {
            string[] shown = { Fixed(Speed, 2), values["T00"].Substring(3), Fixed(double.Parse(values.ContainsKey("D00") ? values["D00"] : "0", Invariant), 0),
                               Fixed(Grade, 1), "    ", Fixed(Math.Atan(Grade / 100) * 180 / Math.PI, 1) };
            bool blink = i == 0 ? "+-".IndexOf(heldKey) >= 0 : (i == 3 || i == 5) && "UD".IndexOf(heldKey) >= 0;
            if (version == 1)
            {
                // characters with the high bit set blink; a group ends with GS
                StringBuilder group = new StringBuilder();
                foreach (char c in shown[i])
                    group.Append(blink ? (char)(c | 0x80) : c);
                return group.Append((char)GS).ToString();
            }
            // four characters, then hex digits: blinking digits, points (1, 2 middle, 4, 8 colon), blinking points
            string digits = "";
            int points = 0;
            foreach (char c in shown[i])
                if (c == ':') points |= 8;
                else if (c == '.') points |= digits.Length == 1 ? 1 : digits.Length == 2 ? 2 : 4;
                else digits += c;
            return digits + (blink ? "F" : "0") + points.ToString("X") + "0";
        }

        /// <summary>Four digits of value with its decimals after a point, e.g. " 5.50".</summary>
        private static string Fixed(double value, int decimals)
        {
            string text = Math.Round(value * Math.Pow(10, decimals)).ToString(new string('0', decimals + 1), Invariant);
            return decimals > 0 ? text.Insert(text.Length - decimals, ".").PadLeft(5) : text.PadLeft(4);
        }

        /// <summary>One hex digit per LED group, the lit LED's index (+10 blinking): manual mode (blinking
        /// while the belt stands), m/s (the unit the board keeps and shows), km, percent.</summary>
        private string Leds()
        {
            return (Speed > 0 ? "5" : "F") + "0245" + "0000";
        }
    }
}
