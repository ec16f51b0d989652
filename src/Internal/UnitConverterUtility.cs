/*
 * Converts counter values between units of one family by scaling through a base unit: radians,
 * meters, meters per second or radians per second. Each family has a table of base units per unit,
 * and its public method hands that table to the shared Convert. Time converts between seconds and
 * timebase ticks instead, using a caller-given rate. ConvertUnits takes any of these converters as
 * a delegate and applies it to an attribute's value and limits. A unit pair that is not in one
 * table comes back unchanged.
 */
using System;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    /// <summary>
    /// Converts a value from one unit to another.
    /// </summary>
    public delegate double UnitConverterDelegate(Units fromUnits, Units toUnits, double value);

    /// <summary>
    /// Conversions between the units that the counter configurations offer. Each family is converted
    /// through its base unit; a unit outside the family leaves the value as it is.
    /// </summary>
    public static class UnitConverterUtility
    {
        /// <summary>
        /// Each entry tells how many base units one of the unit makes; for example, one Degree is
        /// π/180 radians.
        /// </summary>
        private static readonly Dictionary<Units, double> RadiansPerUnit = new Dictionary<Units, double>
        {
            { Units.Radian, 1.0 },
            { Units.Degree, Math.PI / 180.0 },
            { Units.Revolution, 2.0 * Math.PI },
        };

        /// <summary>
        /// MetersPerPulse and InchesPerPulse share the factors of Meter and Inch, so they convert
        /// as plain lengths.
        /// </summary>
        private static readonly Dictionary<Units, double> MetersPerUnit = new Dictionary<Units, double>
        {
            { Units.Meter, 1.0 },
            { Units.Millimeter, 0.001 },
            { Units.Inch, 0.0254 },
            { Units.MetersPerPulse, 1.0 },
            { Units.InchesPerPulse, 0.0254 },
        };

        private static readonly Dictionary<Units, double> MetersPerSecondPerUnit = new Dictionary<Units, double>
        {
            { Units.MetersPerSecond, 1.0 },
            { Units.InchesPerSecond, 0.0254 },
        };

        private static readonly Dictionary<Units, double> RadiansPerSecondPerUnit = new Dictionary<Units, double>
        {
            { Units.RadiansPerSecond, 1.0 },
            { Units.DegreesPerSecond, Math.PI / 180.0 },
            { Units.RevolutionsPerSecond, 2.0 * Math.PI },
        };

        /// <summary>
        /// Converts between seconds and ticks of a timebase running at timebaseRate ticks per second.
        /// </summary>
        public static double ConvertTimeUnits(Units fromUnits, Units toUnits, double value, double timebaseRate)
        {
            if (fromUnits == Units.Seconds && toUnits == Units.Ticks)
            {
                // For example, 2e-6 seconds at 100e6 ticks per second gives 200 ticks.
                return value * timebaseRate;
            }

            if (fromUnits == Units.Ticks && toUnits == Units.Seconds)
            {
                return value / timebaseRate;
            }

            // Every other pair, including Seconds to Seconds, returns the value as it is.
            return value;
        }

        public static double ConvertAngleUnits(Units fromUnits, Units toUnits, double value)
        {
            return Convert(RadiansPerUnit, fromUnits, toUnits, value);
        }

        public static double ConvertDistanceUnits(Units fromUnits, Units toUnits, double value)
        {
            return Convert(MetersPerUnit, fromUnits, toUnits, value);
        }

        public static double ConvertVelocityUnits(Units fromUnits, Units toUnits, double value)
        {
            return Convert(MetersPerSecondPerUnit, fromUnits, toUnits, value);
        }

        public static double ConvertAngularVelocityUnits(Units fromUnits, Units toUnits, double value)
        {
            return Convert(RadiansPerSecondPerUnit, fromUnits, toUnits, value);
        }

        /// <summary>
        /// Converts the attribute's value, minimum and maximum, and labels it with the new units.
        /// </summary>
        public static void ConvertUnits(this IDoubleAttribute attribute, Units fromUnits, Units toUnits, UnitConverterDelegate converter)
        {
            // The same converter and unit pair scale the value and both limits, so they stay in
            // the same units as the new label.
            attribute.UpdateRangeAndValue(
                converter(fromUnits, toUnits, attribute.CurrentValue),
                converter(fromUnits, toUnits, attribute.Minimum),
                converter(fromUnits, toUnits, attribute.Maximum),
                UnitsFactory.CreateMetricUnits(toUnits));
        }

        private static double Convert(Dictionary<Units, double> baseUnitsPerUnit, Units fromUnits, Units toUnits, double value)
        {
            // Both units must be in the same table; a pair such as Degree to Meter returns the
            // value as it is.
            if (!baseUnitsPerUnit.TryGetValue(fromUnits, out double from) || !baseUnitsPerUnit.TryGetValue(toUnits, out double to))
            {
                return value;
            }

            // Multiplying by from gives base units, and dividing by to converts out of them: 180
            // Degree to Revolution is 180 × (π/180) / (2π) = 0.5.
            return value * from / to;
        }
    }
}
