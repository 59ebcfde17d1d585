/*
 * Presents a simulated treadmill device by wrapping one RalmeTro connection and registering four
 * simulation service objects built on it, keyed by each service's ServiceId. Construction either
 * reuses a given RalmeTro or creates one from a port name, then marks the connection's status as
 * Connected. DisposeDevice closes that connection and marks it Disposed. Services are reached
 * through the indexer or the Services collection, while many descriptive and connection members
 * throw and a few return fixed values.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using CodeGenerator;
using XDOP;
using XDOP.schemas_galdevia_org.device;
using XDOPLib;

#endregion

namespace RalmeTro
{
    /// <summary>
    /// Implementation of the IDMCU2_3Treadmill -interface
    /// </summary>
    public class Treadmill_MCU3_DeviceSimulation_V1 : IDMCU2_3Treadmill, IDeviceObject
    {
        #region Constants

        private const string DEVICETYPE = "";
        private const string DEVICEUDN = "";

        #endregion


        #region Fields

        /// <summary>
        /// The single connection shared by every service created in init and read by
        /// ConnectionStatus, GetConnectionParameter and DisposeDevice; it is assigned only in init.
        /// </summary>
        RalmeTro MyRalmeTro;

        /// <summary>
        /// Maps each service's ServiceId to its service object; Dictionary.Add throws on a repeated
        /// id, which would reach the catch in init.
        /// </summary>
        private Dictionary<string, IServiceObject> MyServices = new Dictionary<string, IServiceObject>();
        /// <summary>
        /// Gets the ConnectionStatus
        /// </summary>
        public ConnectionStatus ConnectionStatus
        {
            get
            {
                // Returns the connection's own status object, so status changes made in init and
                // DisposeDevice are visible through this property.
                return MyRalmeTro.ConnectionStatus;
            }
        }

        public Treadmill_MCU3_DeviceSimulation_V1(RalmeTro galdevia)
        {
            init(galdevia);
        }

        public Treadmill_MCU3_DeviceSimulation_V1(string Comport)
        {
            // Builds a new connection from the port name, passing both flags as true; this device
            // then closes it on a failed init or in DisposeDevice.
            init(new RalmeTro(Comport, true, true));
        }

        private void init(RalmeTro galdevia)
        {
            #region Simulation Code

            MyRalmeTro = galdevia;

            // Any exception while creating or registering services closes the connection before
            // rethrowing, so a failed construction does not leave it open.
            try
            {
                // init services
                UserInterface_Service_Simulation_MCU3_V1 userinterfaceserv = new UserInterface_Service_Simulation_MCU3_V1(MyRalmeTro);
                Common.GeneralConfig_Service_Simulation_V1_V2 generalconfigserv = new Common.GeneralConfig_Service_Simulation_V1_V2(MyRalmeTro);
                Common.Directcontrol_Service_Simulation_V1_V2 directcontrolserv = new Common.Directcontrol_Service_Simulation_V1_V2(MyRalmeTro);
                Common.UserControl_Service_Simulation_V1_V2 usercontrolserv = new Common.UserControl_Service_Simulation_V1_V2(MyRalmeTro);


                // Each service is keyed by the id it reports; two services reporting the same id
                // would make Add throw and the device fail to construct.
                MyServices.Add(usercontrolserv.ServiceId, usercontrolserv);
                MyServices.Add(directcontrolserv.ServiceId, directcontrolserv);
                MyServices.Add(userinterfaceserv.ServiceId, userinterfaceserv);
                MyServices.Add(generalconfigserv.ServiceId, generalconfigserv);

                // The status becomes Connected only after all four services have been registered
                // without error.
                MyRalmeTro.ConnectionStatus.Status = XDOP.ConnectionStatus.ConnectionStatusFlag.Connected;

                #endregion
            }
            catch (Exception e)
            {
                // This also closes a connection that was handed in by the caller, not only one
                // created from a port name.
                MyRalmeTro.Close();
                throw e;
            }
        }

        #endregion

        #region Methods

        public string DeviceType
        {
            get { return DEVICETYPE; }
        }

        public string DeviceUDN
        {

            get { return DEVICEUDN; }

        }

        public void DisposeDevice()
        {
            // The connection is closed first and then flagged Disposed; nothing here prevents a
            // second call.
            MyRalmeTro.Close();
            MyRalmeTro.ConnectionStatus.Status = XDOP.ConnectionStatus.ConnectionStatusFlag.Disposed;
        }

        public ICollection<IServiceObject> Services
        {
            // Returns the dictionary's live value collection rather than a copy.
            get { return MyServices.Values; }
        }

        /// <summary>Gets the <see cref="IServiceObject"/> with the spezified service ID</summary>
        /// <param name="serviceId">The service Id</param>
        /// <returns>The implementation of the spezified service</returns>
        public IServiceObject this[string serviceId]
        {
            // Uses the dictionary indexer, so an unknown id throws KeyNotFoundException and a null
            // id throws ArgumentNullException.
            get { return MyServices[serviceId]; }
        }

        public string Description
        {
            // Reading this property throws a plain Exception, like the other unimplemented members
            // below.
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public string EPC
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public string FriendlyName
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public string ManufacturerName
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public string ManufacturerURL
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public string ModelName
        {
            // Returns an empty string rather than throwing, unlike most neighbouring descriptive
            // properties.
            get { return "";}
        }

        public string ModelNumber
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public string ModelURL
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public string SerialNumber
        {
            get { return ""; }
        }

        public Common.ConnectionParameter_V1_V2 GetConnectionParameter()
        {
            // Builds the identifier by concatenating the protocol version text with the port; for
            // example version text "V3" and port "COM4" give "V3COM4".
            return new Common.ConnectionParameter_V1_V2(MyRalmeTro.Port, MyRalmeTro.ProtocolVersion.ToString(),
                MyRalmeTro.ProtocolVersion.ToString() + MyRalmeTro.Port);
        }

        #endregion

        #region IDevice Members

        /// <summary>
        /// Does nothing, since this device builds no description to reload.
        /// </summary>
        public void ReloadDeviceDescription()
        {
        }

        #endregion

        #region IDevice Members

        public void Connect(IDevice device)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Disconnect()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool AcceptNewerVersions
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public bool LazyLoading
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public string ModelDescription
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public IDevice XDOPDevice
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public void Connect(ITransportObject transportObject, ProtocolParameter protocolParameter)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public ProtocolParameter GetProtocolParameter()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public ITransportObject GetTransportObject()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool DeviceLoaded
        {
            get { 
                // Reports the device as loaded at all times, matching LoadDevice doing nothing.
                return true;
            }
        }

        public void LoadDevice()
        {
        }

        #endregion

        #region IDevice Members

        public bool AcceptOlderVersions
        {
            get
            {
                return false;
            }
            // The setter discards the assigned value, so the getter keeps returning false.
            set { return; }
        }

        #endregion
    }
}
