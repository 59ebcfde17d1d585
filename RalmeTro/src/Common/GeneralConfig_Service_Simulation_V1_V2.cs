/*
 * Adapts a shared RalmeTro link to the treadmill general-config service interface for simulation
 * use. The constructor sets up logging, keeps the link it is given, and opens it. Only
 * SetFailSafeTimeout talks to the device. It reads the current timeout with a synchronous F00
 * request, then writes the new value with an asynchronous F00 request whose reply is checked in
 * callbackCom. The service identifies itself with fixed type and id strings, and IsServiceOfType
 * matches on the type with its trailing version removed. GetSerialNumber answers locally with
 * blanks and zero.
 */
using System;
using CodeGenerator;
using XDOP.schemas_galdevia_org.service;
using XDOPLib;
using XDOP;
using GeneralSources.Logging;
using CommonClasses;
using log4net;


namespace RalmeTro.Common
{
    using System;
    using XDOP.schemas_galdevia_org.service;

    #region TreadmillGeneralConfig

    internal class GeneralConfig_Service_Simulation_V1_V2 : ISTreadmillGeneralConfig, IServiceObject
    {
        #region Constants

        /// <summary>
        /// The trailing ":1" is the version segment; IsServiceOfType strips the last colon segment
        /// from its argument and compares the rest against the start of this string.
        /// </summary>
        private string SERVICETYPE = "urn:schemas-galdevia-org:service:TreadmillGeneralConfig:1";
        /// <summary>
        /// The device wrapper uses this as the dictionary key when registering the service, so it
        /// must differ from the ids of the other services on the same device.
        /// </summary>
        private string SERVICEID = "urn:schemas-galdevia-org:serviceId:generalconfig";

        #endregion

        #region Fields

        private ILog logger;
        /// <summary>
        /// The same RalmeTro instance is passed to every service the device wrapper builds, so all
        /// of them share this link and its connection status.
        /// </summary>
        private RalmeTro MyRalmeTro;

        #endregion Fields

        #region constructor

        public GeneralConfig_Service_Simulation_V1_V2(RalmeTro ralmeTro)
        {
            
            #region CommonFunctions.LogPath check

            LoggerConfig.configLogger(CommonFunctions.LoggerPath);
            logger = GeneralSources.Logging.Logger.GetLogger(typeof(UserInterface_Service_Simulation_MCU3_V1));

            #endregion

            MyRalmeTro = ralmeTro;
            // Constructing this service opens the shared link, so building the object has a side
            // effect that the other services on the link also see.
            MyRalmeTro.Open(true);
        }

        #endregion


        #region ISTreadmillGeneralConfig Members

        public void GetDefaultType(ref byte type, ref byte subType)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void GetFirmwareVersion(ref string version)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void GetType(ref byte type, ref byte subType)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Two-step exchange on header F00: an empty data unit reads the current value, and the
        /// timeout as decimal text writes the new one, for example 30 is sent as "30". oldValue is
        /// assigned only when the read returns a RalmeTro_Message. The write is asynchronous, so
        /// the method returns before the device answers. A device error on the write only reaches
        /// callbackCom as a log entry and never reaches the caller as an exception.
        /// </summary>
        public void SetFailSafeTimeout(byte timeout, ref byte oldValue)
        {
            try
            {
                //get old value of failsafe
                ARalmeTro_Message returnMessage= MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.F00, ""), Priority.normal);
                // Any reply other than a RalmeTro_Message, such as an error reply, aborts before
                // the write is sent. byte.Parse throws if DataUnit is not a number in the range 0
                // to 255.
                if (returnMessage is RalmeTro_Message)
                    oldValue = byte.Parse((returnMessage as RalmeTro_Message).DataUnit);
                else
                    throw new Exception("Error getting old Failsafe timeout!");

                // callbackCom receives the reply to this send; the caller is not notified of its
                // outcome.
                MyRalmeTro.SendGaldeviaMessageAsync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.F00, timeout.ToString()),
                    Priority.normal, callbackCom);

                
            }
            catch(Exception ex)
            {
                // Failures in both the read and the send are logged with their message and then
                // passed on to the caller.
                logger.Error("Error SetFailSafeTimeout: " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Acts only on RalmeTro_ErrorMessage replies, and only by logging them; any other reply is
        /// ignored.
        /// </summary>
        private void callbackCom(ARalmeTro_Message response)
        {
            if (response is RalmeTro_ErrorMessage)
            {
                logger.Error("Error Failsafe: " + response.ToString());
            }
        }
        #endregion

        #region IServiceObject Members

        /// <summary>
        /// Returns the ServiceId of the service.
        /// </summary>
        public string ServiceId { get { return SERVICEID; } }

        /// <summary>
        /// Returns the service type of the service.
        /// </summary>
        public string ServiceType { get { return SERVICETYPE; } }

        public void RenewSubscription()
        {
        }

        #endregion IServiceObject Members

        public byte GetOEMCode(ref byte code)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void GetRTCTime(ref byte sec,ref byte min,ref byte hrs,ref byte day,ref byte month,ref ushort year)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Answers without contacting the device: each code character is set to a space and num8 to
        /// 0.
        /// </summary>
        public void GetSerialNumber(ref char code1, ref char code2, ref char code3, ref uint num8)
        {
            code1 = code2 = code3 = (char)' ';
            num8 = 0;
        }

        public byte GetTypeListCount(ref byte size)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void GetTypeListEntry(byte index, ref byte type, ref byte subType)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void SetOEMCode(byte code)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void SetRTCTime(byte sec, byte min, byte hrs, byte day, byte month, ushort year)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void SetSerialNumber(char code1, char code2, char code3, uint num8)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void SetType(byte type, byte subType)
        {
            throw new Exception("The method or operation is not implemented.");
        }


        public void SetSerialNumber(char code1, char code2, char code3, uint num8, byte key1, byte key2)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public byte Error
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public void GetErrors(ref byte controlError, ref byte driveError, ref byte elevatorError)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public byte[] GetLockMask(ref byte[] mask)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public event OnChangeTreadmillGeneralConfigError ErrorChanged;

        public string CodeGeneratorServiceType
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public int MajorVersion
        {
            get { return 1; }
        }

        public int MinorVersion
        {
            get { return 0; }
        }

        public void SetProtocolParams(bool processChecksum, bool appendCRLF, bool outputDescNames)
        {
        }

        public event ILoadServiceCallback ServiceLoading;

        public void LoadService()
        { 
        }

        /// <summary>
        /// Reports true unconditionally, in line with LoadService having nothing to do.
        /// </summary>
        public bool ServiceLoaded
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Drops the version after the last colon and tests whether this service's type starts with
        /// the rest. For example, "urn:schemas-galdevia-org:service:TreadmillGeneralConfig:3"
        /// matches regardless of the version number. An empty string, or one with no colon, returns
        /// false. A null argument throws.
        /// </summary>
        public bool IsServiceOfType(string serviceType)
        {
            if (serviceType.Length < 1) return false;
            int ind = serviceType.LastIndexOf(":");
            if (ind < 0) return false;
            string actualServicetype = serviceType.Substring(0, ind);

            // StartsWith compares a prefix, so for example
            // "urn:schemas-galdevia-org:service:TreadmillGeneralConfig:7" is cut to
            // "...:TreadmillGeneralConfig" and matches. A shorter argument such as
            // "urn:schemas-galdevia-org:service:X" is cut to "urn:schemas-galdevia-org:service",
            // which also matches.
            return ServiceType.StartsWith(actualServicetype);
        }
    }

    #endregion
}
