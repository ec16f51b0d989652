namespace NationalInstruments.InstrumentFramework.CounterInput.PulseWidth
{
    /// <summary>
    /// Provides parameters for a PulseWidth measurement.
    /// </summary>
    public class CounterParameters : CounterInput.CounterParameters
    {
        /// <summary>
        /// Constructs an instance from the given parameters.
        /// </summary>
        /// <param name="minimum">
        /// The minimum of the counter.
        /// </param>
        /// <param name="maximum">
        /// The maximum of the counter.
        /// </param>
        /// <param name="units">
        /// The units of the measurement.
        /// </param>
        /// <param name="activeEdge">
        /// The active edge used by the pulse width measurement algorithm.
        /// </param>
        /// <param name="timebaseRate">
        /// The timebase rate used by the pulse width measurement algorithm.
        /// </param>
        public CounterParameters(
            double minimum,
            double maximum,
            Units units,
            ActiveEdge activeEdge,
            double timebaseRate)
            : base(MeasurementType.PulseWidth, minimum, maximum, units)
        {
            ActiveEdge = activeEdge;
            TimebaseRate = timebaseRate;
        }

        internal CounterParameters()
            : base(MeasurementType.PulseWidth)
        {
            // The timebase rate is left at 0 here.
            ActiveEdge = ActiveEdge.RisingEdge;
        }

        /// <summary>
        /// Gets the active edge used by the pulse width measurement algorithm.
        /// </summary>
        public ActiveEdge ActiveEdge { get; private set; }

        /// <summary>
        /// Gets the timebase rate used by the pulse width measurement algorithm.
        /// </summary>
        public double TimebaseRate { get; private set; }
    }
}
