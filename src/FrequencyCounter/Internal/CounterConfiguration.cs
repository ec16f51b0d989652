/*
 * Configures a frequency counter channel on top of the shared counter configuration. Only Minimum
 * and Maximum can be edited; units stay fixed, and the terminal, reset, update and exchange hooks
 * do nothing. Channel parameters come from CreateChannelParameters and counter parameters from the
 * CounterParameters property. Range queries go to the capabilities' GetCounterRange together with
 * those current parameters.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.CounterInput.FrequencyCounter.Internal
{
    internal sealed class CounterConfiguration : CounterInput.Internal.CounterConfiguration
    {
        public CounterConfiguration(IDeviceCapabilities deviceCapabilities, UIInformation uiInformation)
            : base(deviceCapabilities, uiInformation)
        {
            // Replaces the base default minimum with 2 after the base constructor has set up the
            // attributes.
            Minimum.CurrentValue = 2d;
        }

        private CounterConfiguration(CounterConfiguration clone)
            : base(clone)
        {
            // Copies the source's current minimum onto this instance after the base copy
            // constructor has run.
            Minimum.CurrentValue = clone.Minimum.CurrentValue;
        }

        /// <summary>
        /// Built fresh on each read, so GetCounterRange and other callers always see the current
        /// Minimum, Maximum and Units values.
        /// </summary>
        protected override ICounterParameters CounterParameters => new CounterParameters(Minimum.CurrentValue, Maximum.CurrentValue, Units.CurrentValue);

        public override IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return Enumerable.Empty<IAttribute>();
        }

        public override IChannelParameters CreateChannelParameters(string name, bool enabled, string source, TerminalSource terminalSource, string terminal, TerminalSource terminalSourceA, string terminalA, TerminalSource terminalSourceB, string terminalB)
        {
            // Only the first terminal is used; the A and B terminal arguments are ignored.
            return new CounterChannelParameters(name, enabled, source, terminalSource, terminal);
        }

        public override void AddConfigurationPaneViewModelAttributes(IInstrument instrument, IList<IViewModelAttribute> groups)
        {
            // There is nothing to add
        }

        public override CounterInput.Internal.CounterConfiguration Duplicate()
        {
            return new CounterConfiguration(this);
        }

        public override IEnumerable<Terminal> GetTerminals()
        {
            return Enumerable.Empty<Terminal>();
        }

        protected override IEnumerable<IAttribute> CollectSynchronizedCounterAttributes()
        {
            return Enumerable.Empty<IAttribute>();
        }

        protected override IEnumerable<IViewModelAttribute> CreateCounterViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            // No Units editor is offered, matching the no-op unit conversion below; the pane shows
            // minimum first, then maximum.
            return new List<IViewModelAttribute>
            {
                Minimum.CreateDoubleViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.Minimum),
                Maximum.CreateDoubleViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.Maximum)
            };
        }

        protected override void QueryCounter(string counterName, IDriverOperations driverOperations, out IChannelParameters channelParameters, out ICounterParameters counterParameters)
        {
            // Forwards to the driver with the MeasurementType held by the base configuration; both
            // out values come straight from the driver.
            driverOperations.QueryCounter(counterName, MeasurementType, out channelParameters, out counterParameters);
        }

        protected override void ExchangeCounterConfiguration(ConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // Nothing additional to exchange
        }

        protected override void ResetCounter(CounterInput.ICounterCapabilities counterCapabilities, string source, string terminal)
        {
            // Nothing to reset
        }

        protected override void UpdateCounter(CounterInput.ICounterCapabilities counterCapabilities, string source, IDriverOperations driverOperations, IEnumerable<IChannel> activeChannels)
        {
            // Nothing to update
        }

        protected override IRange GetCounterRange(CounterInput.ICounterCapabilities counterCapabilities, IChannelParameters channelParameters)
        {
            // Requires counterCapabilities to implement the frequency ICounterCapabilities;
            // otherwise the cast throws InvalidCastException.
            return ((ICounterCapabilities)counterCapabilities).GetCounterRange(DeviceCapabilities, channelParameters, CounterParameters);
        }

        protected override void UpdateUnitsForDoubleAttribute(Units previousUnits, Units toUnits, IDoubleAttribute doubleAttribute)
        {
            // Nothing to update. Units are fixed
        }
    }
}
