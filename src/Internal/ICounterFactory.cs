/*
 * Internal contract for a factory tied to one measurement type, exposing UI information, building
 * configurations and merging several counter capabilities.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    internal interface ICounterFactory
    {
        MeasurementType MeasurementType { get; }

        UIInformation UIInformation { get; }

        CounterConfiguration CreateConfiguration(IDeviceCapabilities deviceCapabilities);

        /// <summary>
        /// Folds a list of capabilities into a single composite object.
        /// </summary>
        ICounterCapabilities CreateCompositeCounterCapabilities(IEnumerable<ICounterCapabilities> counterCapabilitiesList);
    }
}
