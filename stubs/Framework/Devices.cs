// Stand-in for the instrument-framework host program: devices, the device manager, the driver
// contracts and the composite device capabilities base.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Path;

namespace NationalInstruments.InstrumentFramework
{
    public interface ISourceCapabilities
    {
    }

    public interface IDeviceCapabilities
    {
        IEnumerable<string> Sources { get; }

        string DefaultSource { get; }

        ISourceCapabilities CapabilitiesForSource(string source);

        bool SupportsMultipleChannels(string source);
    }

    public interface IDriverOperations
    {
        IDeviceManager DeviceManager { get; }

        /// <summary>Stops a running acquisition.</summary>
        void Abort();

        /// <summary>Forgets every configured channel, so the next configuration starts empty.</summary>
        void ClearConfiguration();
    }

    public interface INameValidator
    {
        bool IsValidName(string name);
    }

    public sealed class NameValidator : INameValidator
    {
        public bool IsValidName(string name)
        {
            return !string.IsNullOrWhiteSpace(name);
        }
    }

    public interface IDriverFactory
    {
        IDriverOperations CreateDriverOperations();

        INameValidator CreateNameValidator();
    }

    public interface IDriverAttributeFactory
    {
    }

    public interface IDeviceInformation
    {
        string Name { get; }

        string ModelName { get; }

        DeviceType DeviceType { get; }

        DevicePresence DevicePresence { get; }

        IDeviceCapabilities DeviceCapabilities { get; }
    }

    public sealed class DeviceInformation : IDeviceInformation
    {
        public DeviceInformation(string name, string modelName, DeviceType deviceType, IDeviceCapabilities deviceCapabilities)
        {
            Name = name;
            ModelName = modelName;
            DeviceType = deviceType;
            DeviceCapabilities = deviceCapabilities;
        }

        public string Name { get; }

        public string ModelName { get; }

        public DeviceType DeviceType { get; }

        public DevicePresence DevicePresence { get; set; }

        public IDeviceCapabilities DeviceCapabilities { get; }
    }

    public interface IDeviceManager
    {
        IEnumerable<IDeviceInformation> Devices { get; }

        void ForEach(Action<IDeviceInformation> action, DeviceType deviceType);

        IDeviceInformation FirstOrDefault(DeviceType deviceType);

        IDeviceInformation GetDeviceInformation(Func<IDeviceInformation, bool> predicate, DeviceType deviceType);

        IDeviceInformation GetDefaultDevice(Func<IDeviceInformation, bool> predicate, DeviceType deviceType);

        IDeviceInformation GetDeviceInformationForSource(string source);

        IDeviceCapabilities GetDeviceCapabilitiesForSource(string source);

        bool TryGetDeviceCapabilitiesForSource(string source, out IDeviceCapabilities deviceCapabilities);

        bool IsSourceAvailable(string source);
    }

    /// <summary>
    /// Holds the registered devices; a source belongs to the device whose capabilities list it.
    /// </summary>
    public sealed class DeviceManager : IDeviceManager
    {
        private readonly List<IDeviceInformation> devices = new List<IDeviceInformation>();

        public IEnumerable<IDeviceInformation> Devices => devices;

        public void Register(IDeviceInformation device)
        {
            devices.Add(device);
        }

        public void ForEach(Action<IDeviceInformation> action, DeviceType deviceType)
        {
            devices.Where(device => device.DeviceType == deviceType).ToList().ForEach(action);
        }

        public IDeviceInformation FirstOrDefault(DeviceType deviceType)
        {
            return devices.FirstOrDefault(device => device.DeviceType == deviceType);
        }

        public IDeviceInformation GetDeviceInformation(Func<IDeviceInformation, bool> predicate, DeviceType deviceType)
        {
            return devices.FirstOrDefault(device => device.DeviceType == deviceType && predicate(device));
        }

        /// <summary>
        /// The first device of the type that matches, else the first device of the type.
        /// </summary>
        public IDeviceInformation GetDefaultDevice(Func<IDeviceInformation, bool> predicate, DeviceType deviceType)
        {
            return GetDeviceInformation(predicate, deviceType) ?? FirstOrDefault(deviceType);
        }

        /// <summary>
        /// A source that no registered device lists belongs to a missing device named by the source.
        /// </summary>
        public IDeviceInformation GetDeviceInformationForSource(string source)
        {
            return Owner(source) ?? new DeviceInformation(DeviceNames.FromSource(source), string.Empty, DeviceType.Counter, null) { DevicePresence = DevicePresence.NotPresent };
        }

        public IDeviceCapabilities GetDeviceCapabilitiesForSource(string source)
        {
            return Owner(source)?.DeviceCapabilities;
        }

        public bool TryGetDeviceCapabilitiesForSource(string source, out IDeviceCapabilities deviceCapabilities)
        {
            deviceCapabilities = GetDeviceCapabilitiesForSource(source);
            return deviceCapabilities != null;
        }

        public bool IsSourceAvailable(string source)
        {
            var owner = Owner(source);
            return owner != null && owner.DevicePresence != DevicePresence.NotPresent;
        }

        private IDeviceInformation Owner(string source)
        {
            return devices.FirstOrDefault(device => device.DeviceCapabilities.Sources.Contains(source));
        }
    }

    /// <summary>
    /// Merges the devices whose capabilities are of type T.
    /// </summary>
    public abstract class BaseCompositeDeviceCapabilities<TDeviceCapabilities>
        where TDeviceCapabilities : class, IDeviceCapabilities
    {
        protected BaseCompositeDeviceCapabilities(IDeviceManager deviceManager)
        {
            DeviceManager = deviceManager;
        }

        public virtual IEnumerable<string> Sources => Members.SelectMany(capabilities => capabilities.Sources).Distinct().ToList();

        public string DefaultSource => Members.FirstOrDefault()?.DefaultSource;

        protected IDeviceManager DeviceManager { get; }

        private IEnumerable<TDeviceCapabilities> Members => DeviceManager.Devices.Select(device => device.DeviceCapabilities).OfType<TDeviceCapabilities>();

        public ISourceCapabilities CapabilitiesForSource(string source)
        {
            return DeviceManager.GetDeviceCapabilitiesForSource(source)?.CapabilitiesForSource(source);
        }

        public bool SupportsMultipleChannels(string source)
        {
            return DeviceManager.GetDeviceCapabilitiesForSource(source).SupportsMultipleChannels(source);
        }
    }

    /// <summary>
    /// The devices that the instrument's channels refer to, and the presence of each source's device.
    /// </summary>
    public sealed class DeviceListInformation
    {
        private readonly IDeviceManager deviceManager;
        private readonly List<string> devices = new List<string>();

        public DeviceListInformation(IDeviceManager deviceManager)
        {
            this.deviceManager = deviceManager;
        }

        public IEnumerable<string> Devices => devices;

        public IDeviceInformation GetDeviceInformation(string source)
        {
            return deviceManager.GetDeviceInformationForSource(source);
        }

        public void Add(string deviceName)
        {
            if (deviceName != null && !devices.Contains(deviceName))
            {
                devices.Add(deviceName);
            }
        }

        public void Remove(string deviceName)
        {
            devices.Remove(deviceName);
        }
    }

    public interface IDeviceDiscoveryNotificationFilter
    {
        bool ShouldNotify(IEnumerable<string> deviceNames);

        UpdateBehavior GetUpdateBehavior(IEnumerable<string> devicesInvolvedInDiscoveryEvent);
    }

    public sealed class DeviceDiscoveryNotificationFilter : IDeviceDiscoveryNotificationFilter
    {
        private readonly Func<IEnumerable<string>, bool> deviceNamesFilter;
        private readonly Func<IEnumerable<string>, UpdateBehavior> updateBehaviorSelector;

        public DeviceDiscoveryNotificationFilter(Func<IEnumerable<string>, bool> deviceNamesFilter, Func<IEnumerable<string>, UpdateBehavior> updateBehaviorSelector)
        {
            this.deviceNamesFilter = deviceNamesFilter;
            this.updateBehaviorSelector = updateBehaviorSelector;
        }

        public bool ShouldNotify(IEnumerable<string> deviceNames) => deviceNamesFilter(deviceNames);

        public UpdateBehavior GetUpdateBehavior(IEnumerable<string> devicesInvolvedInDiscoveryEvent) => updateBehaviorSelector(devicesInvolvedInDiscoveryEvent);
    }

    public interface IDeviceDiscoveryObserver
    {
        IDeviceDiscoveryNotificationFilter NotificationFilter { get; }
    }
}

namespace NationalInstruments.InstrumentFramework.Path
{
    /// <summary>
    /// Physical channel names are "Device/channel"; the device is the part before the slash.
    /// </summary>
    public static class DeviceNames
    {
        public static string FromSource(string source)
        {
            return source?.Split('/')[0];
        }
    }
}
