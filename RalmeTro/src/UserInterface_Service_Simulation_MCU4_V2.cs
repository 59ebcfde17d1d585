/*
 * Presents a simulated terminal panel, with six 7-character display fields, LED groups, keys and a
 * blink flag, as a service backed by a RalmeTro connection. The constructor opens the connection,
 * subscribes to its event, checks the protocol version with a synchronous request, and only then
 * starts a 500 ms blink timer. Incoming event data units are cut into six display texts and a hex
 * LED field, and each piece is passed to its own event. Each display and LED getter sends its own
 * synchronous request. Key presses send asynchronous messages, and the blink timer is held while a
 * key is down.
 */
using System;
using System.Threading;

using XDOP.schemas_galdevia_org.service;
using log4net;
namespace RalmeTro
{
    public class UserInterface_Service_Simulation_MCU4_V2 : ISTerminalLCD6x4Panel, CodeGenerator.IServiceObject
    {
        /// <summary>
        /// Returned by ServiceId and ServiceType; IsServiceOfType compares caller prefixes against
        /// SERVICETYPE.
        /// </summary>
        private const string SERVICEID = "urn:schemas-coscom-org:serviceId:userinterface";
        private const string SERVICETYPE = "urn:schemas-coscom-org:service:TerminalLCD6x4Panel:1";

        /// <summary>
        /// Flips MyBlinkState every 500 ms. KeyDown stops it, KeyUp restarts it, and Dispose stops
        /// it for good.
        /// </summary>
        private Timer MyBlinkStateTimer;
        private bool MyBlinkState = false;
        private ILog logger;
        /// <summary>
        /// The single connection used by the constructor, all getters and the key methods. It is
        /// opened here and closed only when the version check fails.
        /// </summary>
        private RalmeTro MyRalmeTro;

        public UserInterface_Service_Simulation_MCU4_V2(RalmeTro ralmeTro)
        {
            // The logger is configured first so that failures in the version check below can be
            // logged.
            GeneralSources.Logging.LoggerConfig.configLogger(CommonClasses.CommonFunctions.LoggerPath);
            logger = GeneralSources.Logging.Logger.GetLogger(typeof(UserInterface_Service_Simulation_MCU4_V2));
            MyRalmeTro = ralmeTro;

            // The connection must be open before the synchronous version request at the next step.
            MyRalmeTro.Open(true);
            MyRalmeTro.GaldeviaEvent += new EventDelegateRalmeTro(MyCoscom_V2_CoscomEvent);

            ARalmeTro_Message response;
            try
            {
                // A V00 message with an empty data unit asks for the protocol version. Any
                // exception closes the connection and is rethrown, so a failed construction does
                // not leave it open.
                response = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.V00, ""), Priority.normal);
            }
            catch (Exception ex)
            {
                logger.Error("Getting protocolversion failed: " + ex.Message);
                ralmeTro.Close();
                throw ex;
            }
            if (response is RalmeTro_ErrorMessage)
            {
                logger.Error("Couldn't get protocol version: " + response.ToString());
                ralmeTro.Close();
                throw new Exception("couldn't get protocol version");
            }
            // A reply that is not an error message is assumed to be a RalmeTro_Message. Its data
            // unit must begin with "2", so "2.1" passes and "1.0" is rejected and closes the
            // connection.
            if (!((RalmeTro_Message)response).DataUnit.StartsWith("2"))
            {
                logger.Error("Wrong protocol version received: ");
                ralmeTro.Close();
                throw new Exception("Wrong protocol version");
            }
            // The timer starts only after the check passes; its first tick comes 500 ms later and
            // then one every 500 ms.
            MyBlinkStateTimer = new Timer(new TimerCallback(MyBlinkStateTimer_Tick), null, 500, 500);
        }

        /// <summary>
        /// Expected layout: six 7-character fields at offsets 0, 7, 14, 21, 28 and 35 (UL, LL, UM,
        /// LM, UR, LR), then 9 hex characters at 42, for 51 in all. A field is sliced only when its
        /// event has subscribers, and Substring throws if that slice runs past the end.
        /// </summary>
        private void MyCoscom_V2_CoscomEvent(string DataUnit)
        {
            if (LEDGroupsChanged != null)
                LEDGroupsChanged(BinBase64ToByte(DataUnit.Substring(6 * 7, 9)));
            if (ULDisplayChanged != null)
                ULDisplayChanged(DataUnit.Substring(0 * 7, 7));
            if (LLDisplayChanged != null)
                LLDisplayChanged(DataUnit.Substring(1 * 7, 7));
            if (UMDisplayChanged != null)
                UMDisplayChanged(DataUnit.Substring(2 * 7, 7));
            if (LMDisplayChanged != null)
                LMDisplayChanged(DataUnit.Substring(3 * 7, 7));
            if (URDisplayChanged != null)
                URDisplayChanged(DataUnit.Substring(4 * 7, 7));
            if (LRDisplayChanged != null)
                LRDisplayChanged(DataUnit.Substring(5 * 7, 7));
        }

        /// <summary>
        /// Decodes hex text two digits per byte, high nibble first, for example "A3F" becomes
        /// {0xA3, 0xF0}. An odd length leaves the last low nibble at zero, and an empty string
        /// gives an empty array. Any character outside 0-9, a-f or A-F throws.
        /// </summary>
        public byte[] BinBase64ToByte(string Data2Convert)
        {
            char[] InputData = Data2Convert.ToCharArray();
            byte[] Data = new byte[(Data2Convert.Length + 1) / 2];

            byte sHexNumber;
            int count = Data2Convert.Length;
            int j = 0;
            // A NUL character ends decoding early, and the remaining bytes stay zero.
            for (j = 0; (j < count) && (InputData[j] != 0); j++)
            {
                sHexNumber = 0;
                if ((InputData[j] >= '0') && (InputData[j] <= '9'))
                {
                    sHexNumber = (byte)(InputData[j] - '0');
                }
                else if ((InputData[j] >= 'a') && (InputData[j] <= 'f'))
                {
                    sHexNumber = (byte)(InputData[j] - 'a' + 10);
                }
                else if ((InputData[j] >= 'A') && (InputData[j] <= 'F'))
                {
                    sHexNumber = (byte)(InputData[j] - 'A' + 10);
                }
                else
                {
                    throw new Exception("Couldn't convert string in hex: " + Data2Convert);
                }

                // An even index overwrites the byte with the high nibble, clearing any old value.
                // The following odd index ORs in the low nibble, so the even step must come first.
                if ((j & 0x01) == 0)
                {
                    Data[j / 2] = (byte)(sHexNumber << 4);
                }
                else
                {
                    Data[j / 2] = (byte)(Data[j / 2] | sHexNumber);
                }
            }
            return Data;
        }
        
        // IServiceObject:
        public void Dispose()
        {
            // Change(-1, -1) (Timeout.Infinite) stops further callbacks before the timer is
            // disposed.
            MyBlinkStateTimer.Change(-1, -1);
            MyBlinkStateTimer.Dispose();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so BlinkStateChanged handlers are called on that thread
        /// with the new value.
        /// </summary>
        private void MyBlinkStateTimer_Tick(object state)
        {
            MyBlinkState = !MyBlinkState;
            if (BlinkStateChanged != null)
                BlinkStateChanged(MyBlinkState);
        }

        // properties
        public bool BlinkState { get { return MyBlinkState; } }
        /// <summary>
        /// Always reports 0, even though KeyDown raises BuzzerTimeChanged with 10.
        /// </summary>
        public byte BuzzerTime { get { return 00; } }

        // methods
        public void KeyDown(char key)
        {
            // Raises the buzzer event, stops the timer, and forces the blink state to true by
            // calling the tick once when it is false, which also raises BlinkStateChanged. The
            // display therefore stays lit while the key is held.
            if (BuzzerTimeChanged != null)
                BuzzerTimeChanged(10);
            MyBlinkStateTimer.Change(-1, -1);
            if (!MyBlinkState)
                MyBlinkStateTimer_Tick(null);

            try
            {
                // Sends U10 with the key followed by "P", so key '5' sends "5P". The reply arrives
                // later in MessageCallback.
                MyRalmeTro.SendGaldeviaMessageAsync(RalmeTro_Message.CreateMessage(
                  RalmeTro_Message.Header_V1_V2.U10, key + "P"), Priority.normal, new CommunicationReply(MessageCallback));
            }
            catch (Exception ex)
            {
                logger.Error("KeyDown failed: " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Handles replies for both KeyDown and KeyUp, so the "KeyDown failed" text also appears
        /// for failed releases. Replies that are not errors are ignored.
        /// </summary>
        public void MessageCallback(ARalmeTro_Message response)
        {
            if (response is RalmeTro_ErrorMessage)
            {
                logger.Error("KeyDown failed: " + response.ToString());
            }
        }


        public void KeyUp(char key)
        {
            // Restarts blinking at a 500 ms period from the state KeyDown left, which is true. The
            // release is sent as the key followed by "R".
            MyBlinkStateTimer.Change(500, 500);
            try
            {
                MyRalmeTro.SendGaldeviaMessageAsync(RalmeTro_Message.CreateMessage(
                  RalmeTro_Message.Header_V1_V2.U10, key + "R"), Priority.normal, new CommunicationReply(MessageCallback));
            }
            catch (Exception ex)
            {
                logger.Error("KeyUp failed: " + ex.Message);
                throw ex;
            }
        }


        /// <summary>
        /// Sends U17 synchronously and hex-decodes the reply with BinBase64ToByte. An error reply
        /// fails the cast to RalmeTro_Message, and that exception is logged and rethrown.
        /// </summary>
        public byte[] LEDGroups
        {
            get
            {
                try
                {
                    RalmeTro_Message rc = (RalmeTro_Message)MyRalmeTro.SendGaldeviaMessageSync(
                                              RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U17, ""), Priority.normal);
                    string erg = (rc).DataUnit;
                    return BinBase64ToByte(erg);
                }
                catch (Exception ex)
                {
                    logger.Error("get LED Groups failed: " + ex.Message);
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Each display getter sends its own header with an empty data unit and returns the reply's
        /// data unit unchanged: UL uses U11, LL U12, UM U13, LM U14, UR U15, LR U16. An error reply
        /// fails the cast and is logged and rethrown.
        /// </summary>
        public string LLDisplay
        {
            get
            {
                try
                {
                    RalmeTro_Message rc = (RalmeTro_Message)MyRalmeTro.SendGaldeviaMessageSync(
                                              RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U12, ""), Priority.normal);
                    return (rc).DataUnit;
                }
                catch (Exception ex)
                {
                    logger.Error("get LLDisplay failed: " + ex.Message);
                    throw ex;
                }
            }
        }
        public string LMDisplay
        {
            get
            {
                try
                {
                    RalmeTro_Message rc = (RalmeTro_Message)MyRalmeTro.SendGaldeviaMessageSync(
                                              RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U14, ""), Priority.normal);
                    return (rc).DataUnit;
                }
                catch (Exception ex)
                {
                    logger.Error("get LMDisplay failed: " + ex.Message);
                    throw ex;
                }
            }
        }
        public string LRDisplay
        {
            get
            {
                try
                {
                    RalmeTro_Message rc = (RalmeTro_Message)MyRalmeTro.SendGaldeviaMessageSync(
                                              RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U16, ""), Priority.normal);
                    return (rc).DataUnit;
                }
                catch (Exception ex)
                {
                    logger.Error("get LRDisplay failed: " + ex.Message);
                    throw ex;
                }
            }
        }

        public string ULDisplay
        {
            get
            {
                try
                {
                    RalmeTro_Message rc = (RalmeTro_Message)MyRalmeTro.SendGaldeviaMessageSync(
                                              RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U11, ""), Priority.normal);
                    return (rc).DataUnit;
                }
                catch (Exception ex)
                {
                    logger.Error("get ULDisplay failed: " + ex.Message);
                    throw ex;
                }
            }
        }
        public string UMDisplay
        {
            get
            {
                try
                {
                    RalmeTro_Message rc = (RalmeTro_Message)MyRalmeTro.SendGaldeviaMessageSync(
                                              RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U13, ""), Priority.normal);
                    return (rc).DataUnit;
                }
                catch (Exception ex)
                {
                    logger.Error("get UMDisplay failed: " + ex.Message);
                    throw ex;
                }
            }
        }
        public string URDisplay
        {
            get
            {
                try
                {
                    RalmeTro_Message rc = (RalmeTro_Message)MyRalmeTro.SendGaldeviaMessageSync(
                                              RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U15, ""), Priority.normal);
                    return (rc).DataUnit;
                }
                catch (Exception ex)
                {
                    logger.Error("get URDisplay failed: " + ex.Message);
                    throw ex;
                }
            }
        }
        // events
        public event OnChangeTerminalLCD6x4PanelBlinkState BlinkStateChanged;
        public event OnChangeTerminalLCD6x4PanelBuzzerTime BuzzerTimeChanged;
        public event OnChangeTerminalLCD6x4PanelLEDGroups LEDGroupsChanged;
        public event OnChangeTerminalLCD6x4PanelLLDisplay LLDisplayChanged;
        public event OnChangeTerminalLCD6x4PanelLMDisplay LMDisplayChanged;
        public event OnChangeTerminalLCD6x4PanelLRDisplay LRDisplayChanged;
        public event OnChangeTerminalLCD6x4PanelULDisplay ULDisplayChanged;
        public event OnChangeTerminalLCD6x4PanelUMDisplay UMDisplayChanged;
        public event OnChangeTerminalLCD6x4PanelURDisplay URDisplayChanged;
        /// <summary>
        /// Does nothing; event delivery comes from the GaldeviaEvent subscription made in the
        /// constructor.
        /// </summary>
        public void RenewSubscription() { }
        public string ServiceId { get { return SERVICEID; } }
        public string ServiceType { get { return SERVICETYPE; } }

        public byte[] KeyState { get { throw new Exception("The method or operation is not implemented."); } }
        public event OnChangeTerminalLCD6x4PanelKeyState KeyStateChanged;
        public void Beep(byte duration) { }
        public byte GetDistanceUnit(ref byte unit) { throw new Exception("The method or operation is not implemented."); }
        public byte GetGradeUnit(ref byte unit) { throw new Exception("The method or operation is not implemented."); }
        public byte GetSpeedUnit(ref byte unit) { throw new Exception("The method or operation is not implemented."); }
        public void SetDistanceUnit(byte unit) { throw new Exception("The method or operation is not implemented."); }
        public void SetGradeUnit(byte unit) { throw new Exception("The method or operation is not implemented."); }
        public void SetModeLED(byte mode, bool blink) { throw new Exception("The method or operation is not implemented."); }
        public void SetSpeedUnit(byte unit) { throw new Exception("The method or operation is not implemented."); }

        public string CodeGeneratorServiceType { get { throw new Exception("The method or operation is not implemented."); } }
        /// <summary>
        /// Together with MinorVersion, reports version 1.0 of this service object.
        /// </summary>
        public int MajorVersion { get { return 1; } }
        public int MinorVersion { get { return 0; } }
        public void GetKeyLock(ref bool _lock) { throw new Exception("The method or operation is not implemented."); }
        public void SetKeyLock(bool _lock) { throw new Exception("The method or operation is not implemented."); }



        #region ILoadService members

        public event XDOPLib.ILoadServiceCallback ServiceLoading;

        /// <summary>
        /// Does nothing, and ServiceLoaded always returns true, so the object counts as loaded as
        /// soon as it is constructed.
        /// </summary>
        public void LoadService()
        {
        }

        public bool ServiceLoaded
        {
            get { return true; }
        }

        /// <summary>
        /// determines if the service has the prefix of the serviceType
        /// </summary>
        /// <param name="serviceType">MUST have the format Fooo:Bar:NNN, hast to end in a string postfixed by ':', e.g. Coscom.Protocol:Coscom_V1_V1:</param>
        public bool IsServiceOfType(string serviceType)
        {
            // get prefix (if not available, return false)
            if (serviceType.Length < 1)
                return false;
            // Everything before the last ':' is the prefix. For example,
            // "urn:schemas-coscom-org:service:TerminalLCD6x4Panel:2" gives a prefix that
            // SERVICETYPE starts with, so any version number matches. Input without ':' returns
            // false, and null throws at the Length check.
            int i = serviceType.LastIndexOf(":");
            if (i < 0)
                return false;
            string serviceTypePrefix = serviceType.Substring(0, i);

            // determines if own service type is part of serviceType
            return ServiceType.StartsWith(serviceTypePrefix);
        }

        #endregion
    }
}
