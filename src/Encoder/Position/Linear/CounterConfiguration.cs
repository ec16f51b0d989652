/*
 * Specializes the position-encoder configuration for linear measurements, defaulting to Millimeter
 * and using the distance converter for every unit change. Here the pulse ratio is a distance per
 * pulse in the current length unit, unlike the per-revolution count of the angular variant. So it
 * is rescaled when Units changes after configuration, and its unit is rebuilt after an import. The
 * base class drives these hooks; this class supplies the units, the converter, the six view-model
 * attributes and those two extra steps.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.Controls;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.Linear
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
        /// Returns the initial-position default, so the pulse ratio also starts in Millimeter;
        /// changing DefaultUnitForInitialPosition changes both.
        /// </summary>
        protected override Units UnitForPulseRatio
        {
            get { return DefaultUnitForInitialPosition; }
        }

        /// <summary>
        /// Used both by UpdateUnitsForDoubleAttribute and by the pulse-ratio rescaling in
        /// ConfigureEncoderAdditional.
        /// </summary>
        protected override UnitConverterDelegate UnitConverter
        {
            get { return UnitConverterUtility.ConvertDistanceUnits; }
        }

        protected override NationalInstruments.InstrumentFramework.Units DefaultUnitForInitialPosition
        {
            get { return NationalInstruments.InstrumentFramework.Units.Millimeter; }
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
        /// Converts the attribute's values from previousUnits to toUnits with the distance
        /// converter.
        /// </summary>
        protected override void UpdateUnitsForDoubleAttribute(Units previousUnits, Units toUnits, IDoubleAttribute doubleAttribute)
        {
            doubleAttribute.ConvertUnits(previousUnits, toUnits, UnitConverter);
        }

        /// <summary>
        /// PulseRatio is labelled as distance per pulse here, whereas the angular variants label it
        /// as pulses per revolution.
        /// </summary>
        protected override IEnumerable<IViewModelAttribute> CreateCounterViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            return new List<IViewModelAttribute>
            {
                Units.CreateEnumViewModelAttribute(instrument, parent, Strings.Units, EnumControlType.DropDownList),
                Minimum.CreateDoubleViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.Minimum, NumericTextBoxInteractionModes.InteractionWithoutSpinner),
                Maximum.CreateDoubleViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.Maximum, NumericTextBoxInteractionModes.InteractionWithoutSpinner),
                PulseRatio.CreateDoubleViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.DistancePerPulse, NumericTextBoxInteractionModes.InteractionWithoutSpinner),
                DecodingType.CreateEnumViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.DecodingType, EnumControlType.DropDownList),
                InitialPosition.CreateDoubleViewModelAttribute(instrument, parent, CounterInput.Resources.Strings.InitialPosition, NumericTextBoxInteractionModes.InteractionWithoutSpinner),
            };
        }

        /// <summary>
        /// Rescales the pulse ratio only when the chosen unit differs from PreviousUnits. For
        /// example, a move from Millimeter to another length unit sends the value through
        /// ConvertDistanceUnits, while equal units leave it untouched, so a repeated call with no
        /// unit change converts nothing.
        /// </summary>
        protected override void ConfigureEncoderAdditional()
        {
            if (Units.CurrentValue != PreviousUnits.CurrentValue)
            {
                PulseRatio.ConvertUnits(PreviousUnits.CurrentValue, Units.CurrentValue, UnitConverter);
            }
        }

        protected override void ExchangeAdditionalCounterConfiguration(ConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // Runs on import only. The loaded pulse ratio keeps its value, minimum and maximum,
            // but gets a units object made by UnitsFactory.CreateMetricUnits from the current
            // Units. On export this method does nothing.
            if (!export)
            {
                PulseRatio.UpdateRangeAndValue(PulseRatio.CurrentValue, PulseRatio.Minimum, PulseRatio.Maximum, UnitsFactory.CreateMetricUnits(Units.CurrentValue));
            }
        }

        #endregion
    }
}
