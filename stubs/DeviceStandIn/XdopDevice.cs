// Stands in for an XDOP treadmill (kinds mcu4, mcu5, ladder: MCU4Treadmill, MCU5Treadmill, MCU5Ladder) on one end of a
// pseudo terminal, speaking the XDOP replacement's own wire (described at the top of stubs/XDOP/Transport.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace DeviceStandIn
{
    class XdopDevice
    {
        const string IdPrefix = "urn:schemas-galdevia-org:serviceId:", TypePrefix = "urn:schemas-galdevia-org:service:";
        const double MinSpeed = 0.5, MaxSpeed = 25, MaxGrade = 25, Tick = 0.1;
        /// <summary>The device's tests and their numbers.</summary>
        static readonly string[] Tests = { "UKK", "Stepper", "Conconi", "Cooper", "Ramp", "Gardner" };
        static readonly int[] TestNumbers = { 1, 2, 3, 7, 10, 11 };
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Service id (after IdPrefix), service type, the calls it offers beside reading its values.</summary>
        static readonly string[][] AllServices =
        {
            new[] { "GeneralConfig", TypePrefix + "TreadmillGeneralConfig:1", "GetDefaultType GetFirmwareVersion GetType SetFailSafeTimeout GetOEMCode SetOEMCode GetSerialNumber SetSerialNumber GetLockMask SetProtocolParams GetErrors" },
            new[] { "UserControl", TypePrefix + "TreadmillUserControl:1", "StartManual StartProfile StartHeartRateControl StartTestConconi StartTestCooper StartTestGardner StartTestProfile StartTestRamp StartTestStepper StartTestUKK Stop QuickStop Pause Cooldown IncSpeed DecSpeed IncGrade DecGrade GetPersonData SetPersonData GetProfListSize GetProfListEntry GetTestListSize GetTestListEntry GetProfileStatus GetTestStatus ShowNextStep" },
            new[] { "Options", TypePrefix + "TreadmillOptions:1", "GetOption SetOption GetListSize GetListEntry GetVersion" },
            new[] { "DirectControl", TypePrefix + "TreadmillDirectControl:1", "SetDriveSpeed SetAcceleration SetElevatorGrade GetDriveStatus GetElevatorStatus GetDriveSpeedRange GetDriveAccelDecelRange GetElevatorGradeRange" },
            new[] { "Terminal", "urn:schemas-coscom-org:service:TerminalLCD6x4Panel:1", "KeyDown KeyUp Beep SetModeLED SetSpeedUnit SetGradeUnit SetDistanceUnit GetSpeedUnit GetGradeUnit GetDistanceUnit" },
            new[] { "Measures", TypePrefix + "TreadmillMeasures:1", "ResetDistance ResetEnergy ResetTime SetEventMask SetHeartRate" },
            new[] { "MCU5FlashUpdate", TypePrefix + "MCU5FlashUpdate:1", "ShowUpdateScreen StartUpdate WriteBuffer SoftReset GetDefaultType GetFirmwareVersion" },
            new[] { "TangoBP", TypePrefix + "SunTechTangoStressBPBridge:1", "" },
            new[] { "Profiles", TypePrefix + "TreadmillProfileEditor:1", "" },
            new[] { "Logger", TypePrefix + "DataLogger:1", "" },
        };

        string DeviceType;
        string[][] Services;
        Dictionary<string, string> Attributes = new Dictionary<string, string>();
        /// <summary>The values the device sends events of ("Service.Name"), and the last value sent of each.</summary>
        Dictionary<string, string> State = new Dictionary<string, string>(), Sent = new Dictionary<string, string>();
        /// <summary>Values set by calls, answered to the matching Get call ("Service.Name").</summary>
        Dictionary<string, string[]> Kept = new Dictionary<string, string[]>();
        HashSet<string> Subscribed = new HashSet<string>();
        StreamWriter Output;
        DateTime LastRequest = DateTime.Now;
        double Seconds;
        int Ticks;

        public static void Run(string kind, string port)
        {
            XdopDevice device = new XdopDevice(kind);
            device.Output = new StreamWriter(new FileStream(port, FileMode.Open, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true, NewLine = "\n" };
            using (StreamReader input = new StreamReader(new FileStream(port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Console.WriteLine("listening on " + port);
                new Thread(device.Run) { IsBackground = true }.Start();
                new Thread(device.ReadCommands) { IsBackground = true }.Start();
                for (string line; (line = input.ReadLine()) != null; )
                    if (line.Trim().Length > 0)
                        lock (device) device.Request(line.Trim().Split(' ').Select(Uri.UnescapeDataString).ToArray());
            }
        }

        /// <summary>Commands on standard input: "pages" answers the numbers of the flash pages the last update took over, in order;
        /// "lockmask &lt;hex&gt;" sets the lock mask (the modes the device's lock refuses) and answers "done".</summary>
        void ReadCommands()
        {
            for (string line; (line = Console.In.ReadLine()) != null; )
                lock (this)
                {
                    if (line.StartsWith("lockmask ")) Kept["GeneralConfig.LockMask"] = new[] { line.Substring(9).Trim() };
                    Console.WriteLine(line.Trim() == "pages" ? "pages " + string.Join(" ", Get("MCU5FlashUpdate.Flashed", new string[0])) : line.StartsWith("lockmask ") ? "done" : "unknown " + line);
                }
        }

        XdopDevice(string kind)
        {
            string model = kind == "mcu4" ? "MCU4Treadmill" : kind == "mcu5" ? "MCU5Treadmill" : "MCU5Ladder";
            DeviceType = "urn:schemas-galdevia-org:device:" + model + ":1";
            Services = AllServices.Take(kind == "mcu4" ? 6 : AllServices.Length).ToArray();
            string firmware = kind == "mcu4" ? "4.6.0.3" : "5.2.1.0", serial = kind == "mcu4" ? "40000417" : "50000523";
            string[] names = { "UniqueDeviceName", "Description", "EPC", "FriendlyName", "ManufacturerName", "ManufacturerURL", "ModelName", "ModelNumber", "ModelURL", "SerialNumber" };
            string[] values = { "uuid:" + model + "-" + serial, model + " stand-in", "", model, "stand-in", "", model, kind, "", serial };
            for (int i = 0; i < names.Length; i++) Attributes[names[i]] = values[i];
            foreach (string name in "ActualSpeed FinalSpeed DriveStatus ActualGrade FinalGrade ElevatorStatus".Split(' ')) State["DirectControl." + name] = "0";
            State["DirectControl.Acceleration"] = "1";
            foreach (string name in "Mode ControlStatus Step HrcStatus NextStepCountdown".Split(' ')) State["UserControl." + name] = "0";
            foreach (string name in "Distance Time HeartRate Energy MET Power".Split(' ')) State["Measures." + name] = "0";
            State["GeneralConfig.Error"] = "0";
            State["MCU5FlashUpdate.UpdatePageCountdown"] = "0";
            State["Terminal.BlinkState"] = "False";
            State["Terminal.BuzzerTime"] = "0";
            State["Terminal.KeyState"] = "00";
            Kept["GeneralConfig.FirmwareVersion"] = Kept["MCU5FlashUpdate.FirmwareVersion"] = new[] { firmware };
            Kept["GeneralConfig.DefaultType"] = Kept["GeneralConfig.Type"] = Kept["MCU5FlashUpdate.DefaultType"] = new[] { firmware.Substring(0, 1), "0" };
            Kept["GeneralConfig.SerialNumber"] = new[] { "G", "D", "V", serial };
            Kept["GeneralConfig.OEMCode"] = new[] { "1" };
            Kept["GeneralConfig.LockMask"] = new[] { "00000000" };
            Kept["GeneralConfig.FailSafeTimeout"] = new[] { "0" };
            Kept["DirectControl.DriveSpeedRange"] = new[] { Text(MinSpeed), Text(MaxSpeed) };
            Kept["DirectControl.DriveAccelDecelRange"] = new[] { "1", "10", "0.1", "2" };
            Kept["DirectControl.ElevatorGradeRange"] = new[] { "0", Text(MaxGrade) };
            Kept["UserControl.PersonData"] = new[] { "M", "30", "75", "175" };
            Kept["UserControl.ProfListSize"] = new[] { "3" };
            Kept["UserControl.TestListSize"] = new[] { Tests.Length.ToString() };
            Kept["Options.Version"] = new[] { "1.0" };
            // The options of html\MCU4-5 Options Map.xml by level and number: value, min, max (device units).
            foreach (string option in "U1 0 0 1,U2 250 5 250,U3 1 0 1,U4 150 0 250,A1 0 0 1,A2 250 5 400,A3 1 0 1,A4 1234 0 65535".Split(','))
                Kept["Options." + option.Substring(0, 2)] = option.Substring(3).Split(' ');
            Kept["Terminal.ModeLED"] = new[] { "0", "False" };
            Kept["Terminal.SpeedUnit"] = Kept["Terminal.GradeUnit"] = Kept["Terminal.DistanceUnit"] = new[] { "0" };
            Show();
        }

        static string Text(double value) { return Math.Round(value, 6).ToString(Inv); }
        double Number(string key) { return double.Parse(State[key], Inv); }
        void Put(string key, double value) { State[key] = Text(value); }
        string Id(string[] service) { return IdPrefix + service[0]; }

        void Send(params string[] fields)
        {
            Output.WriteLine(string.Join(" ", fields.Select(Uri.EscapeDataString)));
        }

        void Request(string[] f)
        {
            LastRequest = DateTime.Now;
            try
            {
                if (f[0] == "DESCRIBE")
                    Send(new[] { "OK", f[1], DeviceType }.Concat(Services.SelectMany(s => new[] { Id(s), s[1] })).ToArray());
                else if (f[0] == "SUBSCRIBE")
                {
                    string[] service = Services.First(s => Id(s) == f[2]);
                    Subscribed.Add(service[0]);
                    List<string> keys = State.Keys.Where(k => k.StartsWith(service[0] + ".")).ToList();
                    Send(new[] { "OK", f[1] }.Concat(keys.Select(k => k.Substring(service[0].Length + 1)))
                        .Concat(service[2].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
                    // the service's values follow at once, before the answer to any later request
                    foreach (string key in keys)
                    {
                        Send("EVENT", Id(service), key.Substring(service[0].Length + 1), State[key]);
                        Sent[key] = State[key];
                    }
                }
                else if (f[2] == "device")
                    Send("OK", f[1], Attributes[f[3]]);
                else
                {
                    string service = Services.First(s => Id(s) == f[2])[0];
                    string[] values = Call(service, f[3], f.Skip(4).ToArray());
                    // The answer: the values of all arguments after the call, then the return value (the first of them).
                    Send(new[] { "OK", f[1] }.Concat(values).Concat(values.Take(1)).ToArray());
                }
            }
            catch (DeviceError e)
            {
                Send("ERR", f[1], e.Code.ToString(), e.Message);
            }
            catch (Exception e)
            {
                Send("ERR", f[1], "401", e.Message);
            }
        }

        class DeviceError : Exception
        {
            public int Code;
            public DeviceError(int code, string message) : base(message) { Code = code; }
        }

        string[] Call(string service, string name, string[] a)
        {
            string key = service + "." + name;
            switch (key)
            {
                case "DirectControl.SetDriveSpeed":
                    Put("DirectControl.FinalSpeed", Math.Min(double.Parse(a[0], Inv), MaxSpeed));
                    if (a[1] == "0") State["DirectControl.Acceleration"] = a[2];
                    else Put("DirectControl.Acceleration", 0.2 * int.Parse(a[1]));
                    return a;
                case "DirectControl.SetAcceleration": State["DirectControl.Acceleration"] = a[0]; return a;
                case "DirectControl.SetElevatorGrade": Put("DirectControl.FinalGrade", Math.Min(double.Parse(a[0], Inv), MaxGrade)); return a;
                case "DirectControl.GetDriveStatus": return new[] { "DriveStatus", "ActualSpeed", "FinalSpeed", "Acceleration" }.Select(n => State["DirectControl." + n]).ToArray();
                case "DirectControl.GetElevatorStatus": return new[] { "ElevatorStatus", "ActualGrade", "FinalGrade" }.Select(n => State["DirectControl." + n]).ToArray();
                case "Terminal.KeyDown":
                    State["Terminal.KeyState"] = (1 << Math.Max(0, "SEUD+-".IndexOf(a[0]))).ToString("X2");
                    Key(a[0][0]);
                    return a;
                case "Terminal.KeyUp": State["Terminal.KeyState"] = "00"; return a;
                case "Terminal.Beep": State["Terminal.BuzzerTime"] = a[0]; return a;
                case "UserControl.StartManual": Start(2, MinSpeed); return a;
                case "UserControl.StartProfile":
                    // the first step ends 200 m on (the step end that GetProfileStatus answers, until SetProfileStepInterval moves it)
                    Kept["UserControl.Profile"] = a;
                    Kept["UserControl.ProfileStepInterval"] = new[] { Text(Math.Floor(Number("Measures.Distance")) + 200) };
                    Start(3, MinSpeed);
                    return a;
                case "UserControl.StartHeartRateControl": Kept["UserControl.Hrc"] = a; Start(4, MinSpeed); return a;
                case "UserControl.Cooldown": Start(2, double.Parse(a[0], Inv)); State["DirectControl.FinalGrade"] = a[1]; return a;
                case "UserControl.Stop": Stop(false); return a;
                case "UserControl.QuickStop": Stop(true); return a;
                case "UserControl.Pause": State["UserControl.ControlStatus"] = "2"; Put("DirectControl.FinalSpeed", 0); return a;
                // The belt runs up (to the top speed) or down (to a stop) with the acceleration of the index, until HoldSpeed.
                case "UserControl.IncSpeed":
                case "UserControl.DecSpeed":
                    Put("DirectControl.FinalSpeed", name == "IncSpeed" ? MaxSpeed : 0);
                    Put("DirectControl.Acceleration", 0.2 * int.Parse(a[0]));
                    return a;
                case "UserControl.IncGrade": Key('U'); return a;
                case "UserControl.DecGrade": Key('D'); return a;
                case "UserControl.HoldSpeed": State["DirectControl.FinalSpeed"] = State["DirectControl.ActualSpeed"]; return a;
                case "UserControl.HoldGrade": State["DirectControl.FinalGrade"] = State["DirectControl.ActualGrade"]; return a;
                case "UserControl.ProfileStepForward":
                case "UserControl.TestCooperStepForward":
                case "UserControl.StartNextStepperTestInterval": Put("UserControl.Step", Number("UserControl.Step") + 1); return a;
                case "UserControl.ProfileStepBack":
                case "UserControl.TestCooperStepBack": Put("UserControl.Step", Math.Max(1, Number("UserControl.Step") - 1)); return a;
                case "UserControl.ShowNextStep": Kept["UserControl.NextStepStatus"] = a; State["UserControl.NextStepCountdown"] = a[3]; return a;
                case "UserControl.GetProfListEntry": return new[] { a[0], (int.Parse(a[0]) + 1).ToString(), "0", "True" };
                case "UserControl.GetTestListEntry": return new[] { a[0], Tests[int.Parse(a[0])], TestNumbers[int.Parse(a[0])].ToString(), "0", "True" };
                case "UserControl.StartTestProfile": Kept["UserControl.Test"] = new[] { "Profile " + a[0], a[0], "0" }; Start(5, MinSpeed); return a;
                case "UserControl.GetProfileStatus":
                    string[] profile = Kept.ContainsKey("UserControl.Profile") ? Kept["UserControl.Profile"] : a;
                    return new[] { profile[0], State["UserControl.Step"], State["DirectControl.FinalSpeed"], State["DirectControl.FinalGrade"], "0", "0", Get("UserControl.ProfileStepInterval", a.Skip(6).ToArray())[0] };
                case "UserControl.GetTestStatus":
                    string[] test = Get("UserControl.Test", new[] { "", "0", "0" });
                    return new[] { test[0], test[1], test[2], State["UserControl.Step"] };
                case "UserControl.GetHRCStatus":
                    string[] hrc = Get("UserControl.Hrc", new[] { "0", a[3], a[2] });
                    return new[] { State["Measures.HeartRate"], State["UserControl.HrcStatus"], hrc[2], hrc[1] };
                case "Measures.ResetDistance": Put("Measures.Distance", 0); return a;
                case "Measures.ResetEnergy": Put("Measures.Energy", 0); return a;
                case "Measures.ResetTime": Seconds = 0; Put("Measures.Time", 0); return a;
                case "Measures.SetHeartRate": State["Measures.HeartRate"] = a[0]; return a;
                case "GeneralConfig.SetFailSafeTimeout":
                    string old = Kept["GeneralConfig.FailSafeTimeout"][0];
                    Kept["GeneralConfig.FailSafeTimeout"] = new[] { a[0] };
                    return new[] { a[0], old };
                case "Options.GetOption":
                    string[] option = Get("Options." + a[0] + a[1], new[] { "0", "0", "255" });
                    return new[] { a[0], a[1], option[0], option[1], option[2] };
                case "Options.SetOption":
                    string[] range = Get("Options." + a[0] + a[1], new[] { "0", "0", "255" });
                    if (Number("DirectControl.ActualSpeed") > 0) throw new DeviceError(800, "switch to idle mode first");
                    if (int.Parse(a[2]) < int.Parse(range[1]) || int.Parse(a[2]) > int.Parse(range[2])) throw new DeviceError(127, "value out of range");
                    Kept["Options." + a[0] + a[1]] = new[] { a[2], range[1], range[2] };
                    return a;
                // List 0 of a level: its option numbers, as entries 1 to size - 1; the options have no other lists.
                case "Options.GetListSize": return new[] { a[0], a[1], (a[1] == "0" ? OptionNumbers(a[0]).Length + 1 : 0).ToString() };
                case "Options.GetListEntry": return new[] { a[0], a[1], a[2], OptionNumbers(a[0])[int.Parse(a[2]) - 1] };
                case "MCU5FlashUpdate.ShowUpdateScreen":
                    if (State["UserControl.Mode"] != "0") throw new DeviceError(800, "switch to idle mode first");
                    Kept["MCU5FlashUpdate.Pages"] = new string[0];
                    Kept.Remove("MCU5FlashUpdate.ImageVersion");
                    return a;
                case "MCU5FlashUpdate.WriteBuffer":
                    // A page is 128 bytes and their sum (modulo 256); a page whose sum does not match is refused (commError 1).
                    byte[] page = Enumerable.Range(0, a[1].Length / 2).Select(i => Convert.ToByte(a[1].Substring(2 * i, 2), 16)).ToArray();
                    if (page.Length != 129 || (byte)page.Take(128).Sum(b => b) != page[128]) return new[] { a[0], a[1], a[2], a[3], "1" };
                    Kept["MCU5FlashUpdate.Pages"] = Get("MCU5FlashUpdate.Pages", new string[0]).Concat(new[] { a[0] }).ToArray();
                    if (!Kept.ContainsKey("MCU5FlashUpdate.ImageVersion")) Kept["MCU5FlashUpdate.ImageVersion"] = new[] { new string(page.Take(128).TakeWhile(b => b != 0xFF).Select(b => (char)b).ToArray()) };
                    return new[] { a[0], a[1], a[2], a[3], "0" };
                case "MCU5FlashUpdate.StartUpdate": State["MCU5FlashUpdate.UpdatePageCountdown"] = Get("MCU5FlashUpdate.Pages", new string[0]).Length.ToString(); return a;
                case "MCU5FlashUpdate.SoftReset": Stop(true); return a;
            }
            if (a.Length == 0 && State.ContainsKey(key))
                return new[] { State[key] };
            if (name.StartsWith("Set") && a.Length > 0)
            {
                Kept[service + "." + name.Substring(3)] = a;
                return a;
            }
            if (name.StartsWith("StartTest"))
            {
                int index = Array.IndexOf(Tests, name.Substring(9));
                Kept["UserControl.Test"] = new[] { Tests[index], TestNumbers[index].ToString(), "0" };
                Start(5, MinSpeed);
                return a;
            }
            if (name.StartsWith("Get"))
                return Get(service + "." + name.Substring(3), a);
            throw new DeviceError(401, "no member " + name);
        }

        /// <summary>The numbers of a level's options ("U" or "A"), in order.</summary>
        string[] OptionNumbers(string level)
        {
            return Kept.Keys.Where(k => k.StartsWith("Options." + level)).Select(k => k.Substring(9)).OrderBy(int.Parse).ToArray();
        }

        /// <summary>The values kept for a Get call (as many as it has arguments), else the arguments as they came.</summary>
        string[] Get(string key, string[] a)
        {
            string[] kept;
            if (!Kept.TryGetValue(key, out kept) || kept.Length < a.Length) return a;
            return a.Length == 0 ? kept : kept.Take(a.Length).ToArray();
        }

        /// <summary>Modes: 0 idle, 1 emergency stop, 2 manual, 3 profile, 4 heart rate control, 5 test; each lights its mode LED.</summary>
        void Start(int mode, double speed)
        {
            Put("UserControl.Mode", mode);
            State["UserControl.ControlStatus"] = "1";
            State["UserControl.Step"] = "1";
            Kept["Terminal.ModeLED"] = new[] { (mode - 1).ToString(), "False" };
            Put("DirectControl.FinalSpeed", Math.Max(speed, MinSpeed));
        }

        void Stop(bool quick)
        {
            State["UserControl.ControlStatus"] = State["UserControl.Step"] = "0";
            State["UserControl.Mode"] = quick ? "1" : "0";
            Kept["Terminal.ModeLED"] = new[] { "0", "False" };
            Put("DirectControl.FinalSpeed", 0);
            if (quick) Put("DirectControl.ActualSpeed", 0);
        }

        /// <summary>The panel's keys: S stops (also from an emergency stop), E starts manual when idle, + - speed, U D grade.</summary>
        void Key(char key)
        {
            double speed = Number("DirectControl.FinalSpeed"), grade = Number("DirectControl.FinalGrade");
            if (key == 'S') Stop(false);
            else if (key == 'E' && State["UserControl.Mode"] == "0") Start(2, MinSpeed);
            else if (key == '+' || key == '-')
                Put("DirectControl.FinalSpeed", Math.Max(0, Math.Min(MaxSpeed, speed + (key == '+' ? 0.1 : -0.1))));
            else if (key == 'U' || key == 'D')
                Put("DirectControl.FinalGrade", Math.Max(0, Math.Min(MaxGrade, grade + (key == 'U' ? 0.5 : -0.5))));
        }

        static double Approach(double value, double target, double step)
        {
            return value < target ? Math.Min(target, value + step) : Math.Max(target, value - step);
        }

        /// <summary>Every 100 ms: belt and elevator move towards their targets, measures count, displays and events follow.</summary>
        void Run()
        {
            while (true)
            {
                Thread.Sleep((int)(Tick * 1000));
                lock (this)
                {
                    Ticks++;
                    double timeout = double.Parse(Kept["GeneralConfig.FailSafeTimeout"][0], Inv) / 10;
                    if (timeout > 0 && Number("DirectControl.ActualSpeed") > 0 && (DateTime.Now - LastRequest).TotalSeconds > timeout)
                    {
                        // a lapsed failsafe stops the belt and is off until it is set again
                        Stop(true);
                        State["GeneralConfig.Error"] = "1";
                        Kept["GeneralConfig.FailSafeTimeout"] = new[] { "0" };
                    }
                    double speed = Approach(Number("DirectControl.ActualSpeed"), Number("DirectControl.FinalSpeed"), Number("DirectControl.Acceleration") * Tick);
                    double grade = Approach(Number("DirectControl.ActualGrade"), Number("DirectControl.FinalGrade"), Tick);
                    Put("DirectControl.ActualSpeed", speed);
                    Put("DirectControl.ActualGrade", grade);
                    State["DirectControl.DriveStatus"] = speed != Number("DirectControl.FinalSpeed") ? "2" : speed > 0 ? "1" : "0";
                    State["DirectControl.ElevatorStatus"] = grade != Number("DirectControl.FinalGrade") ? "2" : "0";
                    if (speed > 0)
                    {
                        // Speeds in m/s and distances in m, as the program sends and reads them.
                        // Walking energy cost: oxygen 0.1 ml/kg/min per m/min, 1.8 per m/min climbed, 3.5 at rest.
                        double metersPerMinute = speed * 60, weight = double.Parse(Kept["UserControl.PersonData"][2], Inv);
                        double met = (0.1 * metersPerMinute + 1.8 * metersPerMinute * grade / 100 + 3.5) / 3.5;
                        Seconds += Tick;
                        Put("Measures.Time", Math.Floor(Seconds));
                        Put("Measures.Distance", Number("Measures.Distance") + speed * Tick);
                        Put("Measures.MET", met);
                        Put("Measures.Energy", Number("Measures.Energy") + met * weight * Tick / 3600);
                        Put("Measures.Power", weight * 9.81 * speed * grade / 100);
                    }
                    double countdown = Number("MCU5FlashUpdate.UpdatePageCountdown");
                    if (countdown > 0) Put("MCU5FlashUpdate.UpdatePageCountdown", countdown - 1);
                    // All pages taken over: the new image runs; its first page begins with its version text (up to the first 0xFF).
                    if (countdown == 1)
                    {
                        Kept["MCU5FlashUpdate.Flashed"] = Kept["MCU5FlashUpdate.Pages"];
                        Kept["GeneralConfig.FirmwareVersion"] = Kept["MCU5FlashUpdate.FirmwareVersion"] = Kept["MCU5FlashUpdate.ImageVersion"];
                    }
                    Show();
                    foreach (KeyValuePair<string, string> value in State.ToList())
                    {
                        string service = value.Key.Substring(0, value.Key.IndexOf('.'));
                        string sent;
                        if (Subscribed.Contains(service) && (!Sent.TryGetValue(value.Key, out sent) || sent != value.Value))
                        {
                            Send("EVENT", IdPrefix + service, value.Key.Substring(service.Length + 1), value.Value);
                            Sent[value.Key] = value.Value;
                        }
                    }
                }
            }
        }

        /// <summary>A display: four characters, then three hex digits: blinking digits, the points lit (1 after the
        /// first digit, 2 middle, 4 after the third, 8 colon), the points blinking.</summary>
        static string Digits(string digits, int points)
        {
            digits = digits.PadLeft(4);
            return digits.Substring(digits.Length - 4) + "0" + points.ToString("X") + "0";
        }

        /// <summary>The panel shows speed, grade, time / distance, energy, heart rate; its LEDs the mode and units.</summary>
        void Show()
        {
            int time = (int)Number("Measures.Time");
            State["Terminal.ULDisplay"] = Digits(Math.Round(Number("DirectControl.ActualSpeed") * 36).ToString("00"), 4);
            State["Terminal.UMDisplay"] = Digits(Math.Round(Number("DirectControl.ActualGrade") * 10).ToString("00"), 4);
            State["Terminal.URDisplay"] = Digits(time / 60 + (time % 60).ToString("00"), 8);
            State["Terminal.LLDisplay"] = Digits(Math.Floor(Number("Measures.Distance") / 10).ToString("000"), 2);
            State["Terminal.LMDisplay"] = Digits(Math.Floor(Number("Measures.Energy")).ToString(), 0);
            State["Terminal.LRDisplay"] = Digits(State["Measures.HeartRate"], 0);
            // LED groups 0-8, two to a byte (even group: high nibble): 0 mode, 2 speed unit, 3 distance unit, 4 grade unit.
            int mode = int.Parse(Kept["Terminal.ModeLED"][0]);
            bool blink = Kept["Terminal.ModeLED"][1] == "True";
            int[] leds = { mode == 0 ? 0 : 6 - mode + (blink ? 10 : 0), 0,
                new[] { 3, 2, 1, 4 }[int.Parse(Kept["Terminal.SpeedUnit"][0]) % 4],
                new[] { 4, 3, 5 }[int.Parse(Kept["Terminal.DistanceUnit"][0]) % 3],
                new[] { 5, 4 }[int.Parse(Kept["Terminal.GradeUnit"][0]) % 2], 0, 0, 0, 0, 0 };
            State["Terminal.LEDGroups"] = string.Concat(Enumerable.Range(0, 5).Select(i => (leds[2 * i] * 16 + leds[2 * i + 1]).ToString("X2")));
            State["Terminal.BlinkState"] = (blink && Ticks / 5 % 2 == 0).ToString();
        }
    }
}
