using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.CounterInput.Encoder.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.Documentation;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position
{
    /// <summary>
    /// [CounterCapabilities] Provides the capabilities for position encoder counters.
    /// </summary>
    [SuppressMessageUntilFalse]
    public sealed class CounterCapabilities : CounterInput.CounterCapabilities, ICounterCapabilities
    {
        #region Constructor

        /// <summary>
        /// [CounterCapabilities] Provides the capabilities for position encoder counters.
        /// /// </summary>
        /// <param name="sources">[CounterCapabilities] Indicates the sources of an encoder (e.g., Counter1).</param>
        /// <param name="units">[CounterCapabilities] Indicates the linear units (e.g., length:inch, length:millimeter).</param>
        public CounterCapabilities(IEnumerable<string> sources, IEnumerable<Units> units) : base(sources, units)
        {
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// [CounterCapabilities] Returns the range supported for a specific device given a specific channel and counter parameters.
        /// </summary>
        /// <param name="deviceCapabilities">[CounterCapabilities] The device for which the supported range is to be retrieved.</param>
        /// <param name="channelParameters">[CounterCapabilities] Counter source.</param>
        /// <param name="counterParameters">[CounterCapabilities] Measurement type and units.</param>
        /// <returns>[CounterCapabilities] The range of the counter.</returns>
        public IRange GetCounterRange(IDeviceCapabilities deviceCapabilities, IChannelParameters channelParameters, ICounterParameters counterParameters)
        {
            // The device capabilities for the channel's source give the range for this measurement
            // type and unit.
            return ((ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(channelParameters.Source)).RangeForMeasurementType(counterParameters.MeasurementType, counterParameters.Units);
        }

        #endregion
    }
}
