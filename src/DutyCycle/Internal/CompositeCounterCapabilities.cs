/*
 * Combines several duty-cycle counter capabilities and answers range queries by delegating to the
 * first member whose Sources contain the channel's source.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;

namespace NationalInstruments.InstrumentFramework.CounterInput.DutyCycle.Internal
{
    internal sealed class CompositeCounterCapabilities :
        NationalInstruments.InstrumentFramework.CounterInput.Internal.CompositeCounterCapabilities,
        ICounterCapabilities, NationalInstruments.InstrumentFramework.CounterInput.ICounterCapabilities
    {
        public CompositeCounterCapabilities(
            IEnumerable<NationalInstruments.InstrumentFramework.CounterInput.ICounterCapabilities> counterCapabilitiesList) : base(counterCapabilitiesList)
        { }

        public IRange GetCounterRange(IDeviceCapabilities deviceCapabilities, IChannelParameters channelParameters,
            ICounterParameters counterParameters)
        {
            // First throws InvalidOperationException when no member lists the source, and the cast
            // needs that member to implement this namespace's ICounterCapabilities. When several
            // members list the source, list order decides which one answers.
            return ((ICounterCapabilities)CounterCapabilitiesList.First(cc => cc.Sources.Contains(channelParameters.Source)))
                .GetCounterRange(deviceCapabilities, channelParameters, counterParameters);
        }
    }
}
