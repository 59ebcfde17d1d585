/*
 * Presents a four-character terminal display panel as a service by relaying requests over a
 * RalmeTro connection. The constructor opens the connection, subscribes to its events and checks
 * the protocol version with a V00 request before starting a 500 ms blink timer. Each display
 * property sends one synchronous request and converts the reply. Incoming events are converted
 * once and split into upper-left, upper-right, lower-left and lower-right change events. Key
 * presses go out asynchronously, and only error replies to them are logged.
 */
using System;
using System.Text;
using System.Threading;
using System.Runtime.Remoting.Messaging;
using System.IO.Ports;
using RalmeTro.Common;
using CommonClasses;
using log4net;
using GeneralSources.Logging;
using System.Xml.Serialization;

namespace RalmeTro
{

    public abstract partial class ARalmeTro_Message
    {

    }

    /// <summary>
    /// Carries only an error text; callbackCom checks for this type to decide whether a key reply
    /// is logged as a failure.
    /// </summary>
    public class RalmeTro_ErrorMessage : ARalmeTro_Message
    {
        public string ErrorString;
        public RalmeTro_ErrorMessage(string Error)
        {
            ErrorString = Error;
        }
    }

    public class UserInterface_Service_Simulation_MCU3_V1 : XDOP.schemas_galdevia_org.service.ISTerminalLCD4x4Panel, CodeGenerator.IServiceObject
    {
        private log4net.ILog logger;

        private const string SERVICEID = "urn:schemas-coscom-org:serviceId:Terminal";
        public const string SERVICETYPE = "urn:schemas-coscom-org:service:TerminalLCD4x4Panel:1";

        /// <summary>
        /// Opened in the constructor; every display query and key message in this class is sent
        /// through it.
        /// </summary>
        private RalmeTro MyRalmeTro;
        private System.Threading.Timer MyBlinkStateTimer;
        /// <summary>
        /// Flipped on each timer tick, returned by BlinkState and passed to BlinkStateChanged.
        /// </summary>
        private bool MyBlinkState = false;

        /// <summary>
        /// Group separator as a one-character string; convertDataUnitToEventFormat uses it to close
        /// each display group.
        /// </summary>
        private string GS = ((char)GeneralSources.Special.ASCII._GS).ToString();


        public UserInterface_Service_Simulation_MCU3_V1(RalmeTro ralmeTro)
        {
            LoggerConfig.configLogger(CommonFunctions.LoggerPath);
            logger = GeneralSources.Logging.Logger.GetLogger(typeof(UserInterface_Service_Simulation_MCU3_V1));

            MyRalmeTro = ralmeTro;

            // The connection is opened before the V00 request below, which is sent over it.
            MyRalmeTro.Open(true);

            MyRalmeTro.GaldeviaEvent+=new EventDelegateRalmeTro(MyCoscom_V1_CoscomEvent);

            ARalmeTro_Message cvm;
            try
            {
                // On any failure the connection is closed and the exception rethrown, so a
                // constructor that throws does not leave it open.
                cvm = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.V00, ""), Priority.normal);
            }
            catch (Exception e)
            {
                logger.Error("Getting protocolversion failed: " + e.Message);
                ralmeTro.Close();
                throw e;
            }

            // Only data beginning with "1" is accepted; anything else, such as "2", closes the
            // connection and throws.
            if (!((RalmeTro_Message)cvm).DataUnit.StartsWith("1"))
            {
                logger.Error("wrong protocolversion for service simulation on coscom v1/v2, DataUnit of V00: "+((RalmeTro_Message)cvm).DataUnit);
                ralmeTro.Close();
                throw new Exception("Wrong protocol version");
            }

            // Started last, so no blink events are raised unless the version check passed; the
            // first tick comes after 500 ms, then one every 500 ms.
            MyBlinkStateTimer = new System.Threading.Timer(new System.Threading.TimerCallback(MyBlinkStateTimer_Tick), null, 500, 500);
        }

        /// <summary>
        /// Runs on a thread-pool thread, so BlinkStateChanged handlers are called off the thread
        /// that created this object.
        /// </summary>
        private void MyBlinkStateTimer_Tick(object state)
        {
            MyBlinkState = !MyBlinkState;
            if (BlinkStateChanged != null) BlinkStateChanged(MyBlinkState);
        }

        public bool BlinkState
        {
            get
            {
                return MyBlinkState;
            }
        }

        /// <summary>
        /// Each read sends a synchronous U03 request and converts its data as a single display;
        /// U01, U02 and U04 serve ULDisplay, URDisplay and LRDisplay the same way. Errors are
        /// logged and rethrown.
        /// </summary>
        public string LLDisplay
        {
            get
            {
                try
                {
                    string dd = convertDataUnitToEventFormat(((RalmeTro_Message)MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U03, ""), Priority.normal)).DataUnit, true);
                    return dd;
                }
                catch (Exception e)
                {
                    logger.Error("Error getting Display LLDisplaystate: "+e.Message);
                    throw e;
                }
            }
        }

        public string LRDisplay
        {
            get
            {
                try
                {
                    string dd = convertDataUnitToEventFormat(((RalmeTro_Message)MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U04, ""), Priority.normal)).DataUnit, true);
                    return dd;
                }
                catch (Exception e)
                {
                    logger.Error("Error getting Display LRDisplaystate: " + e.Message);
                    throw e;
                }
            }
        }

        public string ULDisplay
        {
            get
            {
                try
                {
                    string dd = convertDataUnitToEventFormat(((RalmeTro_Message)MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U01, ""), Priority.normal)).DataUnit, true);
                    return dd;
                }
                catch (Exception e)
                {
                    logger.Error("Error getting Display ULDisplaystate: " + e.Message);
                    throw e;
                }
            
            }
        }

        /// <summary>
        /// Reply handler for the asynchronous key messages: replies of type RalmeTro_ErrorMessage
        /// are logged and all others are ignored.
        /// </summary>
        private void callbackCom(ARalmeTro_Message response)
        {
            if (response is RalmeTro_ErrorMessage)
            {
                logger.Error("Error pressKey: " + response.ToString());
            }
        }

        public string URDisplay
        {
            get
            {
                try
                {
                    string dd = convertDataUnitToEventFormat(((RalmeTro_Message)MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U02, ""), Priority.normal)).DataUnit, true);
                    return dd;
                }
                catch (Exception e)
                {
                    logger.Error("Error getting Display URDisplaystate: " + e.Message);
                    throw e;
                }
            }
        }

        public event XDOP.schemas_galdevia_org.service.OnChangeTerminalLCD4x4PanelLLDisplay LLDisplayChanged;
        public event XDOP.schemas_galdevia_org.service.OnChangeTerminalLCD4x4PanelLRDisplay LRDisplayChanged;
        public event XDOP.schemas_galdevia_org.service.OnChangeTerminalLCD4x4PanelULDisplay ULDisplayChanged;
        public event XDOP.schemas_galdevia_org.service.OnChangeTerminalLCD4x4PanelURDisplay URDisplayChanged;
        public event XDOP.schemas_galdevia_org.service.OnChangeTerminalLCD4x4PanelBlinkState BlinkStateChanged;

        public void RenewSubscription()
        {
        }

        public string ServiceId
        {
            get { return SERVICEID; }
        }

        public string ServiceType
        {
            get { return SERVICETYPE; }
        }

        /// <summary>
        /// State machine over positions 0 to 7 that reads one group per display set and emits its
        /// four characters UL, UR, LL, LR, then three hex digits: Pattern (character blink, UL 1,
        /// UR 2, LL 4, LR 8), Point (which marks are set) and StatePar (which marks blink). Groups
        /// are joined by GS and the final GS is removed. Example: "AB.CD"+GS gives UL A and UR B,
        /// the '.' after B sets LLpoint, then LL C and LR D, so the result is "ABCD020".
        /// </summary>
        private string convertDataUnitToEventFormat(string DataUnit, bool singleDisplay)
        {
            
            // Empty input gives empty output, which makes MyCoscom_V1_CoscomEvent return without
            // raising any event.
            if (DataUnit == "") return "";

            if (singleDisplay) DataUnit = DataUnit + GS; //für den Fall, das nur ein Display angesprochen werden soll muss ein GS ergänzt werden, sonst erzeugt die nachfolgende Konvertierung nur Müll

            // With singleDisplay true and a GS already present, two end up at the end; the second
            // starts a new group in state 0 that never reaches state 7, so it adds nothing.
            if (!DataUnit.EndsWith(GS)) DataUnit = DataUnit + GS; //befehlswort U03,... endet zwar mit einen GS, der Sicherheitshalber ist aber immer jeweils ein solches Zeichen am Ende sichergestellt.

            //U03b0<
            //U04b0>
            //U01a0OK
            //U02a0#
            int position = 0;
            // pos moves on once per pass at the bottom of the loop, and once more inside a state
            // when a blink marker comes first, so each state consumes one character plus its
            // optional marker.
            int pos = 0;
            // blink flags each character in the order UL, UR, LL, LR; point flags a blinking mark:
            // UL dot 0, LL dot 1, LR dot 2, colon 3.
            bool[] blink=new bool[4]{false,false,false,false};
            bool[] point=new bool[4]{false,false,false,false};
            // Defaults are spaces; every completed group assigns all four characters, in states 0,
            // 1 or 2, 3 or 4, and 5 or 6.
            char UL = (char)32;
            char UR = (char)32;
            char LL = (char)32;
            char LR= (char)32;
            bool ULpoint = false;
            bool URpoint = false;
            bool LLpoint = false;
            bool LRpoint = false;
            bool blin = false;


            StringBuilder sb = new StringBuilder();
            while (pos<DataUnit.Length)
            {
                // Cleared each pass so a blink marker applies only to the character or mark right
                // after it.
                blin = false;
                switch (position)
                {
                    case 0:
                        //Upper left displays
                        LRpoint = URpoint = LLpoint = ULpoint = false;
                        blink[0] = blink[1] = blink[2] = blink[3] = point[0] = point[1] = point[2] = point[3] = false;
                        if (DataUnit[pos]==RalmeTro_Message.BLINK) //blink ist gesetzt
                        {
                            blink[0] = true;
                            pos = pos + 1; //bsp. leerzeichen wird übersprungen
                        }
                        UL = DataUnit[pos]; //erstes Zeichen wird gespeichert
                        position = 1;
                        break;
                    case 1:
                        if (DataUnit[pos] == RalmeTro_Message.BLINK)  //blink ist gesetzt
                        {
                            blin = true;
                            pos = pos + 1;  //bsp. leerzeichen wird übersprungen
                        }
                        // A '.' here is the UL point mark, not a character, so UR is read in state
                        // 2; otherwise this character is UR and state 2 is skipped.
                        if (DataUnit[pos] == '.') //zweites Zeichen ist ein Punkt also Punkt gesetzt
                        {
                            point[0] = blin;
                            ULpoint = true;
                            position = 2;
                        }
                        else
                        {
                            //zweites Zeichen ist kein Punkt
                            blink[1] = blin;
                            UR = DataUnit[pos]; //zweites Zeichen wird gespeichert
                            position = 3;
                        }
                        break;
                    case 2:
                        if (DataUnit[pos] == RalmeTro_Message.BLINK)  //blink ist gesetzt
                        {
                            blin = true;
                            pos = pos + 1; //bsp. leerzeichen wird übersprungen
                        }
                        blink[1] = blin;
                        UR = DataUnit[pos]; //drittes Zeichen wird gespeichert
                        position = 3;
                        break;
                    case 3:
                        //Lower upper displays
                        blin = false;
                        if (DataUnit[pos] == RalmeTro_Message.BLINK) //blink ist gesetzt
                        {
                            blin = true;
                            pos = pos + 1;
                        }
                        // After UR, ':' sets URpoint and '.' sets LLpoint, and both go to state 4
                        // to read LL; any other character is LL itself.
                        if (DataUnit[pos] == ':')//viertes Zeichen ist ein Doppelpunkt also Punkt gesetzt
                        {
                            point[3] = blin;
                            URpoint = true;
                            position = 4;
                        }
                        else
                            if (DataUnit[pos] == '.')//viertes Zeichen ist ein Punkt also Punkt gesetzt
                            {
                                point[1] = blin;
                                LLpoint = true;
                                position = 4;
                            }
                            else
                            {
                                //viertes Zeichen ist kein Punkt
                                blink[2] = blin;
                                LL = DataUnit[pos];  //viertes Zeichen wird gespeichert
                                position = 5;
                            }
                        break;
                    case 4:
                        //viertes Zeichen ist ein Doppelpunkt also Punkt gesetzt
                        if (DataUnit[pos] == RalmeTro_Message.BLINK)  //blink ist gesetzt
                        {
                            blink[2] = true;
                            pos = pos + 1; //bsp. leerzeichen wird übersprungen
                        }
                        LL = DataUnit[pos]; //fünftes Zeichen wird gespeichert
                        position=5;
                        break;

                    case 5:
                        blin = false;
                        if (DataUnit[pos] == RalmeTro_Message.BLINK) //blink ist gesetzt
                        {
                            blin = true;
                            pos = pos + 1;
                        }
                        // A '.' after LL is the LR point mark and LR follows in state 6; otherwise
                        // this character is LR and state 7 expects the group's GS.
                        if (DataUnit[pos]=='.')
                        {
                            point[2] = blin;
                            LRpoint = true;
                            position = 6;
                        }
                        else
                        {
                            blink[3] = blin;
                            LR = DataUnit[pos]; //vierte char wird gespeichert
                            position = 7;
                        }

                        break;

                    case 6:
                        if (DataUnit[pos]==RalmeTro_Message.BLINK)
                        {
                            blin = true;
                            pos = pos + 1; //bsp. leerzeichen wird übersprungen
                        }
                        LR = DataUnit[pos]; //sechste Zeichen wird gespeichert
                        blink[3] = blin;
                        position = 7;
                        break;

                    case 7:
                        // Exactly one GS must follow LR; anything else is logged and throws,
                        // ending the whole conversion.
                        if (DataUnit[pos] != ((char)GeneralSources.Special.ASCII._GS))
                        {
                            logger.Error("Error in converting, string has wrong format: "+DataUnit);
                            throw new Exception("String format wrong");
                        }
                        //Pattern
                        int  Pattern;
                        Pattern = 0;
                        // Example: UL and LR blinking gives 1|8 = 9, written as "9"; each of the
                        // three values uses four bits and fits in one hex digit.
                        Pattern += (blink[0] ? 1 : 0) | (blink[1] ? 2 : 0) | (blink[2] ? 4 : 0) | (blink[3] ? 8 : 0);

                        int StatePar;
                        StatePar=0;
                        StatePar = StatePar | (point[0] ? 1 : 0) | (point[1] ? 2 : 0) | (point[2] ? 4 : 0) | (point[3] ? 8 : 0);
                        
                        int Point;
                        Point=0;
                        // Bit order differs from the arrays: UL 1, LL 2, LR 4, UR 8, so a colon
                        // alone gives "8".
                        Point = Point | (ULpoint ? 1 : 0) | (URpoint ? 8 : 0) | (LLpoint ? 2 : 0) | (LRpoint ? 4 : 0);

                            // The blink and point arrays are reset in state 0, so flags from an
                            // earlier group do not carry into later ones.
                            sb.Append(UL.ToString() + UR.ToString() + LL.ToString() + LR.ToString() + Pattern.ToString("X1") + Point.ToString("X1") + StatePar.ToString("X1") + ((char)GeneralSources.Special.ASCII._GS).ToString());
                        // Back to state 0 for the next group; if the input ends first, the
                        // unfinished group is dropped.
                        position=0;
                        break;
                }
                pos = pos + 1;

            }
            // Removes the GS appended after the last group; if no group was completed, sb is empty
            // and Substring(0, -1) throws ArgumentOutOfRangeException.
            return sb.ToString().Substring(0,sb.Length-1);
        }

        /// <summary>
        /// Converts pushed display data with singleDisplay false and splits it at GS into four
        /// parts, raised in the order UL, UR, LL, LR; the LR event gets everything after the third
        /// GS.
        /// </summary>
        private void MyCoscom_V1_CoscomEvent(string DataUnit)
        {
            DataUnit = convertDataUnitToEventFormat(DataUnit,false);
            if (DataUnit == "") return;
            // heppos is the next GS and startpos the character after the previous one, so each
            // Substring takes the text between two separators.
            int heppos=DataUnit.IndexOf(((char)GeneralSources.Special.ASCII._GS));
            int startpos = heppos+1;
            if (ULDisplayChanged!=null) ULDisplayChanged(DataUnit.Substring(0, heppos));
            heppos=DataUnit.IndexOf(((char)GeneralSources.Special.ASCII._GS),startpos);
            if (URDisplayChanged!=null) URDisplayChanged(DataUnit.Substring(startpos,heppos-startpos));
            startpos = heppos + 1;
            heppos = DataUnit.IndexOf(((char)GeneralSources.Special.ASCII._GS),startpos);
            if (LLDisplayChanged!=null) LLDisplayChanged(DataUnit.Substring(startpos, heppos - startpos));
            startpos = heppos + 1; //GS steht immer am ende des strings
            if (LRDisplayChanged!=null) LRDisplayChanged(DataUnit.Substring(startpos));
        }

        public void Dispose()
        {
            // Change(-1, -1) stops further ticks before the timer is disposed.
            MyBlinkStateTimer.Change(-1, -1);
            MyBlinkStateTimer.Dispose();
        }

        public int MajorVersion
        {
            get { return 1; }
        }

        public int MinorVersion
        {
            get { return 0; }
        }

        /// <summary>
        /// Backing delegate for ServiceLoading; add and remove lock this instance so concurrent
        /// subscribers do not overwrite each other's change.
        /// </summary>
        private XDOPLib.ILoadServiceCallback serviceLoading;
        public event XDOPLib.ILoadServiceCallback ServiceLoading
        {
            add
            {
                lock (this)
                {
                    serviceLoading += value;
                }
            }
            remove
            {
                lock (this)
                {
                    serviceLoading -= value;
                }
            }
        }

        public void LoadService()
        {
        }

        /// <summary>
        /// Always true, and LoadService has nothing to do.
        /// </summary>
        public bool ServiceLoaded
        {
            get { return true; }
        }

        /// <summary>
        /// KeyDown and KeyUp send the same U00 message with the key character; callers pass KeyUp a
        /// release code of its own (R for + and -, E for up and down, H for enter).
        /// </summary>
        public void KeyDown(char key)
        {
            try
            {
                // Returns without waiting for a reply: errors thrown while sending are logged and
                // rethrown here, while error replies reach callbackCom.
                MyRalmeTro.SendGaldeviaMessageAsync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U00, key.ToString()), Priority.normal, new CommunicationReply(callbackCom));
            }
            catch (Exception e)
            {
                logger.Error("Error KeyDown: " + e.Message);
                throw e;
            }
        }

        public void KeyUp(char key)
        {
            try
            {
                MyRalmeTro.SendGaldeviaMessageAsync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U00, key.ToString()), Priority.normal, new CommunicationReply(callbackCom));
            }
            catch (Exception e)
            {
                logger.Error("Error KeyUp " + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Drops the text after the last colon, taken as the version, and checks whether
        /// SERVICETYPE starts with the rest; SERVICETYPE with 2 in place of 1 matches, while an
        /// empty string or one without a colon gives false.
        /// </summary>
        public bool IsServiceOfType(string serviceType)
        {
            if (serviceType.Length < 1) return false;
            int pos = serviceType.LastIndexOf(":");
            if (pos < 0) return false;
            string withoutVersion = serviceType.Substring(0, pos);
            return ServiceType.StartsWith(withoutVersion);
        }
    }
}
