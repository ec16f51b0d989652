/*
 * Duty-cycle counter capabilities. The constructor hands sources and units to the shared base.
 * GetCounterRange looks up the device's capabilities for the channel's source and asks them for
 * the range of the requested measurement type. DefaultCounterParameters builds a new duty-cycle
 * parameter set on each read.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;

namespace NationalInstruments.InstrumentFramework.CounterInput.DutyCycle
{
    public sealed class CounterCapabilities : NationalInstruments.InstrumentFramework.CounterInput.CounterCapabilities,
        ICounterCapabilities, NationalInstruments.InstrumentFramework.CounterInput.ICounterCapabilities
    {
        public static CounterParameters DefaultCounterParameters => new CounterParameters();

        public CounterCapabilities(IEnumerable<string> sources, IEnumerable<Units> units)
            : base(sources, units)
        { }

        public IRange GetCounterRange(IDeviceCapabilities deviceCapabilities, IChannelParameters channelParameters,
            ICounterParameters counterParameters)
        {
            // The cast needs the device's source capabilities to implement ISourceCapabilities;
            // otherwise it throws InvalidCastException.
            return ((ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(channelParameters.Source))
                .RangeForMeasurementType(counterParameters.MeasurementType);
        }
    }
}
