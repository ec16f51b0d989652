using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.CounterInput.PulseWidth
{
    /// <summary>
    /// Device capabilities for a single PulseWidth measurement source.
    /// </summary>
    public sealed class CounterCapabilities : CounterInput.CounterCapabilities, ICounterCapabilities
    {
        /// <summary>
        /// Constructs an instance from the given collection of sources.
        /// </summary>
        /// <param name="sources">
        /// The collection of sources for this instance.
        /// </param>
        /// <param name="units">
        /// The collection of units for this instance.
        /// </param>
        /// <exception cref="ArgumentException">
        /// the given collection of sources has length of 0
        /// , contains a null
        /// , or contains an empty string
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// the given collection of sources is null
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// the given units is empty
        /// </exception>
        public CounterCapabilities(IEnumerable<string> sources, IEnumerable<Units> units)
            : base(sources, units)
        {
        }

        /// <summary>
        /// Obtains the default counter parameters.
        /// </summary>
        public static CounterParameters DefaultCounterParameters
        {
            // Every read returns a new instance with a rising edge, PulseWidth type and a timebase
            // rate of zero.
            get { return new CounterParameters(); }
        }

        /// <inheritdoc/>
        public IRange GetCounterRange(IDeviceCapabilities deviceCapabilities, IChannelParameters channelParameters, ICounterParameters counterParameters)
        {
            var sourceCapabilities = (ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(channelParameters.Source);
            // The range lookup is made in the units of the counter parameters.
            return sourceCapabilities.RangeForMeasurementType(counterParameters.MeasurementType, counterParameters.Units);
        }
    }
}
