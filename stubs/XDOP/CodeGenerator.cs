// Replacement of the maker's device framework, namespace CodeGenerator: device and service object interfaces and
// the common part of the generated service classes (forwarding through XDOPLib.IService).
using System;
using System.Collections.Generic;
using XDOP;
using XDOPLib;

namespace CodeGenerator
{
    public interface IServiceObject
    {
        string ServiceType { get; }
        string ServiceId { get; }
        bool ServiceLoaded { get; }
        void LoadService();
        void RenewSubscription();
        int MajorVersion { get; }
        int MinorVersion { get; }
        event ILoadServiceCallback ServiceLoading;
        bool IsServiceOfType(string serviceType);
    }

    public interface IDeviceObject
    {
        ICollection<IServiceObject> Services { get; }
        ConnectionStatus ConnectionStatus { get; }
        void DisposeDevice();
        ITransportObject GetTransportObject();
        string ModelName { get; }
        string SerialNumber { get; }
        IDevice XDOPDevice { get; }
        bool AcceptNewerVersions { get; set; }
        bool LazyLoading { get; set; }
        void Connect(ITransportObject transportObject, ProtocolParameter protocolParameter);
    }

    public interface IDMCU2_3Treadmill { }

    /// <summary>Common part of the generated service classes: every call, read and event goes to the device.</summary>
    public abstract class ServiceObjectBase : IServiceObject
    {
        private IService MyService;
        private string MyServiceType;
        private Dictionary<string, Delegate> MyHandlers = new Dictionary<string, Delegate>();

        protected ServiceObjectBase(IService service, string serviceType)
        {
            MyService = service;
            MyServiceType = serviceType;
        }

        public string ServiceType { get { return MyServiceType; } }
        public string ServiceId { get { return MyService.Id; } }
        public bool ServiceLoaded { get { return MyService.Loaded; } }
        public int MajorVersion { get { return int.Parse(MyService.ServiceTypeIdentifier.Substring(MyService.ServiceTypeIdentifier.LastIndexOf(':') + 1)); } }
        public int MinorVersion { get { return 0; } }
        public event ILoadServiceCallback ServiceLoading;

        public void LoadService()
        {
            ILoadServiceCallback loading = ServiceLoading;
            if (loading != null) loading(MyService);
            MyService.Load();
        }

        public void RenewSubscription() { MyService.Load(); }

        /// <summary>Same service, any version: the type without its ":version" ending.</summary>
        public bool IsServiceOfType(string serviceType)
        {
            int end = serviceType.LastIndexOf(':');
            return end > 0 && MyServiceType.StartsWith(serviceType.Substring(0, end + 1));
        }

        /// <summary>The values of all arguments after the call, then the return value (wire text).</summary>
        protected string[] Call(string name, params object[] args) { return MyService.Invoke(name, args); }
        protected T Get<T>(string name) { return Value<T>(Call(name)[0]); }
        /// <summary>Names of the service's members, as the device told them on loading.</summary>
        protected IList<string> Members { get { return MyService.Members; } }
        protected static T Value<T>(string text) { return (T)Wire.Decode(text, typeof(T)); }
        protected static void Out<T>(ref T target, string text) { target = Value<T>(text); }

        protected void On(string name, Delegate handler)
        {
            lock (MyHandlers)
            {
                if (MyHandlers.Count == 0) MyService.StateChanged += Changed;
                Delegate old;
                MyHandlers.TryGetValue(name, out old);
                MyHandlers[name] = Delegate.Combine(old, handler);
            }
        }

        protected void Off(string name, Delegate handler)
        {
            lock (MyHandlers)
            {
                Delegate old;
                if (MyHandlers.TryGetValue(name, out old)) MyHandlers[name] = Delegate.Remove(old, handler);
            }
        }

        private void Changed(string name, string value)
        {
            Delegate handler;
            lock (MyHandlers) MyHandlers.TryGetValue(name, out handler);
            if (handler != null)
                handler.DynamicInvoke(Wire.Decode(value, handler.GetType().GetMethod("Invoke").GetParameters()[0].ParameterType));
        }
    }
}
