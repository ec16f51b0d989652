/*
 * Gives velocity-encoder counters their range. It keeps the base source and unit lists, then looks
 * up the capabilities of the channel's source. From those it returns the range that matches the
 * counter's measurement type and units.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Velocity
{
    public sealed class CounterCapabilities : CounterInput.CounterCapabilities, ICounterCapabilities
    {
        public CounterCapabilities(IEnumerable<string> sources, IEnumerable<Units> units)
            : base(sources, units)
        {
        }

        public IRange GetCounterRange(IDeviceCapabilities deviceCapabilities, IChannelParameters channelParameters, ICounterParameters counterParameters)
        {
            return ((ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(channelParameters.Source)).RangeForMeasurementType(counterParameters.MeasurementType, counterParameters.Units);
        }
    }
}
