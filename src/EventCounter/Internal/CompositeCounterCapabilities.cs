/*
 * Combines several counter capability objects into one event-counter capability set. It answers
 * range queries by forwarding them to whichever member lists the channel's source.
 */
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.CounterInput.EventCounter.Internal
{
    /// <summary>
    /// Represents the counter capabilities of an instrument.
    /// </summary>
    internal sealed class CompositeCounterCapabilities : CounterInput.Internal.CompositeCounterCapabilities, ICounterCapabilities, CounterInput.ICounterCapabilities
    {
        public CompositeCounterCapabilities(IEnumerable<CounterInput.ICounterCapabilities> counterCapabilitiesList)
            : base(counterCapabilitiesList)
        {
        }

        public IRange GetCounterRange(IDeviceCapabilities deviceCapabilities, IChannelParameters channelParameters, ICounterParameters counterParameters)
        {
            // Takes the first entry, in list order, whose Sources contains the channel's source.
            // First throws InvalidOperationException when no entry matches, and the cast throws
            // InvalidCastException if the matching entry is not an event-counter
            // ICounterCapabilities.
            return ((ICounterCapabilities)CounterCapabilitiesList.First(cc => cc.Sources.Contains(channelParameters.Source))).GetCounterRange(deviceCapabilities, channelParameters, counterParameters);
        }
    }
}
