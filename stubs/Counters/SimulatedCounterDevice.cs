// Stand-in for the counter hardware and its driver: a counter device and what it can do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.CounterInput;
using NationalInstruments.InstrumentFramework.CounterInput.Encoder;
using NationalInstruments.InstrumentFramework.Timing;
using CI = NationalInstruments.InstrumentFramework.CounterInput;
using NI = NationalInstruments.InstrumentFramework;

namespace SimulatedCounters
{
    /// <summary>
    /// A counter device named like "Dev1" with counters "Dev1/ctr0".."Dev1/ctr{N-1}" and terminals
    /// "/Dev1/PFI0".."/Dev1/PFI{3N-1}". Every counter sees the same <see cref="Signal"/>.
    /// </summary>
    public sealed class SimulatedCounterDevice : CI.IDeviceCapabilities
    {
        public const string ModelName = "Simulated Counter Device";

        /// <summary>
        /// Units per measurement type; the first one is the default.
        /// </summary>
        private static readonly Dictionary<MeasurementType, NI.Units[]> UnitsByType = new Dictionary<MeasurementType, NI.Units[]>
        {
            { MeasurementType.EventCounter, new[] { NI.Units.NoUnits } },
            { MeasurementType.Frequency, new[] { NI.Units.Hertz } },
            { MeasurementType.DutyCycle, new[] { NI.Units.Percent } },
            { MeasurementType.PulseWidth, new[] { NI.Units.Seconds, NI.Units.Ticks } },
            { MeasurementType.LinearPosition, new[] { NI.Units.Millimeter, NI.Units.Meter, NI.Units.Inch } },
            { MeasurementType.AngularPosition, new[] { NI.Units.Radian, NI.Units.Degree, NI.Units.Revolution } },
            { MeasurementType.LinearVelocity, new[] { NI.Units.InchesPerSecond, NI.Units.MetersPerSecond } },
            { MeasurementType.AngularVelocity, new[] { NI.Units.RevolutionsPerSecond, NI.Units.RadiansPerSecond, NI.Units.DegreesPerSecond } },
        };

        private readonly Dictionary<int, double> timebaseRates = new Dictionary<int, double>();

        public SimulatedCounterDevice(string name = "Dev1", int counterCount = 4, SimulatedSignal signal = null)
        {
            Name = name;
            CounterCount = counterCount;
            Signal = signal ?? new SimulatedSignal();
        }

        /// <summary>
        /// Gets every measurement type, in the order of the enum.
        /// </summary>
        public static IReadOnlyList<MeasurementType> AllMeasurementTypes { get; } = Enum.GetValues<MeasurementType>();

        public string Name { get; }

        /// <summary>
        /// Gets or sets the number of counters.
        /// </summary>
        public int CounterCount { get; set; }

        public SimulatedSignal Signal { get; set; }

        /// <summary>
        /// Gets or sets the measurement types the device supports; all eight by default.
        /// </summary>
        public IEnumerable<MeasurementType> SupportedMeasurementTypes { get; set; } = AllMeasurementTypes;

        /// <summary>
        /// Gets or sets whether a counter can be used by more than one channel; true by default.
        /// </summary>
        public bool AllowMultipleChannels { get; set; } = true;

        /// <summary>
        /// Gets or sets the poll interval in seconds; 0.05 by default.
        /// </summary>
        public double PollInterval { get; set; } = 0.05;

        public MeasurementType DefaultMeasurementType => MeasurementType.Frequency;

        public IEnumerable<string> Sources => Enumerable.Range(0, CounterCount).Select(CounterName).ToList();

        public string DefaultSource => CounterName(0);

        public TimingType DefaultSampleTimingType => TimingType.SampleClock;

        /// <summary>
        /// Number of PFI terminals: two per counter for A/B, and one per counter for Z.
        /// </summary>
        public int TerminalCount => 3 * CounterCount;

        /// <summary>
        /// Registers the device with the host's device manager as a counter device.
        /// </summary>
        public DeviceInformation Register(DeviceManager deviceManager)
        {
            var deviceInformation = new DeviceInformation(Name, ModelName, DeviceType.Counter, this);
            deviceManager.Register(deviceInformation);
            return deviceInformation;
        }

        public string CounterName(int counterIndex)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}/ctr{1}", Name, counterIndex);
        }

        public string TerminalName(int pfiIndex)
        {
            return string.Format(CultureInfo.InvariantCulture, "/{0}/PFI{1}", Name, pfiIndex);
        }

        /// <summary>
        /// Gets the index of a counter of this device, or -1 for a source that is not one.
        /// </summary>
        public int CounterIndex(string source)
        {
            string prefix = Name + "/ctr";
            if (source == null || !source.StartsWith(prefix, StringComparison.Ordinal))
            {
                return -1;
            }

            int index;
            string digits = source.Substring(prefix.Length);
            return digits.All(char.IsDigit) && int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out index) && index < CounterCount
                ? index
                : -1;
        }

        /// <summary>
        /// Gets the timebase rate of a counter in hertz: 100 MHz for ctr0 and ctr1, 20 MHz for the
        /// others, unless set with <see cref="SetTimebaseRate"/>.
        /// </summary>
        public double TimebaseRate(string source)
        {
            int index = CounterIndex(source);
            if (index < 0)
            {
                throw new ArgumentException("The source is not a counter of device " + Name + ".", nameof(source));
            }

            double rate;
            return timebaseRates.TryGetValue(index, out rate) ? rate : (index < 2 ? 100e6 : 20e6);
        }

        public void SetTimebaseRate(int counterIndex, double rate)
        {
            timebaseRates[counterIndex] = rate;
        }

        /// <summary>
        /// Gets the units that a value of the type is in: the asked units if the type offers them,
        /// otherwise (None, Base, NotApplicable or a foreign unit) the type's default unit.
        /// </summary>
        public static NI.Units ResolveUnits(MeasurementType measurementType, NI.Units units)
        {
            var offered = UnitsByType[measurementType];
            return offered.Contains(units) ? units : offered[0];
        }

        public NI.ISourceCapabilities CapabilitiesForSource(string source)
        {
            return CounterIndex(source) < 0 ? null : new SimulatedSourceCapabilities(this, source);
        }

        public bool SupportsMultipleChannels(string source)
        {
            return AllowMultipleChannels;
        }

        public IEnumerable<TimingType> SupportedTimingTypes(IEnumerable<IChannel> channels)
        {
            return new[] { TimingType.SampleClock };
        }

        public double GetPollInterval(string source)
        {
            return PollInterval;
        }

        public IEnumerable<MeasurementType> MeasurementTypesForSource(string source)
        {
            return CounterIndex(source) < 0 ? Enumerable.Empty<MeasurementType>() : SupportedMeasurementTypes.ToList();
        }

        public CI.ICounterCapabilities CapabilitiesForMeasurementType(MeasurementType measurementType)
        {
            if (!SupportedMeasurementTypes.Contains(measurementType))
            {
                return new DefaultCounterCapabilities();
            }

            var sources = Sources;
            var units = UnitsForMeasurementType(measurementType);
            switch (measurementType)
            {
                case MeasurementType.EventCounter:
                    return new CI.EventCounter.CounterCapabilities(sources, units);
                case MeasurementType.Frequency:
                    return new CI.FrequencyCounter.CounterCapabilities(sources, units);
                case MeasurementType.DutyCycle:
                    return new CI.DutyCycle.CounterCapabilities(sources, units);
                case MeasurementType.PulseWidth:
                    return new CI.PulseWidth.CounterCapabilities(sources, units);
                case MeasurementType.LinearPosition:
                case MeasurementType.AngularPosition:
                    return new CI.Encoder.Position.CounterCapabilities(sources, units);
                default:
                    return new CI.Encoder.Velocity.CounterCapabilities(sources, units);
            }
        }

        public IEnumerable<NI.Units> UnitsForMeasurementType(MeasurementType measurementType)
        {
            return UnitsByType[measurementType].ToList();
        }

        /// <summary>
        /// Linear position: 0.01 mm per pulse; angular types: 1024 pulses per revolution; linear
        /// velocity: 0.001 inch per pulse; other types have no pulse ratio and answer 1.
        /// </summary>
        public double DefaultPulseRatioForMeasurementType(MeasurementType measurementType)
        {
            switch (measurementType)
            {
                case MeasurementType.LinearPosition:
                    return 0.01;
                case MeasurementType.AngularPosition:
                case MeasurementType.AngularVelocity:
                    return 1024.0;
                case MeasurementType.LinearVelocity:
                    return 0.001;
                default:
                    return 1.0;
            }
        }

        public DecodingType DefaultDecodingTypeForEncoderMeasurementType()
        {
            return DecodingType.X4;
        }

        /// <summary>
        /// Encoder types: 1000 in the type's default unit (mm, rad, in/s, rev/s); other types: the
        /// top of the default counter's range.
        /// </summary>
        public double DefaultMaximumValueForEncoderMeasurementType(MeasurementType measurementType)
        {
            return IsEncoder(measurementType) ? 1000.0 : DefaultRange(measurementType).Maximum;
        }

        /// <summary>
        /// Encoder types: -1000 in the type's default unit; other types: the bottom of the default
        /// counter's range.
        /// </summary>
        public double DefaultMinimumValueForEncoderMeasurementType(MeasurementType measurementType)
        {
            return IsEncoder(measurementType) ? -1000.0 : DefaultRange(measurementType).Minimum;
        }

        public double DefaultMaximumValueForPulseWidth()
        {
            return 0.1;
        }

        public double DefaultMinimumValueForPulseWidth()
        {
            return 1e-6;
        }

        public IReadOnlyDictionary<string, string> TerminalsForSource(string source)
        {
            var terminals = new Dictionary<string, string>();
            if (CounterIndex(source) >= 0)
            {
                for (int pfi = 0; pfi < TerminalCount; pfi++)
                {
                    terminals.Add(TerminalName(pfi), "PFI" + pfi.ToString(CultureInfo.InvariantCulture));
                }
            }

            return terminals;
        }

        /// <summary>
        /// For ctrN: Terminal and TerminalA are PFI(2N), TerminalB and CountDirectionTerminal are
        /// PFI(2N+1), TerminalZ and ResetTerminal are PFI(2C+N) with C counters. Any other terminal
        /// name, or a source not of this device, gives "".
        /// </summary>
        public string DefaultTerminal(MeasurementType measurementType, string source, string terminalName)
        {
            int n = CounterIndex(source);
            if (n < 0)
            {
                return string.Empty;
            }

            switch (terminalName)
            {
                case "Terminal":
                case "TerminalA":
                    return TerminalName(2 * n);
                case "TerminalB":
                case "CountDirectionTerminal":
                    return TerminalName(2 * n + 1);
                case "TerminalZ":
                case "ResetTerminal":
                    return TerminalName(2 * CounterCount + n);
                default:
                    return string.Empty;
            }
        }

        private static bool IsEncoder(MeasurementType measurementType)
        {
            return measurementType == MeasurementType.LinearPosition || measurementType == MeasurementType.AngularPosition
                || measurementType == MeasurementType.LinearVelocity || measurementType == MeasurementType.AngularVelocity;
        }

        private IRange DefaultRange(MeasurementType measurementType)
        {
            return new SimulatedSourceCapabilities(this, DefaultSource).RangeForMeasurementType(measurementType, NI.Units.None);
        }
    }
}
