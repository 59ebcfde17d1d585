/*
 * Builds a simulated MCU4 treadmill device on one RalmeTro link and exposes its four service
 * objects by service id. When it is built from an existing RalmeTro, Init runs at once and
 * registers the services. When it is built from a port name, it only creates the link, and the
 * services appear once Connect(transportObject, protocolParameter) calls Init. Init marks the link
 * Connected after all four services are registered, or closes the link if any step throws.
 * DisposeDevice closes the link and marks it Closed.
 */
using System;
using System.Collections.Generic;
using CodeGenerator;
using RalmeTro.Common;
using XDOP;
using XDOP.schemas_galdevia_org.device;
using XDOPLib;


namespace RalmeTro
{


    /// <summary>
    /// Device-level wrapper that owns one RalmeTro link and exposes its four services by service
    /// id. Members outside the shown behaviour throw a plain Exception instead of returning
    /// defaults.
    /// </summary>
    public class Treadmill_MCU4__Device_Simulation_V2 : IDMCU4Treadmill, IDeviceObject
    {
        #region Constants

        private const string DEVICETYPE = "";
        private const string DEVICEUDN = "";

        #endregion

        #region Fields

        private RalmeTro MyRalmeTro;

        #endregion

        #region Properties

        /// <summary>
        /// Read directly from the shared link, so it reflects the status set by Init, by
        /// DisposeDevice, or by any other holder of the same RalmeTro.
        /// </summary>
        public ConnectionStatus ConnectionStatus { get { return MyRalmeTro.ConnectionStatus; } }

        #endregion

        #region Services

        /// <summary>
        /// Keyed by each service's ServiceId. Dictionary.Add throws ArgumentException on a
        /// duplicate key, which sends Init to its catch block.
        /// </summary>
        private Dictionary<string, IServiceObject> MyServices = new Dictionary<string, IServiceObject>();

        #endregion

        #region Constructors

        public Treadmill_MCU4__Device_Simulation_V2(RalmeTro galdevia)
        {
            MyRalmeTro = galdevia;
            Init(MyRalmeTro);
        }

        /// <summary>
        /// Init is not called here, so the dictionary stays empty and the indexer throws until
        /// Connect(ITransportObject, ProtocolParameter) runs. The two false flags are passed to
        /// RalmeTro unchanged.
        /// </summary>
        public Treadmill_MCU4__Device_Simulation_V2(String Comport)
        {
            MyRalmeTro = new RalmeTro(Comport,false,false);
        }

        public ConnectionParameter_V1_V2 GetConnectionParameter()
        {
            // The third argument is the protocol version text followed by the port with no
            // separator; for example, a version printing as "2" and port "COM3" give "2COM3".
            ConnectionParameter_V1_V2 conparam = new ConnectionParameter_V1_V2(MyRalmeTro.Port, MyRalmeTro.ProtocolVersion.ToString(),
                MyRalmeTro.ProtocolVersion.ToString() + MyRalmeTro.Port);
            return conparam;
        }

        /// <summary>
        /// Each service constructor is handed the same RalmeTro instance, so all four share one
        /// link and its connection status.
        /// </summary>
        private void Init(RalmeTro galdevia)
        {
            MyRalmeTro = galdevia;
            try
            {
                UserInterface_Service_Simulation_MCU4_V2 MyUI = new UserInterface_Service_Simulation_MCU4_V2(MyRalmeTro);
                GeneralConfig_Service_Simulation_V1_V2 MyGeneralConfig = new GeneralConfig_Service_Simulation_V1_V2(MyRalmeTro);
                Directcontrol_Service_Simulation_V1_V2 MyDirectControl = new Directcontrol_Service_Simulation_V1_V2(MyRalmeTro);
                UserControl_Service_Simulation_V1_V2 MyUserControl = new UserControl_Service_Simulation_V1_V2(MyRalmeTro);

                // Registration order differs from construction order, but that only matters for
                // failures. A duplicate id throws at its Add call, leaving the services added
                // before it in the dictionary.
                MyServices.Add(MyUserControl.ServiceId, MyUserControl);
                MyServices.Add(MyUI.ServiceId, MyUI);
                MyServices.Add(MyGeneralConfig.ServiceId, MyGeneralConfig);
                MyServices.Add(MyDirectControl.ServiceId, MyDirectControl);
                // The status is set only after all four Add calls succeed, so a failure part way
                // through never reports Connected.
                MyRalmeTro.ConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.Connected;
            }
            catch (Exception ex)
            {
                // The link is closed before the exception is rethrown, but entries already added
                // to MyServices are not removed.
                MyRalmeTro.Close();
                throw ex;
            }
        }

        #endregion

        #region IDMCU4Treadmill Members

        public string DeviceType
        {
            get { return DEVICETYPE; }
        }

        public string DeviceUDN
        {
            get { return DEVICEUDN; }
        }

        /// <summary>
        /// The link is closed before its status is set to Closed. MyServices is not cleared, so
        /// Services and the indexer still return the service objects afterwards.
        /// </summary>
        public void DisposeDevice()
        {
            MyRalmeTro.Close();
            MyRalmeTro.ConnectionStatus.Status = ConnectionStatus.ConnectionStatusFlag.Closed;
        }

        public ICollection<IServiceObject> Services
        {
            // Dictionary.Values is a live view, so a collection taken before Connect shows the
            // services registered later by Init.
            get { return MyServices.Values; }
        }

        public IServiceObject this[string serviceId]
        {
            // Throws KeyNotFoundException for an unknown id, and for any id on a port-name
            // instance before Connect has run.
            get { return MyServices[serviceId]; }
        }

        #endregion IDMCU4Treadmill Members
        public string Description
        {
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
            // Returns the same constant as DeviceType, just as SerialNumber returns the same
            // constant as DeviceUDN.
            get { return DEVICETYPE; }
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
            get { return DEVICEUDN; }
        }


        public void ReloadDeviceDescription()
        {
        }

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

        public XDOPLib.IDevice XDOPDevice
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public void Connect(ITransportObject transportObject, ProtocolParameter protocolParameter)
        {
            // Runs Init on the link already held and ignores both arguments. If the services are
            // already registered, the repeated Add calls throw and Init closes the link.
            Init(MyRalmeTro);
        }

        public ProtocolParameter GetProtocolParameter()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public ITransportObject GetTransportObject()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Always true; LoadDevice has no work to do.
        /// </summary>
        public bool DeviceLoaded { get { return true; } }

        
        public void LoadDevice()
        { 
        }

        /// <summary>
        /// Always reads false, and the setter discards any value assigned.
        /// </summary>
        public bool AcceptOlderVersions
        {
            get
            {
                return false;
            }
            set
            {

            }
        }
    }
}
