// Replacement of the maker's device framework, namespace XDOPLib: finding devices on transports, devices, services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using XDOP;

namespace XDOPLib
{
    public delegate void ILoadServiceCallback(IService service);

    public interface ITransportObject
    {
        string Parameter { get; }
    }

    public interface IService
    {
        string Id { get; }
        string ServiceTypeIdentifier { get; }
        /// <summary>True once the device sends this service's events.</summary>
        bool Loaded { get; }
        /// <summary>Names of the service's members, as the device told them on loading.</summary>
        IList<string> Members { get; }
        void Load();
        /// <summary>Calls the named member with the values of all its arguments; returns (as wire text) their values
        /// after the call, followed by the return value, if any. A property read is a call without arguments.</summary>
        string[] Invoke(string name, object[] args);
        /// <summary>The device changed a value: name, value as text.</summary>
        event Action<string, string> StateChanged;
    }

    public interface IDevice
    {
        ConnectionStatus CurrentConnectionStatus { get; }
        string Description { get; }
        string EPC { get; }
        string FriendlyName { get; }
        string ManufacturerName { get; }
        string ManufacturerURL { get; }
        string ModelName { get; }
        string ModelNumber { get; }
        string ModelURL { get; }
        string SerialNumber { get; }
        string Type { get; }
        string UniqueDeviceName { get; }
        bool DeviceLoaded { get; }
        void LoadDevice();
        void Dispose();
        ProtocolParameter GetProtocolParameter();
        ITransportObject GetTransportObject();
        IEnumerable<IService> Services { get; }
        DeviceDescription DeviceDescription { get; }
    }

    public interface IDevices : IEnumerable { }

    public interface IDeviceInformation
    {
        string DeviceType { get; }
    }

    public interface IDevicesInformation
    {
        bool this[string deviceType] { get; }
    }

    public class DevicesInformation : IDevicesInformation
    {
        private List<IDeviceInformation> MyDevices;
        public DevicesInformation(List<IDeviceInformation> devices) { MyDevices = devices; }
        public bool this[string deviceType] { get { return MyDevices.Exists(d => d.DeviceType == deviceType); } }
    }

    public interface IDeviceFinder
    {
        IDevices FindByType(string deviceType, IList<ITransportObject> transports, ref List<Exception> exceptions,
            bool lazyLoading, bool acceptNewer, bool acceptOlder, ProtocolParameter protocolParameter);
        IDevicesInformation FindAllDevices(List<ITransportObject> transports, ref List<Exception> errors, ProtocolParameter protocolParameter);
    }

    public class DeviceFinderClass : IDeviceFinder
    {
        private class Devices : List<IDevice>, IDevices { }

        /// <summary>Asks the device on the transport what it is; the port stays open.</summary>
        private static DeviceDescription Describe(TransportObjectCOM transport, ProtocolParameter protocolParameter)
        {
            try
            {
                transport.Open();
            }
            catch (Exception e)
            {
                throw new XDOPAPIException("Port " + transport.COMParameter.Port + " cannot be opened: " + e.Message, e);
            }
            transport.CallTimeout = protocolParameter.CallTimeout;
            string[] answer = transport.Request(protocolParameter.FindTimeout, "DESCRIBE");
            List<DeviceDescription.Service> services = new List<DeviceDescription.Service>();
            for (int i = 1; i + 1 < answer.Length; i += 2)
                services.Add(new DeviceDescription.Service { ServiceId = answer[i], ServiceType = answer[i + 1], ServiceIndex = services.Count });
            transport.Description = new DeviceDescription { DeviceType = answer[0], DeviceIndex = "0", ServiceList = services };
            return transport.Description;
        }

        public IDevicesInformation FindAllDevices(List<ITransportObject> transports, ref List<Exception> errors, ProtocolParameter protocolParameter)
        {
            List<IDeviceInformation> found = new List<IDeviceInformation>();
            foreach (TransportObjectCOM transport in transports)
            {
                // A transport already in use by a device stays open.
                bool wasOpen = transport.IsOpen;
                try
                {
                    found.Add(Describe(transport, protocolParameter));
                }
                catch (Exception e)
                {
                    errors.Add(e);
                }
                if (!wasOpen) transport.Close();
            }
            return new DevicesInformation(found);
        }

        /// <summary>Device types end in ":version"; a newer or older version is taken when accepted.</summary>
        private static bool Matches(string found, string wanted, bool acceptNewer, bool acceptOlder)
        {
            int f = found.LastIndexOf(':'), w = wanted.LastIndexOf(':');
            if (f < 0 || w < 0 || found.Substring(0, f) != wanted.Substring(0, w)) return false;
            int versionFound = int.Parse(found.Substring(f + 1)), versionWanted = int.Parse(wanted.Substring(w + 1));
            return versionFound == versionWanted || (acceptNewer && versionFound > versionWanted) || (acceptOlder && versionFound < versionWanted);
        }

        public IDevices FindByType(string deviceType, IList<ITransportObject> transports, ref List<Exception> exceptions,
            bool lazyLoading, bool acceptNewer, bool acceptOlder, ProtocolParameter protocolParameter)
        {
            Devices devices = new Devices();
            foreach (TransportObjectCOM transport in transports)
            {
                bool wasOpen = transport.IsOpen;
                try
                {
                    DeviceDescription description = Describe(transport, protocolParameter);
                    if (!Matches(description.DeviceType, deviceType, acceptNewer, acceptOlder))
                        throw new XDOPAPIException("Device on " + transport.COMParameter.Port + " is " + description.DeviceType + ", not " + deviceType);
                    Device device = new Device(transport, description, protocolParameter);
                    if (!lazyLoading)
                    {
                        device.LoadDevice();
                        foreach (IService service in device.Services) service.Load();
                    }
                    devices.Add(device);
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                    if (!wasOpen) transport.Close();
                }
            }
            return devices;
        }
    }

    /// <summary>A device found on a transport; its attributes are read from the device when first needed.</summary>
    internal class Device : IDevice
    {
        private static readonly string[] Attributes = { "UniqueDeviceName", "Description", "EPC", "FriendlyName", "ManufacturerName",
            "ManufacturerURL", "ModelName", "ModelNumber", "ModelURL", "SerialNumber" };
        private TransportObjectCOM MyTransport;
        private DeviceDescription MyDescription;
        private ProtocolParameter MyProtocolParameter;
        private List<IService> MyServices = new List<IService>();
        private Dictionary<string, string> MyAttributes = new Dictionary<string, string>();

        public Device(TransportObjectCOM transport, DeviceDescription description, ProtocolParameter protocolParameter)
        {
            MyTransport = transport;
            MyDescription = description;
            MyProtocolParameter = protocolParameter;
            foreach (DeviceDescription.Service service in description.ServiceList)
                MyServices.Add(new Service(transport, service, protocolParameter));
        }

        private string Attribute(string name)
        {
            lock (MyAttributes)
            {
                if (!MyAttributes.ContainsKey(name))
                    MyAttributes[name] = MyTransport.Request(MyTransport.CallTimeout, "CALL", "device", name)[0];
                return MyAttributes[name];
            }
        }

        public ConnectionStatus CurrentConnectionStatus { get { return MyTransport.Status; } }
        public string Description { get { return Attribute("Description"); } }
        public string EPC { get { return Attribute("EPC"); } }
        public string FriendlyName { get { return Attribute("FriendlyName"); } }
        public string ManufacturerName { get { return Attribute("ManufacturerName"); } }
        public string ManufacturerURL { get { return Attribute("ManufacturerURL"); } }
        public string ModelName { get { return Attribute("ModelName"); } }
        public string ModelNumber { get { return Attribute("ModelNumber"); } }
        public string ModelURL { get { return Attribute("ModelURL"); } }
        public string SerialNumber { get { return Attribute("SerialNumber"); } }
        public string Type { get { return MyDescription.DeviceType; } }
        public string UniqueDeviceName { get { return Attribute("UniqueDeviceName"); } }
        public bool DeviceLoaded { get { lock (MyAttributes) return MyAttributes.Count == Attributes.Length; } }

        /// <summary>Reads all attributes; with the description cache, a device seen before is read from its file.</summary>
        public void LoadDevice()
        {
            XDOPCore core = XDOPCore.GetInstance();
            string file = null;
            if (core.UseDescriptionCache && core.DescriptionCachePath != null)
                file = Path.Combine(core.DescriptionCachePath, Uri.EscapeDataString(UniqueDeviceName) + ".bin");
            if (file != null && File.Exists(file))
                lock (MyAttributes)
                    foreach (string line in File.ReadAllLines(file))
                        MyAttributes[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            List<string> lines = new List<string>();
            foreach (string name in Attributes) lines.Add(name + "=" + Attribute(name));
            if (file != null && !File.Exists(file) && Directory.Exists(core.DescriptionCachePath))
                File.WriteAllLines(file, lines.ToArray());
        }

        public void Dispose() { MyTransport.Close(); }
        public ProtocolParameter GetProtocolParameter() { return MyProtocolParameter; }
        public ITransportObject GetTransportObject() { return MyTransport; }
        public IEnumerable<IService> Services { get { return MyServices; } }
        public DeviceDescription DeviceDescription { get { return MyDescription; } }
    }

    /// <summary>A service of a device: calls and events over the device's transport. Loads itself on first use.</summary>
    internal class Service : IService
    {
        private TransportObjectCOM MyTransport;
        private DeviceDescription.Service MyDescription;
        private ProtocolParameter MyProtocolParameter;
        private IList<string> MyMembers;
        private Action<string, string> MyStateChanged;

        public Service(TransportObjectCOM transport, DeviceDescription.Service description, ProtocolParameter protocolParameter)
        {
            MyTransport = transport;
            MyDescription = description;
            MyProtocolParameter = protocolParameter;
            transport.EventReceived += (serviceId, name, value) =>
            {
                Action<string, string> handler = MyStateChanged;
                if (serviceId == Id && handler != null) handler(name, value);
            };
        }

        public string Id { get { return MyDescription.ServiceId; } }
        public string ServiceTypeIdentifier { get { return MyDescription.ServiceType; } }
        public bool Loaded { get { return MyMembers != null; } }
        public IList<string> Members { get { return MyMembers; } }

        public void Load()
        {
            MyMembers = MyTransport.Request(MyProtocolParameter.LoadTimeout, "SUBSCRIBE", Id);
        }

        public string[] Invoke(string name, object[] args)
        {
            if (!Loaded) Load();
            string[] fields = new string[args.Length + 2];
            fields[0] = Id;
            fields[1] = name;
            for (int i = 0; i < args.Length; i++) fields[i + 2] = Wire.Encode(args[i]);
            return MyTransport.Request(MyTransport.CallTimeout, "CALL", fields);
        }

        public event Action<string, string> StateChanged
        {
            add
            {
                if (!Loaded) Load();
                MyStateChanged += value;
            }
            remove { MyStateChanged -= value; }
        }
    }
}
