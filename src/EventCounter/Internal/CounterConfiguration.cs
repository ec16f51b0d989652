/*
 * Configures an event counter. It holds attributes for the active edge, initial count,
 * count-direction control and reset control, and plugs them into the base counter configuration's
 * hooks: building counter parameters, synchronizing attributes, JSON exchange, UI groups and
 * per-source updates. UpdateCounter narrows every enum attribute to what the selected source
 * supports. The direction and reset groups show different controls depending on whether their
 * control type is user or externally controlled. For that reason, both control attributes are
 * reported as causing a layout change. Duplicate goes through a private copy constructor that
 * duplicates each of the eight attributes.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;
using NationalInstruments.InstrumentFramework.Help;

namespace NationalInstruments.InstrumentFramework.CounterInput.EventCounter.Internal
{
    internal sealed class CounterConfiguration : CounterInput.Internal.CounterConfiguration
    {
        /// <summary>
        /// The base constructor runs first. CreateTerminalAttribute, called below, reads
        /// DeviceCapabilities to seed both terminal attributes.
        /// </summary>
        public CounterConfiguration(IDeviceCapabilities deviceCapabilities, UIInformation uiInformation)
            : base(deviceCapabilities, uiInformation)
        {
            ActiveEdge = CreateActiveEdgeAttribute();
            // Integer attribute with no units, allowed from 0 to uint.MaxValue, defaulting to 0.
            InitialCount = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ImmediateWhileTaskIsActive, new HelpSource(nameof(InitialCount)), UnitsFactory.CreateIntegerUnits(InstrumentFramework.Units.NoUnits), 0, uint.MaxValue, 0);

            // Direction control and reset control come from the same factory. Both default to
            // UserControlled but get separate help sources.
            CountDirectionControl = CreateControlTypeAttribute(new HelpSource(nameof(CountDirectionControl)));
            CountDirection = CreateCountDirectionAttribute();
            CountDirectionTerminal = CreateTerminalAttribute();

            ResetControl = CreateControlTypeAttribute(new HelpSource(nameof(ResetControl)));
            // The reset command starts false. Its help source is keyed "ResetCommand", matching
            // the button shown in the reset group.
            EnableReset = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ImmediateWhileTaskIsActive, new HelpSource("ResetCommand"), false);
            // CountDirectionTerminal and ResetTerminal are separate attribute instances, each
            // built from the same terminal list.
            ResetTerminal = CreateTerminalAttribute();
        }

        /// <summary>
        /// Must duplicate every attribute the main constructor creates. These are get-only
        /// properties, so an attribute added there but not here stays null in the copy.
        /// </summary>
        private CounterConfiguration(CounterConfiguration clone)
            : base(clone)
        {
            ActiveEdge = clone.ActiveEdge.Duplicate();
            InitialCount = clone.InitialCount.Duplicate();

            CountDirectionControl = clone.CountDirectionControl.Duplicate();
            CountDirection = clone.CountDirection.Duplicate();
            CountDirectionTerminal = clone.CountDirectionTerminal.Duplicate();

            ResetControl = clone.ResetControl.Duplicate();
            EnableReset = clone.EnableReset.Duplicate();
            ResetTerminal = clone.ResetTerminal.Duplicate();
        }

        public IEnumAttribute<ActiveEdge> ActiveEdge { get; }

        public IIntegerAttribute InitialCount { get; }

        public IEnumAttribute<ControlType> CountDirectionControl { get; }

        public IEnumAttribute<CountDirection> CountDirection { get; }

        public IEnumAttribute<string> CountDirectionTerminal { get; }

        public IEnumAttribute<ControlType> ResetControl { get; }

        public IBooleanAttribute EnableReset { get; }

        public IEnumAttribute<string> ResetTerminal { get; }

        /// <summary>
        /// A new object is built on each read from the attributes' current values, so it always
        /// reflects the latest settings. The arguments are positional, so their order must match
        /// the CounterParameters constructor.
        /// </summary>
        protected override ICounterParameters CounterParameters
        {
            get
            {
                return new CounterParameters(
                    Minimum.CurrentValue,
                    Maximum.CurrentValue,
                    Units.CurrentValue,
                    ActiveEdge.CurrentValue,
                    InitialCount.CurrentValue,
                    CountDirection.CurrentValue,
                    CountDirectionControl.CurrentValue,
                    CountDirectionTerminal.CurrentValue,
                    ResetControl.CurrentValue,
                    EnableReset.CurrentValue,
                    ResetTerminal.CurrentValue);
            }
        }

        /// <summary>
        /// The direction and reset group builders below pick their second control from these two
        /// values. A change to either one has to rebuild the layout.
        /// </summary>
        public override IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return new List<IAttribute>() { CountDirectionControl, ResetControl };
        }

        /// <summary>
        /// Uses only the single terminal and its source. The A and B terminal arguments, used by
        /// encoder channels, are not passed on.
        /// </summary>
        public override IChannelParameters CreateChannelParameters(string name, bool enabled, string source, TerminalSource terminalSource, string terminal, TerminalSource terminalSourceA, string terminalA, TerminalSource terminalSourceB, string terminalB)
        {
            return new CounterChannelParameters(name, enabled, source, terminalSource, terminal);
        }

        /// <summary>
        /// Adds nothing to the configuration pane.
        /// </summary>
        public override void AddConfigurationPaneViewModelAttributes(IInstrument instrument, IList<IViewModelAttribute> groups)
        {
        }

        public override CounterInput.Internal.CounterConfiguration Duplicate()
        {
            return new CounterConfiguration(this);
        }

        /// <summary>
        /// Reports an empty terminal sequence.
        /// </summary>
        public override IEnumerable<Terminal> GetTerminals()
        {
            return Enumerable.Empty<Terminal>();
        }

        /// <summary>
        /// Lists all eight event-counter attributes for synchronization, grouped as core, direction
        /// control and reset.
        /// </summary>
        protected override IEnumerable<IAttribute> CollectSynchronizedCounterAttributes()
        {
            return new List<IAttribute>()
            {
                // core properties
                ActiveEdge,
                InitialCount,
            
                // ctr control properties
                CountDirectionControl,
                CountDirection,
                CountDirectionTerminal,
            
                // reset ctr properties
                ResetControl,
                EnableReset,
                ResetTerminal,
            };
        }

        /// <summary>
        /// Returns three groups in this order: count, direction, reset. Each group is created first
        /// so it can be the parent of its own children.
        /// </summary>
        protected override IEnumerable<IViewModelAttribute> CreateCounterViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            var countGroup = ViewModelAttributeFactory.CreateGroupViewModelAttribute(Strings.CountGroup, false, false, null, new HelpSource("EventCounter.Channel.CountGroup"));
            countGroup.Children = CreateCountGroupViewModelAttributes(instrument, countGroup);

            var countDirectionGroup = ViewModelAttributeFactory.CreateGroupViewModelAttribute(Strings.CountDirectionGroup, false, false, null, new HelpSource("EventCounter.Channel.CountDirectionGroup"));
            countDirectionGroup.Children = CreateCountDirectionGroupViewModelAttributes(instrument, countDirectionGroup);

            var resetGroup = ViewModelAttributeFactory.CreateGroupViewModelAttribute(Strings.ResetGroup, false, false, null, new HelpSource("EventCounter.Channel.ResetGroup"));
            resetGroup.Children = CreateResetGroupViewModelAttributes(instrument, resetGroup);

            return new List<IViewModelAttribute>()
            {
                countGroup,
                countDirectionGroup,
                resetGroup,
            };
        }

        /// <summary>
        /// After the driver query fills in the parameters, the reset command is set back to false.
        /// </summary>
        protected override void QueryCounter(string counterName, IDriverOperations driverOperations, out IChannelParameters channelParameters, out ICounterParameters counterParameters)
        {
            driverOperations.QueryCounter(counterName, MeasurementType, out channelParameters, out counterParameters);
            EnableReset.CurrentValue = false;
        }

        /// <summary>
        /// One method serves both directions: the export flag is passed through unchanged. Each of
        /// the eight attributes is paired with its matching lexicon key.
        /// </summary>
        protected override void ExchangeCounterConfiguration(ConfigurationLexicon lexicon, JContainer container, bool export)
        {
            lexicon.ExchangeConfiguration(container, lexicon.ActiveEdge, ActiveEdge, export);
            lexicon.ExchangeConfiguration(container, lexicon.InitialCount, InitialCount, export);
            lexicon.ExchangeConfiguration(container, lexicon.CountDirectionControl, CountDirectionControl, export);
            lexicon.ExchangeConfiguration(container, lexicon.CountDirection, CountDirection, export);
            lexicon.ExchangeConfiguration(container, lexicon.CountDirectionTerminal, CountDirectionTerminal, export);
            lexicon.ExchangeConfiguration(container, lexicon.ResetControl, ResetControl, export);
            lexicon.ExchangeConfiguration(container, lexicon.EnableReset, EnableReset, export);
            lexicon.ExchangeConfiguration(container, lexicon.ResetTerminal, ResetTerminal, export);
        }

        protected override void ResetCounter(CounterInput.ICounterCapabilities counterCapabilities, string source, string terminal)
        {
            // No reset functionality for Event Counter
        }

        /// <summary>
        /// Rebuilds the allowed values of each enum attribute from the selected source's
        /// capabilities. Each supported value is labelled with the localized resource string keyed
        /// by the enum name, for example "RisingEdge". Dictionary.Add throws ArgumentException if a
        /// supported list repeats a value.
        /// </summary>
        protected override void UpdateCounter(CounterInput.ICounterCapabilities counterCapabilities, string source, IDriverOperations driverOperations, IEnumerable<IChannel> activeChannels)
        {
            var sourceCapabilities = (ISourceCapabilities)DeviceCapabilities.CapabilitiesForSource(source);
            var supportedActiveEdgeTypes = sourceCapabilities.SupportedActiveEdges;
            var supportedResetControlTypes = sourceCapabilities.SupportedResetControlTypes;
            var supportedCountDirections = sourceCapabilities.SupportedCountDirections;
            var supportedCountDirectionControlTypes = sourceCapabilities.SupportedCountDirectionControlTypes;

            var activeEdgeEnumDictionary = new Dictionary<ActiveEdge, string>();
            foreach (ActiveEdge edgeType in supportedActiveEdgeTypes)
            {
                // ResourceManager.GetString returns null when there is no resource under that
                // name, so such a value gets a null label.
                string localizedString = Strings.ResourceManager.GetString(edgeType.ToString(), Strings.Culture);
                activeEdgeEnumDictionary.Add(edgeType, localizedString);
            }

            var countDirectionEnumDictionary = new Dictionary<CountDirection, string>();
            foreach (CountDirection countDirection in supportedCountDirections)
            {
                string localizedString = Strings.ResourceManager.GetString(countDirection.ToString(), Strings.Culture);
                countDirectionEnumDictionary.Add(countDirection, localizedString);
            }

            var controlTypeEnumDictionary = new Dictionary<ControlType, string>();
            foreach (ControlType ctrType in supportedCountDirectionControlTypes)
            {
                string localizedString = Strings.ResourceManager.GetString(ctrType.ToString(), Strings.Culture);
                controlTypeEnumDictionary.Add(ctrType, localizedString);
            }

            // Reset control types come from their own list, so a source can support a different
            // set than for direction control.
            var resetControlTypeEnumDictionary = new Dictionary<ControlType, string>();
            foreach (ControlType ctrType in supportedResetControlTypes)
            {
                string localizedString = Strings.ResourceManager.GetString(ctrType.ToString(), Strings.Culture);
                resetControlTypeEnumDictionary.Add(ctrType, localizedString);
            }

            // The narrowed value sets are applied only after all four dictionaries are built.
            ActiveEdge.UpdateSupportedEnumValueInformationPairs(EnumAttribute<ActiveEdge>.ConvertEnumStringPairsToInformationPairs(activeEdgeEnumDictionary));
            CountDirection.UpdateSupportedEnumValueInformationPairs(EnumAttribute<CountDirection>.ConvertEnumStringPairsToInformationPairs(countDirectionEnumDictionary));
            CountDirectionControl.UpdateSupportedEnumValueInformationPairs(EnumAttribute<ControlType>.ConvertEnumStringPairsToInformationPairs(controlTypeEnumDictionary));
            ResetControl.UpdateSupportedEnumValueInformationPairs(EnumAttribute<ControlType>.ConvertEnumStringPairsToInformationPairs(resetControlTypeEnumDictionary));

            // Terminals of the selected source. One dictionary feeds both terminal attributes.
            // ToDictionary throws if the source reports the same key twice.
            var terminalDictionary = DeviceCapabilities.TerminalsForSource(source).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            CountDirectionTerminal.UpdateSupportedEnumValueInformationPairs(EnumAttribute<string>.ConvertEnumStringPairsToInformationPairs(terminalDictionary));
            ResetTerminal.UpdateSupportedEnumValueInformationPairs(EnumAttribute<string>.ConvertEnumStringPairsToInformationPairs(terminalDictionary));
        }

        /// <summary>
        /// The cast requires the event counter's own ICounterCapabilities type, which has the
        /// three-argument GetCounterRange; any other type throws InvalidCastException. The
        /// CounterParameters property passes a freshly built parameter object.
        /// </summary>
        protected override IRange GetCounterRange(CounterInput.ICounterCapabilities counterCapabilities, IChannelParameters channelParameters)
        {
            return ((ICounterCapabilities)counterCapabilities).GetCounterRange(DeviceCapabilities, channelParameters, CounterParameters);
        }

        protected override void UpdateUnitsForDoubleAttribute(Units previousUnits, Units toUnits, IDoubleAttribute doubleAttribute)
        {
            // No double attributes to convert
        }

        /// <summary>
        /// Both edges are offered, defaulting to FallingEdge, until UpdateCounter narrows them to
        /// what the source supports.
        /// </summary>
        private static IEnumAttribute<ActiveEdge> CreateActiveEdgeAttribute()
        {
            var activeEdgeLocalizedMapping = new Dictionary<ActiveEdge, string>
            {
                { CounterInput.ActiveEdge.FallingEdge, Strings.FallingEdge },
                { CounterInput.ActiveEdge.RisingEdge, Strings.RisingEdge }
            };
            return AttributeFactory.CreateEnumCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ImmediateWhileTaskIsActive, new HelpSource(nameof(ActiveEdge)), activeEdgeLocalizedMapping, CounterInput.ActiveEdge.FallingEdge);
        }

        private static IEnumAttribute<ControlType> CreateControlTypeAttribute(IHelpSource helpSource)
        {
            var controlTypeLocalizedMapping = new Dictionary<ControlType, string>
            {
                { ControlType.UserControlled, Strings.UserControlled },
                { ControlType.ExternallyControlled, Strings.ExternallyControlled }
            };
            return AttributeFactory.CreateEnumCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ImmediateWhileTaskIsActive, helpSource, controlTypeLocalizedMapping, ControlType.UserControlled);
        }

        /// <summary>
        /// Both directions are offered, defaulting to CountUp.
        /// </summary>
        private static IEnumAttribute<CountDirection> CreateCountDirectionAttribute()
        {
            var countDirectionLocalizedMapping = new Dictionary<CountDirection, string>
            {
                { CounterInput.CountDirection.CountUp, Strings.CountUp },
                { CounterInput.CountDirection.CountDown, Strings.CountDown }
            };
            return AttributeFactory.CreateEnumCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ImmediateWhileTaskIsActive, new HelpSource(nameof(CountDirection)), countDirectionLocalizedMapping, CounterInput.CountDirection.CountUp);
        }

        /// <summary>
        /// Valid to be used by CountDirectionTerminal and ResetTerminal.
        /// </summary>
        private IEnumAttribute<string> CreateTerminalAttribute()
        {
            // Uses the terminals of the device's default source at construction. UpdateCounter
            // later replaces them with those of the selected source.
            var terminalDictionary = DeviceCapabilities.TerminalsForSource(DeviceCapabilities.DefaultSource).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            if (terminalDictionary.Any())
            {
                // The default is the element at index 1 in the dictionary's enumeration order when
                // there are more than two terminals, otherwise the last one. Examples: 5 terminals
                // pick index 1, 2 terminals pick index 1 (Count − 1), 1 terminal picks index 0.
                string defaultKey = terminalDictionary.ElementAtOrDefault(terminalDictionary.Count > 2 ? 1 : terminalDictionary.Count - 1).Key;
                return AttributeFactory.CreateEnumCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ImmediateWhileTaskIsActive, new HelpSource("Terminal"), terminalDictionary, defaultKey);
            }

            // default to showing an empty, disabled terminal
            var defaultTerminalDictionary = new Dictionary<string, IEnumValueInformation> { { string.Empty, new EnumValueInformation { Enabled = false, ValueAsString = string.Empty } } };
            // When the source has no terminals, the attribute holds one disabled, empty-string
            // entry. It is always read-only and updates immediately.
            return AttributeFactory.CreateEnumCoercibleAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.Immediate, new HelpSource("Terminal"), defaultTerminalDictionary, string.Empty);
        }

        /// <summary>
        /// The count group holds the active edge list and the initial count.
        /// </summary>
        private IEnumerable<IViewModelAttribute> CreateCountGroupViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            return new List<IViewModelAttribute>()
            {
                ActiveEdge.CreateEnumViewModelAttribute(instrument, parent, Strings.CountActiveEdge, EnumControlType.List),
                InitialCount.CreateIntegerViewModelAttribute(instrument, parent, Strings.InitialCount),
            };
        }

        /// <summary>
        /// The direction control always comes first. Its second entry depends on the current
        /// control type, so this list is rebuilt whenever the layout changes.
        /// </summary>
        private IEnumerable<IViewModelAttribute> CreateCountDirectionGroupViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            var countDirectionControlViewModelAttribute = CountDirectionControl.CreateEnumViewModelAttribute(instrument, parent, Strings.DirectionControl, EnumControlType.List);
            countDirectionControlViewModelAttribute.ColumnWeight = 0.6;

            var attributes = new List<IViewModelAttribute>
            {
                countDirectionControlViewModelAttribute
            };

            // When the direction is externally controlled, a terminal is picked for the direction
            // signal. Otherwise the direction itself is a toggle.
            if (CountDirectionControl.CurrentValue == ControlType.ExternallyControlled)
            {
                var countDirectionTerminalViewModelAttribute = CountDirectionTerminal.CreateEnumViewModelAttribute(instrument, parent, Strings.CountDirectionTerminal, EnumControlType.List);
                countDirectionTerminalViewModelAttribute.ColumnWeight = 0.62;
                attributes.Add(countDirectionTerminalViewModelAttribute);
            }
            else
            {
                var countDirectionViewModelAttribute = CountDirection.CreateEnumViewModelAttribute(instrument, parent, Strings.Direction, EnumControlType.Toggle);
                countDirectionViewModelAttribute.ColumnWeight = 0.61;
                attributes.Add(countDirectionViewModelAttribute);
            }

            return attributes;
        }

        private IEnumerable<IViewModelAttribute> CreateResetGroupViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            var resetControlViewModelAttribute = ResetControl.CreateEnumViewModelAttribute(instrument, parent, Strings.ResetControl, EnumControlType.List);
            resetControlViewModelAttribute.ColumnWeight = 0.7;

            var attributes = new List<IViewModelAttribute>
            {
                resetControlViewModelAttribute
            };

            // When reset is externally controlled, a reset terminal is chosen. Otherwise a
            // reset-command button is shown instead.
            if (ResetControl.CurrentValue == ControlType.ExternallyControlled)
            {
                var resetTerminalViewModelAttribute = ResetTerminal.CreateEnumViewModelAttribute(instrument, parent, Strings.ResetTerminal, EnumControlType.List);
                resetTerminalViewModelAttribute.ColumnWeight = 0.71;
                attributes.Add(resetTerminalViewModelAttribute);
            }
            else
            {
                var resetCommandViewModelAttribute = EnableReset.CreateBooleanViewModelAttribute(instrument, parent, Strings.ResetCommand, BooleanControlType.Button);
                // The button appears in the group but is kept out of the table view.
                resetCommandViewModelAttribute.ShowInTable = false;
                attributes.Add(resetCommandViewModelAttribute);
            }

            return attributes;
        }
    }
}
