/*
 * Factory for angular-position counters. It reports the AngularPosition measurement type and
 * builds angular-position configurations for a given device. It also wraps per-counter
 * capabilities in the position composite, which answers range queries by finding the capability
 * that lists a channel's source.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.Angular
{
    internal sealed class CounterFactory : ICounterFactory
    {
        #region Properties

        public MeasurementType MeasurementType
        {
            get { return MeasurementType.AngularPosition; }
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
        /// The list is handed to the position composite as is; the lookup by source happens later,
        /// in its GetCounterRange.
        /// </summary>
        public CounterInput.ICounterCapabilities CreateCompositeCounterCapabilities(IEnumerable<CounterInput.ICounterCapabilities> counterCapabilitiesList)
        {
            return new Encoder.Position.Internal.CompositeCounterCapabilities(counterCapabilitiesList);
        }

        #endregion

        #region Variables
        /// <summary>
        /// Built once per factory instance and grouped under PositionEncoder, with the input and
        /// angular-position strings.
        /// </summary>
        private readonly UIInformation uiInformation = new UIInformation(MeasurementType.AngularPosition, CounterGroup.PositionEncoder, null, Strings.Input, Strings.AngularPosition);
        #endregion
    }
}
