// Stand-in for the instrument-framework host program: the instrument memento, which holds the
// channels and the instrument-wide settings.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Help;
using NationalInstruments.InstrumentFramework.Path;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.InstrumentFramework.Timing;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// Imitates the host's memento: channels live in a private list, and each new or duplicated
    /// channel takes the lowest index whose formatted name is still unused, so channels named by
    /// indexes 0 and 2 give the next one index 1. The hardware-channel view, the missing-device
    /// check and the hide-graph flag are all worked out from that list when asked. A device event
    /// first updates each channel's presence and model name, and only then notifies the
    /// hardware-channel observers whose filter accepts the event's device names. The history range
    /// runs from one sample period up to 64 MB divided by the throughput.
    /// </summary>
    public interface IChannelQueueManager
    {
        IChannel AddChannel(string function, string source);

        void RemoveChannel(IChannel channel);
    }

    public interface IChannelSpecification
    {
        string Function { get; }

        string Source { get; }

        string ProductIdentifier { get; }

        DeviceConnectionMode DeviceConnectionMode { get; }

        DevicePresence DevicePresence { get; }
    }

    public sealed class ChannelSpecification : IChannelSpecification
    {
        public ChannelSpecification(string function, string source, string productIdentifier, DevicePresence devicePresence)
        {
            Function = function;
            Source = source;
            ProductIdentifier = productIdentifier;
            DevicePresence = devicePresence;
        }

        public string Function { get; }

        public string Source { get; }

        public string ProductIdentifier { get; }

        public DeviceConnectionMode DeviceConnectionMode => DeviceConnectionMode.Local;

        public DevicePresence DevicePresence { get; }
    }

    public class MissingChannelException : InvalidOperationException
    {
        public MissingChannelException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Graph display settings: whether the graph is hidden, and how much history it keeps.
    /// </summary>
    public sealed class DisplaySettings
    {
        private const double HistoryMemoryMegabytes = 64;

        public DisplaySettings(IInstrumentNotificationCollection notificationCollection)
        {
            NotificationCollection = notificationCollection;
            HideGraph = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.ReadWrite, UpdateBehavior.Immediate, new HelpSource(this, "HideGraph"), false);
            HistoryLength = AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.ReadWrite, UpdateBehavior.Immediate, new HelpSource(this, "HistoryLength"), UnitsFactory.CreateMetricUnits(Units.Seconds), 0, double.PositiveInfinity, 10);
        }

        public IInstrumentNotificationCollection NotificationCollection { get; }

        public IBooleanAttribute HideGraph { get; }

        public IDoubleAttribute HistoryLength { get; }

        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return new List<IAttribute> { HideGraph };
        }

        /// <summary>
        /// Limits the history to what the memory budget holds at the given throughput (MB/s), and to
        /// at least one sample period.
        /// </summary>
        public void UpdateHistoryAttributes(TimingConfiguration timing, double throughput)
        {
            HistoryLength.UpdateRange(1 / timing.SampleRate.CurrentValue, HistoryMemoryMegabytes / throughput, HistoryLength.Units);
        }
    }

    public abstract class BaseInstrumentMemento : IDeviceDiscoveryObserver
    {
        private readonly ChannelCollection channels = new ChannelCollection();

        protected BaseInstrumentMemento(string name, MonitorMode monitorMode, IChannelQueueManager channelQueueManager, DisplaySettings displaySettings, IDriverAttributeFactory driverAttributeFactory, INameValidator nameValidator, ICeipLogger logger)
        {
            Name = name;
            MonitorMode = monitorMode;
            ChannelQueueManager = channelQueueManager;
            DisplaySettings = displaySettings;
            DriverAttributeFactory = driverAttributeFactory;
            NameValidator = nameValidator;
            Logger = logger;
        }

        public string Name { get; }

        public MonitorMode MonitorMode { get; }

        public DisplaySettings DisplaySettings { get; }

        public IEnumerable<IHardwareChannel> HardwareChannels => channels.Channels.OfType<IHardwareChannel>().ToList();

        public IEnumerable<string> ActiveSources => channels.Channels.Select(channel => channel.Source.CurrentValue).Distinct().ToList();

        public abstract bool CanAddChannel { get; }

        public abstract bool CanRemoveChannel { get; }

        public abstract bool CanEnableDisableChannel { get; }

        public abstract string ChannelType { get; }

        public abstract int PreferredNumberOfChannels { get; }

        public IDeviceDiscoveryNotificationFilter NotificationFilter => FilterForDeviceEvents;

        protected IEnumerable<IChannel> AttributeSources => channels.Channels.ToList();

        protected IChannelQueueManager ChannelQueueManager { get; }

        protected IDriverAttributeFactory DriverAttributeFactory { get; }

        protected INameValidator NameValidator { get; }

        protected ICeipLogger Logger { get; }

        protected abstract IDeviceDiscoveryNotificationFilter FilterForDeviceEvents { get; }

        protected abstract string ChannelNameFormat { get; }

        protected abstract string ChannelAliasFormat { get; }

        protected abstract IEnumerable<IDeviceDiscoveryObserver> DeviceDiscoveryObservers { get; }

        public virtual void OnChannelsAdded(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation)
        {
        }

        public virtual void OnChannelsRemoved(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation)
        {
        }

        /// <summary>
        /// Creates a channel named by the next free index and adds it to the collection.
        /// </summary>
        public IChannel AddChannel(IChannelSpecification specification)
        {
            int index = NextChannelIndex();
            var channel = CreateChannel(string.Format(ChannelNameFormat, index), string.Format(ChannelAliasFormat, Name, index), index, channels, specification);
            channels.Add(channel);
            return channel;
        }

        public IChannel DuplicateChannel(IChannel channel)
        {
            var copy = channel.Duplicate(channels);
            int index = NextChannelIndex();
            copy.Rename(string.Format(ChannelNameFormat, index), string.Format(ChannelAliasFormat, Name, index));
            channels.Add(copy);
            return copy;
        }

        public void RemoveChannel(IChannel channel)
        {
            channels.Remove(channel);
        }

        public IEnumerable<IViewModelAttribute> CreateConfigurationPaneViewModelAttributesForDocument(IInstrument instrument)
        {
            return CreateMementoConfigurationPaneViewModelAttributesForDocument(instrument);
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            ExchangeMementoConfiguration(lexicon, container, export);
        }

        public void UpdateAttributeAccess(bool initialize)
        {
            UpdateAttributeAccessInternal(initialize);
        }

        /// <summary>
        /// Marks each hardware channel present or not, and notifies the observers whose filter is
        /// interested in the devices of the event.
        /// </summary>
        public void OnDevicesChanged(IEnumerable<string> deviceNames, DeviceListInformation deviceListInformation)
        {
            UpdateDevicePresenceForChannels(deviceListInformation);
            foreach (var observer in DeviceDiscoveryObservers.OfType<IHardwareChannel>().Where(observer => observer.NotificationFilter.ShouldNotify(deviceNames)))
            {
                observer.OnDiscoveredDevicesChanged();
            }
        }

        public void ThrowIfAnyChannelsAreMissing()
        {
            var missing = HardwareChannels.Where(channel => channel.Enabled.CurrentValue && channel.DevicePresence == DevicePresence.NotPresent).Select(channel => channel.Alias.CurrentValue).ToList();
            if (missing.Any())
            {
                throw new MissingChannelException(string.Format(Strings.ChannelsAreMissing, string.Join(", ", missing)));
            }
        }

        /// <summary>
        /// Hides the graph when no enabled channel has a visible plot.
        /// </summary>
        public void UpdateHideGraph()
        {
            DisplaySettings.HideGraph.CurrentValue = !HardwareChannels.Any(channel => channel.Enabled.CurrentValue && channel.PlotVisible.CurrentValue);
        }

        protected bool IsDeviceNamePresentInChannelCollection(IEnumerable<string> devicesInvolvedInDiscoveryEvent)
        {
            return HardwareChannels.Any(channel => devicesInvolvedInDiscoveryEvent.Contains(DeviceNames.FromSource(channel.Source.CurrentValue)));
        }

        protected void UpdateDevicePresenceForChannels(DeviceListInformation deviceListInformation)
        {
            foreach (var channel in HardwareChannels)
            {
                var device = deviceListInformation.GetDeviceInformation(channel.Source.CurrentValue);
                channel.UpdateDevicePresence(device.DevicePresence);
                channel.DeviceModelName.CurrentValue = device.ModelName;
            }
        }

        protected abstract IEnumerable<IViewModelAttribute> CreateMementoConfigurationPaneViewModelAttributesForDocument(IInstrument instrument);

        protected abstract void ExchangeMementoConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);

        protected abstract IEnumerable<IAttribute> CollectSynchronizedAttributes();

        protected abstract IChannel CreateChannel(string name, string alias, int channelIndex, IChannelCollection channelCollection, IChannelSpecification specification);

        protected abstract void UpdateAttributeAccessInternal(bool initialize);

        private int NextChannelIndex()
        {
            return Enumerable.Range(0, channels.Count + 1).First(i => !channels.Channels.Any(channel => channel.Name == string.Format(ChannelNameFormat, i)));
        }

        private sealed class ChannelCollection : IChannelCollection
        {
            private readonly List<IChannel> items = new List<IChannel>();

            public IEnumerable<IChannel> Channels => items;

            public int Count => items.Count;

            public void Add(IChannel channel) => items.Add(channel);

            public void Remove(IChannel channel) => items.Remove(channel);
        }
    }
}
