// Stand-in for the instrument-framework host program: channels backed by a hardware source.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Help;
using NationalInstruments.InstrumentFramework.Path;
using NationalInstruments.InstrumentFramework.Plotting;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.InstrumentFramework.Source;
using NationalInstruments.InstrumentFramework.ViewModel;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public delegate void SourceSearchNotificationHandler(string previousSource, string currentSource);

    public interface ICeipLogger
    {
        void LogMeasurementType(Enum measurementType);
    }

    /// <summary>
    /// The usage logger; it keeps nothing.
    /// </summary>
    public sealed class CeipLogger : ICeipLogger
    {
        public void LogMeasurementType(Enum measurementType)
        {
        }
    }

    public interface IChannel : IConfigurationExchange
    {
        string Name { get; }

        IStringAttribute Alias { get; }

        IBooleanAttribute Enabled { get; }

        IEnumAttribute<string> Source { get; }

        IEnumAttribute<string> ActiveFunction { get; }

        DevicePresence DevicePresence { get; }

        void Rename(string name, string alias);

        IEnumerable<IViewModelAttribute> CreateConfigurationPaneViewModelAttributes(IInstrument instrument);

        ISelectableItemViewModel CreateSelectableItemViewModel(IInstrument instrument);

        ITableRowViewModel CreateTableRowViewModel(IInstrument instrument);

        IEnumerable<IAttribute> GetChannelAttributesCausingLayoutChange();

        IAttribute GetGroupByAttributeForTable();

        IChannel Duplicate(IChannelCollection channelCollection);
    }

    public interface IHardwareChannel : IChannel, IDeviceDiscoveryObserver
    {
        string LatchedPreviousSource { get; }

        string LatchedCurrentSource { get; }

        IStringAttribute DeviceModelName { get; }

        IBooleanAttribute PlotVisible { get; }

        bool IsSourceChangeLatched();

        void UnlatchSourceChange();

        void UpdateDevicePresence(DevicePresence devicePresence);

        void OnDiscoveredDevicesChanged();
    }

    public interface IChannelCollection
    {
        IEnumerable<IChannel> Channels { get; }
    }

    public class HardwareChannelConstructorParameters<TDeviceCapabilities>
    {
        public HardwareChannelConstructorParameters(string name, string alias, string source, int channelIndex, IChannelCollection channelCollection, INameValidator nameValidator, string productIdentifier, DeviceConnectionMode deviceConnectionMode, DevicePresence devicePresence, TDeviceCapabilities capabilities, ICeipLogger logger)
        {
            Name = name;
            Alias = alias;
            Source = source;
            ChannelIndex = channelIndex;
            ChannelCollection = channelCollection;
            NameValidator = nameValidator;
            ProductIdentifier = productIdentifier;
            DeviceConnectionMode = deviceConnectionMode;
            DevicePresence = devicePresence;
            Capabilities = capabilities;
            Logger = logger;
        }

        public string Name { get; }

        public string Alias { get; }

        public string Source { get; }

        public int ChannelIndex { get; }

        public IChannelCollection ChannelCollection { get; }

        public INameValidator NameValidator { get; }

        public string ProductIdentifier { get; }

        public DeviceConnectionMode DeviceConnectionMode { get; }

        public DevicePresence DevicePresence { get; }

        public TDeviceCapabilities Capabilities { get; }

        public ICeipLogger Logger { get; }
    }

    /// <summary>
    /// A channel whose source is a physical channel of a device: alias, enabled flag, plot
    /// appearance, device presence and source latching.
    /// </summary>
    public abstract class HardwareChannel<TDriverOperations, TDeviceCapabilities> : IHardwareChannel
        where TDriverOperations : IDriverOperations
        where TDeviceCapabilities : IDeviceCapabilities
    {
        private readonly IChannelCollection channelCollection;
        private readonly INameValidator nameValidator;
        private bool sourceChangeLatched;

        protected HardwareChannel(HardwareChannelConstructorParameters<TDeviceCapabilities> parameters)
        {
            Name = parameters.Name;
            channelCollection = parameters.ChannelCollection;
            nameValidator = parameters.NameValidator;
            DeviceCapabilities = parameters.Capabilities;
            DevicePresence = parameters.DevicePresence;
            Logger = parameters.Logger;
            Alias = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.ReadWrite, UpdateBehavior.ConfigurationChange, new HelpSource(this, "Alias"), parameters.Alias);
            Enabled = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ConfigurationChange, new HelpSource(this, "Enabled"), true);
            PlotColor = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.ReadWrite, UpdateBehavior.Immediate, new HelpSource(this, "PlotColor"), PlotColors.ForIndex(parameters.ChannelIndex));
            PlotThickness = AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.ReadWrite, UpdateBehavior.Immediate, new HelpSource(this, "PlotThickness"), UnitsFactory.CreateMetricUnits(Units.NoUnits), 1, 10, 1);
            PlotVisible = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.ReadWrite, UpdateBehavior.Immediate, new HelpSource(this, "PlotVisible"), true);
            DeviceModelName = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.None, new HelpSource(this, "DeviceModelName"), string.Empty);
            AccessoryModelName = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.None, new HelpSource(this, "AccessoryModelName"), string.Empty);
            Description = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.ReadWrite, UpdateBehavior.None, new HelpSource(this, "Description"), string.Empty);
        }

        protected HardwareChannel(HardwareChannel<TDriverOperations, TDeviceCapabilities> clone, IChannelCollection channelCollection)
        {
            Name = clone.Name;
            this.channelCollection = channelCollection;
            nameValidator = clone.nameValidator;
            DeviceCapabilities = clone.DeviceCapabilities;
            DevicePresence = clone.DevicePresence;
            Logger = clone.Logger;
            Alias = clone.Alias.Duplicate();
            Enabled = clone.Enabled.Duplicate();
            PlotColor = clone.PlotColor.Duplicate();
            PlotThickness = clone.PlotThickness.Duplicate();
            PlotVisible = clone.PlotVisible.Duplicate();
            DeviceModelName = clone.DeviceModelName.Duplicate();
            AccessoryModelName = clone.AccessoryModelName.Duplicate();
            Description = clone.Description.Duplicate();
        }

        public string Name { get; private set; }

        public IStringAttribute Alias { get; }

        public IBooleanAttribute Enabled { get; }

        public IStringAttribute PlotColor { get; }

        public IDoubleAttribute PlotThickness { get; }

        public IBooleanAttribute PlotVisible { get; }

        public IStringAttribute DeviceModelName { get; }

        public IStringAttribute AccessoryModelName { get; }

        public IStringAttribute Description { get; }

        public DevicePresence DevicePresence { get; private set; }

        public IHelpSource PinoutHelpSource { get; private set; }

        public abstract IEnumAttribute<string> ActiveFunction { get; protected set; }

        public abstract IEnumAttribute<string> Source { get; protected set; }

        public string LatchedPreviousSource { get; private set; }

        public string LatchedCurrentSource { get; private set; }

        /// <summary>
        /// Device events concern this channel when they involve the device of its source.
        /// </summary>
        public IDeviceDiscoveryNotificationFilter NotificationFilter => new DeviceDiscoveryNotificationFilter(
            deviceNames => deviceNames.Contains(DeviceNames.FromSource(Source.CurrentValue)),
            devices => UpdateBehavior.ReconfigureInstrument);

        protected TDeviceCapabilities DeviceCapabilities { get; }

        protected ICeipLogger Logger { get; }

        protected IEnumerable<IChannel> ActiveChannels => channelCollection.Channels.Where(channel => channel.Enabled.CurrentValue);

        protected abstract Predicate<string> ShouldConsiderSource { get; }

        protected abstract bool PreventRenamesWhenPidsAreDifferent { get; }

        protected abstract bool UpdateSourceDropDownOnForceRename { get; }

        protected abstract bool AllowAutomaticSourceSwitchWhenSourceUnsupported { get; }

        public void Rename(string name, string alias)
        {
            Name = name;
            Alias.CurrentValue = alias;
        }

        public void Configure(TDriverOperations driverOperations, IUpdateInformation updateInformation)
        {
            ConfigureChannel(driverOperations, null, updateInformation);
        }

        /// <summary>
        /// Writes the channel's own keys (name, alias, enabled, source), then the plug-in's keys.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            if (export)
            {
                container[lexicon.ChannelName] = Name;
            }
            else
            {
                Name = (string)container[lexicon.ChannelName] ?? Name;
            }

            lexicon.ExchangeConfiguration(container, lexicon.ChannelAlias, Alias, export);
            lexicon.ExchangeConfiguration(container, lexicon.ChannelEnabled, Enabled, export);
            lexicon.ExchangeConfiguration(container, lexicon.ChannelSource, Source, export);
            ExchangeHardwareChannelConfiguration(lexicon, container, export);
        }

        public void LatchSourceChange(string previousSource, string currentSource)
        {
            if (previousSource == currentSource)
            {
                return;
            }

            if (!sourceChangeLatched)
            {
                LatchedPreviousSource = previousSource;
            }

            LatchedCurrentSource = currentSource;
            sourceChangeLatched = true;
        }

        public bool IsSourceChangeLatched()
        {
            return sourceChangeLatched;
        }

        public void UnlatchSourceChange()
        {
            sourceChangeLatched = false;
        }

        public void UpdateDevicePresence(DevicePresence devicePresence)
        {
            DevicePresence = devicePresence;
        }

        public void OnDiscoveredDevicesChanged()
        {
            UpdateSourceAttribute();
            OnDiscoveredChannelsChanged();
        }

        public abstract IEnumerable<IViewModelAttribute> CreateConfigurationPaneViewModelAttributes(IInstrument instrument);

        public abstract ISelectableItemViewModel CreateSelectableItemViewModel(IInstrument instrument);

        public abstract ITableRowViewModel CreateTableRowViewModel(IInstrument instrument);

        public abstract IEnumerable<IAttribute> GetChannelAttributesCausingLayoutChange();

        public abstract IAttribute GetGroupByAttributeForTable();

        public abstract IChannel Duplicate(IChannelCollection channelCollection);

        protected abstract IEnumerable<string> GetSupportedSources();

        protected abstract void OnDiscoveredChannelsChanged();

        protected abstract void ConfigureChannel(TDriverOperations driverOperations, SourceSearchNotificationHandler handler, IUpdateInformation updateInformation);

        protected abstract IEnumerable<IAttribute> CollectSynchronizedHardwareChannelAttributes();

        protected abstract void ExchangeHardwareChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);

        protected virtual IEnumerable<string> GetAvailableSources()
        {
            return GetAvailableNonMissingSources();
        }

        protected IEnumerable<string> GetAvailableNonMissingSources()
        {
            return DeviceCapabilities.Sources;
        }

        protected bool CanApplyAlias(string alias)
        {
            return nameValidator.IsValidName(alias);
        }

        protected IEnumAttribute<string> CreateSourceAttribute(string source, UpdateBehavior updateBehavior)
        {
            source = source ?? DeviceCapabilities.DefaultSource;
            return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly, updateBehavior, new HelpSource(this, "Source"), SourceList.Choices(GetAvailableSources(), source), source);
        }

        protected void UpdateSourceAttribute()
        {
            UpdateSourceAttribute(AllowAutomaticSourceSwitchWhenSourceUnsupported, null);
        }

        /// <summary>
        /// Lists the available sources, keeping the current one even when its device is missing.
        /// When allowed, a source that the active function does not support is switched to the first
        /// available one that it supports.
        /// </summary>
        protected void UpdateSourceAttribute(bool allowAutomaticSourceSwitch, SourceSearchNotificationHandler handler)
        {
            var available = GetAvailableSources().ToList();
            string source = Source.CurrentValue;
            if (allowAutomaticSourceSwitch && !GetSupportedSources().Contains(source))
            {
                string supported = GetSupportedSources().FirstOrDefault(available.Contains);
                if (supported != null)
                {
                    handler?.Invoke(source, supported);
                    source = supported;
                }
            }

            Source.UpdateSupportedEnumValuePairsAndValue(SourceList.Choices(available, source), source);
        }

        protected void UpdatePinoutHelpSourceForChannelSource(string source)
        {
            PinoutHelpSource = new HelpSource(this, "Pinout." + source);
        }

        protected IEnumerable<IViewModelAttribute> CreateAppearanceGroupViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            return new List<IViewModelAttribute>
            {
                PlotColor.CreateReadOnlyStringViewModelAttribute(instrument, parent, Strings.Color, StringControlType.Swatch),
                PlotThickness.CreateReadOnlyPlotThicknessViewModelAttribute(instrument, parent, Strings.PlotThickness),
                PlotVisible.CreateBooleanViewModelAttribute(instrument, parent, Strings.PlotVisible),
            };
        }

        protected IEnumerable<IViewModelAttribute> CreateDocumentationGroupViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            return new List<IViewModelAttribute>
            {
                Description.CreateStringViewModelAttribute(instrument, parent, Strings.Description, text => true, StringControlType.TextBox),
            };
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Source
{
    public static class SourceList
    {
        /// <summary>
        /// The choices of a source attribute: each source shown by its name, the current one included.
        /// </summary>
        public static IDictionary<string, string> Choices(IEnumerable<string> sources, string currentSource)
        {
            var choices = sources.Distinct().ToDictionary(source => source, source => source);
            if (currentSource != null && !choices.ContainsKey(currentSource))
            {
                choices.Add(currentSource, currentSource);
            }

            return choices;
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Plotting
{
    public static class PlotColors
    {
        private static readonly string[] Palette = { "#FF1F77B4", "#FFFF7F0E", "#FF2CA02C", "#FFD62728", "#FF9467BD", "#FF8C564B", "#FFE377C2", "#FF7F7F7F" };

        public static string ForIndex(int index)
        {
            return Palette[Math.Abs(index) % Palette.Length];
        }
    }
}
