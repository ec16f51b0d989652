/*
 * Factory for the event-counter measurement type. It reports the measurement type and its UI
 * information, creates an event-counter configuration for a given set of device capabilities, and
 * wraps a list of counter capabilities in a composite.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;

namespace NationalInstruments.InstrumentFramework.CounterInput.EventCounter.Internal
{
    internal sealed class CounterFactory : ICounterFactory
    {
        /// <summary>
        /// Created once per factory instance. The same UIInformation object is handed to every
        /// configuration this factory creates.
        /// </summary>
        private readonly UIInformation uiInformation = new UIInformation(CounterInput.MeasurementType.EventCounter, CounterGroup.BasicCounter, null, Strings.Input, Strings.EventCounter);

        public MeasurementType MeasurementType { get { return CounterInput.MeasurementType.EventCounter; } }

        public UIInformation UIInformation { get { return uiInformation; } }

        public CounterInput.Internal.CounterConfiguration CreateConfiguration(IDeviceCapabilities deviceCapabilities)
        {
            return new CounterConfiguration(deviceCapabilities, UIInformation);
        }

        public CounterInput.ICounterCapabilities CreateCompositeCounterCapabilities(IEnumerable<CounterInput.ICounterCapabilities> counterCapabilitiesList)
        {
            return new CompositeCounterCapabilities(counterCapabilitiesList);
        }
    }
}
