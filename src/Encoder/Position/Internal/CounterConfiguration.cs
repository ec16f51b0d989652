/*
 * Position-encoder configuration shared by concrete encoder types. It adds the initial position
 * and a Z-index group: the enable flag, Z terminal, Z value and Z phase. These are used when
 * building parameters, listing terminals and synchronized attributes, exchanging settings with a
 * JSON container, loading from the driver in QueryEncoder and converting values in
 * ConfigureEncoder. Subclasses supply the default initial-position unit, plus extra work through
 * ExchangeAdditionalCounterConfiguration and ConfigureEncoderAdditional, which run after this
 * class's own steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Encoder.Internal;
using NationalInstruments.InstrumentFramework.Help;
using CounterParameters = NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.CounterParameters;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.Internal
{
    internal abstract class CounterConfiguration : NationalInstruments.InstrumentFramework.CounterInput.Encoder.Internal.CounterConfiguration
    {
        /// <summary>
        /// The Z-index terminal, set in either constructor and used for parameters, terminal
        /// listing, synchronization, exchange and the Z-index pane group.
        /// </summary>
        private Terminal terminalZ;

        public IDoubleAttribute InitialPosition { get; }
        public IBooleanAttribute ZIndexEnabled { get; }
        public IDoubleAttribute ZValue { get; }
        public IEnumAttribute<ZPhase> ZPhase { get; }

        /// <summary>
        /// A new parameter object is built on each read from the current attribute values,
        /// including the Z terminal's source and selected terminal.
        /// </summary>
        protected override ICounterParameters CounterParameters =>
            new CounterParameters(MeasurementType, Minimum.CurrentValue, Maximum.CurrentValue,
                Units.CurrentValue, PulseRatio.CurrentValue, DecodingType.CurrentValue, InitialPosition.CurrentValue,
                ZIndexEnabled.CurrentValue, terminalZ.TerminalSource, terminalZ.TerminalAttribute.CurrentValue,
                ZValue.CurrentValue, ZPhase.CurrentValue);

        protected abstract Units DefaultUnitForInitialPosition { get; }

        /// <summary>
        /// Only ZIndexEnabled is reported, so toggling the Z index is this configuration's one
        /// change that triggers a layout update.
        /// </summary>
        public override IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return new List<IAttribute> { ZIndexEnabled };
        }

        public override IEnumerable<Terminal> GetTerminals()
        {
            return new List<Terminal> { terminalZ };
        }

        /// <summary>
        /// Adds a single Z-index group to the pane; its children are built with the group as their
        /// parent before the group is appended.
        /// </summary>
        public override void AddConfigurationPaneViewModelAttributes(IInstrument instrument, IList<IViewModelAttribute> groups)
        {
            IGroupViewModelAttribute groupViewModelAttribute =
                ViewModelAttributeFactory.CreateGroupViewModelAttribute(Resources.Strings.ZIndex, false, false, null,
                    new HelpSource(this, "zIndexGroup"));
            groupViewModelAttribute.Children = ZIndexGroupViewModelAttributes(instrument, groupViewModelAttribute);
            groups.Add(groupViewModelAttribute);
        }

        /// <summary>
        /// Every encoder and Z-index attribute takes part in synchronization, including the Z
        /// terminal's attribute; Minimum, Maximum and Units are not listed here.
        /// </summary>
        protected override IEnumerable<IAttribute> CollectSynchronizedCounterAttributes()
        {
            return new List<IAttribute>
            {
                PulseRatio,
                DecodingType,
                InitialPosition,
                ZIndexEnabled,
                terminalZ.TerminalAttribute,
                ZValue,
                ZPhase
            };
        }

        /// <summary>
        /// The same calls serve both import and export, with the export flag choosing the direction
        /// for each attribute in a fixed order.
        /// </summary>
        protected override void ExchangeCounterConfiguration(ConfigurationLexicon lexicon, JContainer container, bool export)
        {
            lexicon.ExchangeConfiguration(container, lexicon.PulseRatio, PulseRatio, export);
            lexicon.ExchangeConfiguration(container, lexicon.DecodingType, DecodingType, export);
            lexicon.ExchangeConfiguration(container, lexicon.InitialPosition, InitialPosition, export);
            lexicon.ExchangeConfiguration(container, lexicon.ZIndexEnabled, ZIndexEnabled, export);
            lexicon.ExchangeConfiguration(container, lexicon.TerminalZ, terminalZ.TerminalAttribute, export);
            lexicon.ExchangeConfiguration(container, lexicon.ZValue, ZValue, export);
            lexicon.ExchangeConfiguration(container, lexicon.ZPhase, ZPhase, export);

            // After an import, InitialPosition and ZValue keep their value and range but take
            // units built from the current Units value, not the default unit set at construction.
            if (!export)
            {
                InitialPosition.UpdateRangeAndValue(InitialPosition.CurrentValue, InitialPosition.Minimum,
                    InitialPosition.Maximum, UnitsFactory.CreateMetricUnits(Units.CurrentValue));
                ZValue.UpdateRangeAndValue(ZValue.CurrentValue, ZValue.Minimum, ZValue.Maximum,
                    UnitsFactory.CreateMetricUnits(Units.CurrentValue));
            }
            // Subclass settings are exchanged last, after the import-time unit update.
            ExchangeAdditionalCounterConfiguration(lexicon, container, export);
        }

        private IEnumerable<IViewModelAttribute> ZIndexGroupViewModelAttributes(IInstrument instrument,
            IGroupViewModelAttribute parent)
        {
            return new List<IViewModelAttribute>
            {
                ZIndexEnabled.CreateBooleanViewModelAttribute(instrument, parent, Resources.Strings.ZIndexEnabled,
                    BooleanControlType.Checkbox),
                terminalZ.CreateCounterTerminalViewModelAttributes(instrument, parent),
                ZValue.CreateDoubleViewModelAttribute(instrument, parent, Resources.Strings.ZIndexValue,
                    Controls.NumericTextBoxInteractionModes.TextInput),
                ZPhase.CreateEnumViewModelAttribute(instrument, parent, Resources.Strings.ZIndexPhase,
                    EnumControlType.ComboBox)
            };
        }

        /// <summary>
        /// Copies every encoder and Z-index setting the driver reported into the attributes;
        /// encoderName, measurementType and channelParameters are not used here.
        /// </summary>
        protected override void QueryEncoder(IDriverOperations driverOperations, string encoderName, MeasurementType measurementType,
            IChannelParameters channelParameters, ICounterParameters counterParameters)
        {
            // The parameters must be position-encoder CounterParameters; any other type makes this
            // cast throw InvalidCastException.
            var parameters = (CounterParameters)counterParameters;
            PulseRatio.CurrentValue = parameters.PulseRatio;
            DecodingType.CurrentValue = parameters.DecodingType;
            InitialPosition.CurrentValue = parameters.InitialPosition;
            ZIndexEnabled.CurrentValue = parameters.ZIndexEnabled;
            ZPhase.CurrentValue = parameters.ZPhase;
            ZValue.CurrentValue = parameters.ZValue;
            terminalZ.UpdateTerminal(parameters.TerminalZ);
        }

        /// <summary>
        /// Reached from UpdateCounter. When the units differ from PreviousUnits, the Z value and
        /// initial position are converted with the subclass's UnitConverter before the subclass's
        /// own configuration runs.
        /// </summary>
        protected override void ConfigureEncoder()
        {
            if (Units.CurrentValue != PreviousUnits.CurrentValue)
            {
                ZValue.ConvertUnits(PreviousUnits.CurrentValue, Units.CurrentValue, UnitConverter);
                InitialPosition.ConvertUnits(PreviousUnits.CurrentValue, Units.CurrentValue, UnitConverter);
            }

            ConfigureEncoderAdditional();
        }

        protected abstract void ConfigureEncoderAdditional();

        /// <summary>
        /// Builds the ZPhase choices from every enum value, each enabled. Each label is read from
        /// the string resources under the enum member's name, in the resource culture.
        /// </summary>
        private IDictionary<ZPhase, IEnumValueInformation> GetZPhasePairs()
        {
            var dictionary = new Dictionary<ZPhase, IEnumValueInformation>();
            foreach (ZPhase zPhase in Enum.GetValues(typeof(ZPhase)).Cast<ZPhase>())
            {
                dictionary[zPhase] = new EnumValueInformation
                {
                    ValueAsString = Resources.Strings.ResourceManager.GetString(zPhase.ToString(),
                        Resources.Strings.Culture),
                    Enabled = true
                };
            }

            return dictionary;
        }

        protected CounterConfiguration(IDeviceCapabilities deviceCapabilities,
            NationalInstruments.InstrumentFramework.CounterInput.Internal.UIInformation uiInformation)
            : base(deviceCapabilities, uiInformation)
        {
            // The Z terminal is offered the terminals of the device's default source, copied into
            // a new dictionary.
            Dictionary<string, string> terminalsForSource =
                deviceCapabilities.TerminalsForSource(deviceCapabilities.DefaultSource)
                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            terminalZ = new Terminal(terminalsForSource, @"TerminalZ", Resources.Strings.TerminalZ);

            // Initial position is unbounded in both directions, starts at 0 and uses the
            // subclass's default unit; ZValue below shares this unit.
            InitialPosition = AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.ConfigurationChange, new HelpSource(this, "InitialPosition"),
                UnitsFactory.CreateMetricUnits(DefaultUnitForInitialPosition), double.NegativeInfinity,
                double.PositiveInfinity, 0.0);
            ZIndexEnabled = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.ConfigurationChange,
                new HelpSource(this, "ZIndexEnabled"), false);
            // Z value is a position too, so like initial position it may be negative.
            ZValue = AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.ConfigurationChange, new HelpSource(this, "ZValue"),
                UnitsFactory.CreateMetricUnits(DefaultUnitForInitialPosition),
                double.NegativeInfinity, double.PositiveInfinity, 0.0);
            // Z phase starts at AHighBHigh, with every phase from GetZPhasePairs offered; the Z
            // index itself starts disabled.
            ZPhase = AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.ConfigurationChange,
                new HelpSource(this, "ZPhase"), GetZPhasePairs(),
                NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.ZPhase.AHighBHigh);
        }

        protected CounterConfiguration(CounterConfiguration clone) : base(clone)
        {
            // The Z terminal and each Z-index attribute come from Duplicate() on the source's
            // objects rather than the same references; PulseRatio and DecodingType are handled by
            // the base clone constructor.
            terminalZ = clone.terminalZ.Duplicate();
            InitialPosition = clone.InitialPosition.Duplicate();
            ZIndexEnabled = clone.ZIndexEnabled.Duplicate();
            ZValue = clone.ZValue.Duplicate();
            ZPhase = clone.ZPhase.Duplicate();
        }
    }
}
