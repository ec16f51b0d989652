namespace NationalInstruments.InstrumentFramework.CounterInput.EventCounter
{
    /// <summary>
    /// Represents the counter parameters.
    /// </summary>
    public class CounterParameters : CounterInput.CounterParameters
    {
        /// <summary>
        /// Constructs a CounterParameters object
        /// </summary>
        /// <param name="minimum">
        /// The expected measured event count minimum.
        /// When Measurement Type=Event Counter, specifies the expected minimum event count.
        /// </param>
        /// <param name="maximum">
        /// The expected measured event count maximum.
        /// When Measurement Type=Event Counter, specifies the expected maximum event count.
        /// </param>
        /// <param name="units">The Units of the measured value.</param>
        /// <param name="activeEdge">The active edge when the counter increments.</param>
        /// <param name="initialCount">The value from which the counter begins counting.</param>
        /// <param name="countDirection">The direction the counter counts. This configuration is ignored if countDirectionControl is set to UserControlled.</param>
        /// <param name="countDirectionControl">Specifies whether to configure the counter direction by using the countDirection or countDirectionTerminal properties.</param>
        /// <param name="countDirectionTerminal">
        /// Specifies the terminal whose state determines whether the counter counts up or down when countDirectionControl is set to SourceTerminal.
        /// If this parameter is unspecified, the counter uses the default countDirection value.
        /// </param>
        /// <param name="resetControl">Specifies whether to configure the counter reset dynamically by using the ResetTerminal</param>
        /// <param name="enableReset">Determines whether to enable resetting the counter. Defaults to False (disabled).</param>
        /// <param name="resetTerminal">
        /// Specifies the terminal which resets the counter.
        /// If this parameter is unspecified, the counter does not reset.
        /// </param>
        public CounterParameters(double minimum, double maximum, Units units, ActiveEdge activeEdge, long initialCount, CountDirection countDirection, ControlType countDirectionControl, string countDirectionTerminal, ControlType resetControl, bool enableReset, string resetTerminal)
            : base(MeasurementType.EventCounter, minimum, maximum, units)
        {
            ActiveEdge = activeEdge;
            // The cast to uint is unchecked, so a negative count wraps around. For example, -1
            // becomes 4294967295, and values above the uint range keep only their lower 32 bits.
            InitialCount = (uint)initialCount;
            CountDirection = countDirection;
            CountDirectionControl = countDirectionControl;
            CountDirectionTerminal = countDirectionTerminal;
            ResetControl = resetControl;
            EnableReset = enableReset;
            ResetTerminal = resetTerminal;
        }

        /// <summary>
        /// The defaults are an unbounded range, base units, the rising edge, counting up from 0,
        /// direction and reset under user control, reset disabled, and empty terminal names.
        /// </summary>
        internal CounterParameters()
            : this(double.NegativeInfinity, double.PositiveInfinity, Units.Base, ActiveEdge.RisingEdge, 0, CountDirection.CountUp, ControlType.UserControlled, string.Empty, ControlType.UserControlled, false, string.Empty)
        {
        }

        /// <summary>
        /// Gets the active edge on which the counter increments.
        /// </summary>
        public ActiveEdge ActiveEdge { get; private set; }

        /// <summary>
        /// Gets the value from which the counter begins counting.
        /// This parameter uses the maximum count of the counter as an unsigned number.
        /// </summary>
        public uint InitialCount { get; private set; }

        /// <summary>
        /// Determines whether to configure the direction of the event counter by using CountDirection or CountDirectionTerminal properties.
        /// If this parameter is set to SourceTerminal, the counter's count direction is dynamically configured using the specified CountDirectionTerminal.
        /// </summary>
        public ControlType CountDirectionControl { get; private set; }

        /// <summary>
        /// Determines the direction for the counter, either Up or Down.
        /// This configuration is ignored if CountDirectionControl is set to SourceTerminal.
        /// </summary>
        public CountDirection CountDirection { get; private set; }

        /// <summary>
        /// Specifies the terminal whose state determines whether the counter counts up or down.
        /// </summary>
        public string CountDirectionTerminal { get; private set; }

        /// <summary>
        /// Determines whether to configure the reset property of the event counter dynamically by using
        /// the specified ResetTerminal when a software start trigger completes.
        /// Setting this parameter to SourceTerminal resets the counter when the specified ResetTerminal has 
        /// a rising edge.
        /// </summary>
        public ControlType ResetControl { get; private set; }

        /// <summary>
        /// The enabled reset for the counter. If enabled, the counter resets when a rising edge appears on the ResetTerminal defined.
        /// </summary>
        public bool EnableReset { get; private set; }

        /// <summary>
        /// Determines the terminal which resets the current count. If unspecified, the counter is not reset.
        /// </summary>
        public string ResetTerminal { get; private set; }
    }
}
