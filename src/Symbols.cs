using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.CounterInput
{
    /// <summary>
    /// Describes possible active edge values.
    /// </summary>
    public enum ActiveEdge
    {
        /// <summary>
        /// The symbol associated with Rising Edge.
        /// </summary>
        RisingEdge,

        /// <summary>
        /// The symbol associated with Falling Edge.
        /// </summary>
        FallingEdge
    }

    /// <summary>
    /// Describes possible control types.
    /// </summary>
    public enum ControlType
    {
        /// <summary>
        /// Control provided by the user via a UI or an API.
        /// </summary>
        UserControlled,

        /// <summary>
        /// A terminal that is to be wired by the user.
        /// </summary>
        ExternallyControlled
    }

    /// <summary>
    /// Describes possible count directions.
    /// </summary>
    public enum CountDirection
    {
        /// <summary>
        /// The counter will count up.
        /// </summary>
        CountUp,

        /// <summary>
        /// The counter will count down.
        /// </summary>
        CountDown
    }

    /// <summary>
    /// Describes where a terminal comes from.
    /// </summary>
    public enum TerminalSource
    {
        /// <summary>
        /// The device picks its default terminal.
        /// </summary>
        Default,

        /// <summary>
        /// The user picked the terminal.
        /// </summary>
        Custom
    }

    /// <summary>
    /// Describes a channel's parameters.
    /// </summary>
    public interface IChannelParameters
    {
        /// <summary>
        /// Gets the channel name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets a value indicating whether the channel is enabled.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// Gets the counter source.
        /// </summary>
        string Source { get; }
    }

    /// <summary>
    /// Describes operations that may be performed on a Counter Input Driver.
    /// </summary>
    public interface IDriverOperations : NationalInstruments.InstrumentFramework.IDriverOperations, NationalInstruments.InstrumentFramework.Timing.IDriverOperations
    {
        /// <summary>
        /// Queries a counter configuration.
        /// </summary>
        /// <param name="counterName">The counter name in hardware.</param>
        /// <param name="enabled">Indicates whether the counter is active.</param>
        /// <param name="measurementType">The task's measurement type.</param>
        void QueryCounter(string counterName, out bool enabled, out MeasurementType measurementType);

        /// <summary>
        /// Queries a counter configuration.
        /// </summary>
        /// <param name="counterName">The counter name in hardware.</param>
        /// <param name="measurementType">The task's measurement type.</param>
        /// <param name="channelParameters">The channel parameters.</param>
        /// <param name="counterParameters">The counter parameters.</param>
        void QueryCounter(string counterName, MeasurementType measurementType, out IChannelParameters channelParameters, out ICounterParameters counterParameters);

        /// <summary>
        /// Configures a counter with the specified parameters.
        /// </summary>
        /// <param name="channelParameters">The channel parameters.</param>
        /// <param name="counterParameters">The counter parameters.</param>
        /// <param name="updateInformation">The update information.</param>
        void ConfigureCounter(IChannelParameters channelParameters, ICounterParameters counterParameters,
            IUpdateInformation updateInformation);

        /// <summary>
        /// Reads counter samples from a counter.
        /// </summary>
        /// <param name="timingOperations">The timing operations.</param>
        /// <param name="sampleCount">The number of samples.</param>
        /// <param name="counters">The counter names.</param>
        /// <param name="startTime">The time of the first measurement.</param>
        /// <param name="sampleIntervalInSeconds">The sample interval in seconds.</param>
        /// <param name="samples">The array of samples per counter.</param>
        void Read(Timing.ITimingOperations timingOperations, long sampleCount,
            out string[] counters, out DateTime startTime, out double sampleIntervalInSeconds,
            out double[][] samples);
    }

    /// <summary>
    /// Describes a counter's capabilities.
    /// </summary>
    public interface ICounterCapabilities
    {
        /// <summary>
        /// Gets the set of sources (edges) this counter can count on.
        /// </summary>
        IEnumerable<string> Sources
        {
            // Each entry is a source name that can be passed to
            // IDeviceCapabilities.MeasurementTypesForSource or TerminalsForSource.
            get;
        }

        /// <summary>
        /// Gets the units supported by this counter.
        /// </summary>
        IEnumerable<Units> Units
        {
            // Lists which units a counter may be configured with; ICounterParameters.Units is
            // expected to be one of these.
            get;
        }
    }

    /// <summary>
    /// Describes a counter's parameters.
    /// </summary>
    public interface ICounterParameters
    {
        /// <summary>
        /// Gets the measurement type, which specifies the kind of state that the edges represent.
        /// </summary>
        MeasurementType MeasurementType
        {
            // The measurement type picks which family-specific capabilities and range rules apply
            // to these parameters.
            get;
        }

        /// <summary>
        /// Gets the minimum value to be coerced.
        /// </summary>
        double Minimum
        {
            // Lower bound of the expected signal; together with Maximum it forms the interval a
            // driver value is checked against before the out-of-range warning is formatted.
            get;
        }

        /// <summary>
        /// Gets the maximum value to be coerced.
        /// </summary>
        double Maximum
        {
            // Upper bound of the expected signal; a value above it is reported with the same
            // warning text as one below Minimum.
            get;
        }

        /// <summary>
        /// Gets the units of the signal.
        /// </summary>
        Units Units
        {
            // Interpreted together with MeasurementType, since each measurement type supports its
            // own set of units.
            get;
        }
    }

    /// <summary>
    /// Describes device capabilities.
    /// </summary>
    public interface IDeviceCapabilities : NationalInstruments.InstrumentFramework.IDeviceCapabilities,
        NationalInstruments.InstrumentFramework.Timing.IDeviceCapabilities
    {
        /// <summary>
        /// Gets the default measurement type for the device.
        /// </summary>
        MeasurementType DefaultMeasurementType
        {
            // Used when a new configuration is created and no measurement type has been chosen
            // yet.
            get;
        }

        /// <summary>
        /// Gets the supported measurement types for the device.
        /// </summary>
        IEnumerable<MeasurementType> SupportedMeasurementTypes
        {
            // Configurations offered in the editor should be limited to these types.
            get;
        }

        /// <summary>
        /// Gets the supported measurement types for a given source.
        /// </summary>
        /// <param name="source">The source.</param>
        IEnumerable<MeasurementType> MeasurementTypesForSource(string source);

        /// <summary>
        /// Gets the capabilities for a given measurement type.
        /// </summary>
        /// <param name="measurementType">The measurement type.</param>
        ICounterCapabilities CapabilitiesForMeasurementType(MeasurementType measurementType);

        /// <summary>
        /// Gets the units for a given measurement type.
        /// </summary>
        /// <param name="measurementType">The measurement type.</param>
        IEnumerable<Units> UnitsForMeasurementType(MeasurementType measurementType);

        /// <summary>
        /// Gets the default pulse ratio for a given measurement type.
        /// </summary>
        /// <param name="measurementType">The measurement type.</param>
        double DefaultPulseRatioForMeasurementType(MeasurementType measurementType);

        /// <summary>
        /// Gets the default decoding type for an encoder measurement type.
        /// </summary>
        Encoder.DecodingType DefaultDecodingTypeForEncoderMeasurementType();

        /// <summary>
        /// Gets the default maximum value for an encoder measurement type.
        /// </summary>
        /// <param name="measurementType">The measurement type.</param>
        double DefaultMaximumValueForEncoderMeasurementType(MeasurementType measurementType);

        /// <summary>
        /// Gets the default minimum value for an encoder measurement type.
        /// </summary>
        /// <param name="measurementType">The measurement type.</param>
        double DefaultMinimumValueForEncoderMeasurementType(MeasurementType measurementType);

        /// <summary>
        /// Gets the default maximum value for a pulse width measurement type.
        /// </summary>
        double DefaultMaximumValueForPulseWidth();

        /// <summary>
        /// Gets the default minimum value for a pulse width measurement type.
        /// </summary>
        double DefaultMinimumValueForPulseWidth();

        /// <summary>
        /// Gets all terminals and aliases for a provided source.
        /// </summary>
        /// <param name="source">The source.</param>
        IReadOnlyDictionary<string, string> TerminalsForSource(string source);

        /// <summary>
        /// Gets the default terminal given the measurement type, source, and terminal name.
        /// </summary>
        /// <param name="measurementType">The measurement type.</param>
        /// <param name="source">The source.</param>
        /// <param name="terminalName">The terminal name.</param>
        string DefaultTerminal(MeasurementType measurementType, string source, string terminalName);
    }

    /// <summary>
    /// Describes a source capabilities.
    /// </summary>
    public interface ISourceCapabilities : NationalInstruments.InstrumentFramework.ISourceCapabilities
    {
        /// <summary>
        /// Gets the default measurement type for this source.
        /// </summary>
        MeasurementType DefaultMeasurementType
        {
            // Per-source default, which may differ from the device-wide default measurement type.
            get;
        }

        /// <summary>
        /// Gets the default count range for this source.
        /// </summary>
        IRange DefaultCountRange
        {
            // Starting count range offered before the user picks a specific measurement type or
            // units.
            get;
        }

        /// <summary>
        /// Gets the supported active edge types for this source.
        /// </summary>
        IEnumerable<ActiveEdge> SupportedActiveEdges
        {
            // Empty means no active edge can be chosen for this source.
            get;
        }

        /// <summary>
        /// Gets the set of all possible count direction settings.
        /// </summary>
        IEnumerable<CountDirection> SupportedCountDirections
        {
            // Lists which directions the counter may be set to, regardless of how the direction is
            // controlled.
            get;
        }

        /// <summary>
        /// Gets the supported control types for a given source's count direction.
        /// </summary>
        IEnumerable<ControlType> SupportedCountDirectionControlTypes
        {
            // Says whether direction is set by the user or wired to a terminal for this source.
            get;
        }

        /// <summary>
        /// Gets the supported control types for a given source's reset.
        /// </summary>
        IEnumerable<ControlType> SupportedResetControlTypes
        {
            // Says whether reset is set by the user or wired to a terminal for this source.
            get;
        }

        /// <summary>
        /// Gets the range for a measurement type and units.
        /// </summary>
        /// <param name="measurementType">The measurement type.</param>
        /// <param name="units">The units.</param>
        IRange RangeForMeasurementType(MeasurementType measurementType, Units units = Units.NotApplicable);
    }

    /// <summary>
    /// Describes possible measurement types.
    /// </summary>
    public enum MeasurementType
    {
        /// <summary>
        /// Performs a count of falling or rising edges of a signal.
        /// </summary>
        EventCounter,
        /// <summary>
        /// Measures the high time, the period of time an input signal is in the high state, and the low time, the period of time an input signal is in the low state.
        /// </summary>
        DutyCycle,
        /// <summary>
        /// Measures the frequency of a signal.
        /// </summary>
        Frequency,
        /// <summary>
        /// Calculates the linear position of a onboard encoder using the current count, the distance per pulse, and the encoder decoding type.
        /// </summary>
        LinearPosition,
        /// <summary>
        /// Calculates the linear velocity of an onboard encoder, in distance/sec, using the sampling time, the distance per pulse, and the encoder decoding type.
        /// </summary>
        LinearVelocity,
        /// <summary>
        /// Calculates the angular position of an onboard encoder in angular relative coordinates.
        /// </summary>
        AngularPosition,
        /// <summary>
        /// Calculates the angular velocity of an onboard encoder in angle/sec.
        /// </summary>
        AngularVelocity,
        /// <summary>
        /// Measures the duration of a pulse.
        /// </summary>
        PulseWidth
}
}
