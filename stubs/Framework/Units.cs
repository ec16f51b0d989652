// Stand-in for the instrument-framework host program: units, unit labels and ranges.
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework
{
    public enum Units
    {
        None,
        NoUnits,
        Base,
        NotApplicable,
        Hertz,
        Seconds,
        Ticks,
        Percent,
        Degree,
        Radian,
        Revolution,
        Meter,
        Millimeter,
        Inch,
        MetersPerPulse,
        InchesPerPulse,
        MetersPerSecond,
        InchesPerSecond,
        DegreesPerSecond,
        RadiansPerSecond,
        RevolutionsPerSecond
    }

    public interface IUnits
    {
        Units Kind { get; }

        string Units { get; }

        string BaseUnits { get; }
    }

    public interface IRange
    {
        double Minimum { get; }

        double Maximum { get; }

        IUnits Units { get; }
    }

    public static class UnitsFactory
    {
        public static IUnits CreateMetricUnits(Units units)
        {
            return new MetricUnits(units);
        }

        public static IUnits CreateIntegerUnits(Units units)
        {
            return new MetricUnits(units);
        }

        private sealed class MetricUnits : IUnits
        {
            public MetricUnits(Units kind)
            {
                Kind = kind;
            }

            public Units Kind { get; }

            public string Units => UnitsText.Label(Kind);

            public string BaseUnits => UnitsText.BaseLabel(Kind);
        }
    }

    public static class RangeFactory
    {
        public static IRange CreateDoubleRange(double minimum, double maximum, IUnits units, object coercionPolicy)
        {
            return new DoubleRange { Minimum = minimum, Maximum = maximum, Units = units };
        }

        private sealed class DoubleRange : IRange
        {
            public double Minimum { get; set; }

            public double Maximum { get; set; }

            public IUnits Units { get; set; }
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Converters
{
    /// <summary>
    /// Display labels of the units, and the base (SI) unit each one is measured against.
    /// </summary>
    public static class UnitsText
    {
        private static readonly Dictionary<Units, (string Label, string Base)> Labels = new Dictionary<Units, (string, string)>
        {
            { Units.None, ("", "") },
            { Units.NoUnits, ("", "") },
            { Units.Base, ("", "") },
            { Units.NotApplicable, ("", "") },
            { Units.Hertz, ("Hz", "Hz") },
            { Units.Seconds, ("s", "s") },
            { Units.Ticks, ("Ticks", "Ticks") },
            { Units.Percent, ("%", "%") },
            { Units.Degree, ("deg", "rad") },
            { Units.Radian, ("rad", "rad") },
            { Units.Revolution, ("rev", "rad") },
            { Units.Meter, ("m", "m") },
            { Units.Millimeter, ("mm", "m") },
            { Units.Inch, ("in", "m") },
            { Units.MetersPerPulse, ("m/pulse", "m") },
            { Units.InchesPerPulse, ("in/pulse", "m") },
            { Units.MetersPerSecond, ("m/s", "m/s") },
            { Units.InchesPerSecond, ("in/s", "m/s") },
            { Units.DegreesPerSecond, ("deg/s", "rad/s") },
            { Units.RadiansPerSecond, ("rad/s", "rad/s") },
            { Units.RevolutionsPerSecond, ("rev/s", "rad/s") },
        };

        public static string Label(Units units) => Labels[units].Label;

        public static string BaseLabel(Units units) => Labels[units].Base;
    }
}
