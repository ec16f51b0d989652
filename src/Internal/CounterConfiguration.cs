/*
 * Base for one counter measurement type's settings. It holds the Units, Minimum and Maximum
 * attributes common to every type and leaves counter-specific attributes, ranges, driver queries
 * and import or export to derived classes. Configure runs a fixed sequence: the derived
 * UpdateCounter, a range refresh from the active capabilities, whole-number rounding for hertz,
 * the driver call, and finally recording the current units as the previous ones. PreviousUnits
 * mirrors Units as of the last configure, import or reset, so UnitsChanged tells
 * UpdateCounterRange when Minimum and Maximum must be converted. Clones duplicate the attributes
 * but share the device capabilities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Help;

namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    internal abstract class CounterConfiguration : IConfigurationExchange
    {
        protected CounterConfiguration(IDeviceCapabilities deviceCapabilities, UIInformation uiInformation)
        {
            // Identity and display data come from the UI information for this measurement type.
            MeasurementType = uiInformation.Function;
            Label = uiInformation.LocalizedFunctionLabel;
            LocalizedName = uiInformation.LocalizedFunctionName;
            Icon = uiInformation.Icon;
            Group = uiInformation.CounterGroup;

            DeviceCapabilities = deviceCapabilities;

            // Until Reset supplies the device's units, None is the only choice offered.
            var defaultUnits = new Dictionary<Units, string> { { NationalInstruments.InstrumentFramework.Units.None, "No Units" } };

            if (DeviceCapabilities.DefaultSource != null)
            {
                ((ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(DeviceCapabilities.DefaultSource)).RangeForMeasurementType(MeasurementType, NationalInstruments.InstrumentFramework.Units.None);
            }
            else
            {
                RangeFactory.CreateDoubleRange(double.NegativeInfinity, double.PositiveInfinity, UnitsFactory.CreateMetricUnits(NationalInstruments.InstrumentFramework.Units.None), null);
            }

            Units = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.UpdateOnConfigure,
                new HelpSource(this, "Units"),
                defaultUnits,
                NationalInstruments.InstrumentFramework.Units.None);

            PreviousUnits = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.UpdateOnConfigure,
                new HelpSource(this, "PreviousUnits"),
                defaultUnits,
                NationalInstruments.InstrumentFramework.Units.None);

            // Minimum and Maximum start unbounded, from negative to positive infinity, in the
            // units of Units.CurrentValue, which is None at this point.
            Minimum = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.UpdateOnConfigure,
                new HelpSource(this, "Minimum"),
                UnitsFactory.CreateMetricUnits(Units.CurrentValue),
                double.NegativeInfinity,
                double.PositiveInfinity,
                double.NegativeInfinity);

            Maximum = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.UpdateOnConfigure,
                new HelpSource(this, "Maximum"),
                UnitsFactory.CreateMetricUnits(Units.CurrentValue),
                double.NegativeInfinity,
                double.PositiveInfinity,
                double.PositiveInfinity);
        }

        /// <summary>
        /// Copy constructor: each attribute is duplicated so the copy can change on its own, while
        /// DeviceCapabilities and the UI data are shared.
        /// </summary>
        protected CounterConfiguration(CounterConfiguration clone)
        {
            MeasurementType = clone.MeasurementType;
            Label = clone.Label;
            LocalizedName = clone.LocalizedName;
            Icon = clone.Icon;
            Group = clone.Group;

            DeviceCapabilities = clone.DeviceCapabilities;

            Units = clone.Units.Duplicate();
            PreviousUnits = clone.PreviousUnits.Duplicate();
            Minimum = clone.Minimum.Duplicate();
            Maximum = clone.Maximum.Duplicate();
        }

        public ImageSource Icon { get; }

        public string Label { get; }

        public string LocalizedName { get; }

        public CounterGroup Group { get; }

        public IDoubleAttribute Minimum { get; }

        public IDoubleAttribute Maximum { get; }

        public IEnumerable<string> Sources => ActiveCounterCapabilities.Sources;

        public IEnumAttribute<Units> Units { get; }

        public MeasurementType MeasurementType { get; }

        protected IDeviceCapabilities DeviceCapabilities { get; }

        /// <summary>
        /// Re-fetched on every read, so it follows the device capabilities' current answer for this
        /// measurement type.
        /// </summary>
        protected ICounterCapabilities ActiveCounterCapabilities => DeviceCapabilities.CapabilitiesForMeasurementType(MeasurementType);

        protected abstract ICounterParameters CounterParameters { get; }

        protected IEnumAttribute<Units> PreviousUnits { get; }

        /// <summary>
        /// True when Units has changed since the last configure, import or reset copied it into
        /// PreviousUnits.
        /// </summary>
        protected bool UnitsChanged => Units.CurrentValue != PreviousUnits.CurrentValue;

        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            // The four base attributes come first, then whatever the derived class adds.
            var synchronizedAttributes = new List<IAttribute> { Minimum, Maximum, Units, PreviousUnits };
            synchronizedAttributes.AddRange(CollectSynchronizedCounterAttributes());
            return synchronizedAttributes;
        }

        public IEnumerable<IViewModelAttribute> CreateViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            // Only the derived class's view model attributes are returned; Minimum, Maximum and
            // Units get none here.
            var viewModelAttributes = new List<IViewModelAttribute>();
            var counterAttributes = CreateCounterViewModelAttributes(instrument, parent);
            viewModelAttributes.AddRange(counterAttributes);
            return viewModelAttributes;
        }

        public abstract IEnumerable<IAttribute> GetAttributesCausingLayoutChange();

        public void Configure(IDriverOperations driverOperations, IChannelParameters channelParameters, IEnumerable<IChannel> activeChannels, IUpdateInformation updateInformation)
        {
            // Derived state is updated first so the range computed below reflects the current
            // source and terminals.
            UpdateCounter(ActiveCounterCapabilities, channelParameters.Source, driverOperations, activeChannels);

            // The range is refreshed only when the active capabilities support the channel's
            // source; otherwise Minimum and Maximum keep their bounds.
            if (ActiveCounterCapabilities.Sources.Contains(channelParameters.Source))
            {
                UpdateCounterRange(GetCounterRange(ActiveCounterCapabilities, channelParameters));
            }

            // Hertz values are rounded down to whole numbers, so 2.7 becomes 2, and Math.Floor
            // leaves infinite limits unchanged.
            if (Units.CurrentValue == NationalInstruments.InstrumentFramework.Units.Hertz)
            {
                Minimum.CurrentValue = Math.Floor(Minimum.CurrentValue);
                Maximum.CurrentValue = Math.Floor(Maximum.CurrentValue);
            }

            // The driver receives the derived class's counter parameters; the unit change is
            // cleared only after this, because UpdateCounterRange above still needs UnitsChanged.
            ConfigureCounter(driverOperations, channelParameters, CounterParameters, updateInformation);
            ResetUnitChange();
        }

        public void Query(string counterName, IDriverOperations driverOperations, out IChannelParameters channelParameters)
        {
            ICounterParameters counterParameters;
            QueryCounter(counterName, driverOperations, out channelParameters, out counterParameters);

            // Units takes the driver's value while PreviousUnits is left as it was, so
            // UnitsChanged reports any difference at the next Configure.
            Units.CurrentValue = counterParameters.Units;
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The lexicon must be a ConfigurationLexicon; any other type makes the cast throw
            // InvalidCastException.
            var configurationLexicon = (ConfigurationLexicon)lexicon;
            // Units must be exchanged before the import steps below read Units.CurrentValue.
            lexicon.ExchangeConfiguration(container, configurationLexicon.Minimum, Minimum, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.Maximum, Maximum, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.Units, Units, export);

            // On import the loaded limits are already in the loaded units, so the unit change is
            // cleared instead of converted, and both limits keep their bounds while taking on the
            // new units.
            if (!export)
            {
                ResetUnitChange();
                Minimum.UpdateRange(Minimum.Minimum, Minimum.Maximum, UnitsFactory.CreateMetricUnits(Units.CurrentValue));
                Maximum.UpdateRange(Maximum.Minimum, Maximum.Maximum, UnitsFactory.CreateMetricUnits(Units.CurrentValue));
            }

            ExchangeCounterConfiguration(configurationLexicon, container, export);
        }

        public void Reset()
        {
            // Reset only rebuilds the unit choices from the active capabilities and leaves Minimum
            // and Maximum as they are.
            var unitsList = ActiveCounterCapabilities.Units;
            UpdateUnitsAttribute(unitsList);
        }

        public abstract CounterConfiguration Duplicate();

        public abstract IChannelParameters CreateChannelParameters(string name, bool enabled, string source, TerminalSource terminalSource, string terminal, TerminalSource terminalSourceA, string terminalA, TerminalSource terminalSourceB, string terminalB);

        public abstract void AddConfigurationPaneViewModelAttributes(IInstrument instrument, IList<IViewModelAttribute> groups);

        public abstract IEnumerable<Terminal> GetTerminals();

        protected void ConfigureCounter(IDriverOperations driverOperations, IChannelParameters channelParameters, ICounterParameters counterParameters, IUpdateInformation updateInformation)
        {
            driverOperations.ConfigureCounter(channelParameters, counterParameters, updateInformation);
        }

        protected void UpdateCounterRange(IRange range)
        {
            if (string.IsNullOrEmpty(Maximum.Units.BaseUnits) || string.IsNullOrEmpty(Minimum.Units.BaseUnits))
            {
                // First time there is no need to adjust the measurement range of the individual measurement type, just set it. Also there is no need to update the units in Minimum, Maximum because they are not used yet.
                Minimum.UpdateRange(range.Minimum, range.Maximum, UnitsFactory.CreateMetricUnits(Units.CurrentValue));
                Maximum.UpdateRange(range.Minimum, range.Maximum, UnitsFactory.CreateMetricUnits(Units.CurrentValue));
            }
            else
            {
                // Update units of Minimum and Maximum iff Units.CurrentValue has been changed i.e. UnitsChanged returns true.
                // This has to be done before UpdateRange(, ,) because UpdateBounds() is called from UpdateRange(, ,) regardless of whether UnitsChanged returns true or not.
                if (UnitsChanged)
                {
                    // Converts from the units recorded at the last configure to the derived
                    // class's current counter units, using the derived class's per-type
                    // conversion.
                    UpdateUnitsForDoubleAttribute(PreviousUnits.CurrentValue, CounterParameters.Units, Minimum);
                    UpdateUnitsForDoubleAttribute(PreviousUnits.CurrentValue, CounterParameters.Units, Maximum);
                }

                // Measurement range has changed. It's most likely due to presence/absence of terminals or different terminals, but doesn't matter why.
                Minimum.UpdateRange(range.Minimum, range.Maximum, UnitsFactory.CreateMetricUnits(Units.CurrentValue));
                Maximum.UpdateRange(range.Minimum, range.Maximum, UnitsFactory.CreateMetricUnits(Units.CurrentValue));
            }
        }

        protected abstract void UpdateUnitsForDoubleAttribute(NationalInstruments.InstrumentFramework.Units previousUnits, NationalInstruments.InstrumentFramework.Units toUnits, IDoubleAttribute doubleAttribute);

        protected void UpdateUnitsAttribute(IEnumerable<Units> unitsList)
        {
            // The current selection is kept if the new list still supports it, otherwise the
            // list's first entry is used; for example, a list {Hertz, Seconds} with current None
            // selects Hertz.
            var currentUnits = Units.CurrentValue;
            // Each label comes from that value's metric units; a repeated value makes ToDictionary
            // throw ArgumentException, and an empty list makes First below throw.
            var enumValuesDictionary = unitsList.ToDictionary(units => units, units => UnitsFactory.CreateMetricUnits(units).Units);
            if (!unitsList.Contains(Units.CurrentValue))
            {
                currentUnits = unitsList.First();
            }

            // Units and PreviousUnits get the same choices and value, so UnitsChanged is false
            // afterwards.
            Units.UpdateSupportedEnumValuePairsAndValue(enumValuesDictionary, currentUnits);
            PreviousUnits.UpdateSupportedEnumValuePairsAndValue(enumValuesDictionary, currentUnits);
        }

        protected abstract IEnumerable<IViewModelAttribute> CreateCounterViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent);

        protected abstract void ResetCounter(ICounterCapabilities counterCapabilities, string source, string terminal);

        protected abstract void UpdateCounter(ICounterCapabilities counterCapabilities, string source, IDriverOperations driverOperations, IEnumerable<IChannel> activeChannels);

        protected abstract IEnumerable<IAttribute> CollectSynchronizedCounterAttributes();

        protected abstract void QueryCounter(string counterName, IDriverOperations driverOperations, out IChannelParameters channelParameters, out ICounterParameters counterParameters);

        protected abstract void ExchangeCounterConfiguration(ConfigurationLexicon lexicon, JContainer container, bool export);

        protected abstract IRange GetCounterRange(ICounterCapabilities counterCapabilities, IChannelParameters channelParameters);

        private void ResetUnitChange()
        {
            // Makes the current units the baseline for the next UnitsChanged check.
            PreviousUnits.CurrentValue = Units.CurrentValue;
        }
    }
}
