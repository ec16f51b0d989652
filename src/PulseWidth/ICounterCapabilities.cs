namespace NationalInstruments.InstrumentFramework.CounterInput.PulseWidth
{
    /// <summary>
    /// Describes pulse width counter capabilities.
    /// </summary>
    public interface ICounterCapabilities : CounterInput.ICounterCapabilities
    {
        /// <summary>
        /// Gets pulse width counter's range.
        /// </summary>
        /// <param name="deviceCapabilities">The device capabilities.</param>
        /// <param name="channelParameters">The channel parameters.</param>
        /// <param name="counterParameters">The counter parameters.</param>
        IRange GetCounterRange(IDeviceCapabilities deviceCapabilities, IChannelParameters channelParameters, ICounterParameters counterParameters);
    }
}
