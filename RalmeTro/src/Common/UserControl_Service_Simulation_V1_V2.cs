/*
 * Wraps a RalmeTro connection as a treadmill user-control service: each supported call builds one
 * request, sends it synchronously and reads the reply. The constructor opens the connection and
 * asks for the protocol version before any other request is made, so every later call relies on
 * that open connection. Replies come back either as an error message or as a regular message whose
 * data unit carries the answer as text, and the text is parsed into the returned value. Failures
 * are logged and turned into exceptions, whether they come from the send itself or from an error
 * reply. The service identity members return fixed values, and type matching compares a caller's
 * type string, with its version stripped, against the fixed service type.
 */
using System;
using GeneralSources.Logging;
using log4net;
using CommonClasses;
using XDOP.schemas_galdevia_org.service;
using System.Windows.Forms;
using XDOPLib;

namespace RalmeTro.Common
{
    /// <summary>
    /// This simulation service can be used to test the user interface service
    /// </summary>
    public class UserControl_Service_Simulation_V1_V2 : ISTreadmillUserControl, CodeGenerator.IServiceObject
    {
        /// <summary>
        /// Set once in the constructor and used only on failure paths, so every error is logged
        /// before the exception reaches the caller.
        /// </summary>
        private ILog logger;
        /// <summary>
        /// The connection handed to the constructor and opened there. Every request goes through
        /// its synchronous send, and each call uses the reply message that the send returns.
        /// </summary>
        private RalmeTro MyRalmeTro;
        /// <summary>
        /// Assigned exactly once by the constructor, to either "V1" or "V2". After a constructor
        /// that did not throw, it is never null.
        /// </summary>
        private string MyProtocolVersion;

        public string ProtocolVersion
        {
            get { return MyProtocolVersion; }
        }

        /// <summary>
        /// Steps run in a fixed order: configure logging, keep and open the connection, then query
        /// the version. If the query fails, the caller's connection object is closed before the
        /// exception is rethrown, so a failed construction does not leave the connection open.
        /// </summary>
        public UserControl_Service_Simulation_V1_V2(RalmeTro ralmeTro)
        {
            LoggerConfig.configLogger(CommonFunctions.LoggerPath);
            logger = GeneralSources.Logging.Logger.GetLogger(typeof(UserInterface_Service_Simulation_MCU4_V2));
            MyRalmeTro = ralmeTro;

            // The open has to happen before the first synchronous send below, because the version
            // query is the first traffic on this connection.
            MyRalmeTro.Open(true);

            //test connection
            ARalmeTro_Message laMessage;
            try
            {
                // Sends the V00 header with an empty data unit, which the log texts treat as the
                // protocol-version request.
                laMessage = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message
                    .CreateMessage(RalmeTro_Message.Header_V1_V2.V00, ""), Priority.normal);
            }
            catch (Exception e)
            {
                logger.Error("Getting protocolversion failed: " + e.Message);
                // Closes the connection that was opened above before rethrowing, because the
                // object is never built and nothing else would hold the connection.
                ralmeTro.Close();
                throw e;
            }

            // A failed request can come back as a normal return value of the error type rather
            // than as an exception, so it is checked separately and also closes the connection.
            if (laMessage is RalmeTro_ErrorMessage)
            {
                logger.Error("Couldn't get protocol version: " + laMessage.ToString());
                ralmeTro.Close();
                throw new Exception("couldn't get protocol version");
            }

            // Only the first character decides the version. For example, "2.1" gives V2, while
            // "1.0", "3" and an empty data unit all give V1, since StartsWith("2") is false for
            // each of them.
            if (((RalmeTro_Message)laMessage).DataUnit.StartsWith("2"))
            {
                MyProtocolVersion = "V2";
            }
            else
            {
                MyProtocolVersion = "V1";
            }
        }

        /// <summary>
        /// Helper shared by ControlStatus. For an error reply it logs the reply's text and throws
        /// an exception carrying that same text. Any other reply passes through unchanged.
        /// </summary>
        private void checkMessageForError(ARalmeTro_Message message)
        {
            if (message is RalmeTro_ErrorMessage)
            {
                RalmeTro_ErrorMessage err = (RalmeTro_ErrorMessage)message;
                logger.Error("Error occured in directcontrol service simulation: " + err.ToString());
                throw new Exception(err.ToString());
            }
        }

        /// <summary>
        /// Each read is a full round trip. It sends S00 with an empty data unit, rejects error
        /// replies through checkMessageForError, and parses the data unit as a byte.
        /// </summary>
        public byte ControlStatus
        {
            get 
            {
                ARalmeTro_Message laMessage = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message
                    .CreateMessage(RalmeTro_Message.Header_V1_V2.S00, ""), Priority.normal);
                checkMessageForError(laMessage);

                // Byte.Parse requires a decimal number from 0 to 255. For example, "3" gives 3,
                // "300" throws OverflowException and "" or "ab" throws FormatException.
                return Byte.Parse(((RalmeTro_Message)laMessage).DataUnit);
            }
        }

        public void Cooldown(float speed, float grade, ushort duration)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Countdown(byte hrs, byte min, byte sec, bool stopFlag)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void DecGrade()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void DecSpeed(byte accelIndex)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void FreezeStepperTestPause(ref bool freezed)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void GetHRCStatus(ref byte heartRate, ref byte controlState, ref byte minHeartRate, ref byte maxHeartRate)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void GetNextStepStatus(ref byte mode, ref float speed, ref float grade, ref byte countdown)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void GetPersonData(ref char sex, ref byte age, ref byte weight, ref byte size)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void GetProfListEntry(byte index, ref byte number, ref byte intervalType, ref bool allowed)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public byte GetProfListSize(ref byte size)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void GetProfileStatus(ref byte number, ref byte step, ref float speed, ref float grade, 
            ref byte intervalType, ref ushort intervalStart, ref ushort intervalEnd)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void GetTestListEntry(byte index, ref string name, ref byte number, ref byte testType, ref bool allowed)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public byte GetTestListSize(ref byte size)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void GetTestStatus(ref string name, ref byte number, ref byte testType, ref byte step)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void GetUKKTestResult(ref byte heartRate500, ref byte heartRate1000, ref byte heartRate1500, ref byte heartRate2000, ref byte heartRateAverage, ref ushort time2000, ref byte index)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void HoldGrade()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void HoldSpeed()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public byte HrcStatus
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public void IncGrade()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void IncSpeed(byte accelIndex)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Sends the same S00 request as ControlStatus and parses the reply the same way, so both
        /// properties report the same value for the same device state. Each read is a separate
        /// request.
        /// </summary>
        public byte Mode
        {
            get 
            {
                ARalmeTro_Message laMessage;
                try
                {
                    // Exceptions from the send are logged here and then rethrown to the caller.
                    laMessage = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message
                        .CreateMessage(RalmeTro_Message.Header_V1_V2.S00, ""), Priority.normal);
                }
                catch (Exception e)
                {
                    logger.Error("Getting drive mode failed: " + e.Message);
                    throw e;
                }

                
                // An error reply is turned into a new exception. The reply's own text goes only to
                // the log.
                if (laMessage is RalmeTro_ErrorMessage)
                {
                    logger.Error("Getting drive mode failed: " + laMessage.ToString());
                    throw new Exception("Settting drive speed to zero failed");
                }
                // The same byte parsing as in ControlStatus applies, so a value outside 0 to 255
                // or non-numeric text throws.
                return Byte.Parse(((RalmeTro_Message)laMessage).DataUnit);
            }
        }

        public byte NextStepCountdown
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public void Pause()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public byte Step
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public void ProfileStepBack()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ProfileStepForward()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void QuickStop()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void SetPersonData(char sex, byte age, byte weight, byte size)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ShowNextStep(byte mode, float speed, float grade, byte time)
        {
        }

        public void StartHeartRateControl(float maxSpeed, byte maxHeartrate, byte minHeartrate)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void StartManual()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void StartNextStepperTestInterval()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void StartProfile(byte number, byte scaleSpeed, byte scaleGrade, byte scaleInterval)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void SetProfileStepInterval(ushort intervalEnd)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void StartTestConconi(float startSpeed, ushort interval, float speedIncrement)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void StartTestCooper()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void StartTestGardner()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void StartTestProfile(byte number)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void StartTestRamp(float endSpeed, byte interval)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void StartTestStepper(float startSpeed, ushort intervalTime, float speedIncrement, byte accelIndex, ushort pauseTime)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void StartTestUKK(char sex, byte age, byte weight, byte size)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Sends S02 with the data unit "0.00", which the log texts describe as setting drive speed
        /// to zero. Nothing is read from a successful reply; only an error reply or a failed send
        /// raises an exception, after it has been logged.
        /// </summary>
        public void Stop()
        {
            ARalmeTro_Message laMessage;
            try
            {
                laMessage = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message
                    .CreateMessage(RalmeTro_Message.Header_V1_V2.S02, "0.00"), Priority.normal);
            }
            catch (Exception e)
            {
                logger.Error("Settting drive speed to zero failed: " + e.Message);
                throw e;
            }
            if (laMessage is RalmeTro_ErrorMessage)
            {
                logger.Error("Settting drive speed to zero failed: " + laMessage.ToString());
                throw new Exception("Settting drive speed to zero failed");
            }
        }

        public void TestCooperStepBack()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void TestCooperStepForward()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public event OnChangeTreadmillUserControlControlStatus ControlStatusChanged;

        public event OnChangeTreadmillUserControlHrcStatus HrcStatusChanged;

        public event OnChangeTreadmillUserControlMode ModeChanged;

        public event OnChangeTreadmillUserControlNextStepCountdown NextStepCountdownChanged;

        public event OnChangeTreadmillUserControlStep StepChanged;

        public void RenewSubscription()
        {
        }

        /// <summary>
        /// A fixed service URN that is returned on every read.
        /// </summary>
        public string ServiceId
        {
            get { return "urn:schemas-galdevia-org:serviceId:usercontrol"; }
        }

        /// <summary>
        /// The comparison target for IsServiceOfType below, taken from the shared
        /// TreadmillUserControl constant.
        /// </summary>
        public string ServiceType
        {
            get { return TreadmillUserControl.CodeGeneratorServiceType; }
        }

        /// <summary>
        /// Together with MinorVersion this reports version 1.0, which is fixed and independent of
        /// the ProtocolVersion detected at construction.
        /// </summary>
        public int MajorVersion
        {
            get { return 1; }
        }

        public int MinorVersion
        {
            get { return 0; }
        }

        public event ILoadServiceCallback ServiceLoading;

        public void LoadService()
        {
        }

        /// <summary>
        /// Always reports true, so callers see the service as loaded without first calling
        /// LoadService.
        /// </summary>
        public bool ServiceLoaded
        {
            get { return true; }
        }

        /// <summary>
        /// Matches by prefix after dropping the text from the last colon on, so a version suffix is
        /// ignored. Example: "urn:schemas-galdevia-org:service:X:1" becomes
        /// "urn:schemas-galdevia-org:service:X", and it matches if ServiceType starts with that. An
        /// empty string returns false before any search.
        /// </summary>
        public bool IsServiceOfType(string serviceType)
        {
            if (serviceType.Length < 1)
            {
                return false;
            }

            // Finde den letzten Doppelpunkt als Trenner zwischen ServiceType und Version.
            int trennPos = serviceType.LastIndexOf(":");

            // Wenn keine Version im String angegeben  wurde, gehe vom Scheitern aus.
            if (trennPos < 0)
            {
                // For example, "usercontrol" contains no colon, so it is rejected here without
                // being compared to ServiceType.
                return false;
            }

            // Nur der ServiceType an sich interessiert.
            string serviceTypeOhneVersion = serviceType.Substring(0, trennPos);


            // Ist es der richtige Service, dann sollte sich der angegebene ServiceType auf den momentanen beziehen.
            return ServiceType.StartsWith(serviceTypeOhneVersion);
        }
    }
}
