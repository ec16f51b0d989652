/*
 * Specializes the velocity-encoder configuration for angular velocity. The pulse ratio is counted
 * per Revolution, and unit changes go through the angular-velocity converter. It exposes five
 * view-model attributes and no initial position. It overrides ConfigureEncoder itself with an
 * empty body, so this class adds no encoder configuration step of its own, and it has nothing
 * extra to exchange on import or export.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.CounterInput.Encoder.Velocity.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.Controls;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Velocity.Angular
{
    internal sealed class CounterConfiguration : Internal.CounterConfiguration
    {
        #region Constructor

        public CounterConfiguration(IDeviceCapabilities deviceCapabilities, UIInformation uiInformation) : base(deviceCapabilities, uiInformation)
        {
        }

        /// <summary>
        /// Private copy constructor, reached only through Duplicate. It passes the source instance
        /// to the base copy constructor.
        /// </summary>
        private CounterConfiguration(CounterConfiguration clone) : base(clone)
        {
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Fixed at Revolution for every angular-velocity unit the user may pick.
        /// </summary>
        protected override NationalInstruments.InstrumentFramework.Units UnitForPulseRatio
        {
            get { return NationalInstruments.InstrumentFramework.Units.Revolution; }
        }

        /// <summary>
        /// Used by UpdateUnitsForDoubleAttribute to move values between angular-velocity units.
        /// </summary>
        protected override UnitConverterDelegate UnitConverter
        {
            get { return UnitConverterUtility.ConvertAngularVelocityUnits; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a copy made by the private copy constructor, typed as the base configuration.
        /// </summary>
        public override CounterInput.Internal.CounterConfiguration Duplicate()
        {
            return new CounterConfiguration(this);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Five entries, without the initial-position field of the position configurations.
        /// PulseRatio is labelled as pulses per revolution.
        /// </summary>
        protected override IEnumerable<IViewModelAttribute> CreateCounterViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            return new List<IViewModelAttribute>
            {
                Units.CreateEnumViewModelAttribute(instrument, parent, Strings.Units, EnumControlType.DropDownList),
                Minimum.CreateDoubleViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.Minimum, NumericTextBoxInteractionModes.InteractionWithoutSpinner),
                Maximum.CreateDoubleViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.Maximum, NumericTextBoxInteractionModes.InteractionWithoutSpinner),
                PulseRatio.CreateDoubleViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.PulsesPerRevolution, NumericTextBoxInteractionModes.InteractionWithoutSpinner),
                DecodingType.CreateEnumViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.DecodingType, EnumControlType.DropDownList),
            };
        }

        /// <summary>
        /// Converts the attribute's values from previousUnits to toUnits with the angular-velocity
        /// converter.
        /// </summary>
        protected override void UpdateUnitsForDoubleAttribute(Units previousUnits, Units toUnits, IDoubleAttribute doubleAttribute)
        {
            doubleAttribute.ConvertUnits(previousUnits, toUnits, UnitConverter);
        }

        // No additional configuration required
        protected override void ConfigureEncoder() { }

        // No additional configuration required
        protected override void ExchangeAdditionalCounterConfiguration(ConfigurationLexicon lexicon, JContainer container, bool export) { }

        #endregion
    }
}
