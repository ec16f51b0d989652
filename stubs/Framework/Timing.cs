// Stand-in for the instrument-framework host program: sample timing.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Help;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Timing
{
    public interface ITimingOperations
    {
        TimingMode TimingMode { get; }

        double SampleRate { get; }

        long SamplesPerRead { get; }
    }

    public interface IDriverOperations
    {
        void ConfigureSampleTiming(TimingType timingType, TimingMode timingMode, double sampleRate, long samplesPerRead);

        void QuerySampleTiming(out double sampleRate, out long samplesPerRead);
    }

    public interface IDeviceCapabilities
    {
        TimingType DefaultSampleTimingType { get; }

        IEnumerable<TimingType> SupportedTimingTypes(IEnumerable<IChannel> channels);

        double GetPollInterval(string source);
    }

    public interface IAutoManageTimingConstraints
    {
    }

    /// <summary>
    /// The instrument's sample timing: timing type and mode, sample rate and samples per read. It
    /// configures the driver's timing and answers the poll interval.
    /// </summary>
    public sealed class TimingConfiguration : IConfigurationExchange
    {
        private const string SampleRateKey = "Sample Rate";
        private const string SamplesPerReadKey = "Samples Per Read";
        private const string TimingModeKey = "Timing Mode";
        private readonly IDeviceCapabilities deviceCapabilities;
        private IDriverOperations configuredDriver;

        public TimingConfiguration(IInstrumentNotificationCollection notificationCollection, IDeviceCapabilities deviceCapabilities, Direction direction, List<TimingMode> timingModes)
        {
            this.deviceCapabilities = deviceCapabilities;
            Direction = direction;
            TimingMode = AttributeFactory.CreateEnumCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ConfigurationChange, new HelpSource(this, "TimingMode"), timingModes.ToDictionary(mode => mode, mode => mode.ToString()), timingModes.First());
            TimingType = AttributeFactory.CreateEnumCoercibleAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.ConfigurationChange, new HelpSource(this, "TimingType"), Enum.GetValues<TimingType>().ToDictionary(type => type, type => type.ToString()), deviceCapabilities.DefaultSampleTimingType);
            SampleRate = AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ConfigurationChange, new HelpSource(this, "SampleRate"), UnitsFactory.CreateMetricUnits(Units.Hertz), 0.1, 1e6, 1000);
            SampleCount = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ConfigurationChange, new HelpSource(this, "SamplesPerRead"), UnitsFactory.CreateIntegerUnits(Units.NoUnits), 1, 1000000, 100);
        }

        public Direction Direction { get; }

        public IEnumAttribute<TimingMode> TimingMode { get; }

        public IEnumAttribute<TimingType> TimingType { get; }

        public IDoubleAttribute SampleRate { get; }

        public IIntegerAttribute SampleCount { get; }

        public int ActiveSampleCount => (int)SampleCount.CurrentValue;

        public double PollInterval { get; private set; }

        public ITimingOperations TimingOperations => new TimingSnapshot(TimingMode.CurrentValue, SampleRate.CurrentValue, SampleCount.CurrentValue);

        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return new List<IAttribute> { TimingType };
        }

        public IEnumerable<IViewModelAttribute> CreateConfigurationPaneViewModelAttributesForDocument(IInstrument instrument)
        {
            var group = ViewModelAttributeFactory.CreateGroupViewModelAttribute(Resources.Strings.Timing, false, false, null, new HelpSource(this, "TimingGroup"));
            group.Children = new List<IViewModelAttribute>
            {
                SampleRate.CreateDoubleViewModelAttribute(instrument, group, Resources.Strings.SampleRate),
                SampleCount.CreateIntegerViewModelAttribute(instrument, group, Resources.Strings.SamplesPerRead),
            };
            return new List<IViewModelAttribute> { group };
        }

        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return new List<IAttribute> { TimingMode, SampleRate, SampleCount };
        }

        /// <summary>
        /// A read takes SampleCount / SampleRate seconds; the channels' devices may ask to be polled
        /// less often.
        /// </summary>
        public double GetPollInterval(IEnumerable<IChannel> channels)
        {
            return channels.Select(channel => deviceCapabilities.GetPollInterval(channel.Source.CurrentValue))
                .Append(SampleCount.CurrentValue / SampleRate.CurrentValue)
                .Max();
        }

        public void Query()
        {
            if (configuredDriver != null)
            {
                configuredDriver.QuerySampleTiming(out double sampleRate, out long samplesPerRead);
                SampleRate.CurrentValue = sampleRate;
                SampleCount.CurrentValue = samplesPerRead;
            }
        }

        public void UpdateChannelDependentAttributes(IDriverOperations driverOperations, IEnumerable<IChannel> channels, IEnumerable<IAutoManageTimingConstraints> constraints)
        {
            if (channels.Any())
            {
                TimingType.UpdateSupportedEnumValuePairsAndValue(deviceCapabilities.SupportedTimingTypes(channels).ToDictionary(type => type, type => type.ToString()), TimingType.CurrentValue);
            }
        }

        public void Configure(IDriverOperations driverOperations, IEnumerable<IChannel> channels, double pollInterval, IEnumerable<IAutoManageTimingConstraints> constraints)
        {
            configuredDriver = driverOperations;
            PollInterval = pollInterval;
            driverOperations.ConfigureSampleTiming(TimingType.CurrentValue, TimingMode.CurrentValue, SampleRate.CurrentValue, SampleCount.CurrentValue);
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            lexicon.ExchangeConfiguration(container, TimingModeKey, TimingMode, export);
            lexicon.ExchangeConfiguration(container, SampleRateKey, SampleRate, export);
            lexicon.ExchangeConfiguration(container, SamplesPerReadKey, SampleCount, export);
        }

        private sealed class TimingSnapshot : ITimingOperations
        {
            public TimingSnapshot(TimingMode timingMode, double sampleRate, long samplesPerRead)
            {
                TimingMode = timingMode;
                SampleRate = sampleRate;
                SamplesPerRead = samplesPerRead;
            }

            public TimingMode TimingMode { get; }

            public double SampleRate { get; }

            public long SamplesPerRead { get; }
        }
    }
}
