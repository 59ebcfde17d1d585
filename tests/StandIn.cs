// Test helper: the device stand-in (stubs/DeviceStandIn) on one end of a socat pseudo-terminal pair.
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// Start(kind) links two pseudo terminals (socat) in a temp folder, starts the stand-in of that kind
    /// on one and returns the other as the program's port, listed under HKLM\HARDWARE\DEVICEMAP\SERIALCOMM
    /// in Mono's registry (its device name -> the port). Dispose stops both.
    /// </summary>
    public class StandIn : IDisposable
    {
        private const string SerialComm = @"HARDWARE\DEVICEMAP\SERIALCOMM";
        private Process socat, device;
        private string folder, port, deviceName;

        /// <param name="link">where to link the program's end (e.g. "COM1" in the working folder); a temp path if null</param>
        public string Start(string kind, string link = null)
        {
            folder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            port = Path.GetFullPath(link ?? Path.Combine(folder, "port"));
            string board = Path.Combine(folder, "board");
            socat = Run("socat", "-d -d pty,raw,echo=0,link=" + board + " pty,raw,echo=0,link=" + port);
            // socat names the two ptys in its order, then starts the transfer
            string line;
            while ((line = socat.StandardError.ReadLine()) != null && !line.Contains("starting data transfer"))
                if (line.Contains("PTY is "))
                    deviceName = line.Substring(line.IndexOf("PTY is ") + 7);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SerialComm))
                key.SetValue(deviceName, port);

            device = Run("mono", "\"" + Path.Combine(TestContext.CurrentContext.TestDirectory, "DeviceStandIn.exe") + "\" " + kind + " " + board);
            if (device.StandardOutput.ReadLine() == null)
                throw new Exception("the " + kind + " stand-in did not start");
            return port;
        }

        /// <summary>A command line to the stand-in, e.g. "corrupt S02"; returns its answer once it is done.</summary>
        public string Command(string line)
        {
            device.StandardInput.WriteLine(line);
            device.StandardInput.Flush();
            return device.StandardOutput.ReadLine();
        }

        /// <summary>The device is gone (its end of the line stays open, as an unplugged board's cable).</summary>
        public void StopDevice()
        {
            device.Kill();
            device.WaitForExit();
        }

        private static Process Run(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardInput = info.RedirectStandardOutput = true;
            info.RedirectStandardError = program == "socat";
            // the library that lets Mono's SerialPort open a pty (built by tests.csproj into tests/bin)
            info.EnvironmentVariables["LD_PRELOAD"] = Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "ptyshim.so"));
            return Process.Start(info);
        }

        public void Dispose()
        {
            foreach (Process p in new[] { device, socat })
                if (p != null && !p.HasExited)
                {
                    p.Kill();
                    p.WaitForExit();
                }
            if (deviceName != null)
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SerialComm, true))
                    key.DeleteValue(deviceName, false);
            if (port != null) File.Delete(port);
            if (folder != null) Directory.Delete(folder, true);
        }
    }
}
