using System.Text;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder
{
    /// <summary>
    /// Describes encoder counter capabilities.
    /// </summary>
    public interface ICounterCapabilities : CounterInput.ICounterCapabilities
    {
        /// <summary>
        /// Gets the encoder counters range.
        /// </summary>
        /// <param name="deviceCapabilities">The device capabilities.</param>
        /// <param name="channelParameters">The channel parameters.</param>
        /// <param name="counterParameters">The counter parameters.</param>
        IRange GetCounterRange(IDeviceCapabilities deviceCapabilities, IChannelParameters channelParameters, ICounterParameters counterParameters);
    }

    /// <summary>
    /// Describes decoding types.
    /// </summary>
    public enum DecodingType
    {
        /// <summary>
        /// Counts one pulse per encoder cycle.
        /// No direction information as well as A, B and Z signals are not used.
        /// </summary>
        TwoPulse,
        /// <summary>
        /// Counts one pulse per high-to-low or low-to-high transition on Terminal A.
        /// </summary>
        X1,
        /// <summary>
        /// Counts one pulse per high-to-low or low-to-high transition of Terminal A.
        /// </summary>
        X2,
        /// <summary>
        /// Counts one pulse per high-to-low or low-to-high transition on Terminal A and Terminal B.
        /// </summary>
        X4
    }
}
