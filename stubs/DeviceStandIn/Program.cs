// Stands in for the treadmill's board (or device) on a serial port: mono DeviceStandIn.exe <kind> <port>.
using System;

namespace DeviceStandIn
{
    /// <summary>Plays the hardware of the given kind on the port (a path) and writes one line to standard
    /// output once it listens there; each line on standard input is a command to the stand-in, answered
    /// with one line once done.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: DeviceStandIn.exe <kind> <port>");
                return 2;
            }
            switch (args[0])
            {
                case "v1":
                    new RalmeTroBoard(args[1], 1).Run();
                    return 0;
                case "v2":
                    new RalmeTroBoard(args[1], 2).Run();
                    return 0;
                case "mcu4": case "mcu5": case "ladder":
                    XdopDevice.Run(args[0], args[1]);
                    return 0;
                case "bled112": Bled112Dongle.Run(args[1]); return 0;
                default:
                    Console.Error.WriteLine("unknown kind: " + args[0]);
                    return 2;
            }
        }
    }
}
