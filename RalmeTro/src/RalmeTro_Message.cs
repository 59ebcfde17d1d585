using System;
using System.Collections.Generic;
using System.Text;



namespace RalmeTro
{
    /// <summary>
    /// One framed message: SOH, a three-letter header, the data field, a two-digit checksum and
    /// ETB.
    /// </summary>
    public class RalmeTro_Message : ARalmeTro_Message
    {
        /// <summary>
        /// Frame start marker; ParseMessage rejects any byte list whose first byte is not this.
        /// </summary>
        internal static char SOH = (char) 0x01;
        internal static char ETB = (char) 0x17;
        /// <summary>
        /// Inserted before each character whose byte had the high bit set, to mark it as blinking
        /// on the display.
        /// </summary>
        internal static char BLINK = (char) 0x1C;

        #region Instruction_Header

        /// <summary>
        /// Enum with the available instructions
        /// </summary>
        public enum Header_V1_V2
        {
            V00,
            Y00,
            F00,
            T00,
            T10,
            P00,
            P01,
            P10,
            P11,
            P12,
            P13,
            P14,
            J00,
            J01,
            J02,
            U00,      // Very old products
            U01,      // Very old products
            U02,      // Very old products
            U03,      // Very old products
            U04,      // Very old products
            U05,      // Very old products
            U10,      // Simulation of keys
            U11,
            U12,
            U13,
            U14,
            U15,
            U16,
            U17,
            U18,
            S00,
            S01,
            S02,
            S03,
            S04,
            S05,
            A00,
            A01,
            A02,
            D00,
            E00,
            E01,
            E02,
            E03,
            C00,
            C01,
            X00,
            Z01,      // Info
            Z02,
            S20,      // Info
            S21,      // Info
            S22,      // Info
            S23       // Info
        };

        #endregion

        #region Instant Variables

        public Header_V1_V2 Header;
        public string DataUnit;
        private string Checksum;

        #endregion
        #region Constructors

        /// <summary>
        /// Constructor of the Message for protocol version 1 or 2
        /// </summary>
        private RalmeTro_Message() { }

        /// <summary>
        /// Constructor of the Message for protocol version 1 or 2 
        /// </summary>
        /// <param name="header">Header of the Command</param>
        /// <param name="dataUnit">Datafield of the Command</param>
	    private RalmeTro_Message(Header_V1_V2 header, string dataUnit)
        {
            Header = header;
            DataUnit = dataUnit;
            // The checksum is computed once here, so later changes to Header or DataUnit leave it
            // stale in ToString.
            Checksum = createChecksum(header, dataUnit);
        }


        #endregion
        #region Static Methods

        /// <summary>
        /// Method for creating the Checksum from a command message
        /// </summary>
        /// <param name="header">Header of the Message</param>
        /// <param name="dataUnit">Datafield of the Message</param>
        /// <returns>Checksum as a two digit string representing a Integer value</returns>
        private static string createChecksum(Header_V1_V2 header, string dataUnit)
        {
            int sum = 0;
            string headerName = Enum.GetName(typeof(Header_V1_V2), header);
            // Adds the character codes of the header name, e.g. "V00" gives 86 + 48 + 48 = 182.
            sum += headerName[0] + headerName[1] + headerName[2];
            // A null dataUnit throws here; an empty one adds nothing.
            for(int i = 0; i < dataUnit.Length; i++)
            {
                sum += dataUnit[i];
            }

            // Only the last two decimal digits are kept, zero-padded: 182 gives "82" and 105 gives
            // "05".
            string checksum = (sum % 100).ToString("D2");
            
            return checksum;
        }
        /// <summary>
        /// Method for creating the checksum for a message as a byte list
        /// </summary>
        /// <param name="message">ByteMessage representing a valid Coscom protocol message</param>
        /// <returns>Checksum as string the lenght of two digits representing a Integer value</returns>
        private static string createChecksum(List<byte> message)
        {
            int sum = 0;
            // Sums the raw bytes before the BLINK expansion, so bytes above 128 count with their
            // full value.
            for (int i = 1; i < message.Count-3; i++)//Message starts at pos 1 cause of SOH and ends three positions before end cause of ETB and Checksum
            {
                sum += message[i];
            }

            string checksum = (sum % 100).ToString("D2");
            
            return checksum;
        }
        /// <summary>
        /// converts a bytemessage to an ascii message. Blinkchar und negativ bits are taken into account
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private static string convertByteMessageInASCIIMessage(List<byte> message)
        {
            StringBuilder s = new StringBuilder();
            for (int i = 0; i < message.Count; i++)
            {
                // A byte of exactly 128 is not treated as blinking and is copied through as it is.
                if (message[i] > 128)
                {
                    s.Append(BLINK);
                    s.Append((char)(message[i] - 128));
                }
                else
                    s.Append((char)message[i]);
            }

            return s.ToString();
        }

        /// <summary>
        /// Method to createa a command message using a header and datafield
        /// </summary>
        /// <param name="header">Header of the command message</param>
        /// <param name="DataUnit">Datafield of the command message</param>
        /// <returns>Message object</returns>
        public static RalmeTro_Message CreateMessage(Header_V1_V2 header, string DataUnit)
        {
            return new RalmeTro_Message(header, DataUnit);
        }

        /// <summary>
        /// Method to transform a byte message into a message object
        /// </summary>
        /// <param name="message">bytelist representing a valid message in the Coscom Protocol</param>
        /// <returns>Message object with the corresponding Header and datafield</returns>
        public static RalmeTro_Message ParseMessage(List<byte> message)
        {
            // Six bytes is the smallest frame: SOH, three header characters, two checksum digits
            // and ETB, with an empty data field.
            if (message.Count < 6) 
                throw new Exception("Message to short");
            if(message[0] != SOH)
                throw new Exception("Invalid Message start!");
            if(message[message.Count-1] != ETB)
                throw new Exception("Invalid Message end!");

            string checksum_calculated = createChecksum(message);
            string ASCIIMessage = convertByteMessageInASCIIMessage(message);

            // These offsets assume no BLINK was inserted within the header, because each insertion
            // shifts every later position by one.
            string header = ASCIIMessage.Substring(1, 3);
            // Enum.Parse throws for text that is not a header name, so an unknown header fails the
            // whole parse.
            Header_V1_V2 headerConverted = getHeaderFromString(header);
            // The length minus 7 drops SOH, the three header characters, the two checksum
            // characters and ETB.
            string datafield = ASCIIMessage.Substring(4, ASCIIMessage.Length-7);
            string checksum_message = ASCIIMessage.Substring(ASCIIMessage.Length-3,2);

            // The comparison is done as two-digit strings, so "05" and "5" do not match.
            if(!checksum_calculated.Equals(checksum_message))
                throw new Exception("Checksums not equal!");

            // The returned message recomputes its checksum from the parsed text rather than
            // keeping the received one.
            return CreateMessage(headerConverted, datafield);
        }

        #endregion
        #region Instant Methods

        /// <summary>
        /// Method to create a ASCII message out of this message object
        /// </summary>
        /// <returns>String with the message</returns>
        public override string ToString()
        {
            // Builds the outgoing frame in the same layout that ParseMessage reads back.
            StringBuilder s = new StringBuilder();
            s.Append(SOH);
            s.Append(Enum.GetName(typeof(Header_V1_V2), Header));
            s.Append(DataUnit);
            s.Append(Checksum);
            s.Append(ETB);
            return s.ToString();
        }
        #endregion

        #region Help Methods

        private static Header_V1_V2 getHeaderFromString(string header)
        {
            return (Header_V1_V2)Enum.Parse(typeof(Header_V1_V2), header);
        }

        #endregion

        
    }

    
}
