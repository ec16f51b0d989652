namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder
{
    public class CounterParameters : CounterInput.CounterParameters
    {
        /// <summary>
        /// Adds the pulse ratio and decoding mode to the base range and units; values are fixed
        /// once constructed.
        /// </summary>
        public CounterParameters(MeasurementType measurementType, double minimum, double maximum, Units units, double pulseRatio, DecodingType decodingType)
            : base(measurementType, minimum, maximum, units)
        {
            PulseRatio = pulseRatio;
            DecodingType = decodingType;
        }

        /// <summary>
        /// Gets the conversion ratio that converts pulses to linear distance, or pulses to angular distance.
        /// </summary>
        public double PulseRatio { get; private set; }

        /// <summary>
        /// Gets the decoding mode.
        /// </summary>
        public DecodingType DecodingType { get; private set; }
    }
}
