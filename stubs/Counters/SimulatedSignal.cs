// Stand-in for the counter hardware and its driver: the square-wave input that the counters see.

namespace SimulatedCounters
{
    /// <summary>
    /// A square wave seen by every counter of a device. An encoder sees it as its A/B pulses, one
    /// pulse per cycle. Each cycle starts with a rising edge at k / Frequency and falls at
    /// (k + DutyCycle) / Frequency.
    /// </summary>
    public sealed class SimulatedSignal
    {
        public SimulatedSignal(double frequency = 1000.0, double dutyCycle = 0.5)
        {
            Frequency = frequency;
            DutyCycle = dutyCycle;
        }

        /// <summary>
        /// Gets or sets the frequency in hertz.
        /// </summary>
        public double Frequency { get; set; }

        /// <summary>
        /// Gets or sets the fraction of each cycle that the signal is high, from 0 to 1.
        /// </summary>
        public double DutyCycle { get; set; }

        /// <summary>
        /// Gets the time the signal is high in each cycle, in seconds.
        /// </summary>
        public double HighTime => DutyCycle / Frequency;

        /// <summary>
        /// Gets the time the signal is low in each cycle, in seconds.
        /// </summary>
        public double LowTime => (1.0 - DutyCycle) / Frequency;
    }
}
