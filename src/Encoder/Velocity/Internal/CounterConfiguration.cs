/*
 * Shared base for velocity encoder configurations, which carry only pulse ratio and decoding type
 * beyond range and units. It builds velocity parameters from the current attribute values and
 * exchanges and synchronizes just those two attributes. It also copies them back from queried
 * parameters. It reports no terminals, no layout-changing attributes and no configuration-pane
 * entries. Subclasses supply units, the converter and their own view-model list.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.CounterInput.Encoder.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;
using NationalInstruments.InstrumentFramework.Resources;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Velocity.Internal
{
    internal abstract class CounterConfiguration : Encoder.Internal.CounterConfiguration
    {
        #region Constructor

        protected CounterConfiguration(IDeviceCapabilities deviceCapabilities, UIInformation uiInformation) : base(deviceCapabilities, uiInformation)
        {
        }

        protected CounterConfiguration(CounterConfiguration clone) : base(clone)
        {
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// A new parameters object is built on every read from the current values, so an object
        /// taken earlier does not follow later attribute changes.
        /// </summary>
        protected override ICounterParameters CounterParameters
        {
            get { return new CounterParameters(MeasurementType, Minimum.CurrentValue, Maximum.CurrentValue, Units.CurrentValue, PulseRatio.CurrentValue, DecodingType.CurrentValue); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Empty, so no velocity attribute change triggers a layout update.
        /// </summary>
        public override IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return Enumerable.Empty<IAttribute>();
        }

        public override IEnumerable<Terminal> GetTerminals()
        {
            return Enumerable.Empty<Terminal>();
        }

        /// <summary>
        /// Adds no groups to the configuration pane.
        /// </summary>
        public override void AddConfigurationPaneViewModelAttributes(IInstrument instrument, IList<IViewModelAttribute> groups)
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Only PulseRatio and DecodingType are offered for synchronization.
        /// </summary>
        protected override IEnumerable<IAttribute> CollectSynchronizedCounterAttributes()
        {
            return new List<IAttribute>
            {
                PulseRatio,
                DecodingType,
            };
        }

        /// <summary>
        /// Writes or reads PulseRatio, then DecodingType, depending on export. It then lets the
        /// subclass exchange its extras with the same lexicon, container and flag.
        /// </summary>
        protected override void ExchangeCounterConfiguration(ConfigurationLexicon lexicon, JContainer container, bool export)
        {
            lexicon.ExchangeConfiguration(container, lexicon.PulseRatio, PulseRatio, export);
            lexicon.ExchangeConfiguration(container, lexicon.DecodingType, DecodingType, export);
            ExchangeAdditionalCounterConfiguration(lexicon, container, export);
        }

        protected override void QueryEncoder(IDriverOperations driverOperations, string encoderName, MeasurementType measurementType, IChannelParameters channelParameters, ICounterParameters counterParameters)
        {
            // counterParameters must be the velocity CounterParameters type, or this cast throws.
            var counterParameterVelocity = (CounterParameters)counterParameters;
            // Only pulse ratio and decoding type are copied back from the queried parameters;
            // driverOperations, encoderName, measurementType and channelParameters are not used
            // here.
            PulseRatio.CurrentValue = counterParameterVelocity.PulseRatio;
            DecodingType.CurrentValue = counterParameterVelocity.DecodingType;
        }

        #endregion
    }
}
