/*
 * Registers the frequency counter measurement: it reports MeasurementType.Frequency, builds
 * frequency CounterConfiguration objects bound to its UI information, and wraps capability lists
 * in the frequency composite.
 */
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.CounterInput.FrequencyCounter.Internal
{
    internal sealed class CounterFactory : ICounterFactory
    {
        public MeasurementType MeasurementType => MeasurementType.Frequency;

        public UIInformation UIInformation => uiInformation;

        public CounterInput.Internal.CounterConfiguration CreateConfiguration(IDeviceCapabilities deviceCapabilities)
        {
            return new CounterConfiguration(deviceCapabilities, UIInformation);
        }

        public CounterInput.ICounterCapabilities CreateCompositeCounterCapabilities(IEnumerable<CounterInput.ICounterCapabilities> counterCapabilitiesList)
        {
            return new CompositeCounterCapabilities(counterCapabilitiesList);
        }

        /// <summary>
        /// Set by its initializer when the factory is constructed, before any CreateConfiguration
        /// call. Every configuration from this factory therefore receives this same UIInformation
        /// instance.
        /// </summary>
        private readonly UIInformation uiInformation = new UIInformation(
            MeasurementType.Frequency,
            CounterGroup.BasicCounter,
            null,
            Strings.Input,
            Strings.FrequencyCounter);
    }
}
