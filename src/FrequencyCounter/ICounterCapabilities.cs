namespace NationalInstruments.InstrumentFramework.CounterInput.FrequencyCounter
{
    /// <summary>
    /// Describes frequency counter capabilities.
    /// </summary>
    public interface ICounterCapabilities : CounterInput.ICounterCapabilities
    {
        /// <summary>
        /// Gets the frequency counter range.
        /// </summary>
        /// <param name="deviceCapabilities">The device capabilities.</param>
        /// <param name="channelParameters">The channel parameters.</param>
        /// <param name="counterParameters">The counter parameters.</param>
        IRange GetCounterRange(IDeviceCapabilities deviceCapabilities, IChannelParameters channelParameters, ICounterParameters counterParameters);
    }
}
