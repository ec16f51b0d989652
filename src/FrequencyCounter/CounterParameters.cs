namespace NationalInstruments.InstrumentFramework.CounterInput.FrequencyCounter
{
    /// <summary>
    /// The CounterParameters for this measurement type.
    /// </summary>
    public class CounterParameters : CounterInput.CounterParameters
    {
        /// <summary>
        /// Constructs a CounterParameters object
        /// </summary>
        /// <param name="minimum">
        /// The expected measured frequency minimum.
        /// When Measurement Type=Frequency, specifies the expected minimum frequency.
        /// </param>
        /// <param name="maximum">
        /// The expected measured frequency maximum.
        /// When Measurement Type=Frequency, specifies the expected maximum frequency.
        /// </param>
        /// <param name="units">The Units of the measured values.</param>
        public CounterParameters(double minimum, double maximum, Units units)
            : base(MeasurementType.Frequency, minimum, maximum, units)
        {
        }

        /// <summary>
        /// Parameters for the frequency measurement type that take only the base defaults. They are
        /// used by DefaultCounterParameters.
        /// </summary>
        internal CounterParameters()
            : base(MeasurementType.Frequency)
        {
        }
    }
}
