// Stand-in for the counter hardware and its driver: the square-wave input that the counters see.
using System;

namespace SimulatedCounters
{
    /// <summary>
    /// A square wave seen by every counter of a device. An encoder sees it as its A/B pulses, one
    /// pulse per cycle. Each cycle starts with a rising edge at k / Frequency and falls at
    /// (k + DutyCycle) / Frequency.
    /// </summary>
    public sealed class SimulatedSignal
    {
        private double frequency;
        private double dutyCycle;

        public SimulatedSignal(double frequency = 1000.0, double dutyCycle = 0.5)
        {
            Frequency = frequency;
            DutyCycle = dutyCycle;
        }

        /// <summary>
        /// Gets or sets the frequency in hertz; it must be above zero.
        /// </summary>
        public double Frequency
        {
            get { return frequency; }
            set
            {
                if (!(value > 0.0) || double.IsInfinity(value))
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, "The frequency must be a finite number above zero.");
                }

                frequency = value;
            }
        }

        /// <summary>
        /// Gets or sets the fraction of each cycle that the signal is high, from 0 to 1.
        /// </summary>
        public double DutyCycle
        {
            get { return dutyCycle; }
            set
            {
                if (!(value >= 0.0 && value <= 1.0))
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, "The duty cycle must be between 0 and 1.");
                }

                dutyCycle = value;
            }
        }

        /// <summary>
        /// Gets the time the signal is high in each cycle, in seconds.
        /// </summary>
        public double HighTime => dutyCycle / frequency;

        /// <summary>
        /// Gets the time the signal is low in each cycle, in seconds.
        /// </summary>
        public double LowTime => (1.0 - dutyCycle) / frequency;
    }
}
