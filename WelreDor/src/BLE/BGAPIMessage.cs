/*
 * Builds the byte frames for commands sent to a BLE adapter and wraps frames that have been
 * received. Every frame starts with a 4-byte header: the type ORed with `hilen`, then `lolen`,
 * then the class byte, then the command id. The payload follows the header. The static `Create…`
 * helpers fix the class, id, length and payload layout for each command and pass `ToSend` = true,
 * so the constructor assembles the frame. `MessageBytes` then returns that frame. For a received
 * message, the caller passes the raw bytes as `org`, and they are kept unchanged.
 */
using System;


namespace WelreDor.BLE
{
    public class BGAPIMessage
    {
        /// <summary>
        /// This value is ORed into the first header byte. `Command` and `Response` share 0x00, so
        /// that byte alone does not tell them apart.
        /// </summary>
        public enum MessageType
        {
            Command = 0x00,
            Response = 0x00,
            Event = 0x80
        }

        public enum CommandClassID
        {
            System = 0x00,
            Persistent_Store = 0x01,
            Attribute_database = 0x02,
            Connection = 0x03,
            Attribute_client = 0x04,
            Security_Manager = 0x05,
            Generic_Access_Profile = 0x06,
            Hardware = 0x07
        }

        /// <summary>
        /// Id values repeat across classes, so an id only identifies a command together with
        /// `Class`. Several names here serve more than one class.
        /// </summary>
        public enum CommandIDs
        {
            GAP_or_Connection_MessageID = 0x00,
            AttributeClient_StartDiscovery = 0x02,
            GAP_SetScanParameters = 0x07,
            AttributeClient_ReadByGroupType = 0x01,
            ChracteristicDiscovery = 0x05,
            AttributeClient_FindInformation = 0x04,
            GAP_Connect_or_AttributeClient_FindInformation = 0x03,
            System_MessageID = 0x06,
            System_GetInfo = 0x08
        }

        public enum DiscoveryMode
        {
            gap_discover_limited = 0x00,
            gap_discover_generic = 0x01,
            gap_discover_observation = 0x02
        }

        public MessageType Type;
        public CommandClassID Class;
        public CommandIDs CommandID;
        /// <summary>
        /// These are the bytes after the 4-byte header.
        /// </summary>
        public byte[] Payload;

        /// <summary>
        /// Holds the whole frame, header included, either as passed in or as built by the
        /// constructor.
        /// </summary>
        public byte[] OrgMessage;

        internal static BGAPIMessage CreateFindInformation(byte connectionhandle, UInt16 start, UInt16 end)
        {
            // Both handles are written low byte first. For example, start 258 becomes 258 % 256 =
            // 2 and 258 / 256 = 1, giving 02 01. The length 5 matches the 5-byte payload.
            return new BGAPIMessage(MessageType.Command, 0x00, 0x05, CommandClassID.Attribute_client, CommandIDs.GAP_Connect_or_AttributeClient_FindInformation,
                       new byte[] { connectionhandle, (byte)(start % 256), (byte)(start / 256), (byte)(end % 256), (byte)(end / 256) }, null, true);
        }

        internal static BGAPIMessage CreateGetInfo()
        {
            // An empty payload yields a 4-byte frame holding only the header.
            byte[] payload = new byte[0];
            return new BGAPIMessage(MessageType.Command, 0x00, 0x00,
                CommandClassID.System, CommandIDs.System_GetInfo, payload, null, true);
        }


        internal static BGAPIMessage CreateReadByHandl(byte connectionhandle, UInt16 handle)
        {
            return new BGAPIMessage(MessageType.Command, 0x00, 0x03,
                    CommandClassID.Attribute_client, CommandIDs.AttributeClient_FindInformation,
                    new byte[] { connectionhandle, (byte)(handle % 256), (byte)(handle / 256) }, null, true);
        }

        /// <summary>
        /// `hilen` and `lolen` are written into the header as given; they are never computed from
        /// `payload`, so callers must keep them equal to the payload length.
        /// </summary>
        public BGAPIMessage(MessageType type, byte hilen, byte lolen, CommandClassID messageClass, CommandIDs commandID, byte[] payload, byte[] org, bool ToSend)
        {
            OrgMessage = org;
            Type = type;
            Class = messageClass;
            CommandID = commandID;

            // `hilen` shares the first byte with the type bits.
            byte messageByte = (byte)((byte)type | hilen);

            Payload = payload;

            // A frame is built only when sending and no `org` bytes were given. Otherwise `org` is
            // kept as is, and with `ToSend` false and `org` null, `MessageBytes` returns null.
            if (ToSend)
            {
                if (OrgMessage == null || OrgMessage.Length == 0)
                {
                    // `payload` must be non-null here, or reading its `Length` throws.
                    OrgMessage = new byte[payload.Length + 4];
                    OrgMessage[0] = messageByte;
                    OrgMessage[1] = lolen;
                    OrgMessage[2] = (byte)messageClass;
                    OrgMessage[3] = (byte)commandID;
                    Array.Copy(payload, 0, OrgMessage, 4, payload.Length);                   
                }
            }
        }

        public override string ToString()
        {
            return "Type: " + Type + ", class: + " + Class + ", command: " + CommandID;
        }

         /// <summary>
         /// Returns the stored array itself, so changes to it alter this message's frame.
         /// </summary>
         public byte[] MessageBytes
        {
            get
            {
                return OrgMessage;
            }
        }


        public static BGAPIMessage CreateStartNotify(byte connectionHandle, UInt16 handle)
        {
            // The handle is written low byte first, followed by three fixed bytes exactly as
            // listed.
            return new BGAPIMessage(MessageType.Command, 0x00, 0x06, BGAPIMessage.CommandClassID.Attribute_client, BGAPIMessage.CommandIDs.ChracteristicDiscovery,
                new byte[] { connectionHandle, (byte)(handle % 256), (byte)(handle / 256), 0x02, 0x01, 0x00 }, null, true);
        }

        //00 01 03 00
        //00 := Type
        //  01 := Len
        //  03 := class
        //  00 := id
        //  $connectionHandle;

        public static BGAPIMessage CreateDisconnect(byte connectionHandle)
        {
            return new BGAPIMessage(BGAPIMessage.MessageType.Command, 0x00, 0x01, BGAPIMessage.CommandClassID.Connection, BGAPIMessage.CommandIDs.GAP_or_Connection_MessageID,
                                    new byte[] { connectionHandle }, null, true);
        }

        //00 01 06 02 01
        //00 := Type
        //  01 := Len
        //  06 := class
        //  02 := id
        //  01 := discover mode
        public static BGAPIMessage CreateStartDiscovery(BGAPIMessage.DiscoveryMode mode)
        {
            return new BGAPIMessage(BGAPIMessage.MessageType.Command, 0x00, 0x01, BGAPIMessage.CommandClassID.Generic_Access_Profile, BGAPIMessage.CommandIDs.AttributeClient_StartDiscovery,
                    new byte[] { (byte)mode }, null, true);
        }

        public static BGAPIMessage CreateReset()
        {
            return new BGAPIMessage(BGAPIMessage.MessageType.Command, 0x00, 0x01, BGAPIMessage.CommandClassID.System, BGAPIMessage.CommandIDs.GAP_or_Connection_MessageID,
                    new byte[] { 0x00 }, null, true);
        }
        //00 05 06 07		:= set scan parameters
        // scanInterval, low byte first
        // scan window, low byte first
        // 01:  Scanning is Active
        public static BGAPIMessage CreateSetScanParameters(UInt16 scanInterval, UInt16 scan_window, bool active)
        {
            // Interval and window are each written low byte first, and the flag becomes 1 or 0.
            // For example, interval 200 gives C8 00.
            return new BGAPIMessage(MessageType.Command, 0x00, 0x05, BGAPIMessage.CommandClassID.Generic_Access_Profile, BGAPIMessage.CommandIDs.GAP_SetScanParameters,
                    new byte[] { (byte)(scanInterval % 256), (byte)(scanInterval / 256), (byte)(scan_window % 256), (byte)(scan_window / 256), (byte)(active ? 0x01 : 0x00) }, null, true);
        }

        public static BGAPIMessage CreateGetConnections()
        {
            return new BGAPIMessage(BGAPIMessage.MessageType.Command, 0x00, 0x00, BGAPIMessage.CommandClassID.System, BGAPIMessage.CommandIDs.System_MessageID,
                new byte[] { }, null, true);
        }

        public static BGAPIMessage CreateStopScanning()
        {
            return new BGAPIMessage(BGAPIMessage.MessageType.Command, 0x00, 0x00, BGAPIMessage.CommandClassID.Generic_Access_Profile, BGAPIMessage.CommandIDs.AttributeClient_FindInformation,
                 new byte[] { }, null, true);
        }

        public static BGAPIMessage CreateConnect(byte[] address, byte addressType)
        {
            // `address` must be at most 15 bytes long, or `Array.Copy` throws. Bytes 6 to 14 are
            // overwritten below, so only the first six address bytes survive, and a shorter
            // address leaves its remaining bytes zero.
            byte[] addr = new byte[15];
            Array.Copy(address, addr, address.Length);

            addr[6] = addressType;
            // Bytes 7 to 14 are constants written identically into every connect request.
            addr[7] = 60;
            addr[8] = 0x00;
            addr[9] = 76;
            addr[10] = 0x00;
            addr[11] = 100;
            addr[12] = 0x00;
            addr[13] = 0;
            addr[14] = 0;

            return new BGAPIMessage(BGAPIMessage.MessageType.Command, 0x00, 15, BGAPIMessage.CommandClassID.Generic_Access_Profile, BGAPIMessage.CommandIDs.GAP_Connect_or_AttributeClient_FindInformation,
                 addr, null, true);
        }

        //00 08 04 01 $connHandle 01 00 FF FF 02 00 28
        public static BGAPIMessage CreateReadByGroup(byte connectionHandle)
        {
            // After the connection handle, the payload is fixed and matches the frame shown in the
            // comment above.
            return new BGAPIMessage(BGAPIMessage.MessageType.Command, 0x00, 0x08, BGAPIMessage.CommandClassID.Attribute_client, BGAPIMessage.CommandIDs.AttributeClient_ReadByGroupType,
                    new byte[] { connectionHandle, 0x01, 0x00, 0xFF, 0xFF, 0x02, 0x00, 0x28 }, null, true);
        }
    }
}
