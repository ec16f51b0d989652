/*
 * Configures a pulse-width counter channel on top of the shared counter configuration, adding an
 * active-edge setting and a timebase rate. The rate starts at 0 and is filled in only by
 * QueryCounter from the driver's parameters. It is then used both to build CounterParameters and
 * to convert values between time units when Units changes. The active edge appears in the pane, is
 * synchronized as a counter attribute and is exchanged through the configuration lexicon; the
 * terminal, reset and update hooks do nothing.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Help;

namespace NationalInstruments.InstrumentFramework.CounterInput.PulseWidth.Internal
{
    internal sealed class CounterConfiguration : CounterInput.Internal.CounterConfiguration
    {
        public CounterConfiguration(IDeviceCapabilities deviceCapabilities, UIInformation uiInformation)
            : base(deviceCapabilities, uiInformation)
        {
            // The active-edge attribute is created first; the maximum and then the minimum
            // defaults are then taken from the device capabilities.
            ActiveEdge = CreateActiveEdgeAttribute();
            Maximum.CurrentValue = deviceCapabilities.DefaultMaximumValueForPulseWidth();
            Minimum.CurrentValue = deviceCapabilities.DefaultMinimumValueForPulseWidth();
        }

        private CounterConfiguration(CounterConfiguration clone)
            : base(clone)
        {
            // Uses the result of Duplicate on the source's active-edge attribute rather than
            // assigning the same reference; the timebase rate is copied as a plain double.
            ActiveEdge = clone.ActiveEdge.Duplicate();
            TimebaseRate = clone.TimebaseRate;
        }

        public IEnumAttribute<ActiveEdge> ActiveEdge { get; }

        /// <summary>
        /// Stays 0 until QueryCounter reads it from the driver; only QueryCounter and the copy
        /// constructor assign it.
        /// </summary>
        public double TimebaseRate { get; private set; }

        /// <summary>
        /// Built fresh on each read from the current attribute values and the last queried
        /// TimebaseRate.
        /// </summary>
        protected override ICounterParameters CounterParameters => new CounterParameters(Minimum.CurrentValue, Maximum.CurrentValue, Units.CurrentValue, ActiveEdge.CurrentValue, TimebaseRate);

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
            // ActiveEdge is the only counter-specific attribute returned for synchronization.
            return new List<IAttribute>
            {
                ActiveEdge
            };
        }

        protected override IEnumerable<IViewModelAttribute> CreateCounterViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            // List order sets pane order: units selector, minimum, maximum, then the active edge.
            return new List<IViewModelAttribute>
            {
                Units.CreateEnumViewModelAttribute(instrument, parent, InstrumentFramework.Resources.Strings.Units),
                Minimum.CreateDoubleViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.Minimum),
                Maximum.CreateDoubleViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.Maximum),
                ActiveEdge.CreateEnumViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.CountActiveEdge)
            };
        }

        protected override void QueryCounter(string counterName, IDriverOperations driverOperations, out IChannelParameters channelParameters, out ICounterParameters counterParameters)
        {
            driverOperations.QueryCounter(counterName, MeasurementType, out channelParameters, out counterParameters);
            // Requires the driver to return the pulse-width CounterParameters, or the cast throws
            // InvalidCastException. The stored rate then feeds later unit conversions and
            // CounterParameters.
            TimebaseRate = ((CounterParameters)counterParameters).TimebaseRate;
        }

        protected override void ExchangeCounterConfiguration(ConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // Exchanges only the active edge, under the lexicon's ActiveEdge key, passing export
            // through unchanged.
            lexicon.ExchangeConfiguration(container, lexicon.ActiveEdge, ActiveEdge, export);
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
            // Requires counterCapabilities to implement the pulse-width ICounterCapabilities;
            // otherwise the cast throws InvalidCastException.
            return ((ICounterCapabilities)counterCapabilities).GetCounterRange(DeviceCapabilities, channelParameters, CounterParameters);
        }

        protected override void UpdateUnitsForDoubleAttribute(Units previousUnits, Units toUnits, IDoubleAttribute doubleAttribute)
        {
            // Value, minimum and maximum are each converted from previousUnits to toUnits with the
            // same TimebaseRate. They are then applied together in one UpdateRangeAndValue call
            // with the new metric units. If no query has run yet, the converter receives a rate of
            // 0.
            double value = doubleAttribute.CurrentValue;
            value = UnitConverterUtility.ConvertTimeUnits(previousUnits, toUnits, value, TimebaseRate);

            double minimum = doubleAttribute.Minimum;
            minimum = UnitConverterUtility.ConvertTimeUnits(previousUnits, toUnits, minimum, TimebaseRate);

            double maximum = doubleAttribute.Maximum;
            maximum = UnitConverterUtility.ConvertTimeUnits(previousUnits, toUnits, maximum, TimebaseRate);

            IUnits metricUnits = UnitsFactory.CreateMetricUnits(toUnits);
            doubleAttribute.UpdateRangeAndValue(value, minimum, maximum, metricUnits);
        }

        private static IEnumAttribute<ActiveEdge> CreateActiveEdgeAttribute()
        {
            // A coercible enum offering rising or falling edge, defaulting to rising edge. It is
            // read-only in monitor mode, and its help is keyed by ActiveEdge.
            return AttributeFactory.CreateEnumCoercibleAttribute(
                            AttributeAccessBehavior.MonitorModeReadOnly,
                            UpdateBehavior.SinceResetDuringMonitorMode,
                            new HelpSource("ActiveEdge"),
                            new Dictionary<CounterInput.ActiveEdge, string>
                            {
                                { CounterInput.ActiveEdge.RisingEdge, Strings.RisingEdge },
                                { CounterInput.ActiveEdge.FallingEdge, Strings.FallingEdge }
                            },
                            CounterInput.ActiveEdge.RisingEdge);
        }
    }
}
