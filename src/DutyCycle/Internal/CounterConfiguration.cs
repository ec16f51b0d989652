/*
 * Duty-cycle counter configuration that offers only Minimum and Maximum for editing. It builds
 * duty-cycle parameters from the current Minimum, Maximum and Units. Terminals, synchronized
 * attributes, layout-changing attributes, extra pane groups, exchange of counter-specific
 * settings, reset, update and unit conversion are all empty here. Ranges come from the
 * capabilities through GetCounterRange, and Duplicate copies the configuration through the private
 * clone constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;

namespace NationalInstruments.InstrumentFramework.CounterInput.DutyCycle.Internal
{
    internal sealed class CounterConfiguration : NationalInstruments.InstrumentFramework.CounterInput.Internal.CounterConfiguration
    {
        /// <summary>
        /// Built anew on every read, so it reflects the attribute values at that moment;
        /// GetCounterRange passes it on to the capabilities.
        /// </summary>
        protected override ICounterParameters CounterParameters =>
            new CounterParameters(Minimum.CurrentValue, Maximum.CurrentValue, Units.CurrentValue);

        public override IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return Enumerable.Empty<IAttribute>();
        }

        /// <summary>
        /// The A and B terminal arguments are ignored, and the channel gets only the single
        /// terminal.
        /// </summary>
        public override IChannelParameters CreateChannelParameters(string name, bool enabled,
            string source, TerminalSource terminalSource, string terminal, 
            TerminalSource terminalSourceA, string terminalA, TerminalSource terminalSourceB, string terminalB)
        {
            return new CounterChannelParameters(name, enabled, source, terminalSource, terminal);
        }

        public override void AddConfigurationPaneViewModelAttributes(IInstrument instrument, IList<IViewModelAttribute> groups)
        { }

        public override NationalInstruments.InstrumentFramework.CounterInput.Internal.CounterConfiguration Duplicate()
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

        protected override IEnumerable<IViewModelAttribute> CreateCounterViewModelAttributes(IInstrument instrument,
            IGroupViewModelAttribute parent)
        {
            return new List<IViewModelAttribute>
            {
                Minimum.CreateDoubleViewModelAttribute(instrument, parent, Resources.Strings.Minimum,
                    Controls.NumericTextBoxInteractionModes.ArrowKeys | Controls.NumericTextBoxInteractionModes.ButtonClicks |
                    Controls.NumericTextBoxInteractionModes.ScrollWheel | Controls.NumericTextBoxInteractionModes.TextInput),
                Maximum.CreateDoubleViewModelAttribute(instrument, parent, Resources.Strings.Maximum,
                    Controls.NumericTextBoxInteractionModes.ArrowKeys | Controls.NumericTextBoxInteractionModes.ButtonClicks |
                    Controls.NumericTextBoxInteractionModes.ScrollWheel | Controls.NumericTextBoxInteractionModes.TextInput)
            };
        }

        protected override void QueryCounter(string counterName, IDriverOperations driverOperations,
            out IChannelParameters channelParameters,
            out ICounterParameters counterParameters)
        {
            // The driver's results go straight to the out parameters, with nothing further loaded
            // into this configuration's attributes.
            driverOperations.QueryCounter(counterName, MeasurementType, out channelParameters, out counterParameters);
        }

        protected override void ExchangeCounterConfiguration(ConfigurationLexicon lexicon, JContainer container,
            bool export)
        {
        }

        protected override void ResetCounter(NationalInstruments.InstrumentFramework.CounterInput.ICounterCapabilities counterCapabilities, string source,
            string terminal)
        { }

        protected override void UpdateCounter(NationalInstruments.InstrumentFramework.CounterInput.ICounterCapabilities counterCapabilities, string source,
            IDriverOperations driverOperations,
            IEnumerable<IChannel> activeChannels)
        { }

        protected override IRange GetCounterRange(NationalInstruments.InstrumentFramework.CounterInput.ICounterCapabilities counterCapabilities,
            IChannelParameters channelParameters)
        {
            // The cast needs the capabilities to implement this namespace's ICounterCapabilities,
            // as both duty-cycle capability classes do. CounterParameters is rebuilt from the
            // current attribute values for this call.
            return ((ICounterCapabilities)counterCapabilities).GetCounterRange(DeviceCapabilities, channelParameters, CounterParameters);
        }

        protected override void UpdateUnitsForDoubleAttribute(Units previousUnits, Units toUnits,
            IDoubleAttribute doubleAttribute)
        { }

        public CounterConfiguration(IDeviceCapabilities deviceCapabilities, NationalInstruments.InstrumentFramework.CounterInput.Internal.UIInformation uiInformation)
            : base(deviceCapabilities, uiInformation)
        {
            // Replaces whatever Minimum the base constructor left with 2.0; Maximum is not touched
            // here.
            Minimum.CurrentValue = 2.0;
        }

        private CounterConfiguration(CounterConfiguration clone)
            : base(clone)
        {
            // Minimum is copied explicitly after base(clone) runs, so the clone ends up with the
            // source's current minimum whatever the base copy did.
            Minimum.CurrentValue = clone.Minimum.CurrentValue;
        }
    }
}
