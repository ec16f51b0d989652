/*
 * Factory for duty-cycle counters. It reports the DutyCycle measurement type and holds one
 * UIInformation, which it hands to every configuration it creates. It also wraps lists of
 * capabilities into the duty-cycle composite.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;

namespace NationalInstruments.InstrumentFramework.CounterInput.DutyCycle.Internal
{
    internal sealed class CounterFactory : ICounterFactory
    {
        public MeasurementType MeasurementType => MeasurementType.DutyCycle;

        /// <summary>
        /// Created once per factory instance, so every configuration from this factory receives the
        /// same UIInformation object.
        /// </summary>
        private readonly NationalInstruments.InstrumentFramework.CounterInput.Internal.UIInformation uiInformation =
            new NationalInstruments.InstrumentFramework.CounterInput.Internal.UIInformation(MeasurementType.DutyCycle,
                CounterGroup.BasicCounter,
                null, Resources.Strings.Input, Resources.Strings.DutyCycle);

        public NationalInstruments.InstrumentFramework.CounterInput.Internal.UIInformation UIInformation
        {
            get { return uiInformation; }
        }

        public NationalInstruments.InstrumentFramework.CounterInput.Internal.CounterConfiguration CreateConfiguration(IDeviceCapabilities deviceCapabilities)
        {
            return new CounterConfiguration(deviceCapabilities, UIInformation);
        }

        public NationalInstruments.InstrumentFramework.CounterInput.ICounterCapabilities CreateCompositeCounterCapabilities(
            IEnumerable<NationalInstruments.InstrumentFramework.CounterInput.ICounterCapabilities> counterCapabilitiesList)
        {
            return new CompositeCounterCapabilities(counterCapabilitiesList);
        }
    }
}
