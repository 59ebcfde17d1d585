/*
 * Exposes a treadmill's drive and elevator as a direct-control service by turning each interface
 * call into request/reply exchanges over a RalmeTro connection. The constructor opens that
 * connection and asks the device for its protocol version. Later calls compare that version
 * against 203 before using exact-acceleration and speed-range commands. Reads send a header with
 * an empty data unit, reject error replies through checkMessageForError and parse the reply's data
 * unit with en-US number rules; writes send the same or a related header with the formatted value
 * as data. Event accessors keep their handler lists with lock-free compare-and-swap loops, and the
 * service-object members report type, id and version for lookup.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using XDOP.schemas_galdevia_org.service;
using GeneralSources.Logging;
using CommonClasses;
using CodeGenerator;
using XDOPLib;

namespace RalmeTro.Common
{
	/// <summary>
	/// Apart from the stored protocol version and the shared connection, no state is kept between
	/// calls, so a method that needs several replies (such as GetDriveStatus) makes separate
	/// exchanges rather than taking one combined snapshot.
	/// </summary>
	public class Directcontrol_Service_Simulation_V1_V2 : ISTreadmillDirectControl, IServiceObject
    {
       /// <summary>
       /// Service type ending in version 1, matching MajorVersion; IsServiceOfType compares
       /// requests against it with their version suffix removed.
       /// </summary>
       private const string SERVICETYPE = "urn:schemas-galdevia-org:service:TreadmillDirectControl:1";
       private const string SERVICEID = "urn:schemas-galdevia-org:serviceId:directcontrol";

       private log4net.ILog logger;
       /// <summary>
       /// Device connection opened in the constructor and used for every request; this class closes
       /// it only when the constructor fails.
       /// </summary>
       private RalmeTro MyRalmeTro;
       /// <summary>
       /// Set once by the constructor to "V" plus the device's reply, e.g. "V203"; read through
       /// ProtocolVersion and parsed back to a number for version checks.
       /// </summary>
       private string MyProtocolVersion;

       /// <summary>
       /// Fixed en-US culture, so replies such as "3.5" parse as 3.5 and grades are formatted with
       /// a '.' separator whatever the machine's regional settings are.
       /// </summary>
       private System.Globalization.CultureInfo ParsingCulture = new System.Globalization.CultureInfo("en-US");

       #region Constructors

       /// <summary>
       /// Construction talks to the device, so it fails with an exception rather than producing an
       /// object with no known protocol version.
       /// </summary>
       public Directcontrol_Service_Simulation_V1_V2(RalmeTro ralmeTro)
       {
          // Logging is configured first so that the failure paths below can already log.
          GeneralSources.Logging.LoggerConfig.configLogger(CommonClasses.CommonFunctions.LoggerPath);
          logger = GeneralSources.Logging.Logger.GetLogger(typeof(UserInterface_Service_Simulation_MCU4_V2));
          MyRalmeTro = ralmeTro;
          // The connection is opened before the version query below, which is the first request
          // sent.
          MyRalmeTro.Open(true);
          ARalmeTro_Message message;
          try
          {
             // V00 with an empty data unit asks for the protocol version; the reply's data unit
             // becomes MyProtocolVersion.
             message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.V00, ""), Priority.normal);
          }
          catch (Exception e)
          {
             // On a transport failure the connection is closed before rethrowing, so a failed
             // constructor does not leave it open.
             logger.Error("Getting protocolversion failed: " + e.Message);
             ralmeTro.Close();
             throw e;
          }
          // The device answered, but with an error reply; this is handled like a transport
          // failure, closing the connection and throwing.
          if (message is RalmeTro_ErrorMessage)
          {
             logger.Error("Couldn't get protocol version: " + message.ToString());
             ralmeTro.Close();
             throw new Exception("couldn't get protocol version");
          }
          // In both branches the stored value is "V" followed by the reply data, so a reply of
          // "203" gives "V203", which the version checks turn back into 203.
          if (((RalmeTro_Message)message).DataUnit.StartsWith("2"))
          {
             MyProtocolVersion = "V" + ((RalmeTro_Message)message).DataUnit;
          }
          else
             MyProtocolVersion = "V" + ((RalmeTro_Message)message).DataUnit;

       }

       #endregion Constructors

       #region ISTreadmillDirectControl Members

       #region Methods

       /// <summary>
       /// Fills the outputs with three separate queries in order: S01 for the actual speed, S02 for
       /// the final speed and A00 for the acceleration. Because these are ref parameters, values
       /// assigned before a failing step stay changed when the exception propagates.
       /// </summary>
       public void GetDriveStatus(ref byte driveStatus, ref float actualSpeed, ref float finalSpeed, ref float acceleration)
       {
          try
          {
             // driveStatus is not queried here and is always returned as 0; the DriveStatus
             // property reads S00 instead.
             driveStatus = 0;
             ARalmeTro_Message message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.S01, ""), Priority.normal);
             checkMessageForError(message);
             // A data unit that cannot be parsed throws FormatException, which the catch below
             // logs and rethrows just like a device error.
             actualSpeed = float.Parse(((RalmeTro_Message)message).DataUnit, ParsingCulture);
             message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.S02, ""), Priority.normal);
             checkMessageForError(message);
             finalSpeed = float.Parse(((RalmeTro_Message)message).DataUnit, ParsingCulture);
             message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.A00, ""), Priority.normal);
             checkMessageForError(message);
             acceleration = float.Parse(((RalmeTro_Message)message).DataUnit, ParsingCulture);

          }
          catch (Exception e)
          {
             // Logs and rethrows, so callers still receive the exception and can tell the call
             // failed.
             logger.Error("GetDriveStatusFailed failed: " + e.Message);
             throw e;
          }
       }

       /// <summary>
       /// Turns a device error reply into an exception after logging it. Callers may cast the reply
       /// to RalmeTro_Message only after this check has passed.
       /// </summary>
       private void checkMessageForError(ARalmeTro_Message message)
       {
          if (message is RalmeTro_ErrorMessage)
          {
             RalmeTro_ErrorMessage errorMessage = (RalmeTro_ErrorMessage)message;
             logger.Error("Error occured in directcontrol service simulation: " + errorMessage.ToString());
             throw new Exception(errorMessage.ToString());
          }
       }

       /// <summary>
       /// Queries E02 for the status, E01 for the actual grade and E03 for the final grade, in that
       /// order. These are the same headers the ElevatorStatus, ActualGrade and FinalGrade
       /// properties use. As with GetDriveStatus, outputs set before a failing step keep their new
       /// values.
       /// </summary>
       public void GetElevatorStatus(ref byte elevatorStatus, ref float actualGrade, ref float finalGrade)
       {
          try
          {
             ARalmeTro_Message message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.E02, ""), Priority.normal);
             checkMessageForError(message);
             // byte.Parse without a culture uses the current culture and throws for non-numeric
             // text or values outside 0 to 255.
             elevatorStatus = byte.Parse(((RalmeTro_Message)message).DataUnit);
             message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.E01, ""), Priority.normal);
             checkMessageForError(message);
             actualGrade = float.Parse(((RalmeTro_Message)message).DataUnit, ParsingCulture);
             message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.E03, ""), Priority.normal);
             checkMessageForError(message);
             finalGrade = float.Parse(((RalmeTro_Message)message).DataUnit, ParsingCulture);

          }
          catch (Exception e)
          {
             logger.Error("GetElevatorStatus failed: " + e.Message);
             throw e;
          }
       }

		 /// <summary>
		 /// accelIndex selects how acceleration is set. A non-zero index is sent unchanged with A02
		 /// before the speed. An index of 0 means the value in acceleration is converted and sent
		 /// with A01 after the speed. The sequence on the wire is index (if any), then speed with
		 /// S02, then exact value (if any).
		 /// </summary>
		 public void SetDriveSpeed(float speed, byte accelIndex, float acceleration)
       {
          try
          {
             // The version check turns "V203" into " 203", which int.Parse accepts despite the
             // leading space, giving 203; "V150" gives 150, so index 0 is rejected before anything
             // is sent.
             ARalmeTro_Message message;
             // an exact acceleration (index 0) needs version 203 or higher
             if (accelIndex == 0 && int.Parse(ProtocolVersion.Replace('V', ' ')) < 203)
             {
            		throw new Exception("Setting exact acceleration is only possible with firmware version 2.03 or higher");
             }
             // The index is sent and checked for an error reply before the speed, so an index the
             // device rejects stops the call before the speed is changed.
             if (accelIndex != 0)
             {
                message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.A02, accelIndex.ToString()), Priority.normal);
                checkMessageForError(message);
             }
             // A CultureInfo built with its constructor from the UI culture's tag has a writable
             // NumberFormat, so the decimal separator can be overridden on the next line without
             // an InvalidOperationException.
             System.Globalization.NumberFormatInfo nf = new System.Globalization.CultureInfo(System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag, false).NumberFormat;
             nf.NumberDecimalSeparator = ".";
             // The "##.00" pattern always gives two decimals with a '.', e.g. 5.5 becomes "5.50"
             // and 10 becomes "10.00"; it has no grouping, so only the decimal separator matters.
             string speedString = speed.ToString("##.00", nf);
             message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.S02, speedString), Priority.normal);
             checkMessageForError(message);

             // The exact acceleration is sent after the speed, and its value depends on the
             // device's maximum speed.
             if (accelIndex == 0)
             {
                float minSpeed = 0f, maxSpeed = 0f;
                // Only maxSpeed is used; GetDriveSpeedRange needs version 203, which the check at
                // the top has already ensured for index 0.
                GetDriveSpeedRange(ref minSpeed, ref maxSpeed);
                // The value sent is 65535 / (maxSpeed / acceleration * 100). Example: maxSpeed 25
                // and acceleration 0.5 give 50, then 65535 / 5000 = 13.107.
                float tempStore = maxSpeed / acceleration;
                tempStore = (65535) / (tempStore * 100);
                // A large acceleration relative to maxSpeed makes the quotient large. For example,
                // maxSpeed 1 and acceleration 1000 give 0.001, then 65535 / 0.1 = 655350, which is
                // capped to 65535.
                if (tempStore > 65535) tempStore = 65535;
                // The int cast truncates toward zero, so 13.107 is sent as "13".
                message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.A01, ((int)tempStore).ToString()), Priority.normal);
                checkMessageForError(message);
             }

          }
          catch (Exception e)
          {
             logger.Error("Set drive speed failed: " + e.Message);
             throw e;
          }
       }

       /// <summary>
       /// Sends accel unchanged with A01, the same header SetDriveSpeed uses for its computed
       /// value, so the caller supplies the device value directly. Like exact acceleration in
       /// SetDriveSpeed, this needs version 203 or higher.
       /// </summary>
       public void SetAcceleration(int accel)
       {
          try
          {
             if (int.Parse(ProtocolVersion.Replace('V', ' ')) < 203)
             {
            		throw new Exception("Setting exact acceleration is only possible with firmware version 2.03 or higher");
             }
             ARalmeTro_Message message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.A01, accel.ToString()), Priority.normal);
             checkMessageForError(message);

          }
          catch (Exception e)
          {
             logger.Error("set acceleration failed: " + e.Message);
             throw e;
          }
       }



       /// <summary>
       /// The grade is sent with one decimal place. Like the speed, it uses '.' as the decimal
       /// separator.
       /// </summary>
       public void SetElevatorGrade(float grade)
       {
          // E03 is also the header FinalGrade reads with an empty data unit; sending a value sets
          // it, e.g. 2.5 goes out as "2.5". There is no try/catch here, so only error replies are
          // logged, by checkMessageForError.
          ARalmeTro_Message message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.E03, grade.ToString("F1", ParsingCulture)), Priority.normal);
          checkMessageForError(message);
       }
       #endregion Methods

       #region Properties
       /// <summary>
       /// Holds the "V"-prefixed version fixed at construction; the version checks replace the 'V'
       /// and parse the rest as an integer.
       /// </summary>
       public string ProtocolVersion
       {
          get { return MyProtocolVersion; }
       }

       public void RenewSubscription()
       {
          // not implemented
      }

       public string ServiceId
       {
          get { return SERVICEID; }
       }

       public string ServiceType
       {
          get { return SERVICETYPE; }
       }
       #endregion Properties


		public void GetDriveAccelDecelRange(ref byte minIndex, ref byte maxIndex, ref float minValue, ref float maxValue)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void GetDriveSpeedRange(ref float minSpeed, ref float maxSpeed)
		{
			// Same 203 gate as exact acceleration in SetDriveSpeed, checked before anything is
			// sent.
			if (int.Parse(ProtocolVersion.Replace('V', ' ')) < 203)
            throw new Exception("GetDriveSpeedRange is only supported with galdevia version 2.03 or higher");
         // S04 with an empty data unit asks for the maximum speed.
         ARalmeTro_Message message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.S04, ""), Priority.normal);
         // Any reply that is not a RalmeTro_Message is treated as failure. This includes an error
         // reply.
         if (message is RalmeTro_Message)
         {
            // A failed parse is recorded rather than rethrown, so the raw reply text can be both
            // logged and put into a new exception.
            bool gotValue = true;
            try
            {
               maxSpeed = float.Parse(((RalmeTro_Message)message).DataUnit, ParsingCulture);
            }
            catch (Exception )
            {
               gotValue = false;
            }
            if (!gotValue)
            {
               logger.Error("Getting DriveSpeedRange at V1_V2 similuation failed. Returned was: " + ((RalmeTro_Message)message).DataUnit);
               throw new Exception("Getting DriveSpeedRange failed. Returned was: " + ((RalmeTro_Message)message).DataUnit);
            }
            // Only a maximum is read, and minSpeed is set to NaN. It is assigned only after the
            // maximum has parsed, so on every failure path above neither output is changed.
            minSpeed = float.NaN;
         }
         else
            throw new Exception("Getting DriveSpeedRange failed.");
		}

		public void GetElevatorGradeRange(ref float minGrade, ref float maxGrade)
		{
			throw new Exception("The method or operation is not implemented.");
		}

       #endregion ISTreadmillDirectControl Members


       #region IDrive Members

       /// <summary>
       /// Handler list for AccelerationChanged; in this class only the compare-and-swap accessors
       /// below change it.
       /// </summary>
       private XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlAcceleration _AccelerationChanged;

       /// <summary>
       /// The header depends on the protocol generation: versions starting with "V1" are read with
       /// A00, and others such as "V203" with A01.
       /// </summary>
       public float Acceleration
       {
          get
          {
             ARalmeTro_Message message;
             if (MyProtocolVersion.StartsWith("V1"))
             {
                message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.A00, ""), Priority.normal);
             }
             else
                message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.A01, ""), Priority.normal);
             checkMessageForError(message);
             // Each read is a fresh device query; no value is cached between reads.
             return float.Parse(((RalmeTro_Message)message).DataUnit, ParsingCulture);
          }
       }

       /// <summary>
       /// Handler list for ActualGradeChanged, changed only by its accessors below.
       /// </summary>
       private XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlActualGrade _ActualGradeChanged;

       public float ActualGrade
       {
          get
          {
             ARalmeTro_Message message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.E01, ""), Priority.normal);
             checkMessageForError(message);
             return float.Parse(((RalmeTro_Message)message).DataUnit, ParsingCulture);
          }
       }

       /// <summary>
       /// Handler list for ActualSpeedChanged, changed only by its accessors below.
       /// </summary>
       private XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlActualSpeed _ActualSpeedChanged;

       public float ActualSpeed
       {
          get
          {
             ARalmeTro_Message message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.S01, ""), Priority.normal);
             checkMessageForError(message);
             return float.Parse(((RalmeTro_Message)message).DataUnit, ParsingCulture);
          }
       }


       /// <summary>
       /// S00 gives the drive status; byte.Parse throws for non-numeric text or values outside 0 to
       /// 255.
       /// </summary>
       public byte DriveStatus
       {
          get
          {
             ARalmeTro_Message message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.S00, ""), Priority.normal);
             checkMessageForError(message);
             return byte.Parse(((RalmeTro_Message)message).DataUnit);
          }
       }

       /// <summary>
       /// E02 gives the elevator status, parsed under the same rules as DriveStatus.
       /// </summary>
       public byte ElevatorStatus
       {
          get
          {
             ARalmeTro_Message message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.E02, ""), Priority.normal);
             checkMessageForError(message);
             return byte.Parse(((RalmeTro_Message)message).DataUnit);
         }
       }

       /// <summary>
       /// An E03 read with an empty data unit returns the final grade that SetElevatorGrade writes
       /// with the same header.
       /// </summary>
       public float FinalGrade
       {
          get
          {
             ARalmeTro_Message message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.E03, ""), Priority.normal);
             checkMessageForError(message);
             return float.Parse(((RalmeTro_Message)message).DataUnit, ParsingCulture);
          }
       }

       /// <summary>
       /// An S02 read with an empty data unit returns the final speed that SetDriveSpeed writes
       /// with the same header.
       /// </summary>
       public float FinalSpeed
       {
          get
          {
             ARalmeTro_Message message = MyRalmeTro.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.S02, ""), Priority.normal);
             checkMessageForError(message);
             return float.Parse(((RalmeTro_Message)message).DataUnit, ParsingCulture);
          }
       }

       #region EventListener

       /// <summary>
       /// Handler lists for the remaining four events, each changed only by its own accessors
       /// below.
       /// </summary>
       private XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlDriveStatus _DriveStatusChanged;
       private XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlElevatorStatus _ElevatorStatusChanged;
       private XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlFinalGrade _FinalGradeChanged;
       private XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlFinalSpeed _FinalSpeedChanged;

       /// <summary>
       /// Handlers are added without a lock. Each attempt copies the current list, builds a new
       /// one, and installs it with CompareExchange only if the field still holds the copy.
       /// </summary>
       public event XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlAcceleration AccelerationChanged
       {
          add
          {

             while (true)
             {
                // Delegates are immutable, so Combine returns a new list, and the copy stays valid
                // even if another thread replaces the field meanwhile.
                OnChangeTreadmillDirectControlAcceleration accelerationChangedCopy = _AccelerationChanged;
                OnChangeTreadmillDirectControlAcceleration newAccelerationChanged = (OnChangeTreadmillDirectControlAcceleration)System.Delegate.Combine(accelerationChangedCopy, value);
                // CompareExchange returns the field's previous value and swaps only when that
                // value is the copy.
                OnChangeTreadmillDirectControlAcceleration returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlAcceleration>(ref _AccelerationChanged, newAccelerationChanged, accelerationChangedCopy);
                // A different value means another thread changed the list between the read and the
                // swap, so the loop retries with the fresh list; without the retry, one of two
                // concurrent subscriptions could be lost.
                if (ReferenceEquals(returnValue, accelerationChangedCopy)) break;
             }

          }
          // Removal uses the same retry loop; Delegate.Remove returns the list unchanged when the
          // handler is not in it, and null once the last handler is removed.
          remove
          {
             while (true)
             {
                OnChangeTreadmillDirectControlAcceleration accelerationChangedCopy = _AccelerationChanged;
                OnChangeTreadmillDirectControlAcceleration newAccelerationChanged = (OnChangeTreadmillDirectControlAcceleration)System.Delegate.Remove(accelerationChangedCopy, value);
                OnChangeTreadmillDirectControlAcceleration returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlAcceleration>(ref _AccelerationChanged, newAccelerationChanged, accelerationChangedCopy);
                if (ReferenceEquals(returnValue, accelerationChangedCopy)) break;
             }
          }
       }

       /// <summary>
       /// Same compare-and-swap add and remove loops as AccelerationChanged, applied to
       /// _ActualGradeChanged.
       /// </summary>
       public event XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlActualGrade ActualGradeChanged
       {
          add
          {
             while (true)
             {
                OnChangeTreadmillDirectControlActualGrade collectionChangedCopy = _ActualGradeChanged;
                OnChangeTreadmillDirectControlActualGrade newCollectionChanged = (OnChangeTreadmillDirectControlActualGrade)System.Delegate.Combine(collectionChangedCopy, value);
                OnChangeTreadmillDirectControlActualGrade returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlActualGrade>(ref _ActualGradeChanged, newCollectionChanged, collectionChangedCopy);
                if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
             }
          }
          remove
          {
             while (true)
             {
                OnChangeTreadmillDirectControlActualGrade collectionChangedCopy = _ActualGradeChanged;
                OnChangeTreadmillDirectControlActualGrade newCollectionChanged = (OnChangeTreadmillDirectControlActualGrade)System.Delegate.Remove(collectionChangedCopy, value);
                OnChangeTreadmillDirectControlActualGrade returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlActualGrade>(ref _ActualGradeChanged, newCollectionChanged, collectionChangedCopy);
                if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
             }
          }

       }


       /// <summary>
       /// Same compare-and-swap add and remove loops, applied to _ActualSpeedChanged.
       /// </summary>
       public event XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlActualSpeed ActualSpeedChanged
       {
          add
          {
             while (true)
             {
                OnChangeTreadmillDirectControlActualSpeed collectionChangedCopy = _ActualSpeedChanged;
                OnChangeTreadmillDirectControlActualSpeed newCollectionChanged = (OnChangeTreadmillDirectControlActualSpeed)System.Delegate.Combine(collectionChangedCopy, value);
                OnChangeTreadmillDirectControlActualSpeed returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlActualSpeed>(ref _ActualSpeedChanged, newCollectionChanged, collectionChangedCopy);
                if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
             }
          }
          remove
          {
             while (true)
             {
                OnChangeTreadmillDirectControlActualSpeed collectionChangedCopy = _ActualSpeedChanged;
                OnChangeTreadmillDirectControlActualSpeed newCollectionChanged = (OnChangeTreadmillDirectControlActualSpeed)System.Delegate.Remove(collectionChangedCopy, value);
                OnChangeTreadmillDirectControlActualSpeed returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlActualSpeed>(ref _ActualSpeedChanged, newCollectionChanged, collectionChangedCopy);
                if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
             }
          }
       }

       /// <summary>
       /// Same compare-and-swap add and remove loops, applied to _DriveStatusChanged.
       /// </summary>
       public event XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlDriveStatus DriveStatusChanged
       {
          add
          {
             while (true)
             {
                OnChangeTreadmillDirectControlDriveStatus collectionChangedCopy = _DriveStatusChanged;
                OnChangeTreadmillDirectControlDriveStatus newCollectionChanged = (OnChangeTreadmillDirectControlDriveStatus)System.Delegate.Combine(collectionChangedCopy, value);
                OnChangeTreadmillDirectControlDriveStatus returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlDriveStatus>(ref _DriveStatusChanged, newCollectionChanged, collectionChangedCopy);
                if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
             }
          }
          remove
          {
             while (true)
             {
                OnChangeTreadmillDirectControlDriveStatus collectionChangedCopy = _DriveStatusChanged;
                OnChangeTreadmillDirectControlDriveStatus newCollectionChanged = (OnChangeTreadmillDirectControlDriveStatus)System.Delegate.Remove(collectionChangedCopy, value);
                OnChangeTreadmillDirectControlDriveStatus returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlDriveStatus>(ref _DriveStatusChanged, newCollectionChanged, collectionChangedCopy);
                if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
             }
          }
       }

       /// <summary>
       /// Same compare-and-swap add and remove loops, applied to _ElevatorStatusChanged.
       /// </summary>
       public event XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlElevatorStatus ElevatorStatusChanged
       {
          add
          {
             while (true)
             {
                OnChangeTreadmillDirectControlElevatorStatus collectionChangedCopy = _ElevatorStatusChanged;
                OnChangeTreadmillDirectControlElevatorStatus newCollectionChanged = (OnChangeTreadmillDirectControlElevatorStatus)System.Delegate.Combine(collectionChangedCopy, value);
                OnChangeTreadmillDirectControlElevatorStatus returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlElevatorStatus>(ref _ElevatorStatusChanged, newCollectionChanged, collectionChangedCopy);
                if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
             }
          }
          remove
          {
             while (true)
             {
                OnChangeTreadmillDirectControlElevatorStatus collectionChangedCopy = _ElevatorStatusChanged;
                OnChangeTreadmillDirectControlElevatorStatus newCollectionChanged = (OnChangeTreadmillDirectControlElevatorStatus)System.Delegate.Remove(collectionChangedCopy, value);
                OnChangeTreadmillDirectControlElevatorStatus returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlElevatorStatus>(ref _ElevatorStatusChanged, newCollectionChanged, collectionChangedCopy);
                if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
             }
          }
       }

       /// <summary>
       /// Same compare-and-swap add and remove loops, applied to _FinalGradeChanged.
       /// </summary>
       public event XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlFinalGrade FinalGradeChanged
       {
          add
          {
             while (true)
             {
                OnChangeTreadmillDirectControlFinalGrade collectionChangedCopy = _FinalGradeChanged;
                OnChangeTreadmillDirectControlFinalGrade newCollectionChanged = (OnChangeTreadmillDirectControlFinalGrade)System.Delegate.Combine(collectionChangedCopy, value);
                OnChangeTreadmillDirectControlFinalGrade returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlFinalGrade>(ref _FinalGradeChanged, newCollectionChanged, collectionChangedCopy);
                if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
             }
          }
          remove
          {
             while (true)
             {
                OnChangeTreadmillDirectControlFinalGrade collectionChangedCopy = _FinalGradeChanged;
                OnChangeTreadmillDirectControlFinalGrade newCollectionChanged = (OnChangeTreadmillDirectControlFinalGrade)System.Delegate.Remove(collectionChangedCopy, value);
                OnChangeTreadmillDirectControlFinalGrade returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlFinalGrade>(ref _FinalGradeChanged, newCollectionChanged, collectionChangedCopy);
                if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
             }
          }
       }

       /// <summary>
       /// Same compare-and-swap add and remove loops, applied to _FinalSpeedChanged.
       /// </summary>
       public event XDOP.schemas_galdevia_org.service.OnChangeTreadmillDirectControlFinalSpeed FinalSpeedChanged
       {
          add
          {
             while (true)
             {
                OnChangeTreadmillDirectControlFinalSpeed collectionChangedCopy = _FinalSpeedChanged;
                OnChangeTreadmillDirectControlFinalSpeed newCollectionChanged = (OnChangeTreadmillDirectControlFinalSpeed)System.Delegate.Combine(collectionChangedCopy, value);
                OnChangeTreadmillDirectControlFinalSpeed returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlFinalSpeed>(ref _FinalSpeedChanged, newCollectionChanged, collectionChangedCopy);
                if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
             }
          }
          remove
          {
             while (true)
             {
                OnChangeTreadmillDirectControlFinalSpeed collectionChangedCopy = _FinalSpeedChanged;
                OnChangeTreadmillDirectControlFinalSpeed newCollectionChanged = (OnChangeTreadmillDirectControlFinalSpeed)System.Delegate.Remove(collectionChangedCopy, value);
                OnChangeTreadmillDirectControlFinalSpeed returnValue = System.Threading.Interlocked.CompareExchange
                    <OnChangeTreadmillDirectControlFinalSpeed>(ref _FinalSpeedChanged, newCollectionChanged, collectionChangedCopy);
                if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
             }
          }
       }
    	#endregion EventListener
      #endregion IDrive Members

 #region IServiceObject Members

 public string CodeGeneratorServiceType
 {
	  get { throw new Exception("The method or operation is not implemented."); }
 }

 /// <summary>
 /// Major version 1 matches the ":1" at the end of SERVICETYPE.
 /// </summary>
 public int MajorVersion
 {
	 get { return 1; }
 }

 public int MinorVersion
 {
	 get { return 0; }
 }

 /// <summary>
 /// Handler list for ServiceLoading, changed with the same compare-and-swap loops as the
 /// direct-control events.
 /// </summary>
 private ILoadServiceCallback _ServiceLoading;

 public event ILoadServiceCallback ServiceLoading
 {
	 add
	 {
		 while (true)
		 {
			 ILoadServiceCallback collectionChangedCopy = _ServiceLoading;
			 ILoadServiceCallback newCollectionChanged = (ILoadServiceCallback)System.Delegate.Combine(collectionChangedCopy, value);
			 ILoadServiceCallback returnValue = System.Threading.Interlocked.CompareExchange
				<ILoadServiceCallback>(ref _ServiceLoading, newCollectionChanged, collectionChangedCopy);
			 if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
		 }
	 }
	 remove
	 {
		 while (true)
		 {
			 ILoadServiceCallback collectionChangedCopy = _ServiceLoading;
			 ILoadServiceCallback newCollectionChanged = (ILoadServiceCallback)System.Delegate.Remove(collectionChangedCopy, value);
			 ILoadServiceCallback returnValue = System.Threading.Interlocked.CompareExchange
				<ILoadServiceCallback>(ref _ServiceLoading, newCollectionChanged, collectionChangedCopy);
			 if (ReferenceEquals(returnValue, collectionChangedCopy)) break;
		 }
	 }
 }

 public void LoadService()
 {

 }

 public bool ServiceLoaded
 {
	 get { return true; }
 }

 /// <summary>
 /// Matches on the service type without its trailing version. For example,
 /// "urn:schemas-galdevia-org:service:TreadmillDirectControl:2" is reduced to
 /// "...:TreadmillDirectControl", which matches SERVICETYPE by prefix, so any requested version is
 /// accepted.
 /// </summary>
 public bool IsServiceOfType(string serviceType)
 {
	 // An empty string is rejected at once; a null argument would throw at the Length access.
	 if (serviceType.Length < 1) return false;
	 // LastIndexOf finds the final colon, so only the trailing version part is dropped; a string
	 // with no colon is rejected.
	 int iend = serviceType.LastIndexOf(":");
	 if (iend < 0) return false;
	 string serviceTypeNoVersion = serviceType.Substring(0, iend);
	 // The requested type, stripped of its version, must be a prefix of this service's type, not
	 // the other way round.
	 return ServiceType.StartsWith(serviceTypeNoVersion);

 }

 #endregion
   }
}
