using System;
using System.Text;
using System.Xml.Serialization;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position
{
    /// <summary>
    /// Enum for the Z phase used in position measurements.
    /// </summary>
    [Serializable]
    public enum ZPhase
    {
        /// <summary>
        /// Indicating that Terminal A is high, and Terminal B is high.
        /// </summary>
        AHighBHigh,
        /// <summary>
        /// Indicating that Terminal A is high, and Terminal B is low.
        /// </summary>
        AHighBLow,
        /// <summary>
        /// Indicating that Terminal A is low, and Terminal B is high.
        /// </summary>
        ALowBHigh,
        /// <summary>
        /// Indicating that Terminal A is low, and Terminal B is low.
        /// </summary>
        ALowBLow
    }
}
