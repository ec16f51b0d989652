/*
 * Duty-cycle counter parameters: both constructors fix the measurement type to DutyCycle, and the
 * internal one passes no minimum, maximum or units to the base.
 */
namespace NationalInstruments.InstrumentFramework.CounterInput.DutyCycle
{
    public class CounterParameters : NationalInstruments.InstrumentFramework.CounterInput.CounterParameters
    {
        public CounterParameters(double minimum, double maximum, Units units)
            : base(MeasurementType.DutyCycle, minimum, maximum, units)
        { }

        internal CounterParameters()
            : base(MeasurementType.DutyCycle)
        { }
    }
}
