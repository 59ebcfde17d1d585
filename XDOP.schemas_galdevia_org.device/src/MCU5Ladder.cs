/*
 * Wraps one device of the ladder type and gives typed access to its services. A Connect overload
 * either searches one transport with a device finder and takes the first result, or adopts an
 * IDevice it is given. Both walk the device's services and store a wrapper object, keyed by its
 * ServiceId, for each of ten known service Ids; other services are only logged. Members that read
 * the device fail while none is connected, some with their own message and some through a null
 * dereference. The lazy-loading and version flags are read by the finder during Connect, and
 * Disconnect disposes the device and empties the service map so a new Connect can start clean.
 */
namespace XDOP.schemas_galdevia_org.device
{
    using XDOPLib;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using XDOPService=XDOP.schemas_galdevia_org.service;
    using DeviceFinder = XDOPLib.DeviceFinderClass;
    using CodeGenerator;
    using GeneralSources.Logging;


    
    public class MCU5Ladder : IDMCU5Ladder, IDeviceObject
    {
        /// <summary>
        /// Static, so every instance shares one logger; each constructor call runs init again and
        /// reassigns it.
        /// </summary>
        static log4net.ILog log;
        /// <summary>
        /// Configures logging before asking for the logger, so the Debug calls in both Connect
        /// overloads have a logger ready.
        /// </summary>
        private void init()
        {
            LoggerConfig.configLogger();
            log = GeneralSources.Logging.Logger.GetLogger(typeof(MCU5Ladder));
        }
    
        /// <summary>
        /// A reference to the device object.
        /// </summary>
        private IDevice MyXDOPDevice = null;

        // Assign in connect
        private Dictionary< String, IServiceObject > MyServiceObjects = new Dictionary<string,IServiceObject>();

        //Constructor
        public MCU5Ladder()
        {
            // Runs before any other member can be used, so log is never null when Connect logs an
            // unknown service.
            init();
        }

		/// <summary>
		/// Get transport method used to connect to device
		/// </summary>
		/// <returns>transport object if a device was found, null otherwise</returns>
		public ITransportObject GetTransportObject()
		{
			// Returns null before Connect or after Disconnect instead of throwing, unlike
			// ConnectionStatus and DeviceType.
			if(MyXDOPDevice!=null)
				return MyXDOPDevice.GetTransportObject();
			else
				return null;
		}
		/// <summary>
		/// Throws a plain Exception when no device is held, so callers must connect first.
		/// </summary>
		public ConnectionStatus ConnectionStatus
		{
			get
			{
				if (MyXDOPDevice == null)
					throw new Exception( "You must first connect to the device" );
				return MyXDOPDevice.CurrentConnectionStatus;
			}
		}

        /// <summary>
        /// Gives the raw device; null before Connect and after Disconnect.
        /// </summary>
        public IDevice XDOPDevice
        {
            get
            {
                return MyXDOPDevice;
            }
        }

        /// <summary>
        /// Read-only collection of all service objects exposed by this device.
        /// </summary>
        public ICollection< IServiceObject > Services
        {
            get
            {
                // A new list is filled on every read, so callers get a snapshot and cannot add to
                // or remove from the internal map; before Connect it is empty.
                IList < IServiceObject > listService = new List < IServiceObject >();
                foreach (IServiceObject serviceObj in MyServiceObjects.Values)        
                {
                    listService.Add(serviceObj);    
                }
        
                // The read-only wrapper makes Add and Remove on the returned collection throw
                // NotSupportedException.
                ReadOnlyCollection< IServiceObject > readOnlyCollection = new ReadOnlyCollection< IServiceObject >(listService);
                return readOnlyCollection;
            }
        }
                
        /// <summary>
        /// Provides access to a service by type identifier.
        /// </summary>
        /// <param name="serviceId">Identifier of the service or its type</param>
        public IServiceObject this [ string serviceId ]
        {
            get
            {
                // If we are accessing by serviceId, just find it by key.
			    if(MyServiceObjects.ContainsKey(serviceId))
				    return MyServiceObjects[serviceId];


                // Otherwise return the first service whose "serviceId:" part matches.
				int serviceTypeStartIndex = serviceId.IndexOf("serviceId:");

        		// Reached when the exact key is absent and the argument has no "serviceId:"
        		// marker, so a key such as "Logger" alone always throws here. A null argument
        		// fails earlier, because Dictionary.ContainsKey throws ArgumentNullException on a
        		// null key.
        		if(serviceTypeStartIndex == -1)
        			throw new XDOPAPIException( "service '" + serviceId + "' not found" );

        		// The suffix from "serviceId:" onward is compared, so different prefixes still
        		// match. For example, "x:serviceId:Logger" finds a service whose ServiceId is
        		// "urn:schemas-galdevia-org:serviceId:Logger".
        		string serviceIdentifier = serviceId.Substring(serviceTypeStartIndex);
        			
                // Linear scan in the map's enumeration order; the first service whose suffix
                // matches wins, even if a later one would match as well.
                foreach (IServiceObject serviceObj in MyServiceObjects.Values)
                {
	                // Services whose own ServiceId carries no "serviceId:" marker can never match
	                // by suffix and are skipped.
	                int currentServiceTypeStartIndex = serviceObj.ServiceId.IndexOf("serviceId:");
	                if(currentServiceTypeStartIndex == -1)
	                	continue;
	                
					string currentServiceIdentifier = serviceObj.ServiceId.Substring(currentServiceTypeStartIndex);

					// string.Equals compares ordinally, so "serviceId:logger" does not match
					// "serviceId:Logger".
					if(currentServiceIdentifier.Equals(serviceIdentifier))
						return serviceObj;
                }


                // No stored service had the same suffix.
                throw new XDOPAPIException( "service '" + serviceId + "' not found" );
            }
        }
                
        public string EPC
        {
            get
            {
                // No connection check: with no device held, this access throws
                // NullReferenceException. FriendlyName, the Manufacturer and Model properties and
                // SerialNumber behave the same way.
                return MyXDOPDevice.EPC;
            }
        }
        public void LoadDevice(){
			// The explicit NullReferenceException carries a message, unlike the bare dereference
			// in EPC.
			if(MyXDOPDevice==null)
				throw new NullReferenceException( "You must first connect to a device!" );
            // How loading works and whether it runs twice is left to the device object.
            MyXDOPDevice.LoadDevice();
        }
        public bool DeviceLoaded{
            get{
            	// Same connection guard and exception type as LoadDevice.
            	if(MyXDOPDevice==null)
    				throw new NullReferenceException("You must first connect to a device!");
                return MyXDOPDevice.DeviceLoaded;
            }
        }

        /// <summary>
        /// UPnP FriendlyName attribute.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                // Passes the device's value through unchanged, with no connection check.
                return MyXDOPDevice.FriendlyName;
            }
        }

        /// <summary>
        /// UPnP Manufacturer attribute.
        /// </summary>
        public string ManufacturerName
        {
            get
            {
                return MyXDOPDevice.ManufacturerName;
            }
        }
        
        /// <summary>
        /// UPnP ManufacturerURL attribute.
        /// </summary>
        public string ManufacturerURL
        {
            get
            {
                return MyXDOPDevice.ManufacturerURL;
            }
        }
        
        /// <summary>
        /// UPnP ModelDescription attribute.
        /// </summary>
        public string ModelDescription
        {
            get
            {
                // Maps to the device's Description property, not a property named
                // ModelDescription.
                return MyXDOPDevice.Description;
            }
        }
        
        /// <summary>
        /// UPnP ModelName attribute.
        /// </summary>
        public string ModelName
        {
            get
            {
                return MyXDOPDevice.ModelName;
            }
        }

        /// <summary>
        /// Device type this class connects to.
        /// </summary>
        public static string ClassDeviceType
        {
            get
            {
                // Static and fixed; the first Connect overload searches for devices of exactly
                // this type string and lets the finder apply the version flags.
                return @"urn:schemas-galdevia-org:device:MCU5Ladder:1";
            }
        }

        /// <summary>
        /// UPnP ModelNumber attribute.
        /// </summary>
        public string ModelNumber
        {
            get
            {
                return MyXDOPDevice.ModelNumber;
            }
        }
        
        /// <summary>
        /// UPnP ModelURL attribute.
        /// </summary>
        public string ModelURL
        {
            get
            {
                return MyXDOPDevice.ModelURL;
            }
        }
        
        /// <summary>
        /// UPnP SerialNumber attribute.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return MyXDOPDevice.SerialNumber;
            }
        }
                
        /// <summary>
        /// UPnP DeviceType attribute.
        /// </summary>
        public string DeviceType
        {
            get
            {
				// Explicit guard, so this property and DeviceUDN fail with a message rather than a
				// null dereference.
				if (MyXDOPDevice == null)
					throw new Exception( "You must first connect to the device" );
                return MyXDOPDevice.Type;
            }
        }
        
        /// <summary>
        /// Protocol parameter attribute 
        /// </summary>
        public ProtocolParameter GetProtocolParameter()
        {
            ProtocolParameter result;
			// No connection check here; with no device held this throws NullReferenceException.
			result = MyXDOPDevice.GetProtocolParameter();
            return result;
        }


        /// <summary>
        /// UPnP UniqueDeviceName attribute.
        /// </summary>
        public string DeviceUDN
        {
            get
            {
				// Same guard as DeviceType.
				if (MyXDOPDevice == null)
					throw new Exception( "You must first connect to the device" );
                return MyXDOPDevice.UniqueDeviceName;
            }
        }

		/// <summary>
		/// Checks that the service type identifier contains a version separator.
		/// </summary>
		private static void ValidateServiceType(IService service)
		{
			// Only checks that at least one colon exists:
			// "urn:schemas-galdevia-org:service:Logger:1" passes, while a type string with no
			// colon throws before any wrapper is built. Only the first Connect overload calls it.
			if (service.ServiceTypeIdentifier.LastIndexOf(":") < 0)
				throw new Exception("service type string is incorrect");
		}

		/// <summary>
		/// Connect to a device of the type declared in this skeleton. The first device found is used.
		/// </summary>
		public void Connect(ITransportObject transportObject, ProtocolParameter protocolParameter)
		{
            // The finder receives this list by ref and may add to it; its contents are only
            // reported if the first device turns out to be null.
            List <Exception> exceptions = new List<Exception>();
            IDeviceFinder deviceFinder = new DeviceFinder();
            // The finder takes a list of transports, but only the single given transport is
            // searched.
            IList<ITransportObject> transObjects = new List<ITransportObject>();
            transObjects.Add(transportObject);
			// The three flags are read at this moment, so they must be set before calling Connect;
			// later changes to the version flags do not affect this connection.
			IDevices devices = deviceFinder.FindByType( ClassDeviceType, transObjects, ref exceptions, LazyLoading, AcceptNewerVersions, AcceptOlderVersions, protocolParameter );

			System.Collections.IEnumerator devicesEnumerator = devices.GetEnumerator();

			// An empty result throws at once and leaves MyXDOPDevice unchanged.
			if( !devicesEnumerator.MoveNext())
			{
				throw new Exception("No device found");
			}
			// When several devices match, only the first one enumerated is used.
			MyXDOPDevice = (IDevice) devicesEnumerator.Current;

			if (MyXDOPDevice == null)
			{
				// Joins the finder's messages with a trailing separator; two errors "a" and "b"
				// give "No device found: a, b, ". With no errors the message ends in ": ".
				string exceptionMessages = "";
				foreach (Exception exception in exceptions)
				{
					exceptionMessages += exception.Message + ", ";
				}

				throw new Exception("No device found: " + exceptionMessages);
			}

            // Every service the device reports is checked against ten fixed Ids; unknown ones are
            // logged at the end of the loop, not rejected.
            foreach (IService service in MyXDOPDevice.Services)
            {
                IServiceObject serviceObject = null;
        		// Each Id test is an independent if rather than else-if; the serviceObject == null
        		// guard means that if two tests ever matched, the first wrapper created would be
        		// kept.
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:TangoBP")
        		{
        			// Called before the wrapper is created, so a malformed type string aborts
        			// Connect midway, with the services found so far already added to the map.
        			ValidateServiceType(service);
        			if(serviceObject == null)
        				serviceObject = new XDOPService.SunTechTangoStressBPBridge(service);
        		}
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:Profiles")
        		{
        			ValidateServiceType(service);
        			if(serviceObject == null)
        				serviceObject = new XDOPService.TreadmillProfileEditor(service);
        		}
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:GeneralConfig")
        		{
        			ValidateServiceType(service);
        			if(serviceObject == null)
        				serviceObject = new XDOPService.TreadmillGeneralConfig(service);
        		}
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:UserControl")
        		{
        			ValidateServiceType(service);
        			if(serviceObject == null)
        				serviceObject = new XDOPService.TreadmillUserControl(service);
        		}
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:Options")
        		{
        			ValidateServiceType(service);
        			if(serviceObject == null)
        				serviceObject = new XDOPService.TreadmillOptions(service);
        		}
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:DirectControl")
        		{
        			ValidateServiceType(service);
        			if(serviceObject == null)
        				serviceObject = new XDOPService.TreadmillDirectControl(service);
        		}
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:Terminal")
        		{
        			ValidateServiceType(service);
        			if(serviceObject == null)
        				serviceObject = new XDOPService.TerminalLCD6x4Panel(service);
        		}
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:Measures")
        		{
        			ValidateServiceType(service);
        			if(serviceObject == null)
        				serviceObject = new XDOPService.TreadmillMeasures(service);
        		}
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:MCU5FlashUpdate")
        		{
        			ValidateServiceType(service);
        			if(serviceObject == null)
        				serviceObject = new XDOPService.MCU5FlashUpdate(service);
        		}
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:Logger")
        		{
        			ValidateServiceType(service);
        			if(serviceObject == null)
        				serviceObject = new XDOPService.DataLogger(service);
        		}
        		if(serviceObject != null)
        			{
        				// The key is the wrapper's ServiceId, which the indexer's exact lookup
        				// uses. The map is not cleared here, so call Disconnect before
        				// reconnecting; adding an existing ServiceId makes Dictionary.Add throw
        				// ArgumentException. This overload does not require all ten services to be
        				// present.
        				MyServiceObjects.Add(serviceObject.ServiceId, serviceObject);
        			}
        		else log.Debug("No matching service found in device, searched: " + service.Id);
            }

		}
		/// <summary>
		/// Connect to a device. IDevice object has been obtained externally.
		/// </summary>
		public void Connect(IDevice device)
		{
			// Adopted as given, with no type check and no null check; a null device makes the
			// Services access below throw.
			MyXDOPDevice = device;
			
            // Same Id matching as the other overload, but without ValidateServiceType, and a later
            // match would overwrite an earlier one because there is no null guard.
            foreach (IService service in MyXDOPDevice.Services)
            {
                IServiceObject serviceObject = null;
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:TangoBP")
        			serviceObject = new XDOP.schemas_galdevia_org.service.SunTechTangoStressBPBridge(service);
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:Profiles")
        			serviceObject = new XDOPService.TreadmillProfileEditor(service);
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:GeneralConfig")
        			serviceObject = new XDOPService.TreadmillGeneralConfig(service);
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:UserControl")
        			serviceObject = new XDOPService.TreadmillUserControl(service);
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:Options")
        			serviceObject = new XDOPService.TreadmillOptions(service);
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:DirectControl")
        			serviceObject = new XDOPService.TreadmillDirectControl(service);
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:Terminal")
        			serviceObject = new XDOPService.TerminalLCD6x4Panel(service);
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:Measures")
        			serviceObject = new XDOPService.TreadmillMeasures(service);
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:MCU5FlashUpdate")
        			serviceObject = new XDOPService.MCU5FlashUpdate(service);
        		if(service.Id == "urn:schemas-galdevia-org:serviceId:Logger")
        			serviceObject = new XDOPService.DataLogger(service);
        		if(serviceObject != null)
        			{
        				MyServiceObjects.Add(serviceObject.ServiceId, serviceObject);
        			}
        		else log.Debug("No matching service found in device, searched: " + service.Id);
            }
			// All ten services are required in this overload. The checks run after the loop, so on
			// failure MyXDOPDevice and the services already added stay in place until Disconnect.
			if (!MyServiceObjects.ContainsKey(@"urn:schemas-galdevia-org:serviceId:TangoBP")) throw new Exception("service id not found: device: 'urn:schemas-galdevia-org:device:MCU5Ladder:1' service: 'urn:schemas-galdevia-org:serviceId:TangoBP'");
			if (!MyServiceObjects.ContainsKey(@"urn:schemas-galdevia-org:serviceId:Profiles")) throw new Exception("service id not found: device: 'urn:schemas-galdevia-org:device:MCU5Ladder:1' service: 'urn:schemas-galdevia-org:serviceId:Profiles'");
			if (!MyServiceObjects.ContainsKey(@"urn:schemas-galdevia-org:serviceId:GeneralConfig")) throw new Exception("service id not found: device: 'urn:schemas-galdevia-org:device:MCU5Ladder:1' service: 'urn:schemas-galdevia-org:serviceId:GeneralConfig'");
			if (!MyServiceObjects.ContainsKey(@"urn:schemas-galdevia-org:serviceId:UserControl")) throw new Exception("service id not found: device: 'urn:schemas-galdevia-org:device:MCU5Ladder:1' service: 'urn:schemas-galdevia-org:serviceId:UserControl'");
			if (!MyServiceObjects.ContainsKey(@"urn:schemas-galdevia-org:serviceId:Options")) throw new Exception("service id not found: device: 'urn:schemas-galdevia-org:device:MCU5Ladder:1' service: 'urn:schemas-galdevia-org:serviceId:Options'");
			if (!MyServiceObjects.ContainsKey(@"urn:schemas-galdevia-org:serviceId:DirectControl")) throw new Exception("service id not found: device: 'urn:schemas-galdevia-org:device:MCU5Ladder:1' service: 'urn:schemas-galdevia-org:serviceId:DirectControl'");
			if (!MyServiceObjects.ContainsKey(@"urn:schemas-galdevia-org:serviceId:Terminal")) throw new Exception("service id not found: device: 'urn:schemas-galdevia-org:device:MCU5Ladder:1' service: 'urn:schemas-galdevia-org:serviceId:Terminal'");
			if (!MyServiceObjects.ContainsKey(@"urn:schemas-galdevia-org:serviceId:Measures")) throw new Exception("service id not found: device: 'urn:schemas-galdevia-org:device:MCU5Ladder:1' service: 'urn:schemas-galdevia-org:serviceId:Measures'");
			if (!MyServiceObjects.ContainsKey(@"urn:schemas-galdevia-org:serviceId:MCU5FlashUpdate")) throw new Exception("service id not found: device: 'urn:schemas-galdevia-org:device:MCU5Ladder:1' service: 'urn:schemas-galdevia-org:serviceId:MCU5FlashUpdate'");
			if (!MyServiceObjects.ContainsKey(@"urn:schemas-galdevia-org:serviceId:Logger")) throw new Exception("service id not found: device: 'urn:schemas-galdevia-org:device:MCU5Ladder:1' service: 'urn:schemas-galdevia-org:serviceId:Logger'");

		}
		/// <summary>
		/// Disposes the device but keeps the reference and the service map, so guarded members
		/// still see a connected device; Disconnect is needed to reset state.
		/// </summary>
		public void DisposeDevice()
		{
			if (MyXDOPDevice != null)
				MyXDOPDevice.Dispose();
		}
        /// <summary>
        /// Dispose, then null the reference, then clear the map; afterwards LazyLoading can be set
        /// again and both Connect overloads start with an empty map.
        /// </summary>
        public void Disconnect()
        {
            if (MyXDOPDevice != null)
                MyXDOPDevice.Dispose();
            MyXDOPDevice = null;
            MyServiceObjects.Clear();
        }

        /// <summary>
        /// Defaults to false; passed to FindByType only by the first Connect overload.
        /// </summary>
        private bool MyLazyLoading;
        public bool LazyLoading
        {
            get
            {
                return MyLazyLoading;
            }
            set
            {
                // Changing the value is rejected while a device is held, because the finder has
                // already used the current value.
                if (MyXDOPDevice != null)
                    throw new Exception("Lazy loading can only be set before connecting to a device");
                MyLazyLoading = value;
            }
        }

        /// <summary>
        /// Defaults to false and has no connection guard, unlike LazyLoading; the finder reads it
        /// during Connect.
        /// </summary>
        private bool MyAcceptNewerVersions;
        public bool AcceptNewerVersions
        {
            get
            {
                return MyAcceptNewerVersions;
            }
            set
            {
                MyAcceptNewerVersions = value;
            }
        }

        /// <summary>
        /// Defaults to false; like AcceptNewerVersions it can be changed at any time, but only the
        /// value at Connect time is used.
        /// </summary>
        private bool MyAcceptOlderVersions;
        public bool AcceptOlderVersions
        {
            get
            {
                return MyAcceptOlderVersions;
            }
            set
            {
                MyAcceptOlderVersions = value;
            }
        }
    }

}
