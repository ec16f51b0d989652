using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Timing;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    /// <summary>
    /// InstrumentMemento serves as the central repository for the instrument's
    /// state.  This state is exposed to the system as attributes that support
    /// configuration file exchange, GUI editing, and undo/redo state.  This
    /// class should be initialized with all of its default (startup) state in
    /// its constructor.
    /// </summary>
    internal sealed class InstrumentMemento
        : BaseInstrumentMemento
    {
        // Default channel MeasurementType.
        public const MeasurementType DefaultChannelMeasurementType = MeasurementType.Frequency;

        // String format to use when naming channels
        private const string UnlocalizedChannelNameFormat = "Counter {0}";

        private readonly CompositeDeviceCapabilities compositeDeviceCapabilities;

        #region Construction

        /// <summary>
        /// InstrumentMemento constructor.  Memento must be initialized
        /// with all of its default state in its constructor.
        /// </summary>
        /// <param name="deviceManager"></param>
        /// <param name="channelQueueManager"></param>
        /// <param name="notificationCollection"></param>
        /// <param name="driverAttributeFactory"></param>
        /// <param name="nameValidator"></param>
        public InstrumentMemento(
            IDeviceManager deviceManager,
            IChannelQueueManager channelQueueManager,
            IInstrumentNotificationCollection notificationCollection,
            IDriverAttributeFactory driverAttributeFactory,
            INameValidator nameValidator,
            ICeipLogger logger)
            : base(
                Resources.Strings.FrequencyCounter,
                MonitorMode.Frequency,
                channelQueueManager,
                new DisplaySettings(notificationCollection),
                driverAttributeFactory,
                nameValidator,
                logger)
        {
            compositeDeviceCapabilities = new CompositeDeviceCapabilities(deviceManager);
            // Continuous is the only timing mode offered to this instrument.
            Timing = new TimingConfiguration(notificationCollection, compositeDeviceCapabilities, Direction.Input, new List<TimingMode> { TimingMode.Continuous });
        }

        /// <summary>
        /// Timing.
        /// TimingConfiguration object holds and exposes instrument timing attributes.
        /// </summary>
        public TimingConfiguration Timing { get; private set; }

        #endregion Construction

        /// <summary>
        /// This property should return the maximum possible data rate
        /// that the instrument will send.  This information is needed
        /// for the capture/record system.  It should be implemented
        /// like:
        ///
        ///     get
        ///     {
        ///         return SampleRate.CurrentValue * channels.Length * BytesPerSample;
        ///     }
        ///
        /// </summary>
        public double Throughput
        {
            get
            {
                double sampleRate = Timing.SampleRate.CurrentValue;
                int channelCount = Channels.Count(channel => channel.Enabled.CurrentValue);
                // Output is in megabytes per second, taking 8 bytes per sample. For example 2
                // enabled channels at 1000 S/s give 8 * 2 * 1000 / 1e6 = 0.016. With no enabled
                // channels or a zero rate the 0.0005 floor is returned, so the result is never
                // zero.
                return Math.Max(8 * channelCount * sampleRate / 1e6, 0.0005);
            }
        }

        /// <summary>
        /// This abstract property must be implemented to indicate whether
        /// channels can be added to the instrument&apos;s channel collection.
        /// </summary>
        public override bool CanAddChannel
        {
            get
            {
                // With no sources on any device, no channel can be placed, so adding is refused
                // even to an empty collection.
                if (!compositeDeviceCapabilities.Sources.Any())
                {
                    return false;
                }

                // The first channel can always be added once any source exists.
                if (!Channels.Any())
                {
                    return true;
                }

                // Only the first active source is checked, so later sources never decide this.
                var activeSource = ActiveSources.FirstOrDefault();
                if (activeSource == null)
                {
                    return false;
                }

                // A source not among the known capabilities is allowed. A known source allows
                // another channel only if it supports more than one channel.
                return !compositeDeviceCapabilities.Sources.Any(source => source == activeSource)
                    || compositeDeviceCapabilities.SupportsMultipleChannels(activeSource);
            }
        }

        /// <summary>
        /// This abstract property must be implemented to indicate whether
        /// channels can be removed from the instrument&apos;s channel collection.
        /// </summary>
        public override bool CanRemoveChannel
        {
            get { return true; }
        }

        /// <summary>
        /// This abstract property must be implemented to indicate whether channels can be enabled/disabled.
        /// </summary>
        public override bool CanEnableDisableChannel
        {
            get { return true; }
        }

        /// <summary>
        /// This abstract property must be implemented
        /// to indicate the Channel type supported by the instrument.
        /// </summary>
        public override string ChannelType
        {
            get
            {
                return InstrumentFramework.Resources.Strings.Input;
            }
        }

        /// <summary>
        /// This abstract property must be implemented
        /// to indicate the number of Channels created by default when the instrument
        /// created by the factory.
        /// </summary>
        public override int PreferredNumberOfChannels
        {
            get
            {
                return 32;
            }
        }

        /// <summary>
        /// Gets an IEnumerable of channels of the proper type.
        /// </summary>
        public IEnumerable<Channel> Channels
        {
            get
            {
                // Only attribute sources of type Channel are returned, and the result is evaluated
                // again on every enumeration.
                return AttributeSources.OfType<Channel>();
            }
        }

        /// <inheritdoc/>
        public IEnumerable<IDataInformation> DataNamesAndTypes
        {
            get
            {
                // One Double analog waveform is reported for each enabled channel, named by its
                // alias, which is the name Read looks channels up by.
                return Channels
                    .Where(channel => channel.Enabled.CurrentValue)
                    .Select(channel => new DataInformation(channel.Alias.CurrentValue, DataTypes.NITypes.DoubleAnalogWaveform));
            }
        }

        /// <inheritdoc/>
        protected override IDeviceDiscoveryNotificationFilter FilterForDeviceEvents
        {
            get
            {
                var notificationFilter = new DeviceDiscoveryNotificationFilter(
                    deviceNames => true,
                    devicesInvolvedInDiscoveryEvent => IsDeviceNamePresentInChannelCollection(devicesInvolvedInDiscoveryEvent) ? UpdateBehavior.ReconfigureInstrument : UpdateBehavior.None);

                return notificationFilter;
            }
        }

        /// <summary>
        /// This abstract property should return the channel name format to use.
        /// </summary>
        protected override string ChannelNameFormat
        {
            get { return UnlocalizedChannelNameFormat; }
        }

        /// <summary>
        /// This abstract property should return the channel alias format to use.
        /// </summary>
        protected override string ChannelAliasFormat
        {
            get { return Resources.Strings.ChannelNameFormat; }
        }

        /// <inheritdoc/>
        protected override IEnumerable<IDeviceDiscoveryObserver> DeviceDiscoveryObservers
        {
            get { return HardwareChannels; }
        }

        /// <summary>
        /// This abstract method should return the Attributes that cause a layout change in the view.
        /// </summary>
        /// <returns>Attributes causing layout change.</returns>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            var attributes = new List<IAttribute>();
            attributes.AddRange(Timing.GetAttributesCausingLayoutChange());
            attributes.AddRange(DisplaySettings.GetAttributesCausingLayoutChange());
            return attributes;
        }

        /// <inheritdoc/>
        public override void OnChannelsAdded(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation)
        {
            UpdateDevicePresenceForChannels(deviceListInformation);
        }

        /// <inheritdoc/>
        public override void OnChannelsRemoved(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation)
        {
            UpdateDevicePresenceForChannels(deviceListInformation);
        }

        /// <summary>
        /// This abstract method should return the IViewModelAttributes to display on the configuration pane.
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns></returns>
        protected override IEnumerable<IViewModelAttribute> CreateMementoConfigurationPaneViewModelAttributesForDocument(IInstrument instrument)
        {
            var viewModelAttributes = new List<IViewModelAttribute>();
            viewModelAttributes.AddRange(Timing.CreateConfigurationPaneViewModelAttributesForDocument(instrument));
            return viewModelAttributes;
        }

        /// <summary>
        /// Perform configuration exchange on Channels and the instrument's timing configuration.
        /// </summary>
        /// <param name="lexicon"></param>
        /// <param name="container"></param>
        /// <param name="export"></param>
        protected override void ExchangeMementoConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // Channels are exchanged before timing, so when importing, timing is applied with the
            // channels already in place.
            lexicon.ExchangeConfiguration(container, lexicon.Channels, Channels.ToList(), export, ChannelQueueManager);
            // This cast throws unless the lexicon is this instrument's ConfigurationLexicon.
            ConfigurationLexicon configurationLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, configurationLexicon.Timing, Timing, export);
        }

        /// <inheritdoc />
        protected override IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            var attributes = new List<IAttribute>();
            attributes.AddRange(Timing.CollectSynchronizedAttributes());
            return attributes;
        }

        /// <inheritdoc/>
        protected override IChannel CreateChannel(
            string name,
            string alias,
            int channelIndex,
            IChannelCollection channelCollection,
            IChannelSpecification specification)
        {
            MeasurementType measurementType;
            // A channel spec with no function takes the instrument's default measurement type.
            if (null == specification.Function)
            {
                measurementType = DefaultChannelMeasurementType;
            }
            else if (!Enum.TryParse(specification.Function, /*ignoreCase*/ true, out measurementType))
            {
                throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, InstrumentFramework.Resources.Strings.FunctionNotValid, specification.Function, Resources.Strings.CounterInput));
            }

            return new Channel(
                new HardwareChannelConstructorParameters<IDeviceCapabilities>(
                    name,
                    alias,
                    specification.Source,
                    channelIndex,
                    channelCollection,
                    NameValidator,
                    specification.ProductIdentifier,
                    specification.DeviceConnectionMode,
                    specification.DevicePresence,
                    compositeDeviceCapabilities,
                    Logger),
                measurementType);
        }

        /// <summary>
        /// This abstract method should update the visibility and update behavior of
        /// dependent attributes when attribute values change.
        /// </summary>
        /// <param name="initialize">True if initializing.</param>
        protected override void UpdateAttributeAccessInternal(bool initialize)
        {
        }
    }
}
