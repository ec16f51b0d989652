/*
 * Registers the pulse-width measurement: it reports MeasurementType.PulseWidth, builds pulse-width
 * CounterConfiguration objects bound to its UI information, and wraps capability lists in this
 * namespace's composite capabilities class.
 */
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.CounterInput.PulseWidth.Internal
{
    internal sealed class CounterFactory : ICounterFactory
    {
        public MeasurementType MeasurementType => MeasurementType.PulseWidth;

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
        /// Created once per factory by the field initializer, before any call to
        /// CreateConfiguration, and handed to every configuration the factory builds.
        /// </summary>
        private readonly UIInformation uiInformation = new UIInformation(
            MeasurementType.PulseWidth,
            CounterGroup.BasicCounter,
            null,
            Strings.Input,
            Strings.PulseWidth);
    }
}
