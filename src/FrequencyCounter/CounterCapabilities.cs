using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.CounterInput.FrequencyCounter
{
    /// <summary>
    /// Represents the counter capabilities of an instrument.
    /// </summary>
    public sealed class CounterCapabilities : CounterInput.CounterCapabilities, ICounterCapabilities, CounterInput.ICounterCapabilities
    {
        /// <summary>
        /// The constructor for the built in frequency counter capabilities.
        /// </summary>
        /// <param name="sources">The acceptable sources for the built in frequency counter.</param>
        /// <param name="units">
        /// The acceptable units for the frequency counter to be measured in. This may be more restrictive
        /// than what is returned from RangeForMeasurementType() in the source's parent capabilities.
        /// Passing in an empty collection indicates that the units are not mutable and the default unit from the
        /// parent capabilities should be used.
        /// </param>
        public CounterCapabilities(IEnumerable<string> sources, IEnumerable<Units> units) : base(sources, units)
        {
        }

        /// <summary>
        /// The DefaultCounterParameters for a Frequency measurement type
        /// </summary>
        public static CounterParameters DefaultCounterParameters => new CounterParameters();

        /// <summary>
        /// The range is looked up in base units for the channel's source, whatever units the
        /// configuration uses. The cast assumes the device's capabilities for that source implement
        /// ISourceCapabilities.
        /// </summary>
        public IRange GetCounterRange(IDeviceCapabilities deviceCapabilities, IChannelParameters channelParameters, ICounterParameters counterParameters)
        {
            return ((ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(channelParameters.Source)).RangeForMeasurementType(counterParameters.MeasurementType, InstrumentFramework.Units.Base);
        }
    }
}
