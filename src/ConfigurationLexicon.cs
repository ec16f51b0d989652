/*
 * Supplies the exact JSON key strings used to read counter input configuration, each behind a
 * read-only property so callers never spell a key themselves, and reports "Counter Input" as the
 * instrument category. GetFunction chooses the function for a configuration object from its
 * measurement-type entry. When that entry is absent, it falls back to the base lexicon's rule.
 */
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.CounterInput
{
    /// <summary>
    /// Contains the methods and functions necessary for parsing counter input configuration.
    /// </summary>
    public sealed class ConfigurationLexicon : BaseConfigurationLexicon
    {
        /// <summary>
        /// The category name returned by the InstrumentCategory override.
        /// </summary>
        private const string InstrumentCategoryKey = "Counter Input";
        /// <summary>
        /// Keys are matched exactly against the configuration JSON, so spacing and case matter:
        /// some keys contain spaces, as in "Measurement Type" and "Maximum Value", while
        /// "TerminalA" and "TerminalB" do not.
        /// </summary>
        private const string TerminalKey = "Terminal";
        private const string TerminalAKey = "TerminalA";
        private const string TerminalBKey = "TerminalB";
        private const string MeasurementTypeKey = "Measurement Type";
        private const string MaximumKey = "Maximum Value";
        private const string MinimumKey = "Minimum Value";
        private const string UnitsKey = "Units";

        #region Common Counter Properties
        private const string CounterConfigurationKey = "CounterConfiguration";
        /// <summary>
        /// Keys in this group mix styles, for example "Active Edge" with a space and "EnableReset"
        /// without one, so check the exact spelling on both sides before changing either.
        /// </summary>
        private const string ActiveEdgeKey = "Active Edge";
        private const string InitialCountKey = "Initial Count";
        private const string CountDirectionControlKey = "Count Direction Control";
        private const string CountDirectionKey = "Count Direction";
        private const string CountDirectionTerminalKey = "Count Direction Terminal";
        private const string ResetControlKey = "Reset Control";
        private const string EnableResetKey = "EnableReset";
        private const string ResetTerminalKey = "Reset Terminal";
        private const string PulseRatioKey = "Pulse Ratio";
        #endregion

        #region Angular and Linear Counter Properties
        /// <summary>
        /// All of the angular and linear counter keys are written without spaces, unlike most of
        /// the common keys above.
        /// </summary>
        private const string DecodingTypeKey = "DecodingType";
        private const string InitialPositionKey = "InitialPosition";
        private const string ZIndexEnabledKey = "ZIndexEnabled";
        private const string TerminalZKey = "TerminalZ";
        private const string ZValueKey = "ZValue";
        private const string ZPhaseKey = "ZPhase";
        #endregion
        /// <summary>
        /// Replaces the base category with the fixed "Counter Input" string.
        /// </summary>
        public override string InstrumentCategory
        {
            get { return InstrumentCategoryKey; }
        }

        /// <summary>
        /// This property and every one after it returns its constant unchanged, which gives callers
        /// a named member for each key instead of a string literal.
        /// </summary>
        public string Terminal
        {
            get { return TerminalKey; }
        }

        public string TerminalA
        {
            get { return TerminalAKey; }
        }

        public string TerminalB
        {
            get { return TerminalBKey; }
        }

        public string MeasurementType
        {
            get { return MeasurementTypeKey; }
        }

        public string Maximum
        {
            get { return MaximumKey; }
        }

        public string Minimum
        {
            get { return MinimumKey; }
        }

        public string Units
        {
            get { return UnitsKey; }
        }
        #region Common Counter Properties
        public string CounterConfiguration
        {
            get { return CounterConfigurationKey; }
        }

        public string ActiveEdge
        {
            get { return ActiveEdgeKey; }
        }

        public string InitialCount
        {
            get { return InitialCountKey; }
        }

        public string CountDirectionControl
        {
            get { return CountDirectionControlKey; }
        }

        public string CountDirection
        {
            get { return CountDirectionKey; }
        }

        public string CountDirectionTerminal
        {
            get { return CountDirectionTerminalKey; }
        }

        public string ResetControl
        {
            get { return ResetControlKey; }
        }

        public string EnableReset
        {
            get { return EnableResetKey; }
        }

        public string ResetTerminal
        {
            get { return ResetTerminalKey; }
        }

        public string PulseRatio
        {
            get { return PulseRatioKey; }
        }
        #endregion

        #region Angular and Linear Counter Properties
        public string DecodingType
        {
            get { return DecodingTypeKey; }
        }

        public string InitialPosition
        {
            get { return InitialPositionKey; }
        }

        public string ZIndexEnabled
        {
            get { return ZIndexEnabledKey; }
        }

        public string TerminalZ
        {
            get { return TerminalZKey; }
        }

        public string ZValue
        {
            get { return ZValueKey; }
        }

        public string ZPhase
        {
            get { return ZPhaseKey; }
        }
        #endregion
        /// <summary>
        /// Returns the measurement-type entry as the function name. For example, a configuration
        /// whose "Measurement Type" entry holds some text yields that text. A configuration with no
        /// such entry is resolved by the base lexicon instead.
        /// </summary>
        public override string GetFunction(JContainer container)
        {
            // Looks up the MeasurementType property, which is the literal key "Measurement Type",
            // not the property's own name.
            var measurementTypeValue = container[MeasurementType];
            // When no value is found under the key, the decision is handed to the base
            // implementation rather than returning null or an empty string.
            if (measurementTypeValue == null)
            {
                return base.GetFunction(container);
            }
            return measurementTypeValue.ToString();
        }
    }
}
