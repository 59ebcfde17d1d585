/*
 * Finds a device of one given type on a transport, keeps it, and wraps the services it offers into
 * typed service objects that callers look up by id. A derived class passes its device type and the
 * service ids it requires. Connect(transport) runs a device finder with the loading and version
 * options set beforehand, then hands the first device found to Connect(device), which wraps each
 * required service and throws if any is missing. Most properties forward to the connected device
 * and throw before Connect. Disconnect disposes the device and empties the service map, so the
 * object can connect again.
 */
namespace XDOP.schemas_galdevia_org.device
{
    using XDOPLib;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using XDOPService = XDOP.schemas_galdevia_org.service;
    using DeviceFinder = XDOPLib.DeviceFinderClass;
    using CodeGenerator;
    using GeneralSources.Logging;

    /// <summary>
    /// Empty marker interfaces; MCU4Treadmill and MCU5Treadmill each implement their own one
    /// besides the shared base.
    /// </summary>
    public interface IDMCU4Treadmill { }
    public interface IDMCU5Treadmill { }
    public interface IDMCU5Ladder { }

    /// <summary>
    /// The part MCU4Treadmill and MCU5Treadmill share (as MCU5Ladder does it): find the device of the class's type on
    /// a transport and wrap each of its services whose id the class knows into the service class for that id.
    /// </summary>
    public abstract class DeviceObjectBase : IDeviceObject
    {
        /// <summary>
        /// Static, so all derived classes share this one field, and each constructor overwrites it
        /// with the logger of the type being built.
        /// </summary>
        protected static log4net.ILog log;
        private IDevice MyXDOPDevice = null;
        /// <summary>
        /// Keyed by each wrapper's ServiceId; filled by Connect(IDevice) and emptied by Disconnect.
        /// </summary>
        private Dictionary<String, IServiceObject> MyServiceObjects = new Dictionary<string, IServiceObject>();
        private string MyDeviceType;
        /// <summary>
        /// The ids Connect requires; services with any other id are never wrapped.
        /// </summary>
        private string[] MyServiceIds;

        protected DeviceObjectBase(string deviceType, params string[] serviceIds)
        {
            LoggerConfig.configLogger();
            log = GeneralSources.Logging.Logger.GetLogger(GetType());
            MyDeviceType = deviceType;
            MyServiceIds = serviceIds;
        }

        /// <summary>
        /// Maps a service id to its wrapper class; an id without a case gives null, and Connect
        /// then treats that service as not found.
        /// </summary>
        private static IServiceObject Wrap(IService service)
        {
            switch (service.Id)
            {
                case "urn:schemas-galdevia-org:serviceId:TangoBP": return new XDOPService.SunTechTangoStressBPBridge(service);
                case "urn:schemas-galdevia-org:serviceId:Profiles": return new XDOPService.TreadmillProfileEditor(service);
                case "urn:schemas-galdevia-org:serviceId:GeneralConfig": return new XDOPService.TreadmillGeneralConfig(service);
                case "urn:schemas-galdevia-org:serviceId:UserControl": return new XDOPService.TreadmillUserControl(service);
                case "urn:schemas-galdevia-org:serviceId:Options": return new XDOPService.TreadmillOptions(service);
                case "urn:schemas-galdevia-org:serviceId:DirectControl": return new XDOPService.TreadmillDirectControl(service);
                case "urn:schemas-galdevia-org:serviceId:Terminal": return new XDOPService.TerminalLCD6x4Panel(service);
                case "urn:schemas-galdevia-org:serviceId:Measures": return new XDOPService.TreadmillMeasures(service);
                case "urn:schemas-galdevia-org:serviceId:MCU5FlashUpdate": return new XDOPService.MCU5FlashUpdate(service);
                case "urn:schemas-galdevia-org:serviceId:Logger": return new XDOPService.DataLogger(service);
            }
            return null;
        }

        /// <summary>
        /// Returns null before Connect, while most members below throw instead.
        /// </summary>
        public ITransportObject GetTransportObject()
        {
            if (MyXDOPDevice != null)
                return MyXDOPDevice.GetTransportObject();
            else
                return null;
        }

        public ConnectionStatus ConnectionStatus
        {
            get
            {
                if (MyXDOPDevice == null)
                    throw new Exception("You must first connect to the device");
                return MyXDOPDevice.CurrentConnectionStatus;
            }
        }

        public IDevice XDOPDevice { get { return MyXDOPDevice; } }

        public ICollection<IServiceObject> Services
        {
            // A copy of the current wrappers in a read-only wrapper, so a later Connect or
            // Disconnect does not change a collection already handed out.
            get { return new ReadOnlyCollection<IServiceObject>(new List<IServiceObject>(MyServiceObjects.Values)); }
        }

        public IServiceObject this[string serviceId]
        {
            get
            {
                if (MyServiceObjects.ContainsKey(serviceId))
                    return MyServiceObjects[serviceId];
                // After an exact lookup fails, ids match on their part from "serviceId:" on:
                // "urn:x:serviceId:Options" finds the wrapper stored as
                // "urn:schemas-galdevia-org:serviceId:Options". An id without "serviceId:" throws
                // at once.
                int serviceTypeStartIndex = serviceId.IndexOf("serviceId:");
                if (serviceTypeStartIndex == -1)
                    throw new XDOPAPIException("service '" + serviceId + "' not found");
                string serviceIdentifier = serviceId.Substring(serviceTypeStartIndex);
                // The first wrapper whose suffix matches wins, in the dictionary's enumeration
                // order.
                foreach (IServiceObject serviceObj in MyServiceObjects.Values)
                {
                    int currentServiceTypeStartIndex = serviceObj.ServiceId.IndexOf("serviceId:");
                    if (currentServiceTypeStartIndex != -1 && serviceObj.ServiceId.Substring(currentServiceTypeStartIndex).Equals(serviceIdentifier))
                        return serviceObj;
                }
                throw new XDOPAPIException("service '" + serviceId + "' not found");
            }
        }

        /// <summary>
        /// These forward without a check, so before Connect they throw NullReferenceException.
        /// </summary>
        public string EPC { get { return MyXDOPDevice.EPC; } }
        public string FriendlyName { get { return MyXDOPDevice.FriendlyName; } }
        public string ManufacturerName { get { return MyXDOPDevice.ManufacturerName; } }
        public string ManufacturerURL { get { return MyXDOPDevice.ManufacturerURL; } }
        public string ModelDescription { get { return MyXDOPDevice.Description; } }
        public string ModelName { get { return MyXDOPDevice.ModelName; } }
        public string ModelNumber { get { return MyXDOPDevice.ModelNumber; } }
        public string ModelURL { get { return MyXDOPDevice.ModelURL; } }
        public string SerialNumber { get { return MyXDOPDevice.SerialNumber; } }
        public ProtocolParameter GetProtocolParameter() { return MyXDOPDevice.GetProtocolParameter(); }

        public void LoadDevice()
        {
            // LoadDevice and DeviceLoaded throw NullReferenceException before Connect, where
            // ConnectionStatus, DeviceType and DeviceUDN throw a plain Exception.
            if (MyXDOPDevice == null)
                throw new NullReferenceException("You must first connect to a device!");
            MyXDOPDevice.LoadDevice();
        }

        public bool DeviceLoaded
        {
            get
            {
                if (MyXDOPDevice == null)
                    throw new NullReferenceException("You must first connect to a device!");
                return MyXDOPDevice.DeviceLoaded;
            }
        }

        public string DeviceType
        {
            get
            {
                if (MyXDOPDevice == null)
                    throw new Exception("You must first connect to the device");
                return MyXDOPDevice.Type;
            }
        }

        public string DeviceUDN
        {
            get
            {
                if (MyXDOPDevice == null)
                    throw new Exception("You must first connect to the device");
                return MyXDOPDevice.UniqueDeviceName;
            }
        }

        public void Connect(ITransportObject transportObject, ProtocolParameter protocolParameter)
        {
            List<Exception> exceptions = new List<Exception>();
            // The finder searches only the one given transport and fills exceptions by ref with
            // the errors it meets.
            IDeviceFinder deviceFinder = new DeviceFinder();
            IList<ITransportObject> transObjects = new List<ITransportObject>();
            transObjects.Add(transportObject);
            // LazyLoading and the two version flags are read here, so they must be set before this
            // call.
            IDevices devices = deviceFinder.FindByType(MyDeviceType, transObjects, ref exceptions, LazyLoading, AcceptNewerVersions, AcceptOlderVersions, protocolParameter);
            System.Collections.IEnumerator devicesEnumerator = devices.GetEnumerator();
            // With no device, the collected messages are joined, each followed by ", ", into the
            // thrown message; with several devices, only the first is used.
            if (!devicesEnumerator.MoveNext())
            {
                string exceptionMessages = "";
                foreach (Exception exception in exceptions)
                    exceptionMessages += exception.Message + ", ";
                throw new Exception("No device found: " + exceptionMessages);
            }
            Connect((IDevice)devicesEnumerator.Current);
        }

        public void Connect(IDevice device)
        {
            // The device is stored before the services are checked, so after a throw below it
            // stays set, along with the wrappers added so far.
            MyXDOPDevice = device;
            foreach (IService service in MyXDOPDevice.Services)
            {
                // A service is wrapped only when its id is both required by this class and known
                // to Wrap; every other service is logged at debug level and skipped.
                IServiceObject serviceObject = Array.IndexOf(MyServiceIds, service.Id) >= 0 ? Wrap(service) : null;
                if (serviceObject != null)
                    MyServiceObjects.Add(serviceObject.ServiceId, serviceObject);
                else log.Debug("No matching service found in device, searched: " + service.Id);
            }
            // Every required id must now be a key of the map; the first missing one throws, naming
            // the device type and that id.
            foreach (string serviceId in MyServiceIds)
                if (!MyServiceObjects.ContainsKey(serviceId))
                    throw new Exception("service id not found: device: '" + MyDeviceType + "' service: '" + serviceId + "'");
        }

        /// <summary>
        /// Disposes the device but keeps the reference and the wrappers, unlike Disconnect.
        /// </summary>
        public void DisposeDevice()
        {
            if (MyXDOPDevice != null)
                MyXDOPDevice.Dispose();
        }

        public void Disconnect()
        {
            if (MyXDOPDevice != null)
                MyXDOPDevice.Dispose();
            MyXDOPDevice = null;
            // Emptied so that a later Connect starts from an empty map.
            MyServiceObjects.Clear();
        }

        private bool MyLazyLoading;
        public bool LazyLoading
        {
            get { return MyLazyLoading; }
            set
            {
                // Fixed once connected, because Connect(transport) passes it to the finder.
                if (MyXDOPDevice != null)
                    throw new Exception("Lazy loading can only be set before connecting to a device");
                MyLazyLoading = value;
            }
        }

        /// <summary>
        /// Unlike LazyLoading, these can be set at any time, but only Connect(transport) reads
        /// them.
        /// </summary>
        public bool AcceptNewerVersions { get; set; }
        public bool AcceptOlderVersions { get; set; }
    }
}
