/*
 * Factory for angular-velocity counters. It reports the AngularVelocity measurement type and
 * builds angular-velocity configurations for a given device. It also wraps per-counter
 * capabilities in the velocity composite, which resolves range queries by the channel's source.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Velocity.Angular
{
    internal sealed class CounterFactory : ICounterFactory
    {
        #region Properties

        public MeasurementType MeasurementType
        {
            get { return MeasurementType.AngularVelocity; }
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
        /// Uses the velocity composite, not the position one, so range lookups cast to the velocity
        /// ICounterCapabilities.
        /// </summary>
        public CounterInput.ICounterCapabilities CreateCompositeCounterCapabilities(IEnumerable<CounterInput.ICounterCapabilities> counterCapabilitiesList)
        {
            return new Encoder.Velocity.Internal.CompositeCounterCapabilities(counterCapabilitiesList);
        }

        #endregion

        #region Variables

        /// <summary>
        /// Built once per factory instance and grouped under VelocityEncoder, with the input and
        /// angular-velocity strings.
        /// </summary>
        private readonly UIInformation uiInformation = new UIInformation(MeasurementType.AngularVelocity, CounterGroup.VelocityEncoder, null, Strings.Input, Strings.AngularVelocity);

        #endregion
    }
}
