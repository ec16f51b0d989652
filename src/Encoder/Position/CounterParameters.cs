using System;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position
{
    /// <summary>
    /// [CounterParameters] Represents the parameters for position Encoder.
    /// </summary>
    public sealed class CounterParameters : CounterInput.Encoder.CounterParameters
    {
        /// <summary>
        /// [CounterParameters] Specifies the initial position.
        /// </summary>
        public double InitialPosition { get; private set; }
        /// <summary>
        /// [CounterParameters] Specifies whether ZIndex should be used.
        /// </summary>
        public bool ZIndexEnabled { get; private set; }
        /// <summary>
        /// [CounterParameters] Specifies the Z phase terminal to connect to this digital logic source.
        /// </summary>
        public string TerminalZ { get; private set; }
        /// <summary>
        /// [CounterParameters] Specifies the Z phase terminal source.
        /// </summary>
        public TerminalSource TerminalSourceZ { get; private set; }
        /// <summary>
        /// [CounterParameters] Specifies the position value at which the counter resets.
        /// </summary>
        public double ZValue { get; private set; }
        /// <summary>
        /// [CounterParameters] Returns the Z phase state at which the counter resets.
        /// </summary>
        [Obsolete("This property is deprecated and will be removed in a future version. The Z phase state is now measured during counter startup so that it is compatible with what the counter is currently reading. We recommend upgrading to the latest version of driver plugins and no longer use this property.")]
        public ZPhase ZPhase { get; private set; }

        /// <summary>
        /// [CounterParameters] Represents the parameters for position Encoder.
        /// </summary>
        /// <param name="measurementType">[CounterParameters] Specifies measurement type.</param>
        /// <param name="minimum">[CounterParameters] Specifies the minimum measurement range (physical unit value).</param>
        /// <param name="maximum">[CounterParameters] Specifies the maximum measurement range (physical unit value).</param>
        /// <param name="units">[CounterParameters] Specifies the unit for the measurement range.</param>
        /// <param name="pulseRatio">[CounterParameters] Specifies the number of encoder pulses per physical unit value.</param>
        /// <param name="decodingType">[CounterParameters] Specifies the encoder signal type.</param>
        /// <param name="initialPosition">[CounterParameters] Specifies the initial position.</param>
        /// <param name="zIndexEnabled">[CounterParameters] Specifies whether ZIndex should be used.</param>
        /// <param name="terminalSourceZ">[CounterParameters] Specifies the Z phase terminal source.</param>
        /// <param name="terminalZ">[CounterParameters] Specifies the Z phase terminal to connect to this digital logic source.</param>
        /// <param name="zValue">[CounterParameters] Specifies the position value at which the counter resets.</param>
        /// <param name="zPhase">[CounterParameters] Returns the Z phase state at which the counter resets.</param>
        public CounterParameters(MeasurementType measurementType, double minimum, double maximum, Units units, double pulseRatio, DecodingType decodingType, double initialPosition, bool zIndexEnabled, TerminalSource terminalSourceZ, string terminalZ, double zValue, ZPhase zPhase) : base(measurementType, minimum, maximum, units, pulseRatio, decodingType)
        {
            // Stored unchanged, with no range or null checks.
            InitialPosition = initialPosition;
            ZIndexEnabled = zIndexEnabled;
            TerminalSourceZ = terminalSourceZ;
            // May be null; it is stored as passed in.
            TerminalZ = terminalZ;
            ZValue = zValue;
            // Still set so that callers reading the obsolete property get the value passed in.
            ZPhase = zPhase;
        }
    }
}
