/*
 * Holds the settings of one device connection (port, protocol version, serialnumber, oemcode, file
 * name and save status) and turns them into a five-line text block and back.
 * WriteConnectionToString emits the lines in a fixed order, and CreateConnectionFromFile reads
 * them back in that same order, so the two must change together. The reader decodes the file as
 * UTF-16 (Encoding.Unicode), so the text has to reach the disk in that encoding to be read back.
 */
using System;
using System.IO;
using System.Text;

namespace WelreDor.Connection
{
  public class ConnectionClass
  {
    public enum ProtocolVersion { coscom_v1, coscom_v2, coscom_v3, autodetect };
    public enum StatusFlags { Saved, Modified, Unsaved }

    public ConnectionClass.ProtocolVersion MyProtocolVersion;

    public ConnectionClass.StatusFlags Status;

    public string serialnumber;

    public string oemcode;
    public String Port;

    public String FileName;

    /// <summary>
    /// Returns a new instance with the same field values. The strings are shared, which does no
    /// harm because strings are immutable. FileName is copied separately because the constructor
    /// always sets it to null.
    /// </summary>
    public ConnectionClass Clone()
    {
      ConnectionClass ret = new ConnectionClass(this.Port, this.MyProtocolVersion, this.Status, this.serialnumber, this.oemcode);
      ret.FileName = this.FileName;

      return ret;
    }

    /// <summary>
    /// Takes every field except FileName, which starts as null and must be assigned afterwards, as
    /// Clone and CreateConnectionFromFile do.
    /// </summary>
    public ConnectionClass(String port, ProtocolVersion protocolVersion, StatusFlags status, string serialnumber, string oemCode)
    {
      this.Port = port;
      this.FileName = null;
  
      this.MyProtocolVersion = protocolVersion;
      this.Status = status;
      this.serialnumber = serialnumber;
      this.oemcode = oemCode;
    }

    /// <summary>
    /// Produces FileName, Port, the protocol name, serialnumber and oemcode, one per line. A null
    /// field becomes an empty line.
    /// </summary>
    public String WriteConnectionToString()
    {
      StringBuilder output = new StringBuilder();

      output.AppendLine(this.FileName);
      output.AppendLine(this.Port);
      output.AppendLine(this.MyProtocolVersion.ToString());
      output.AppendLine(this.serialnumber);
      output.AppendLine(this.oemcode);

      // Serializing counts as saving: Status becomes Saved even though nothing is written to disk
      // here.
      this.Status = StatusFlags.Saved;
      return output.ToString();
    }

    /// <summary>
    /// Tries to read a Connection from the disk
    /// </summary>
    public static ConnectionClass CreateConnectionFromFile(String filePath)
    {
      // A missing file gives null rather than an exception, so callers must check the result.
      if (File.Exists(filePath) == false) return null;

      StreamReader st = new StreamReader(filePath, Encoding.Unicode);

      String FileName  = st.ReadLine();
      String Port      = st.ReadLine();
      string MyProtocolVersion = st.ReadLine();
      string serialnumber = st.ReadLine();
      string oemcode = st.ReadLine();

      // The protocol line must be an exact ProtocolVersion name such as coscom_v2. An unknown or
      // missing line makes Enum.Parse throw.
      ProtocolVersion protocolVersion = (ProtocolVersion)Enum.Parse(typeof(ProtocolVersion), MyProtocolVersion);

      // A connection loaded from disk starts as Saved, matching the status that
      // WriteConnectionToString sets.
      ConnectionClass ret = new ConnectionClass(Port,  protocolVersion, StatusFlags.Saved, serialnumber, oemcode);
      ret.FileName = FileName;

      st.Close();
      return ret;
    }



  }
}
