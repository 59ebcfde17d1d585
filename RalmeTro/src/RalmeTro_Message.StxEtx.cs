using System;
using System.Collections.Generic;
using System.Text;

namespace RalmeTro
{
    #region RalmeTro_Message class
    // Message class
    // Implements Abstract class ARalmeTro_Message

    public partial class RalmeTro_Message : ARalmeTro_Message
    {
        #region Private members

        // Private members
        private Header_V1_V2 header;
        #endregion

        #region Public members


        // Public members
        public Header_V1_V2 Header
        {
            get
            {
                return header;
            }
        }

        public String DataUnit;

		#endregion

        #region Static members
        // Control characters for the protocol (start text, end text)
		public static byte STX = 0x02;
		public static byte ETX = 0x03;
		public static byte ETB = 0x17;
        
        #endregion

        #region Public methods

        #region Converting a message into a byte array and a string

		/// <summary>
		/// Method ToByteArray
		/// Transforms the message into an array of bytes that
		/// can be transmitted across the serial connection
		/// <returns>Array of bytes</returns>
		/// </summary>
		public byte[] ToByteArray()
		{
            string message = this.ToString();

            List<byte> ByteArray = new List<byte>();

            // First Add (static) control characters ( STX + <data> + ETX)
            ByteArray.Add(RalmeTro_Message.STX);

            // Add datastream, based on the type of message
            for (int i = 0; i < message.Length; i++)
                ByteArray.Add((byte)message[i]);

            // End the control characters with ETX
            ByteArray.Add(RalmeTro_Message.ETX);
            
            return ByteArray.ToArray();
        }


        /// <summary>
        /// Calculates the lengh of the actual message object without stx, etx and checksum
        /// </summary>
        /// <returns>The length of the message.</returns>
        public String MessageLength()
        {
            Int32 tmp = 0;

            // Header
            tmp += 9;

            // DataUnit
            tmp += 2 + this.DataUnit.Length;

            // ETB
            tmp += 1;

            // Formatted with two digits, e.g. 12 becomes "12" and 7 becomes "07"; lengths above 99
            // produce three digits and shift the frame.
            return tmp.ToString("00");
        }

        #endregion

        #region Static creation methods for RalmeTro_Message
        public static RalmeTro_Message CreateMessage(Header_V1_V2 header, String DataUnit)
        {
            RalmeTro_Message tmp = new RalmeTro_Message();

            tmp.header = header;
            tmp.DataUnit = DataUnit;

            return tmp;
        }

        /// <summary>
        /// Creates a RalmeTro_Message object from a byte list 
        /// This command is used before giving back the message to the upper application.
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        /// <exception cref="Exception">If the message cannot be parsed.</exception>
        public static RalmeTro_Message ParseMessage(List<byte> buffer)
		{
            // The received string
            String strReceived = System.Text.Encoding.ASCII.GetString(buffer.ToArray());

            // MessageType
            Int32 messageType = int.Parse(strReceived.Substring(1, 1));
            
            // Create the right type of object
            RalmeTro_Message returnMsg = null;

            String header    = strReceived.Substring(10, 3);
            String dataUnit  = strReceived.Substring(15, int.Parse(strReceived.Substring(7, 2)) - 11);
        
            // An unknown header name makes Enum.Parse throw, and the caller treats the frame as
            // invalid.
            returnMsg = RalmeTro_Message.CreateMessage((Header_V1_V2)Enum.Parse(typeof(Header_V1_V2), header), dataUnit);

		    return returnMsg;
		}
		

        #endregion

        #region New methods for Galdevia_Message class

        public override String ToString()
        {
            String msg = "";

            // Header
            msg += 1;
            msg += this.MessageLength();
            // Two zero characters are appended here.
            msg += "00";
            msg += this.Header.ToString();
            // The two decimal digits of the data length; a length of 37 gives "37". Lengths of 100
            // or more produce a non-digit in the first place.
            msg += (Char)((this.DataUnit.Length / 10) + 48);
            msg += (Char)((this.DataUnit.Length % 10) + 48);
            msg += this.DataUnit;

            // Checksum
            msg += Checksum.GetMessageChecksum(msg);

            return msg;
        }
        
        #endregion
                        
        #endregion
    }

	#endregion
}
