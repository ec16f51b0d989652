/*
 * Serves as the base for a counter measurement's settings: its measurement type, a minimum, a
 * maximum and units. A constructor sets all of them once, and they cannot be reassigned
 * afterwards.
 */
namespace NationalInstruments.InstrumentFramework.CounterInput
{
    public abstract class CounterParameters : ICounterParameters
    {
        /// <summary>
        /// Without explicit limits the range is left unbounded, with the minimum at negative
        /// infinity and the maximum at positive infinity, and the units take the enum's default
        /// value.
        /// </summary>
        public CounterParameters(MeasurementType measurementType) : 
            this(measurementType, double.NegativeInfinity, double.PositiveInfinity, default(Units))
        {
        }

        public CounterParameters(MeasurementType measurementType, double minimum, 
            double maximum, Units units)
        {
            MeasurementType = measurementType;
            Minimum = minimum;
            Maximum = maximum;
            Units = units;
        }

        public MeasurementType MeasurementType { get; private set; }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public Units Units { get; private set; }
    }
}
