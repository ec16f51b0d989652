/*
 * Specializes the position-encoder configuration for angular measurements. The pulse ratio is
 * counted per Revolution, the initial position defaults to Radian, and every unit change of a
 * double attribute goes through the angle converter. The base class calls the overridden
 * properties and hooks below. This class supplies only those angular choices and the six
 * view-model attributes shown to the user. Unlike the linear-position variant, it adds no step
 * after encoder configuration and none on import.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.Controls;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.Angular
{
    internal sealed class CounterConfiguration : Internal.CounterConfiguration
    {
        #region Constructor

        public CounterConfiguration(IDeviceCapabilities deviceCapabilities, UIInformation uiInformation) : base(deviceCapabilities, uiInformation)
        {
        }

        /// <summary>
        /// Private copy constructor, reached only through Duplicate. It hands the source instance
        /// to the base copy constructor.
        /// </summary>
        private CounterConfiguration(CounterConfiguration clone) : base(clone)
        {
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// The pulse ratio stays per Revolution whatever angle unit the user picks, which is why
        /// ConfigureEncoderAdditional below leaves it unconverted on a unit change.
        /// </summary>
        protected override Units UnitForPulseRatio
        {
            get { return NationalInstruments.InstrumentFramework.Units.Revolution; }
        }

        /// <summary>
        /// Used by UpdateUnitsForDoubleAttribute to move attribute values between angle units.
        /// </summary>
        protected override UnitConverterDelegate UnitConverter
        {
            get { return UnitConverterUtility.ConvertAngleUnits; }
        }

        protected override NationalInstruments.InstrumentFramework.Units DefaultUnitForInitialPosition
        {
            get { return NationalInstruments.InstrumentFramework.Units.Radian; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a new instance built from this one by the private copy constructor, typed as the
        /// base configuration so callers need not know the angular subclass.
        /// </summary>
        public override CounterInput.Internal.CounterConfiguration Duplicate()
        {
            return new CounterConfiguration(this);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Converts the attribute's values from previousUnits to toUnits with the angle converter,
        /// for example a value held in Radian moved to another angle unit.
        /// </summary>
        protected override void UpdateUnitsForDoubleAttribute(Units previousUnits, Units toUnits, IDoubleAttribute doubleAttribute)
        {
            doubleAttribute.ConvertUnits(previousUnits, toUnits, UnitConverter);
        }

        /// <summary>
        /// Callers receive the entries in this order. PulseRatio is labelled as pulses per
        /// revolution and InitialPosition as an initial angle.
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
                InitialPosition.CreateDoubleViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.InitialAngle, NumericTextBoxInteractionModes.InteractionWithoutSpinner),
            };
        }

        /// <summary>
        /// No post-configuration step. In particular PulseRatio is not rescaled when Units changes,
        /// unlike in the linear-position configuration.
        /// </summary>
        protected override void ConfigureEncoderAdditional() { }

        // No additional configuration required
        protected override void ExchangeAdditionalCounterConfiguration(ConfigurationLexicon lexicon, JContainer container, bool export) { }

        #endregion
    }
}
