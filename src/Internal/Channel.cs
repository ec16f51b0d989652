/*
 * Models one counter-input channel. It holds a measurement type, a counter source, terminal
 * selections and one counter configuration per measurement type, and it configures the driver from
 * them and reads them back. ActiveCounterConfiguration is the dictionary entry for the current
 * measurement type, so most measurement-specific work goes to whichever entry that is.
 * ConfigureChannel compares the current type and source with the Previous* snapshots to decide
 * whether to rebuild dependent attributes and reset the active configuration before sending
 * ChannelParameters to the driver. Query reads the enabled state, type, source and terminals back
 * from the driver, and UpdateData feeds new samples into DisplayValue. Encoder types use two
 * terminals (A and B) and every other type uses one, which shapes both the driver parameters and
 * the view models built for the configuration pane, the selectable item and the table row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments;
using NationalInstruments.Core;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Numerics;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.CounterInput.Encoder;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.InstrumentFramework.Configuration;
using NationalInstruments.InstrumentFramework.Path;
using NationalInstruments.InstrumentFramework.Plotting;
using NationalInstruments.InstrumentFramework.Source;
using NationalInstruments.InstrumentFramework.ViewModel;
using NationalInstruments.InstrumentFramework.ViewModel.ViewModelAttributes;
using NationalInstruments.InstrumentFramework.Help;

namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    /// <summary>
    /// The active channel for CounterInput
    /// </summary>
    internal sealed class Channel : HardwareChannel<IDriverOperations, IDeviceCapabilities>
    {
        /// <summary>
        /// Membership in this list is all IsEncoderType checks, and IsEncoderType decides whether
        /// ActiveTerminals is the single terminal or the A/B pair.
        /// </summary>
        private static readonly List<MeasurementType> EncoderMeasurementTypes = new List<MeasurementType>
        {
            CounterInput.MeasurementType.AngularPosition,
            CounterInput.MeasurementType.AngularVelocity,
            CounterInput.MeasurementType.LinearPosition,
            CounterInput.MeasurementType.LinearVelocity
        };

        /// <summary>
        /// Key of the extra "Default" entry that UpdateTerminalAttributes puts first in each
        /// terminal drop-down; it is also the fallback selection when a terminal's current display
        /// string matches no supported terminal.
        /// </summary>
        private const string DefaultTerminalString = "Default";

        /// <summary>
        /// Used for non-encoder measurement types. All three terminals always exist and are always
        /// passed into ChannelParameters, whichever type is active.
        /// </summary>
        private Terminal terminal;
        private Terminal terminalA;
        private Terminal terminalB;

        /// <summary>
        /// Initializes a new instance of the <see cref="Channel"/> class.
        /// </summary>
        /// <param name="parameters">The constructor parameters containing initial channel configuration.</param>
        /// <param name="measurementType">The type of counter measurement.</param>
        public Channel(HardwareChannelConstructorParameters<IDeviceCapabilities> parameters, MeasurementType measurementType) : base(parameters)
        {
            // This must be assigned first, because GetMeasurementTypeList (called from
            // CreateMeasurementTypeAttribute) enumerates its keys, and ActiveCounterConfiguration
            // indexes it.
            ConfigurationForMeasurementType = CounterManager.Instance.CreateConfigurations(parameters.Capabilities);
            // The requested type can be coerced. If the capabilities list supported types and the
            // requested one is not among them, the first supported type is used instead.
            MeasurementType = CreateMeasurementTypeAttribute(parameters.Capabilities, measurementType);
            // The snapshot starts equal to the coerced current type, so the first ConfigureChannel
            // does not count the measurement type as changed.
            PreviousMeasurementType = CreateMeasurementTypeAttribute(parameters.Capabilities, MeasurementType.CurrentValue);
            ActiveFunction = CreateActiveFunctionAttribute();
            Source = CreateSourceAttribute(parameters.Source, UpdateBehavior.SingleInitialization);
            UpdateSourceAttribute();
            // Taken after UpdateSourceAttribute so the snapshot holds the source as adjusted, not
            // the raw constructor value.
            PreviousSource = Source.Duplicate();
            
            // The terminals are created after Source because SupportedTerminals reads
            // Source.CurrentValue. Each gets the supported-terminal map for the source at this
            // moment.
            terminal = new Terminal(SupportedTerminals, "Terminal", CounterInput.Resources.Strings.Terminal);
            terminalA = new Terminal(SupportedTerminals, "TerminalA", CounterInput.Resources.Strings.TerminalA);
            terminalB = new Terminal(SupportedTerminals, "TerminalB", CounterInput.Resources.Strings.TerminalB);
            // This needs MeasurementType, Source and all three terminals in place, because it
            // reads the device default terminal for the current type and source.
            UpdateTerminalAttributes();

            // Only the configuration for the current measurement type is reset here; the other
            // dictionary entries are left as CounterManager created them.
            ActiveCounterConfiguration.Reset();

            var units = ActiveCounterConfiguration.Units.CurrentValue;
            // DisplayValue takes its units from the active configuration after the reset, so it
            // matches the measurement type chosen above.
            DisplayValue = CreateDisplayValueAttribute(units);

            Logger.LogMeasurementType(MeasurementType.CurrentValue);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Channel"/> class.
        /// </summary>
        /// <param name="clone">The channel that should be duplicated.</param>
        /// <param name="channelCollection">The channel collection that this channel will be added to.</param>
        public Channel(Channel clone, IChannelCollection channelCollection) : base(clone, channelCollection)
        {
            // Builds a new dictionary whose values are the results of each source entry's
            // Duplicate call, so the clone does not hold the original's dictionary instance.
            ConfigurationForMeasurementType = clone.ConfigurationForMeasurementType.ToDictionary(pair => pair.Key, pair => pair.Value.Duplicate());
            MeasurementType = clone.MeasurementType.Duplicate();
            PreviousMeasurementType = clone.PreviousMeasurementType.Duplicate();
            ActiveFunction = clone.ActiveFunction.Duplicate();
            Source = clone.Source.Duplicate();
            
            terminal = clone.terminal.Duplicate();
            terminalA = clone.terminalA.Duplicate();
            terminalB = clone.terminalB.Duplicate();

            // The snapshot comes from the clone's previous source, not its current one. A source
            // change not yet configured on the original is therefore still detected by the copy's
            // next ConfigureChannel.
            PreviousSource = clone.PreviousSource.Duplicate();

            // Reset runs on the duplicated configuration for the current type, and only after
            // MeasurementType and the dictionary have been copied, because
            // ActiveCounterConfiguration resolves through both.
            ActiveCounterConfiguration.Reset();
            DisplayValue = clone.DisplayValue.Duplicate();
        }

        /// <summary>
        /// Gets the active function as an enum attribute.
        /// </summary>
        public override IEnumAttribute<string> ActiveFunction { get; protected set; }

        /// <summary>
        /// Gets the device capabilities.
        /// </summary>
        public new IDeviceCapabilities DeviceCapabilities => base.DeviceCapabilities;

        /// <summary>
        /// Gets the display value as a double attribute.
        /// </summary>
        public IDoubleAttribute DisplayValue { get; }

        /// <summary>
        /// Gets the type of the measurement as an enum attribute.
        /// </summary>
        public IEnumAttribute<MeasurementType> MeasurementType { get; }

        /// <summary>
        /// Gets the configurations for each measurement type.
        /// </summary>
        public IReadOnlyDictionary<MeasurementType, CounterConfiguration> ConfigurationForMeasurementType { get; }

        /// <summary>
        /// Gets the supported measurement types.
        /// </summary>
        public IEnumerable<MeasurementType> SupportedMeasurementTypes => DeviceCapabilities.MeasurementTypesForSource(Source.CurrentValue);

        /// <summary>
        /// Gets the minimum value as a double attribute.
        /// </summary>
        public IDoubleAttribute Minimum { get; }

        /// <summary>
        /// Gets the maximum value as a double attribute.
        /// </summary>
        public IDoubleAttribute Maximum { get; }

        /// <summary>
        /// Gets the counter source as an enum attribute.
        /// </summary>
        public override IEnumAttribute<string> Source { get; protected set; }

        /// <summary>
        /// Gets the counter configuration for the currently set measurement type.
        /// </summary>
        public CounterConfiguration ActiveCounterConfiguration => ConfigurationForMeasurementType[MeasurementType.CurrentValue];

        /// <summary>
        /// These are snapshots of the last configured source and measurement type; ConfigureChannel
        /// compares against them to detect changes. UpdatePreviousValues refreshes both,
        /// OnDiscoveredChannelsChanged refreshes only the source, and a configuration import writes
        /// both.
        /// </summary>
        internal IEnumAttribute<string> PreviousSource { get; }
        internal IEnumAttribute<MeasurementType> PreviousMeasurementType { get; }

        /// <summary>
        /// The null check makes the predicate return false, rather than throw, for any source while
        /// Source is still unset.
        /// </summary>
        protected override Predicate<string> ShouldConsiderSource => source => Source != null && Source.CurrentValue.Equals(source);
        protected override bool PreventRenamesWhenPidsAreDifferent => false;
        protected override bool UpdateSourceDropDownOnForceRename => true;
        /// <summary>
        /// Besides the base behavior, ConfigureChannel passes this value to UpdateSourceAttribute,
        /// so with false an automatic source switch is allowed only when the measurement type
        /// changed.
        /// </summary>
        protected override bool AllowAutomaticSourceSwitchWhenSourceUnsupported => false;

        /// <summary>
        /// The map goes from terminal key to display string, and it is re-read from the
        /// capabilities for the current Source on every access. UpdateTerminalAttributes uses the
        /// keys as enum values and compares the display strings against the current selection.
        /// </summary>
        private IReadOnlyDictionary<string, string> SupportedTerminals => DeviceCapabilities.TerminalsForSource(Source.CurrentValue);

        private IEnumerable<Terminal> ActiveTerminals
        {
            // A new list is built on each access, so callers that add to the result (as
            // UpdateTerminalAttributes does) do not change later results.
            get
            {
                if (!IsEncoderType)
                {
                    return new List<Terminal> {terminal};
                }

                return new List<Terminal> {terminalA, terminalB};
            }
        }

        /// <summary>
        /// Evaluated on every access, so a change to MeasurementType switches ActiveTerminals
        /// immediately.
        /// </summary>
        private bool IsEncoderType => EncoderMeasurementTypes.Contains(MeasurementType.CurrentValue);

        /// <summary>
        /// Built fresh on each access from the active configuration and the current alias, enabled
        /// state, source and all three terminals' sources and selections.
        /// </summary>
        private IChannelParameters ChannelParameters => ActiveCounterConfiguration.CreateChannelParameters(
            Alias.CurrentValue,
            Enabled.CurrentValue,
            Source.CurrentValue, 
            terminal.TerminalSource,
            terminal.TerminalAttribute.CurrentValue,
            terminalA.TerminalSource,
            terminalA.TerminalAttribute.CurrentValue,
            terminalB.TerminalSource,
            terminalB.TerminalAttribute.CurrentValue);
        
        /// <summary>
        /// Updates the states of the instrument attributes based on this channel operation.
        /// </summary>
        /// <param name="driverOperations">An object used to make driver function calls.</param>
        /// <param name="notificationCollection">The collection used to communicate changes to the instrument.</param>
        public void Query(IDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection)
        {
            // For an absent device the method returns early and leaves every attribute,
            // DisplayValue included, as it was.
            if (DevicePresence == DevicePresence.NotPresent)
            {
                return;
            }

            string alias = Alias.CurrentValue;
            // The driver reports the enabled state and the measurement type for the channel under
            // its current alias.
            driverOperations.QueryCounter(alias, out var counterEnabled, out var measurementType);

            Enabled.CurrentValue = counterEnabled;
            // For a disabled counter, DisplayValue becomes NaN with an unbounded range in the
            // active configuration's units. Measurement type, source and terminals are not read
            // back in this case.
            if (!counterEnabled)
            {
                var units = UnitsFactory.CreateMetricUnits(ActiveCounterConfiguration.Units.CurrentValue);
                DisplayValue.UpdateRangeAndValue(double.NaN, double.NegativeInfinity, double.PositiveInfinity, units);
                DisplayValue.MarkAvailable();

                return;
            }

            // Setting the type first changes which entry ActiveCounterConfiguration returns, so
            // the query on the next line uses the configuration for the type the driver reported.
            MeasurementType.CurrentValue = measurementType;

            ActiveCounterConfiguration.Query(alias, driverOperations, out IChannelParameters queryResults);
            Source.CurrentValue = queryResults.Source;
            // Only the active terminals are refreshed: A and B for encoder types, the single
            // terminal otherwise. The others keep their previous selection.
            ActiveTerminals.ForEach(term => term.UpdateTerminal(GetTerminalString(queryResults, term)));
        }

        /// <summary>
        /// Updates new DisplayValue using reported samples.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public void UpdateData(PrecisionDateTime startTime, PrecisionTimeSpan sampleInterval, double[] samples)
        {
            var units = UnitsFactory.CreateMetricUnits(ActiveCounterConfiguration.Units.CurrentValue);
            // Only the newest sample is shown. For samples {1.5, 2.0, 3.25} the value becomes
            // 3.25, and a null or empty array gives NaN. startTime and sampleInterval are not
            // used.
            var newValue = samples != null && samples.Any() ? samples.Last() : double.NaN;
            // The range is always unbounded here, so the coercible attribute is not clamped by a
            // configured minimum or maximum.
            DisplayValue.UpdateRangeAndValue(newValue, double.NegativeInfinity, double.PositiveInfinity, units);
            // This undoes the MarkNotAvailable set by ConfigureChannel once data arrives.
            DisplayValue.MarkAvailable();
        }

        /// <summary>
        /// Creates the configuration pane view model attributes.
        /// </summary>
        /// <param name="instrument">The instrument used when creating the view model.</param>
        public override IEnumerable<IViewModelAttribute> CreateConfigurationPaneViewModelAttributes(IInstrument instrument)
        {
            // The Default group is always present. For an absent device it is the only group
            // returned; otherwise the list continues with the active configuration group, any
            // extra attributes the configuration appends, Appearance and Documentation, in that
            // order.
            var attributes = new List<IViewModelAttribute>();
            var defaultGroup = ViewModelAttributeFactory.CreateGroupViewModelAttribute(Strings.Default, true, false, null, new HelpSource("DefaultGroup"));
            defaultGroup.Children = CreateDefaultGroupViewModelAttributes(instrument, defaultGroup);
            attributes.Add(defaultGroup);

            if (DevicePresence == DevicePresence.NotPresent)
            {
                return attributes;
            }

            // The group label comes from the active configuration, so it changes with the
            // measurement type.
            var activeConfigGroup = ViewModelAttributeFactory.CreateGroupViewModelAttribute(ActiveCounterConfiguration.Label, false, false, null, new HelpSource("ActiveCounterConfigurationGroup"));
            activeConfigGroup.Children = ActiveCounterConfiguration.CreateViewModelAttributes(instrument, activeConfigGroup);

            attributes.Add(activeConfigGroup);
            // The active configuration can append its own entries to the list after its group,
            // which places them before Appearance.
            ActiveCounterConfiguration.AddConfigurationPaneViewModelAttributes(instrument, attributes);

            var appearanceGroup = ViewModelAttributeFactory.CreateGroupViewModelAttribute(Strings.Appearance, false, false, null, new HelpSource("AppearanceGroup"));
            appearanceGroup.Children = CreateAppearanceGroupViewModelAttributes(instrument, appearanceGroup);
            attributes.Add(appearanceGroup);

            var documentationGroup = ViewModelAttributeFactory.CreateGroupViewModelAttribute(Strings.Documentation, false, true, null, new HelpSource("DocumentationGroup"));
            documentationGroup.Children = CreateDocumentationGroupViewModelAttributes(instrument, documentationGroup);
            attributes.Add(documentationGroup);

            return attributes;
        }

        /// <summary>
        /// Creates the selectable item view model.
        /// </summary>
        /// <param name="instrument"> The instrument used when creating the view model </param>
        /// <remarks>Alias.SelectableItemUpdateStrategy should have a value of ChannelCollectionName </remarks>
        public override ISelectableItemViewModel CreateSelectableItemViewModel(IInstrument instrument)
        {
            var aliasViewModel = Alias.CreateReadOnlyStringViewModelAttribute(instrument, null, Strings.Name, StringControlType.UnderlinedTextBox);
            var value = DisplayValue.CreateReadOnlyDoubleViewModelAttribute(instrument, null, string.Empty);
            var measurementTypeViewModel = MeasurementType.CreateReadOnlyEnumViewModelAttribute(instrument, null, string.Empty);
            var sourceViewModel = Source.CreateReadOnlyEnumViewModelAttribute(instrument, null, Strings.Counter);
            var plotColorViewModel = PlotColor.CreateReadOnlyStringViewModelAttribute(instrument, null, Strings.Color, StringControlType.UnderlinedTextBox);
            var plotThickness = PlotThickness.CreateReadOnlyPlotThicknessViewModelAttribute(instrument, null, Strings.PlotThickness);
            var plotVisible = PlotVisible.CreateBooleanViewModelAttribute(instrument, null, string.Empty);
            // Minimum and maximum are read through lambdas, so each read resolves
            // ActiveCounterConfiguration again and follows measurement type changes instead of
            // holding one configuration's attributes.
            var minimum = DynamicViewModelAttributeFactory.CreateDynamicDoubleViewModelAttribute(instrument, () => ActiveCounterConfiguration.Minimum, null, string.Empty, false, true, NumericTextBoxInteractionModes.TextInput);
            var maximum = DynamicViewModelAttributeFactory.CreateDynamicDoubleViewModelAttribute(instrument, () => ActiveCounterConfiguration.Maximum, null, string.Empty, false, true, NumericTextBoxInteractionModes.TextInput);

            return SelectableItemViewModelFactory.CreateSelectableItemViewModel(
                this,
                aliasViewModel,
                value,
                measurementTypeViewModel,
                sourceViewModel,
                plotColorViewModel,
                plotThickness,
                plotVisible,
                minimum,
                maximum);
        }

        /// <summary>
        /// Creates the table row view model for this channel.
        /// </summary>
        public override ITableRowViewModel CreateTableRowViewModel(IInstrument instrument)
        {
            // The alias is editable here but excluded from multiselect, as is the source below,
            // unlike the read-only selectable item view.
            var aliasViewModel = Alias.CreateStringViewModelAttribute(instrument, null, Strings.Name, CanApplyAlias, StringControlType.UnderlinedTextBox);
            aliasViewModel.ParticipatesInMultiselect = false;

            var value = DisplayValue.CreateReadOnlyDoubleViewModelAttribute(instrument, null);
            // LiveUpdate lets the table cell follow DisplayValue as UpdateData and Query change
            // it.
            value.LiveUpdate = true;

            var sourceViewModel = Source.CreateEnumViewModelAttribute(instrument, null, Strings.Counter, EnumControlType.ComboBox);
            sourceViewModel.ParticipatesInMultiselect = false;

            var plotColorViewModel = PlotColor.CreateReadOnlyStringViewModelAttribute(instrument, null, Strings.Color, StringControlType.Swatch);
            var attributeList = CreateTableViewModelAttributes(instrument);

            return new TableRowViewModel(
                this,
                aliasViewModel,
                value,
                sourceViewModel,
                attributeList,
                plotColorViewModel,
                null,
                null);
        }

        /// <summary>
        /// Returns a list of attributes from this channel that cause the HasDynamicLayout to change on the configured attribute list view model attribute.
        /// Providing this list of attributes is useful due to the fact that HasDynamicLayout is sometimes emitted as a result of the PropertyChanged event
        /// running on multiple threads (from our perspective) which can cause timing issues where the layout of this attribute is no longer valid.
        /// </summary>
        /// <returns>A list of attributes that cause the HasDynamicLayout to change on the configured attribute list view model attribute.</returns>
        public override IEnumerable<IAttribute> GetChannelAttributesCausingLayoutChange()
        {
            // MeasurementType and Source are always included. ToList evaluates the active
            // configuration's attributes at call time, so the result reflects the configuration
            // active when this is called.
            var attributes = new List<IAttribute> {MeasurementType, Source};
            attributes.AddRange(ActiveCounterConfiguration.GetAttributesCausingLayoutChange().ToList());
            return attributes;
        }

        /// <summary>
        /// Returns the attribute to be used for the row header when in tabular layout mode. Null is returned if grouping is not supported.
        /// </summary>
        /// <returns>The attribute to be used for the row header when in tabular layout mode.</returns>
        public override IAttribute GetGroupByAttributeForTable()
        {
            // Table rows are grouped by measurement type.
            return MeasurementType;
        }

        /// <summary>
        /// Duplicate this channel.
        /// </summary>
        public override IChannel Duplicate(IChannelCollection channelCollection)
        {
            return new Channel(this, channelCollection);
        }

        /// <summary>
        /// This copies both the supported value pairs and the current values into the snapshots, so
        /// the next ConfigureChannel sees no change until the user edits the type or source again.
        /// </summary>
        public void UpdatePreviousValues()
        {
            PreviousMeasurementType.UpdateSupportedEnumValueInformationPairsAndValue(MeasurementType.SupportedEnumValueInformationPairs, MeasurementType.CurrentValue);
            PreviousSource.UpdateSupportedEnumValueInformationPairsAndValue(Source.SupportedEnumValueInformationPairs, Source.CurrentValue);
        }

        protected override IEnumerable<string> GetSupportedSources()
        {
            // Supported sources depend on the active configuration, so they can change when the
            // measurement type changes.
            return ActiveCounterConfiguration.Sources;
        }

        /// <summary>
        /// Called when base.OnDiscoveredChannelsChanged() is called.
        /// </summary>
        protected override void OnDiscoveredChannelsChanged()
        {
            // Rebuilds the type list against the current capabilities and can coerce the current
            // type. PreviousMeasurementType is not refreshed here, so a coerced type shows up as a
            // change on the next ConfigureChannel.
            UpdateMeasurementTypeAttribute();
            // ActiveFunction mirrors MeasurementType, so it must be rebuilt after the type list.
            UpdateActiveFunctionAttribute();

            // Only the source snapshot is synchronized here, with both its supported pairs and its
            // current value.
            PreviousSource.UpdateSupportedEnumValueInformationPairsAndValue(Source.SupportedEnumValueInformationPairs, Source.CurrentValue);
        }

        /// <summary>
        /// The ConfigureChannel method encapsulates the functionality needed to configure the driver via Attribute Validation.
        /// </summary>
        /// <param name="driverOperations">An object used to make driver function calls.</param>
        /// <param name="handler">The handler to call if details for the source are needed.</param>
        /// <param name="updateInformation">An object containing information about which attributes have been updated.</param>
        protected override void ConfigureChannel(IDriverOperations driverOperations, SourceSearchNotificationHandler handler, IUpdateInformation updateInformation)
        {
            // Each change flag compares the current attribute value with the snapshot from the
            // last UpdatePreviousValues, import or construction.
            var measurementTypeChanged = MeasurementType.CurrentValue != PreviousMeasurementType.CurrentValue;
            var sourceChanged = Source.CurrentValue != PreviousSource.CurrentValue;
            
            if (measurementTypeChanged || sourceChanged)
            {
                // Device presence is looked up again for the current source, because a new source
                // can sit on a different device.
                var info = driverOperations.DeviceManager.GetDeviceInformationForSource(Source.CurrentValue);
                UpdateDevicePresence(info.DevicePresence);

                UpdateActiveFunctionAttribute();
                // When the measurement type changed, true is passed and the source may be
                // switched. For a source-only change the value of
                // AllowAutomaticSourceSwitchWhenSourceUnsupported (false) is passed instead.
                UpdateSourceAttribute(measurementTypeChanged || AllowAutomaticSourceSwitchWhenSourceUnsupported, handler);
                // The terminals are rebuilt after the source update because their choices and
                // defaults depend on the final source and type.
                UpdateTerminalAttributes();

                // The active configuration is reset only when the device is present. With an
                // absent device the early return below also skips driver configuration.
                if (DevicePresence != DevicePresence.NotPresent)
                {
                    ActiveCounterConfiguration.Reset();
                }

                Logger.LogMeasurementType(MeasurementType.CurrentValue);
            }
            else
            {
                // With no change, the source attribute is still refreshed, but without allowing an
                // automatic switch.
                UpdateSourceAttribute(AllowAutomaticSourceSwitchWhenSourceUnsupported, handler);
            }

            // An absent device stops here, so no pinout update, driver call or DisplayValue change
            // takes place.
            if (DevicePresence == DevicePresence.NotPresent)        
            {
                return;
            }
            
            string source = Source.CurrentValue;
            UpdatePinoutHelpSourceForChannelSource(source);

            // The Previous* snapshots are not updated in this method; they stay as they were until
            // UpdatePreviousValues is called.
            ActiveCounterConfiguration.Configure(driverOperations, ChannelParameters, ActiveChannels, updateInformation);
            // The display stays unavailable after reconfiguration until UpdateData or a
            // disabled-counter Query marks it available again.
            DisplayValue.MarkNotAvailable();
        }

        protected override IEnumerable<IAttribute> CollectSynchronizedHardwareChannelAttributes()
        {
            // Source and PreviousSource are not in this list, but PreviousMeasurementType is.
            var attributes = new List<IAttribute> { MeasurementType, PreviousMeasurementType, DisplayValue, ActiveFunction, };
            // Every configuration's attributes are collected, not only the active one's, so
            // inactive measurement types stay synchronized too.
            foreach (var config in ConfigurationForMeasurementType.Values)
            {
                attributes.AddRange(config.CollectSynchronizedAttributes());
            }
            attributes.Add(terminal.TerminalAttribute);
            attributes.Add(terminalA.TerminalAttribute);
            attributes.Add(terminalB.TerminalAttribute);

            return attributes;
        }

        protected override void ExchangeHardwareChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // Terminal choices are refreshed first, so the terminal attributes exchanged below
            // hold current supported values.
            UpdateTerminalAttributes();

            var lex = (ConfigurationLexicon)lexicon;

            // MeasurementType is exchanged before CounterConfiguration, so on import
            // ActiveCounterConfiguration on the last line resolves to the imported type's entry.
            lexicon.ExchangeConfiguration(container, lex.MeasurementType, MeasurementType, export);
            // On import, the stored source and measurement type also go into the snapshots, so the
            // next ConfigureChannel compares against the imported state. On export, the snapshots
            // are not written.
            if (!export)
            {
                lexicon.ExchangeConfiguration(container, lex.ChannelSource, PreviousSource, export);
                lexicon.ExchangeConfiguration(container, lex.MeasurementType, PreviousMeasurementType, export);
            }
            lexicon.ExchangeConfiguration(container, lex.Terminal, terminal.TerminalAttribute, export);
            lexicon.ExchangeConfiguration(container, lex.TerminalA, terminalA.TerminalAttribute, export);
            lexicon.ExchangeConfiguration(container, lex.TerminalB, terminalB.TerminalAttribute, export);
            lexicon.ExchangeConfiguration(container, lex.CounterConfiguration, ActiveCounterConfiguration, export);
        }

        protected override IEnumerable<string> GetAvailableSources()
        {
            return GetAvailableNonMissingSources();
        }
        
        private static IDoubleAttribute CreateDisplayValueAttribute(Units units)
        {
            // The attribute is always read-only, has an unbounded range and starts at NaN until
            // data or a query updates it.
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.SingleInitialization,
                new HelpSource("DisplayValue"), 
                UnitsFactory.CreateMetricUnits(units),
                double.NegativeInfinity,
                double.PositiveInfinity,
                double.NaN);
        }

        private IEnumAttribute<MeasurementType> CreateMeasurementTypeAttribute(IDeviceCapabilities deviceCapabilities, MeasurementType measurementType)
        {
            // The full type list is built with unsupported types disabled, and coercedMeasurement
            // becomes the initial value.
            var attributeMeasurementType = GetMeasurementTypeList(deviceCapabilities, measurementType, out var coercedMeasurement);

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.SingleInitialization,
                new HelpSource(this, "MeasurementType"),
                attributeMeasurementType,
                coercedMeasurement);
        }

        private IEnumAttribute<string> CreateActiveFunctionAttribute()
        {
            // ActiveFunction uses the same entries as MeasurementType, keyed by each enum value's
            // ToString, with the current type's string selected.
            var valueInformations = MeasurementType.SupportedEnumValueInformationPairs.ToDictionary(c => c.Key.ToString(), c => c.Value);
            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.SingleInitialization,
                new HelpSource("ActiveFunction"),
                valueInformations,
                MeasurementType.CurrentValue.ToString());
        }

        private void UpdateMeasurementTypeAttribute()
        {
            var currentValue = MeasurementType.CurrentValue;
            // The current type is re-validated against the capabilities and may be replaced by the
            // first supported type.
            var map = GetMeasurementTypeList(DeviceCapabilities, currentValue, out var coercedType);
            MeasurementType.UpdateSupportedEnumValueInformationPairsAndValue(map, coercedType);
        }

        private void UpdateActiveFunctionAttribute()
        {
            var valueInformations = MeasurementType.SupportedEnumValueInformationPairs.ToDictionary(c => c.Key.ToString(), c => c.Value);
            ActiveFunction.UpdateSupportedEnumValueInformationPairsAndValue(valueInformations, MeasurementType.CurrentValue.ToString());
        }

        private IDictionary<MeasurementType, IEnumValueInformation> GetMeasurementTypeList(IDeviceCapabilities deviceCapabilities, MeasurementType desiredType, out MeasurementType coercedType)
        {
            // Coercion: with no supported types the desired type is kept; otherwise an unsupported
            // desired type becomes the first supported one. Example: supported [LinearPosition,
            // AngularVelocity] and desired AngularPosition gives LinearPosition.
            var supportedTypes = deviceCapabilities.SupportedMeasurementTypes.ToList();

            if (!supportedTypes.Any())
            {
                coercedType = desiredType;
            }
            else
            {
                coercedType = supportedTypes.Contains(desiredType) ? desiredType : supportedTypes.First();
            }

            // The list covers every measurement type that has a configuration, not only the
            // supported ones.
            var information = ConfigurationForMeasurementType
                .Select(c => CounterManager.Instance.GetUIInformation(c.Key))
                .ToList();

            // Entries are ordered by the default comparison of the UI information type before the
            // dictionary is built.
            information.Sort();

            // Types the device does not support stay in the map with Enabled set to false.
            // ToDictionary throws if two entries share the same Function.
            var informationMapped = information.ToDictionary(c => c.Function, c =>
            {
                var valueInformation = new EnumValueInformation(c);
                valueInformation.Enabled = supportedTypes.Contains(c.Function);
                return (IEnumValueInformation)valueInformation;
            });

            return informationMapped;
        }

        private void UpdateTerminalAttributes()
        {
            var terminals = ActiveTerminals.ToList();
            // The active configuration can add its own terminals, which get the same
            // Default-plus-supported choices as the channel terminals.
            terminals.AddRange(ActiveCounterConfiguration.GetTerminals());

            var supportedTerminals = SupportedTerminals;
            // If the source has no terminals, every terminal attribute keeps its previous choices
            // and value.
            if (!supportedTerminals.Any())
            {
                return;
            }

            foreach (var term in terminals)
            {
                // With an empty default from the capabilities, the label is plain "Default";
                // otherwise the default key is looked up in the supported map to show its display
                // name in parentheses.
                var defaultTerminal = DeviceCapabilities.DefaultTerminal(MeasurementType.CurrentValue, Source.CurrentValue, term.TerminalName);
                var defaultString = defaultTerminal != string.Empty
                    ? string.Format("{0} ({1})", CounterInput.Resources.Strings.Default, supportedTerminals[defaultTerminal])
                    : CounterInput.Resources.Strings.Default;

                // The Default entry is added first, so it precedes the supported terminals in the
                // choices.
                var terminalDictionaryWithDefault = new Dictionary<string, string> { {DefaultTerminalString, defaultString} };
                terminalDictionaryWithDefault.AddRange(supportedTerminals.ToDictionary(kvp => kvp.Key, kvp => kvp.Value));

                var terminalString = term.TerminalAttribute.CurrentValueAsString;
                // The selection is recovered by matching the current display string against the
                // supported display strings. No match, including a Default label, gives a null key
                // and falls back to DefaultTerminalString.
                var currentTerminal = supportedTerminals.FirstOrDefault(pair => pair.Value.Equals(terminalString)).Key ?? DefaultTerminalString;
    
                term.TerminalAttribute.UpdateSupportedEnumValuePairsAndValue(terminalDictionaryWithDefault, currentTerminal);
            }
        }

        private IEnumerable<IViewModelAttribute> CreateDefaultGroupViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            var viewModelAttributes = new List<IViewModelAttribute>();
            var aliasViewModel = Alias.CreateStringViewModelAttribute(instrument, parent, Strings.Name, CanApplyAlias, StringControlType.UnderlinedTextBox);
            aliasViewModel.ParticipatesInMultiselect = false;
            viewModelAttributes.Add(aliasViewModel);

            // The value is shown live but hidden in the configuration pane; it stays in the list
            // for the table, which filters by ShowInTable.
            var value = DisplayValue.CreateReadOnlyDoubleViewModelAttribute(instrument, parent, Strings.Value);
            value.LiveUpdate = true;
            value.ShowInConfigurationPane = false;
            viewModelAttributes.Add(value);

            var measurementTypeViewModel = MeasurementType.CreateEnumViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.MeasurementType, EnumControlType.Binding);
            viewModelAttributes.Add(measurementTypeViewModel);

            var sourceViewModel = Source.CreateEnumViewModelAttribute(instrument, parent, Strings.Counter, EnumControlType.Binding);
            sourceViewModel.ParticipatesInMultiselect = false;
            viewModelAttributes.Add(sourceViewModel);

            // One entry is added per active terminal, so encoder types show A and B and other
            // types show one terminal.
            viewModelAttributes.AddRange(ActiveTerminals.Select(term => term.CreateCounterTerminalViewModelAttributes(instrument, parent)));

            var model = DeviceModelName.CreateReadOnlyStringViewModelAttribute(instrument, parent, Strings.DeviceModelName, StringControlType.UnderlinedTextBox);
            viewModelAttributes.Add(model);

            var accessoryModel = AccessoryModelName.CreateReadOnlyStringViewModelAttribute(instrument, parent, Strings.AccessoryModelName, StringControlType.UnderlinedTextBox);
            viewModelAttributes.Add(accessoryModel);

            return viewModelAttributes;
        }

        private IEnumerable<IViewModelAttribute> CreateTableViewModelAttributes(IInstrument instrument)
        {
            var attributes = new List<IViewModelAttribute>();
            var defaultGroup = ViewModelAttributeFactory.CreateGroupViewModelAttribute(Strings.Default, true, false, null, new HelpSource($"{nameof(CounterInput)}.Channel.TableDefaultGroup"));

            // The table reuses the configuration pane's Default group, keeping only the attributes
            // marked ShowInTable.
            defaultGroup.Children = CreateDefaultGroupViewModelAttributes(instrument, defaultGroup).Where(a => a.ShowInTable);
            attributes.Add(defaultGroup);

            // For an absent device the table shows only the Default group.
            if (DevicePresence == DevicePresence.NotPresent)
            {
                return attributes;
            }

            var inputConfigGroup = ViewModelAttributeFactory.CreateGroupViewModelAttribute(CounterInput.Resources.Strings.Input, false, false, null, new HelpSource($"{nameof(CounterInput)}.Channel.TableInputConfigurationGroup"));
            inputConfigGroup.Children = ActiveCounterConfiguration.CreateViewModelAttributes(instrument, inputConfigGroup).Where(a => a.ShowInTable);

            attributes.Add(inputConfigGroup);
            // As in the configuration pane, the active configuration may append its own entries
            // after its group.
            ActiveCounterConfiguration.AddConfigurationPaneViewModelAttributes(instrument, attributes);
            return attributes;
        }

        /// <summary>
        /// Retrieves the terminal string from channel parameters.
        /// </summary>
        /// <returns>The terminal string given a channelParameter associated with an encoder or counter</returns>
        private string GetTerminalString(IChannelParameters channelParameters, Terminal terminal)
        {
            // Check if channel parameters are of type counter or encoder
            if (channelParameters is CounterChannelParameters counterParameter)
            {
                // Counter parameters carry a single terminal, so the same value is returned
                // whichever terminal is passed.
                return counterParameter.Terminal;
            }
            else
            {
                // Any other parameter type is handled as encoder parameters; this as-cast gives
                // null for a type that is neither.
                var encoderParameters = channelParameters as Encoder.ChannelParameters;
                // The choice depends on the name "TerminalA" given in the constructor; any other
                // terminal name gets TerminalB.
                return terminal.TerminalName.Equals("TerminalA") ? encoderParameters.TerminalA : encoderParameters.TerminalB;
            }
        }
    }
}
