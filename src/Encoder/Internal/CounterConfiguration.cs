/*
 * Shared base for encoder counter configurations. It adds pulse-ratio and decoding-type attributes
 * and builds channel parameters from the A and B terminals. QueryCounter asks the driver for the
 * counter and passes the result to the subclass's QueryEncoder, and UpdateCounter just calls
 * ConfigureEncoder. The constructor seeds the attributes, minimum and maximum from
 * device-capability defaults, while the clone constructor duplicates the two added attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;
using NationalInstruments.InstrumentFramework.Help;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Internal
{
    internal abstract class CounterConfiguration : NationalInstruments.InstrumentFramework.CounterInput.Internal.CounterConfiguration
    {
        public IDoubleAttribute PulseRatio { get; protected set; }
        public IEnumAttribute<DecodingType> DecodingType { get; protected set; }

        /// <summary>
        /// Subclasses supply the converter that attribute values use when they must follow a change
        /// of units.
        /// </summary>
        protected abstract UnitConverterDelegate UnitConverter { get; }

        /// <summary>
        /// Read inside this class's constructor, so an override must return its value without
        /// relying on fields the subclass constructor has not yet set.
        /// </summary>
        protected abstract Units UnitForPulseRatio { get; }

        /// <summary>
        /// Display text per decoding type: TwoPulse uses a localized string, while the X1, X2 and
        /// X4 labels are fixed text.
        /// </summary>
        private static readonly Dictionary<DecodingType, string> LocalizedDecodingTypeStrings =
            new Dictionary<DecodingType, string>
            {
                {NationalInstruments.InstrumentFramework.CounterInput.Encoder.DecodingType.TwoPulse, Strings.TwoPulseDecodingType},
                {NationalInstruments.InstrumentFramework.CounterInput.Encoder.DecodingType.X1, @"X1"},
                {NationalInstruments.InstrumentFramework.CounterInput.Encoder.DecodingType.X2, @"X2"},
                {NationalInstruments.InstrumentFramework.CounterInput.Encoder.DecodingType.X4, @"X4"}
            };

        public override IChannelParameters CreateChannelParameters(string name, bool enabled,
            string source, TerminalSource terminalSource, string terminal,
            TerminalSource terminalSourceA, string terminalA, TerminalSource terminalSourceB, string terminalB)
        {
            // The single-terminal arguments are ignored; encoder channels are built from the A and
            // B terminals.
            return new ChannelParameters(name, enabled, source, terminalSourceA, terminalA, terminalSourceB, terminalB);
        }

        protected override IRange GetCounterRange(NationalInstruments.InstrumentFramework.CounterInput.ICounterCapabilities counterCapabilities,
            IChannelParameters channelParameters)
        {
            return ((ICounterCapabilities)counterCapabilities).GetCounterRange(DeviceCapabilities, channelParameters, CounterParameters);
        }

        protected override void QueryCounter(string counterName, IDriverOperations driverOperations,
            out IChannelParameters channelParameters, out ICounterParameters counterParameters)
        {
            driverOperations.QueryCounter(counterName, MeasurementType, out channelParameters, out counterParameters);
            // QueryEncoder receives the measurement type reported in the driver's parameters, not
            // the one this configuration holds. It also gets the same parameter objects, so
            // subclasses can read encoder-specific settings from them.
            QueryEncoder(driverOperations, counterName, counterParameters.MeasurementType, channelParameters,
                counterParameters);
        }

        protected override void UpdateCounter(NationalInstruments.InstrumentFramework.CounterInput.ICounterCapabilities counterCapabilities, string source,
            IDriverOperations driverOperations,
            IEnumerable<IChannel> activeChannels)
        {
            // The capabilities, source, driver and active channels are not used; all update work
            // is left to ConfigureEncoder.
            ConfigureEncoder();
        }

        protected override void ResetCounter(NationalInstruments.InstrumentFramework.CounterInput.ICounterCapabilities counterCapabilities, string source,
            string terminal)
        { }

        protected abstract void ConfigureEncoder();

        protected abstract void QueryEncoder(IDriverOperations driverOperations, string encoderName,
            MeasurementType measurementType, IChannelParameters channelParameters, ICounterParameters counterParameters);

        protected abstract void ExchangeAdditionalCounterConfiguration(ConfigurationLexicon lexicon, JContainer container, bool export);

        /// <summary>
        /// Builds the DecodingType choices from every value of the enum, each enabled and labelled
        /// through LocalizedDecodingTypeStrings.
        /// </summary>
        protected IDictionary<DecodingType, IEnumValueInformation> GetDecodingPairs()
        {
            var dictionary = new Dictionary<DecodingType, IEnumValueInformation>();
            foreach (DecodingType decodingType in Enum.GetValues(typeof(DecodingType)).Cast<DecodingType>())
            {
                string localizedString;
                // An enum value without an entry in the table falls back to its enum name as its
                // label.
                if (!LocalizedDecodingTypeStrings.TryGetValue(decodingType, out localizedString))
                {
                    localizedString = decodingType.ToString();
                }
                dictionary[decodingType] = new EnumValueInformation
                {
                    ValueAsString = localizedString,
                    Enabled = true
                };
            }

            return dictionary;
        }

        protected CounterConfiguration(IDeviceCapabilities deviceCapabilities,
            NationalInstruments.InstrumentFramework.CounterInput.Internal.UIInformation uiInformation)
            : base(deviceCapabilities, uiInformation)
        {
            // The pulse ratio ranges from 0 up to positive infinity. Its units come from
            // UnitForPulseRatio, and its default is the one the device gives for this measurement
            // type.
            PulseRatio = AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.ConfigurationChange, new HelpSource(this, "PulseRatio"),
                UnitsFactory.CreateMetricUnits(UnitForPulseRatio),
                0.0, double.PositiveInfinity, deviceCapabilities.DefaultPulseRatioForMeasurementType(MeasurementType));
            DecodingType = AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.ConfigurationChange,
                new HelpSource(this, "DecodingType"), GetDecodingPairs(),
                deviceCapabilities.DefaultDecodingTypeForEncoderMeasurementType());
            // Set after the base constructor, replacing its maximum and minimum with the device's
            // encoder defaults for this measurement type.
            Maximum.CurrentValue = deviceCapabilities.DefaultMaximumValueForEncoderMeasurementType(MeasurementType);
            Minimum.CurrentValue = deviceCapabilities.DefaultMinimumValueForEncoderMeasurementType(MeasurementType);
        }

        protected CounterConfiguration(CounterConfiguration clone) : base(clone)
        {
            // The clone takes attributes obtained from Duplicate() rather than the source's
            // attribute references.
            PulseRatio = clone.PulseRatio.Duplicate();
            DecodingType = clone.DecodingType.Duplicate();
        }
    }
}
