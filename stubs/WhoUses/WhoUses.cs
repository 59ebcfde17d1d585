// Stands in for the outside program WhoUses.exe: given a serial device's name (the last part of its
// SERIALCOMM value name: a device path such as /dev/pts/5, or a name under /dev), prints "<name>:<hex process id>" of a process
// that holds it open, found from /proc, or "<name>:none". The process that made a pseudo terminal
// pair (it holds /dev/ptmx) is the line itself, not a user of the port.
using System;
using System.IO;

class WhoUses
{
    [System.Runtime.InteropServices.DllImport("libc")]
    static extern int readlink(string path, byte[] buf, int size);

    static string Link(string path)
    {
        byte[] buf = new byte[512];
        int n = readlink(path, buf, buf.Length);
        return n > 0 ? System.Text.Encoding.UTF8.GetString(buf, 0, n) : null;
    }

    static int Main(string[] args)
    {
        string name = args.Length > 0 ? args[0] : "";
        string device = name.StartsWith("/") ? name : "/dev/" + name;
        int self = System.Diagnostics.Process.GetCurrentProcess().Id;
        foreach (string proc in Directory.GetDirectories("/proc"))
        {
            int pid;
            if (!int.TryParse(Path.GetFileName(proc), out pid) || pid == self) continue;
            string[] fds;
            try { fds = Directory.GetFiles(Path.Combine(proc, "fd")); }
            catch (Exception) { continue; }
            string[] links = Array.ConvertAll(fds, Link);
            if (Array.IndexOf(links, device) >= 0 && Array.IndexOf(links, "/dev/ptmx") < 0)
            {
                Console.WriteLine(name + ":" + pid.ToString("X"));
                return 0;
            }
        }
        Console.WriteLine(name + ":none");
        return 0;
    }
}
