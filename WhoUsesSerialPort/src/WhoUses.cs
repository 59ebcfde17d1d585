using System;
	
namespace WhoUsesSerialPort
{
	/// Invokes binary utility to get the information
	public class WhoUses
	{
		/// Uses com port name/Number to fetch which process uses that port.
		public string WhoUsesSerialPort(string comport)
		{
			return init(comport, null);
		}
		
		/// Uses com port name/Number to fetch which process uses that port. This overload includes
		/// if the WhoUses.exe is in some other directory. pass that path here.
		public string WhoUsesSerialPort(string comport, string path)
		{
			return init(comport, path);
		}
		
		private string init(string comport, string path)
		{
			string id = "";
			
			Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM");
			
			foreach(string keyname in rk.GetValueNames())
			{
				// Port names must match exactly, including case.
				if (rk.GetValue(keyname).ToString().Equals(comport))
				{
					id = keyname;
					break;
				}
			}
			
			if (id == "")
				throw new Exception("Port not found!");
			
			// Value names are device paths such as \Device\Serial0; only the part after the last
			// backslash is passed to the helper.
			if(id.LastIndexOf("\\")>0)
				id = id.Substring(id.LastIndexOf("\\")+1);
			
			System.Diagnostics.Process p;
			p = new System.Diagnostics.Process();
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.CreateNoWindow = true;
			// A null path leaves the helper name unqualified, so normal executable lookup applies.
			p.StartInfo.FileName = (path==null)?"WhoUses.exe" : System.IO.Path.Combine(path, "WhoUses.exe");
			p.StartInfo.Arguments = id;
			p.Start();
			
			p.WaitForExit();
			
			string output= p.StandardOutput.ReadToEnd();
			Console.WriteLine("RESULT:" + output);
			
			if(output.Length>0)
			{
				// The owner is read from the text after the last colon; output with no colon means
				// no owner.
				int sepr = output.LastIndexOf(":");
				if (sepr <0)
					return "";
				
				string pid = output.Substring(sepr+1);
				if(pid.Contains("none"))
					return "";
				
				int pidv;
				// The identifier is parsed as hexadecimal, so "1A" gives process 26; unparsable
				// text yields an empty result.
				if(!int.TryParse(pid, System.Globalization.NumberStyles.HexNumber, null, out pidv))
					return "";
				return System.Diagnostics.Process.GetProcessById(pidv).ProcessName;
			}
			else
				return output;
		}
	}
}
