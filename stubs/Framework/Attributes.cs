// Stand-in for the instrument-framework host program: the attribute model. Attributes hold their
// values, coercible kinds coerce, and every kind can be duplicated.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using NationalInstruments.Controls.Numerics;
using NationalInstruments.InstrumentFramework.Help;

namespace NationalInstruments.InstrumentFramework
{
    public interface IAttribute
    {
        AttributeAccessBehavior AccessBehavior { get; }

        UpdateBehavior UpdateBehavior { get; }

        IHelpSource HelpSource { get; }

        bool IsAvailable { get; }

        string CurrentValueAsString { get; }
    }

    public interface IEnumAttribute<T> : IAttribute
    {
        T CurrentValue { get; set; }

        IDictionary<T, IEnumValueInformation> SupportedEnumValueInformationPairs { get; }

        IEnumAttribute<T> Duplicate();

        void UpdateSupportedEnumValueInformationPairs(IDictionary<T, IEnumValueInformation> pairs);

        void UpdateSupportedEnumValueInformationPairsAndValue(IDictionary<T, IEnumValueInformation> pairs, T value);

        void UpdateSupportedEnumValuePairsAndValue(IDictionary<T, string> pairs, T value);
    }

    public interface IDoubleAttribute : IAttribute
    {
        double CurrentValue { get; set; }

        double Minimum { get; }

        double Maximum { get; }

        IUnits Units { get; }

        IConfigurationExchange ValueFormatter { get; }

        IDoubleAttribute Duplicate();

        void UpdateRange(double minimum, double maximum, IUnits units);

        void UpdateRangeAndValue(double value, double minimum, double maximum, IUnits units);

        void MarkAvailable();

        void MarkNotAvailable();
    }

    public interface IIntegerAttribute : IAttribute
    {
        long CurrentValue { get; set; }

        IIntegerAttribute Duplicate();
    }

    public interface IBooleanAttribute : IAttribute
    {
        bool CurrentValue { get; set; }

        IBooleanAttribute Duplicate();
    }

    public interface IStringAttribute : IAttribute
    {
        string CurrentValue { get; set; }

        IStringAttribute Duplicate();
    }

    public interface IEnumValueInformation
    {
        string ValueAsString { get; }

        bool Enabled { get; }
    }

    public interface IKeyedEnumValueInformation : IEnumValueInformation
    {
        object Key { get; }

        string Label { get; }

        int Group { get; }
    }

    public class EnumValueInformation : IEnumValueInformation
    {
        public EnumValueInformation()
        {
            Enabled = true;
        }

        public EnumValueInformation(IKeyedEnumValueInformation information)
        {
            ValueAsString = information.ValueAsString;
            Enabled = information.Enabled;
        }

        public string ValueAsString { get; set; }

        public bool Enabled { get; set; }
    }

    /// <summary>
    /// Describes one function (measurement type) of an instrument: its label, name, icon and group.
    /// Items order by group, then by function.
    /// </summary>
    public class UIInformation<TFunction> : IKeyedEnumValueInformation, IComparable<UIInformation<TFunction>>
    {
        public UIInformation(TFunction function, int group, ImageSource icon, string localizedFunctionLabel, string localizedFunctionName, bool hidden)
        {
            Function = function;
            Group = group;
            Icon = icon;
            LocalizedFunctionLabel = localizedFunctionLabel;
            LocalizedFunctionName = localizedFunctionName;
            Enabled = !hidden;
        }

        public TFunction Function { get; }

        public int Group { get; }

        public ImageSource Icon { get; }

        public string LocalizedFunctionLabel { get; }

        public string LocalizedFunctionName { get; }

        public bool Enabled { get; }

        object IKeyedEnumValueInformation.Key => Function;

        string IKeyedEnumValueInformation.Label => LocalizedFunctionLabel;

        string IEnumValueInformation.ValueAsString => LocalizedFunctionName;

        public int CompareTo(UIInformation<TFunction> other)
        {
            int byGroup = Group.CompareTo(other.Group);
            return byGroup != 0 ? byGroup : Comparer<TFunction>.Default.Compare(Function, other.Function);
        }
    }

    public abstract class AttributeBase : IAttribute
    {
        protected AttributeBase(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource)
        {
            AccessBehavior = accessBehavior;
            UpdateBehavior = updateBehavior;
            HelpSource = helpSource;
            IsAvailable = true;
        }

        public AttributeAccessBehavior AccessBehavior { get; }

        public UpdateBehavior UpdateBehavior { get; }

        public IHelpSource HelpSource { get; }

        public bool IsAvailable { get; private set; }

        public abstract string CurrentValueAsString { get; }

        public void MarkAvailable()
        {
            IsAvailable = true;
        }

        public void MarkNotAvailable()
        {
            IsAvailable = false;
        }

        protected T CopyStateTo<T>(T copy) where T : AttributeBase
        {
            copy.IsAvailable = IsAvailable;
            return copy;
        }
    }

    public sealed class EnumAttribute<T> : AttributeBase, IEnumAttribute<T>
    {
        private readonly bool coercible;
        private Dictionary<T, IEnumValueInformation> pairs;
        private T currentValue;

        public EnumAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IDictionary<T, IEnumValueInformation> pairs, T value, bool coercible)
            : base(accessBehavior, updateBehavior, helpSource)
        {
            this.coercible = coercible;
            this.pairs = new Dictionary<T, IEnumValueInformation>(pairs);
            CurrentValue = value;
        }

        public T CurrentValue
        {
            get { return currentValue; }
            set { currentValue = coercible ? Coerce(value) : value; }
        }

        public override string CurrentValueAsString =>
            currentValue != null && pairs.TryGetValue(currentValue, out var information) ? information.ValueAsString : currentValue?.ToString();

        public IDictionary<T, IEnumValueInformation> SupportedEnumValueInformationPairs => new Dictionary<T, IEnumValueInformation>(pairs);

        public static IDictionary<T, IEnumValueInformation> ConvertEnumStringPairsToInformationPairs(IDictionary<T, string> enumStringPairs)
        {
            return enumStringPairs.ToDictionary(pair => pair.Key, pair => (IEnumValueInformation)new EnumValueInformation { ValueAsString = pair.Value });
        }

        public IEnumAttribute<T> Duplicate()
        {
            return CopyStateTo(new EnumAttribute<T>(AccessBehavior, UpdateBehavior, HelpSource, pairs, currentValue, coercible));
        }

        public void UpdateSupportedEnumValueInformationPairs(IDictionary<T, IEnumValueInformation> newPairs)
        {
            pairs = new Dictionary<T, IEnumValueInformation>(newPairs);
            CurrentValue = currentValue;
        }

        public void UpdateSupportedEnumValueInformationPairsAndValue(IDictionary<T, IEnumValueInformation> newPairs, T value)
        {
            pairs = new Dictionary<T, IEnumValueInformation>(newPairs);
            CurrentValue = value;
        }

        public void UpdateSupportedEnumValuePairsAndValue(IDictionary<T, string> newPairs, T value)
        {
            UpdateSupportedEnumValueInformationPairsAndValue(ConvertEnumStringPairsToInformationPairs(newPairs), value);
        }

        /// <summary>
        /// A value that is not offered falls back to the first enabled choice (or the first choice).
        /// </summary>
        private T Coerce(T value)
        {
            if (pairs.Count == 0 || (value != null && pairs.ContainsKey(value)))
            {
                return value;
            }

            return pairs.Where(pair => pair.Value.Enabled).Select(pair => pair.Key).DefaultIfEmpty(pairs.Keys.First()).First();
        }
    }

    public sealed class DoubleAttribute : AttributeBase, IDoubleAttribute
    {
        private readonly bool coercible;
        private double currentValue;

        public DoubleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IUnits units, double minimum, double maximum, double value, bool coercible)
            : base(accessBehavior, updateBehavior, helpSource)
        {
            this.coercible = coercible;
            Units = units;
            Minimum = minimum;
            Maximum = maximum;
            CurrentValue = value;
        }

        public double CurrentValue
        {
            get { return currentValue; }
            set { currentValue = coercible ? Math.Min(Math.Max(value, Minimum), Maximum) : value; }
        }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public IUnits Units { get; private set; }

        public IConfigurationExchange ValueFormatter => new NumericValueFormatter(Units);

        public override string CurrentValueAsString =>
            (currentValue.ToString("G6", CultureInfo.InvariantCulture) + " " + Units?.Units).Trim();

        public IDoubleAttribute Duplicate()
        {
            return CopyStateTo(new DoubleAttribute(AccessBehavior, UpdateBehavior, HelpSource, Units, Minimum, Maximum, currentValue, coercible));
        }

        public void UpdateRange(double minimum, double maximum, IUnits units)
        {
            UpdateRangeAndValue(currentValue, minimum, maximum, units);
        }

        public void UpdateRangeAndValue(double value, double minimum, double maximum, IUnits units)
        {
            Minimum = minimum;
            Maximum = maximum;
            Units = units;
            CurrentValue = value;
        }
    }

    public sealed class IntegerAttribute : AttributeBase, IIntegerAttribute
    {
        public IntegerAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IUnits units, long minimum, long maximum, long value)
            : base(accessBehavior, updateBehavior, helpSource)
        {
            Units = units;
            Minimum = minimum;
            Maximum = maximum;
            CurrentValue = value;
        }

        public long CurrentValue { get; set; }

        public long Minimum { get; }

        public long Maximum { get; }

        public IUnits Units { get; }

        public override string CurrentValueAsString => CurrentValue.ToString(CultureInfo.InvariantCulture);

        public IIntegerAttribute Duplicate()
        {
            return CopyStateTo(new IntegerAttribute(AccessBehavior, UpdateBehavior, HelpSource, Units, Minimum, Maximum, CurrentValue));
        }
    }

    public sealed class BooleanAttribute : AttributeBase, IBooleanAttribute
    {
        public BooleanAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, bool value)
            : base(accessBehavior, updateBehavior, helpSource)
        {
            CurrentValue = value;
        }

        public bool CurrentValue { get; set; }

        public override string CurrentValueAsString => CurrentValue ? "True" : "False";

        public IBooleanAttribute Duplicate()
        {
            return CopyStateTo(new BooleanAttribute(AccessBehavior, UpdateBehavior, HelpSource, CurrentValue));
        }
    }

    public sealed class StringAttribute : AttributeBase, IStringAttribute
    {
        public StringAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, string value)
            : base(accessBehavior, updateBehavior, helpSource)
        {
            CurrentValue = value;
        }

        public string CurrentValue { get; set; }

        public override string CurrentValueAsString => CurrentValue;

        public IStringAttribute Duplicate()
        {
            return CopyStateTo(new StringAttribute(AccessBehavior, UpdateBehavior, HelpSource, CurrentValue));
        }
    }

    public static class AttributeFactory
    {
        public static IEnumAttribute<T> CreateEnumAttribute<T>(AttributeAccessBehavior access, UpdateBehavior update, IHelpSource help, IDictionary<T, string> values, T defaultValue)
        {
            return new EnumAttribute<T>(access, update, help, EnumAttribute<T>.ConvertEnumStringPairsToInformationPairs(values), defaultValue, false);
        }

        public static IEnumAttribute<T> CreateEnumAttribute<T>(AttributeAccessBehavior access, UpdateBehavior update, IHelpSource help, IDictionary<T, IEnumValueInformation> values, T defaultValue)
        {
            return new EnumAttribute<T>(access, update, help, values, defaultValue, false);
        }

        public static IEnumAttribute<T> CreateEnumCoercibleAttribute<T>(AttributeAccessBehavior access, UpdateBehavior update, IHelpSource help, IDictionary<T, string> values, T defaultValue)
        {
            return new EnumAttribute<T>(access, update, help, EnumAttribute<T>.ConvertEnumStringPairsToInformationPairs(values), defaultValue, true);
        }

        public static IEnumAttribute<T> CreateEnumCoercibleAttribute<T>(AttributeAccessBehavior access, UpdateBehavior update, IHelpSource help, IDictionary<T, IEnumValueInformation> values, T defaultValue)
        {
            return new EnumAttribute<T>(access, update, help, values, defaultValue, true);
        }

        public static IIntegerAttribute CreateIntegerAttribute(AttributeAccessBehavior access, UpdateBehavior update, IHelpSource help, IUnits units, long minimum, long maximum, long defaultValue)
        {
            return new IntegerAttribute(access, update, help, units, minimum, maximum, defaultValue);
        }

        public static IBooleanAttribute CreateBooleanAttribute(AttributeAccessBehavior access, UpdateBehavior update, IHelpSource help, bool defaultValue)
        {
            return new BooleanAttribute(access, update, help, defaultValue);
        }

        public static IStringAttribute CreateStringAttribute(AttributeAccessBehavior access, UpdateBehavior update, IHelpSource help, string defaultValue)
        {
            return new StringAttribute(access, update, help, defaultValue);
        }

        public static IDoubleAttribute CreateDoubleAttribute(AttributeAccessBehavior access, UpdateBehavior update, IHelpSource help, IUnits units, double minimum, double maximum, double defaultValue)
        {
            return new DoubleAttribute(access, update, help, units, minimum, maximum, defaultValue, false);
        }

        public static IDoubleAttribute CreateDoubleCoercibleAttribute(AttributeAccessBehavior access, UpdateBehavior update, IHelpSource help, IUnits units, double minimum, double maximum, double defaultValue)
        {
            return new DoubleAttribute(access, update, help, units, minimum, maximum, defaultValue, true);
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Help
{
    public interface IHelpSource
    {
        string Topic { get; }
    }

    /// <summary>
    /// Names the help topic of an attribute or group; with an owner, the topic is qualified by the
    /// owner's type.
    /// </summary>
    public class HelpSource : IHelpSource
    {
        public HelpSource(string name)
        {
            Topic = name;
        }

        public HelpSource(object owner, string name)
        {
            Topic = owner.GetType().FullName + "." + name;
        }

        public string Topic { get; }
    }
}

namespace NationalInstruments.Controls.Numerics
{
    using Newtonsoft.Json.Linq;
    using NationalInstruments.InstrumentFramework;

    /// <summary>
    /// Describes how a numeric value is shown: its number format and unit label.
    /// </summary>
    public sealed class NumericValueFormatter : IConfigurationExchange
    {
        private const string FormatKey = "Format";
        private const string UnitsKey = "Units";

        public NumericValueFormatter(IUnits units)
        {
            Units = units?.Units ?? string.Empty;
            Format = "G6";
        }

        public string Format { get; private set; }

        public string Units { get; private set; }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            if (export)
            {
                container[FormatKey] = Format;
                container[UnitsKey] = Units;
                return;
            }

            Format = (string)container[FormatKey] ?? Format;
            Units = (string)container[UnitsKey] ?? Units;
        }
    }
}
