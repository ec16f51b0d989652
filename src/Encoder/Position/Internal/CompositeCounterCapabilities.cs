/*
 * Combines several position-encoder capability sets and answers a range query by delegating it to
 * the first set that lists the channel's source.
 */
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.Internal
{
    internal sealed class CompositeCounterCapabilities : CounterInput.Internal.CompositeCounterCapabilities, ICounterCapabilities
	{
        #region Constructor
        public CompositeCounterCapabilities(IEnumerable<CounterInput.ICounterCapabilities> counterCapabilitiesList) : base(counterCapabilitiesList)
        {}
        #endregion

        #region Public Methods
        public IRange GetCounterRange(IDeviceCapabilities deviceCapabilities, IChannelParameters channelParameters, ICounterParameters counterParameters)
        {
            // First throws when no entry lists the source, and when several do, the earliest in
            // list order wins. The matched entry must implement the position ICounterCapabilities,
            // or the cast throws.
            return ((ICounterCapabilities)CounterCapabilitiesList.First(cc => cc.Sources.Contains(channelParameters.Source))).GetCounterRange(deviceCapabilities, channelParameters, counterParameters);
        }
        #endregion
	}
}
