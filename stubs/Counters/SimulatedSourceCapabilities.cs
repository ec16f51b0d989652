// Stand-in for the counter hardware and its driver: what one counter of a device can do.
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.CounterInput;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using CI = NationalInstruments.InstrumentFramework.CounterInput;

namespace SimulatedCounters
{
    /// <summary>
    /// One counter of a <see cref="SimulatedCounterDevice"/>. Its 32-bit count register and its
    /// timebase rate R set the ranges.
    /// </summary>
    public sealed class SimulatedSourceCapabilities : CI.ISourceCapabilities
    {
        /// <summary>
        /// 2^32, the number of states of the 32-bit count register.
        /// </summary>
        public const double CountStates = 4294967296.0;

        public SimulatedSourceCapabilities(SimulatedCounterDevice device, string source)
        {
            Device = device;
            Source = source;
        }

        public SimulatedCounterDevice Device { get; }

        public string Source { get; }

        public double TimebaseRate => Device.TimebaseRate(Source);

        public MeasurementType DefaultMeasurementType => MeasurementType.Frequency;

        public IRange DefaultCountRange => CreateRange(0.0, CountStates - 1.0, Units.NoUnits);

        public IEnumerable<ActiveEdge> SupportedActiveEdges => new[] { ActiveEdge.RisingEdge, ActiveEdge.FallingEdge };

        public IEnumerable<CountDirection> SupportedCountDirections => new[] { CountDirection.CountUp, CountDirection.CountDown };

        public IEnumerable<ControlType> SupportedCountDirectionControlTypes => new[] { ControlType.UserControlled, ControlType.ExternallyControlled };

        public IEnumerable<ControlType> SupportedResetControlTypes => new[] { ControlType.UserControlled, ControlType.ExternallyControlled };

        /// <summary>
        /// Frequency [R/2^32, R/2] Hz; pulse width [2/R, 2^32/R] s or [2, 2^32] ticks; duty cycle
        /// [0, 100] %; event count [0, 2^32-1]; encoders ±1e6 m, ±1e6 rev, ±1e3 m/s or ±1e4 rev/s in
        /// the asked unit. None, Base, NotApplicable or a unit the type does not offer mean the
        /// type's default unit.
        /// </summary>
        public IRange RangeForMeasurementType(MeasurementType measurementType, Units units = Units.NotApplicable)
        {
            var resolved = SimulatedCounterDevice.ResolveUnits(measurementType, units);
            double rate = TimebaseRate;
            switch (measurementType)
            {
                case MeasurementType.Frequency:
                    return CreateRange(rate / CountStates, rate / 2.0, resolved);
                case MeasurementType.PulseWidth:
                    return CreateRange(
                        UnitConverterUtility.ConvertTimeUnits(Units.Seconds, resolved, 2.0 / rate, rate),
                        UnitConverterUtility.ConvertTimeUnits(Units.Seconds, resolved, CountStates / rate, rate),
                        resolved);
                case MeasurementType.DutyCycle:
                    return CreateRange(0.0, 100.0, resolved);
                case MeasurementType.EventCounter:
                    return CreateRange(0.0, CountStates - 1.0, resolved);
                case MeasurementType.LinearPosition:
                    return Symmetric(UnitConverterUtility.ConvertDistanceUnits(Units.Meter, resolved, 1e6), resolved);
                case MeasurementType.AngularPosition:
                    return Symmetric(UnitConverterUtility.ConvertAngleUnits(Units.Revolution, resolved, 1e6), resolved);
                case MeasurementType.LinearVelocity:
                    return Symmetric(UnitConverterUtility.ConvertVelocityUnits(Units.MetersPerSecond, resolved, 1e3), resolved);
                default:
                    return Symmetric(UnitConverterUtility.ConvertAngularVelocityUnits(Units.RevolutionsPerSecond, resolved, 1e4), resolved);
            }
        }

        private static IRange Symmetric(double limit, Units units)
        {
            return CreateRange(-limit, limit, units);
        }

        private static IRange CreateRange(double minimum, double maximum, Units units)
        {
            return RangeFactory.CreateDoubleRange(minimum, maximum, UnitsFactory.CreateMetricUnits(units), null);
        }
    }
}
