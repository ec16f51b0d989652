using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.CounterInput.PulseWidth.Internal
{
    /// <summary>
    /// Device capabilities for multiple PH, PW, or Prd measurement sources.
    /// </summary>
    internal sealed class CompositeCounterCapabilities : CounterInput.Internal.CompositeCounterCapabilities, ICounterCapabilities
    {
        /// <summary>
        /// Constructs an instance from the given collection.
        /// </summary>
        /// <param name="counterCapabilitiesList">
        /// The collection of counter capabilities for this instance.
        /// </param>
        /// <exception cref="ArgumentException">
        /// the given collection of device capabilities has length of 0
        /// , contains a null
        /// , or contains an overlapping source name
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// the given collection of counter capabilities is null
        /// </exception>
        public CompositeCounterCapabilities(IEnumerable<CounterInput.ICounterCapabilities> counterCapabilitiesList)
            : base(counterCapabilitiesList)
        {
        }

        /// <inheritdoc/>
        public IRange GetCounterRange(IDeviceCapabilities deviceCapabilities, IChannelParameters channelParameters, ICounterParameters counterParameters)
        {
            // The first capabilities entry that lists the channel's source is used. If none lists
            // it, First throws InvalidOperationException.
            var counterCapabilities = (ICounterCapabilities)CounterCapabilitiesList.First(cc => cc.Sources.Contains(channelParameters.Source));
            // The cast throws if the matched capabilities do not implement this namespace's
            // ICounterCapabilities.
            return counterCapabilities.GetCounterRange(deviceCapabilities, channelParameters, counterParameters);
        }
    }
}
