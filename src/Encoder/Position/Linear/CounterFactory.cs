/*
 * Factory for linear-position counters. It reports the LinearPosition measurement type and builds
 * linear-position configurations for a given device. It also wraps per-counter capabilities in the
 * position composite, which resolves range queries by the channel's source.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.Linear
{
    internal sealed class CounterFactory : ICounterFactory
    {
        #region Properties

        public MeasurementType MeasurementType
        {
            get { return MeasurementType.LinearPosition; }
        }

        public UIInformation UIInformation
        {
            get { return uiInformation; }
        }

        #endregion

        #region Constructor

        public CounterFactory()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Every configuration made here receives the same UIInformation instance held by this
        /// factory.
        /// </summary>
        public CounterInput.Internal.CounterConfiguration CreateConfiguration(IDeviceCapabilities deviceCapabilities)
        {
            return new CounterConfiguration(deviceCapabilities, UIInformation);
        }

        /// <summary>
        /// Linear and angular position share this composite; only the factory and configuration
        /// differ between them.
        /// </summary>
        public CounterInput.ICounterCapabilities CreateCompositeCounterCapabilities(IEnumerable<CounterInput.ICounterCapabilities> counterCapabilitiesList)
        {
            return new Encoder.Position.Internal.CompositeCounterCapabilities(counterCapabilitiesList);
        }

        #endregion

        #region Variables

        /// <summary>
        /// Built once per factory instance and grouped under PositionEncoder, with the input and
        /// linear-position strings.
        /// </summary>
        private readonly UIInformation uiInformation = new UIInformation(MeasurementType.LinearPosition, CounterGroup.PositionEncoder, null, Strings.Input, Strings.LinearPosition);

        #endregion
    }
}
