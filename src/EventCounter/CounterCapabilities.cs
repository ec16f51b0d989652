using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.CounterInput.EventCounter
{
    /// <summary>
    /// Represents the counter capabilities of an instrument.
    /// </summary>
    public sealed class CounterCapabilities : CounterInput.CounterCapabilities, ICounterCapabilities, CounterInput.ICounterCapabilities
    {
        /// <summary>
        /// The constructor for the built in event counter capabilities.
        /// </summary>
        /// <param name="sources">The acceptable sources for digital events.</param>
        /// <param name="units">
        /// The acceptable units for the event counter to be measured in. This may be more restrictive
        /// than what is returned from RangeForMeasurementType() in the source's parent capabilities.
        /// Passing in an empty collection indicates that the units are not mutable and the default unit from the
        /// parent capabilities should be used.
        /// </param>
        public CounterCapabilities(IEnumerable<string> sources, IEnumerable<Units> units) : base(sources, units)
        {
        }

        /// <summary>
        /// A new default parameters object is returned on each access, so callers may change their
        /// copy without affecting others.
        /// </summary>
        public static CounterParameters DefaultCounterParameters => new CounterParameters();

        /// <summary>
        /// The range is looked up in base units for the channel's source. The cast assumes the
        /// device's capabilities for that source implement ISourceCapabilities.
        /// </summary>
        public IRange GetCounterRange(IDeviceCapabilities deviceCapabilities, IChannelParameters channelParameters, ICounterParameters counterParameters)
        {
            return ((ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(channelParameters.Source)).RangeForMeasurementType(counterParameters.MeasurementType, InstrumentFramework.Units.Base);
        }
    }
}
