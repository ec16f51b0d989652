// Stand-in for the counter hardware and its driver: the driver that configures and reads counters.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.CounterInput;
using NationalInstruments.InstrumentFramework.CounterInput.Encoder;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.Timing;
using CI = NationalInstruments.InstrumentFramework.CounterInput;

namespace SimulatedCounters
{
    /// <summary>
    /// Keeps the configured counters by channel name and reads them from their device's signal on a
    /// simulated acquisition clock: sample n (1-based over the acquisition) is at n / sample rate
    /// seconds. Any configuration, Abort or ClearConfiguration ends the acquisition, so the next
    /// Read starts a new one at sample 0 and every count starts over.
    /// </summary>
    public sealed class SimulatedCounterDriver : CI.IDriverOperations
    {
        private readonly List<KeyValuePair<IChannelParameters, ICounterParameters>> counters = new List<KeyValuePair<IChannelParameters, ICounterParameters>>();
        private DateTime acquisitionStart;

        public SimulatedCounterDriver(IDeviceManager deviceManager)
        {
            DeviceManager = deviceManager;
        }

        public IDeviceManager DeviceManager { get; }

        /// <summary>
        /// Gets the configured channel names, in configuration order.
        /// </summary>
        public IEnumerable<string> ConfiguredCounters => counters.Select(pair => pair.Key.Name).ToList();

        public TimingType TimingType { get; private set; }

        public TimingMode TimingMode { get; private set; }

        /// <summary>
        /// Gets the configured sample rate in hertz; 0 until ConfigureSampleTiming is called.
        /// </summary>
        public double SampleRate { get; private set; }

        /// <summary>
        /// Gets the configured samples per read; 0 until ConfigureSampleTiming is called.
        /// </summary>
        public long SamplesPerRead { get; private set; }

        public bool IsAcquiring { get; private set; }

        /// <summary>
        /// Gets the number of samples read so far in the current acquisition.
        /// </summary>
        public long SamplesRead { get; private set; }

        /// <summary>
        /// Keeps the pair under channelParameters.Name; a name configured again keeps its place.
        /// </summary>
        public void ConfigureCounter(IChannelParameters channelParameters, ICounterParameters counterParameters, IUpdateInformation updateInformation)
        {
            var pair = new KeyValuePair<IChannelParameters, ICounterParameters>(channelParameters, counterParameters);
            int index = IndexOf(channelParameters.Name);
            if (index < 0)
            {
                counters.Add(pair);
            }
            else
            {
                counters[index] = pair;
            }

            IsAcquiring = false;
        }

        /// <summary>
        /// A name never configured answers enabled = false and Frequency.
        /// </summary>
        public void QueryCounter(string counterName, out bool enabled, out MeasurementType measurementType)
        {
            int index = IndexOf(counterName);
            enabled = index >= 0 && counters[index].Key.Enabled;
            measurementType = index >= 0 ? counters[index].Value.MeasurementType : MeasurementType.Frequency;
        }

        /// <summary>
        /// Answers the kept objects; for PulseWidth the counter parameters carry the timebase rate of
        /// the counter.
        /// </summary>
        public void QueryCounter(string counterName, MeasurementType measurementType, out IChannelParameters channelParameters, out ICounterParameters counterParameters)
        {
            int index = IndexOf(counterName);
            if (index < 0)
            {
                throw new ArgumentException("The counter '" + counterName + "' is not configured.", nameof(counterName));
            }

            channelParameters = counters[index].Key;
            counterParameters = counters[index].Value;
            if (measurementType == MeasurementType.PulseWidth)
            {
                var kept = counterParameters as CI.PulseWidth.CounterParameters;
                var device = DeviceManager.GetDeviceCapabilitiesForSource(channelParameters.Source) as SimulatedCounterDevice;
                double timebaseRate = device != null ? device.TimebaseRate(channelParameters.Source) : (kept?.TimebaseRate ?? 0.0);
                counterParameters = new CI.PulseWidth.CounterParameters(counterParameters.Minimum, counterParameters.Maximum,
                    counterParameters.Units, kept?.ActiveEdge ?? ActiveEdge.RisingEdge, timebaseRate);
            }
        }

        public void ConfigureSampleTiming(TimingType timingType, TimingMode timingMode, double sampleRate, long samplesPerRead)
        {
            TimingType = timingType;
            TimingMode = timingMode;
            SampleRate = sampleRate;
            SamplesPerRead = samplesPerRead;
            IsAcquiring = false;
        }

        public void QuerySampleTiming(out double sampleRate, out long samplesPerRead)
        {
            sampleRate = SampleRate;
            samplesPerRead = SamplesPerRead;
        }

        public void Abort()
        {
            IsAcquiring = false;
        }

        public void ClearConfiguration()
        {
            counters.Clear();
            IsAcquiring = false;
        }

        /// <summary>
        /// Reads sampleCount samples of every enabled counter, continuing the current acquisition or
        /// starting a new one at DateTime.UtcNow. The sample rate is timingOperations.SampleRate, or
        /// the configured one when timingOperations is null.
        /// </summary>
        public void Read(ITimingOperations timingOperations, long sampleCount, out string[] counterNames, out DateTime startTime, out double sampleIntervalInSeconds, out double[][] samples)
        {
            double rate = timingOperations != null ? timingOperations.SampleRate : SampleRate;
            var enabled = counters.Where(pair => pair.Key.Enabled).ToList();
            var devices = enabled.Select(pair => AvailableDevice(pair.Key.Source)).ToList();

            if (!IsAcquiring)
            {
                IsAcquiring = true;
                SamplesRead = 0;
                acquisitionStart = DateTime.UtcNow;
            }

            sampleIntervalInSeconds = 1.0 / rate;
            startTime = acquisitionStart + TimeSpan.FromSeconds(SamplesRead * sampleIntervalInSeconds);
            counterNames = enabled.Select(pair => pair.Key.Name).ToArray();
            samples = new double[enabled.Count][];
            for (int i = 0; i < enabled.Count; i++)
            {
                samples[i] = new double[sampleCount];
                for (long s = 0; s < sampleCount; s++)
                {
                    samples[i][s] = Sample(devices[i], enabled[i].Key, enabled[i].Value, SamplesRead + s + 1, rate);
                }
            }

            SamplesRead += sampleCount;
        }

        /// <summary>
        /// The value of a counter at sample n, which is at t = n / rate seconds.
        /// </summary>
        private static double Sample(SimulatedCounterDevice device, IChannelParameters channelParameters, ICounterParameters counterParameters, long n, double rate)
        {
            var signal = device.Signal;
            double f = signal.Frequency;
            double cycles = f * n / rate;
            var type = counterParameters.MeasurementType;
            var units = SimulatedCounterDevice.ResolveUnits(type, counterParameters.Units);
            switch (type)
            {
                case MeasurementType.Frequency:
                    return f;
                case MeasurementType.DutyCycle:
                    return signal.DutyCycle * 100.0;
                case MeasurementType.PulseWidth:
                    var pulseWidth = counterParameters as CI.PulseWidth.CounterParameters;
                    double seconds = (pulseWidth?.ActiveEdge ?? ActiveEdge.RisingEdge) == ActiveEdge.RisingEdge ? signal.HighTime : signal.LowTime;
                    return UnitConverterUtility.ConvertTimeUnits(Units.Seconds, units, seconds, device.TimebaseRate(channelParameters.Source));
                case MeasurementType.EventCounter:
                    return EventCount(counterParameters as CI.EventCounter.CounterParameters, cycles, signal.DutyCycle);
            }

            var encoder = counterParameters as CI.Encoder.CounterParameters;
            double pulseRatio = encoder?.PulseRatio ?? device.DefaultPulseRatioForMeasurementType(type);
            switch (type)
            {
                case MeasurementType.LinearVelocity:
                    return f * pulseRatio;
                case MeasurementType.AngularVelocity:
                    return UnitConverterUtility.ConvertAngularVelocityUnits(Units.RevolutionsPerSecond, units, f / pulseRatio);
            }

            double factor = DecodingFactor(encoder?.DecodingType ?? device.DefaultDecodingTypeForEncoderMeasurementType());
            double pulses = Floor(cycles * factor) / factor;
            double initialPosition = (counterParameters as CI.Encoder.Position.CounterParameters)?.InitialPosition ?? 0.0;
            return type == MeasurementType.LinearPosition
                ? initialPosition + pulses * pulseRatio
                : initialPosition + UnitConverterUtility.ConvertAngleUnits(Units.Revolution, units, pulses / pulseRatio);
        }

        /// <summary>
        /// Rising edges are at k / f and falling edges at (k + duty) / f, k = 0, 1, ...; the count
        /// is the initial count plus (up) or minus (down) the active edges seen so far.
        /// </summary>
        private static double EventCount(CI.EventCounter.CounterParameters parameters, double cycles, double dutyCycle)
        {
            bool rising = (parameters?.ActiveEdge ?? ActiveEdge.RisingEdge) == ActiveEdge.RisingEdge;
            double edges = Math.Max(0.0, Floor(rising ? cycles : cycles - dutyCycle) + 1.0);
            double initialCount = parameters?.InitialCount ?? 0u;
            return (parameters?.CountDirection ?? CountDirection.CountUp) == CountDirection.CountUp
                ? initialCount + edges
                : initialCount - edges;
        }

        private static double DecodingFactor(DecodingType decodingType)
        {
            switch (decodingType)
            {
                case DecodingType.X2:
                    return 2.0;
                case DecodingType.X4:
                    return 4.0;
                default:
                    return 1.0;
            }
        }

        /// <summary>
        /// Floor that counts an edge falling exactly on a sample despite rounding in f * n / rate.
        /// </summary>
        private static double Floor(double value)
        {
            return Math.Floor(value + 1e-12 * Math.Max(1.0, Math.Abs(value)));
        }

        private SimulatedCounterDevice AvailableDevice(string source)
        {
            var device = DeviceManager.GetDeviceCapabilitiesForSource(source) as SimulatedCounterDevice;
            if (device == null || !DeviceManager.IsSourceAvailable(source))
            {
                throw new InvalidOperationException("The device of counter '" + source + "' is not present.");
            }

            return device;
        }

        private int IndexOf(string name)
        {
            return counters.FindIndex(pair => pair.Key.Name == name);
        }
    }
}
