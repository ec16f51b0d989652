/*
 * Configures a linear velocity encoder counter. The velocity unit (inches or meters per second)
 * sets the unit of the pulse ratio, which is a distance per pulse. The overrides below are hooks
 * for the base configuration. Ordinary double attributes are converted between velocity units.
 * When the units change, ConfigureEncoder converts the pulse ratio separately, as a distance. On
 * import, the pulse ratio's unit label is rebuilt from the current velocity unit.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;

namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder.Velocity.Linear
{
    internal sealed class CounterConfiguration : Internal.CounterConfiguration
    {
        public CounterConfiguration(IDeviceCapabilities deviceCapabilities, UIInformation uiInformation)
            : base(deviceCapabilities, uiInformation)
        {
        }

        /// <summary>
        /// Copy constructor behind Duplicate. This subclass adds no fields, so the base constructor
        /// does all the copying.
        /// </summary>
        private CounterConfiguration(CounterConfiguration clone)
            : base(clone)
        {
        }

        /// <summary>
        /// Starts from inches per second, which the table below maps to InchesPerPulse.
        /// </summary>
        protected override Units UnitForPulseRatio
        {
            get { return GetPulseRatioUnitFromUnit(InstrumentFramework.Units.InchesPerSecond); }
        }

        protected override UnitConverterDelegate UnitConverter { get { return UnitConverterUtility.ConvertVelocityUnits; } }

        public override CounterInput.Internal.CounterConfiguration Duplicate()
        {
            return new CounterConfiguration(this);
        }

        /// <summary>
        /// Uses the velocity converter. For example, switching from InchesPerSecond to
        /// MetersPerSecond rescales the attribute between those two units.
        /// </summary>
        protected override void UpdateUnitsForDoubleAttribute(Units previousUnits, Units toUnits, IDoubleAttribute doubleAttribute)
        {
            doubleAttribute.ConvertUnits(previousUnits, toUnits, UnitConverter);
        }

        protected override IEnumerable<IViewModelAttribute> CreateCounterViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            return new List<IViewModelAttribute>()
            {
                Units.CreateEnumViewModelAttribute(instrument, parent, InstrumentFramework.Resources.Strings.Units, EnumControlType.List),
                Minimum.CreateDoubleViewModelAttribute(instrument, parent, Strings.Minimum, NationalInstruments.Controls.NumericTextBoxInteractionModes.EditableNumericWithValidation),
                Maximum.CreateDoubleViewModelAttribute(instrument, parent, Strings.Maximum, NationalInstruments.Controls.NumericTextBoxInteractionModes.EditableNumericWithValidation),
                PulseRatio.CreateDoubleViewModelAttribute(instrument, parent, Strings.DistancePerPulse, NationalInstruments.Controls.NumericTextBoxInteractionModes.EditableNumericWithValidation),
                DecodingType.CreateEnumViewModelAttribute(instrument, parent, Strings.DecodingType, EnumControlType.List),
            };
        }

        protected override void ExchangeAdditionalCounterConfiguration(ConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // On import only (export is false), the pulse ratio keeps its value, minimum and
            // maximum but gets new metric units. For example, an imported MetersPerSecond setting
            // relabels it as MetersPerPulse.
            if (export == false)
            {
                PulseRatio.UpdateRangeAndValue(PulseRatio.CurrentValue, PulseRatio.Minimum, PulseRatio.Maximum, UnitsFactory.CreateMetricUnits(GetPulseRatioUnitFromUnit(Units.CurrentValue)));
            }
        }

        protected override void ConfigureEncoder()
        {
            // Runs only when the units have changed. The pulse ratio is a distance per pulse, so
            // the distance converter is used, not UnitConverter. For example, going from
            // InchesPerSecond to MetersPerSecond converts InchesPerPulse to MetersPerPulse.
            if (Units.CurrentValue != PreviousUnits.CurrentValue)
            {
                PulseRatio.ConvertUnits(GetPulseRatioUnitFromUnit(PreviousUnits.CurrentValue), GetPulseRatioUnitFromUnit(Units.CurrentValue), UnitConverterUtility.ConvertDistanceUnits);
            }
        }

        private static Units GetPulseRatioUnitFromUnit(Units velocityUnit)
        {
            Units pulseRatioUnit;
            // A velocity unit missing from the table maps to NoUnits rather than throwing.
            if (!PulseRatioUnitsDictionary.TryGetValue(velocityUnit, out pulseRatioUnit))
            {
                pulseRatioUnit = InstrumentFramework.Units.NoUnits;
            }

            return pulseRatioUnit;
        }

        /// <summary>
        /// Only these two velocity units have a matching pulse-ratio unit. Every other unit falls
        /// back to NoUnits.
        /// </summary>
        private static readonly Dictionary<Units, Units> PulseRatioUnitsDictionary =
            new Dictionary<Units, Units>
            {
                { InstrumentFramework.Units.InchesPerSecond, InstrumentFramework.Units.InchesPerPulse },
                { InstrumentFramework.Units.MetersPerSecond, InstrumentFramework.Units.MetersPerPulse },
            };
    }
}
