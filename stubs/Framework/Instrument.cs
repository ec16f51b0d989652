// Stand-in for the instrument-framework host program: the instrument base, which builds the
// memento, operations, lexicon and view model through the plug-in's overrides and gives the
// host's calls (channels, apply, query, start / poll / stop, export and import).
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Media;
using NationalInstruments.Composition;
using NationalInstruments.InstrumentFramework.Path;
using NationalInstruments.InstrumentFramework.Resources;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public interface IInstrumentNotificationCollection
    {
        bool CanRecord { get; }
    }

    public sealed class InstrumentNotificationCollection : IInstrumentNotificationCollection
    {
        public bool CanRecord { get; set; } = true;
    }

    public interface IAttributeSourceManager
    {
    }

    public interface IInstrumentErrorStrategy
    {
        void HandleError(Exception exception);
    }

    public interface IExceptionTranslator
    {
        Exception Translate(Exception exception);
    }

    public interface IRunModeInformation
    {
    }

    public sealed class RunModeInformation : IRunModeInformation
    {
    }

    public sealed class Feature
    {
        public bool IsToggled { get; set; }
    }

    public static class Features
    {
        public static Feature UseSystemDesignerDesignDevicesInPanels { get; } = new Feature();
    }

    public sealed class InstrumentConstructorParameters
    {
        public InstrumentConstructorParameters(IDeviceManager deviceManager, IDriverFactory driverFactory)
        {
            DeviceManager = deviceManager;
            DriverFactory = driverFactory;
        }

        public IDeviceManager DeviceManager { get; }

        public IDriverFactory DriverFactory { get; }

        public IInstrumentNotificationCollection NotificationCollection { get; set; } = new InstrumentNotificationCollection();

        public ICeipLogger Logger { get; set; } = new CeipLogger();

        public IDriverAttributeFactory DriverAttributeFactory { get; set; }
    }

    public interface IInstrument
    {
        BaseInstrumentMemento Memento { get; }

        IDataStore DataStore { get; }

        DeviceListInformation DeviceListInformation { get; }

        bool IsRunning { get; }

        bool CanRecord { get; }

        bool CanCapture { get; }

        double Throughput { get; }

        double PollInterval { get; }

        IEnumerable<IDataInformation> DataNamesAndTypes { get; }

        IInstrumentViewModel CreateInstrumentViewModel(ICompositionHost host);

        IList<IChannel> AddChannels();

        IList<IChannel> AddChannels(int count);

        IChannel AddChannel(string function, string source);

        IChannel DuplicateChannel(IChannel channel);

        void RemoveChannel(IChannel channel);

        void ApplyChanges(UpdateBehavior updateBehavior = UpdateBehavior.ConfigurationChange);

        void UpdateImmediateAttributes(IEnumerable<IAttribute> changedAttributes);

        void OnDevicesChanged(IEnumerable<string> deviceNames);

        void Start();

        void Poll();

        void Stop();

        string ExportConfiguration();

        void ImportConfiguration(string configuration);
    }

    public abstract class BaseInstrument<TMemento, TDriverOperations, TDeviceCapabilities> : IInstrument, IDataRecorder, IChannelQueueManager
        where TMemento : BaseInstrumentMemento
        where TDriverOperations : IDriverOperations
        where TDeviceCapabilities : IDeviceCapabilities
    {
        private const string InstrumentCategoryKey = "Instrument Category";
        private readonly List<IChannel> removedChannels = new List<IChannel>();
        private readonly IInstrumentOperations<TMemento, TDriverOperations> operations;
        private readonly IConfigurationLexicon lexicon;

        protected BaseInstrument(InstrumentConstructorParameters parameters)
        {
            DeviceManager = parameters.DeviceManager;
            DriverFactory = parameters.DriverFactory;
            NotificationCollection = parameters.NotificationCollection;
            Logger = parameters.Logger;
            DataStore = new DataStore();
            DeviceListInformation = new DeviceListInformation(DeviceManager);
            RunModeInformation = CreateRunModeInformation();
            Memento = CreateInstrumentMemento(DeviceManager, this, parameters.DriverAttributeFactory);
            operations = CreateInstrumentOperations(DriverFactory, (TDriverOperations)DriverFactory.CreateDriverOperations(), NotificationCollection);
            operations.DataStore = DataStore;
            lexicon = CreateConfigurationLexicon();
            Memento.UpdateAttributeAccess(true);
        }

        public TMemento Memento { get; }

        BaseInstrumentMemento IInstrument.Memento => Memento;

        public IDataStore DataStore { get; }

        public DeviceListInformation DeviceListInformation { get; }

        public IRunModeInformation RunModeInformation { get; }

        public bool IsRunning { get; private set; }

        public double PollInterval => ((IPollingInstrumentOperations<TMemento, TDriverOperations>)operations).GetPollInterval(Memento);

        public abstract bool SupportsRecording { get; }

        public abstract bool CanRecord { get; }

        public abstract bool CanCapture { get; }

        public abstract IDataRecorderObserver RecorderObserver { get; set; }

        public abstract double Throughput { get; }

        public abstract IEnumerable<IDataInformation> DataNamesAndTypes { get; }

        public abstract bool SupportsMultipleChannels { get; }

        public abstract bool ShowTargetSelector { get; }

        public abstract ViewType SupportedViewTypes { get; }

        public abstract bool SupportsSavingRunState { get; }

        public abstract StartupBehavior StartupBehavior { get; }

        public abstract bool SupportsExportConfigurationFile { get; }

        public abstract UpdateBehavior HardwareChangeUpdateBehavior { get; }

        protected IDeviceManager DeviceManager { get; }

        protected IDriverFactory DriverFactory { get; }

        protected IInstrumentNotificationCollection NotificationCollection { get; }

        protected ICeipLogger Logger { get; }

        protected abstract bool RemoveDeviceListInformationOnlyIfNotReferenced { get; }

        protected abstract int DefaultNumberOfChannelsToAdd { get; }

        protected abstract IDeviceDiscoveryNotificationFilter FilterForDeviceEvents { get; }

        public abstract IInstrumentViewModel CreateInstrumentViewModel(ICompositionHost host);

        public abstract IEnumerable<IAttributeSourceManager> CreateAttributeSourceManagersForInstruments();

        public abstract void OnNotifyUpdateConfiguration();

        /// <summary>
        /// Adds channels of the default device's default function, each on the next counter that no
        /// channel uses yet.
        /// </summary>
        public IList<IChannel> AddChannels(int count)
        {
            var device = GetDefaultDevice(DeviceManager);
            string function = GetDefaultFunctionForDevice(device.DeviceCapabilities);
            var added = new List<IChannel>();
            for (int i = 0; i < count; i++)
            {
                var usedSources = Memento.ActiveSources;
                string source = device.DeviceCapabilities.Sources.FirstOrDefault(candidate => !usedSources.Contains(candidate)) ?? device.DeviceCapabilities.DefaultSource;
                added.Add(AddChannel(function, source));
            }

            return added;
        }

        public IList<IChannel> AddChannels()
        {
            return AddChannels(DefaultNumberOfChannelsToAdd);
        }

        public IChannel AddChannel(string function, string source)
        {
            if (!Memento.CanAddChannel)
            {
                throw new InvalidOperationException(Strings.CannotAddChannel);
            }

            var device = DeviceManager.GetDeviceInformationForSource(source);
            var channel = Memento.AddChannel(new ChannelSpecification(function, source, device.ModelName, device.DevicePresence));
            return OnChannelAdded(channel);
        }

        public IChannel DuplicateChannel(IChannel channel)
        {
            if (!Memento.CanAddChannel)
            {
                throw new InvalidOperationException(Strings.CannotAddChannel);
            }

            return OnChannelAdded(Memento.DuplicateChannel(channel));
        }

        public void RemoveChannel(IChannel channel)
        {
            if (!Memento.CanRemoveChannel)
            {
                throw new InvalidOperationException(Strings.CannotRemoveChannel);
            }

            Memento.RemoveChannel(channel);
            removedChannels.Add(channel);
            RemoveDeviceFromList(channel.Source.CurrentValue);
            Memento.OnChannelsRemoved(new[] { channel }, DeviceListInformation);
        }

        /// <summary>
        /// Configures the driver from the memento, then reads the configuration back.
        /// </summary>
        public void ApplyChanges(UpdateBehavior updateBehavior = UpdateBehavior.ConfigurationChange)
        {
            Run(() =>
            {
                var updateInformation = new UpdateInformation(removedChannels, updateBehavior);
                if (operations.ShouldClearConfiguration(updateInformation))
                {
                    operations.DriverOperations.ClearConfiguration();
                }

                removedChannels.Clear();
                operations.Configure(Memento, updateInformation);
                Memento.UpdateAttributeAccess(false);
                OnNotifyUpdateConfiguration();
                operations.QueryConfiguration(Memento);
            });
        }

        public void UpdateImmediateAttributes(IEnumerable<IAttribute> changedAttributes)
        {
            operations.UpdateImmediateAttributes(Memento, changedAttributes);
        }

        /// <summary>
        /// Updates the presence of the channels' devices; when the instrument's filter asks for it,
        /// the instrument is configured again.
        /// </summary>
        public void OnDevicesChanged(IEnumerable<string> deviceNames)
        {
            var names = deviceNames.ToList();
            Memento.OnDevicesChanged(names, DeviceListInformation);
            var filter = FilterForDeviceEvents;
            if (filter.ShouldNotify(names) && (filter.GetUpdateBehavior(names) & HardwareChangeUpdateBehavior) != UpdateBehavior.None)
            {
                ApplyChanges(HardwareChangeUpdateBehavior);
            }
        }

        public void Start()
        {
            Run(() =>
            {
                operations.Start(Memento);
                IsRunning = true;
            });
        }

        public void Poll()
        {
            Run(() => ((IPollingInstrumentOperations<TMemento, TDriverOperations>)operations).Execute(Memento));
        }

        public void Stop()
        {
            ((ITriggeredInstrumentOperations<TMemento, TDriverOperations>)operations).Cancel();
            IsRunning = false;
        }

        public string ExportConfiguration()
        {
            var configuration = new JObject { [InstrumentCategoryKey] = lexicon.InstrumentCategory };
            Memento.ExchangeConfiguration(lexicon, configuration, true);
            return configuration.ToString();
        }

        public void ImportConfiguration(string configuration)
        {
            Memento.ExchangeConfiguration(lexicon, JObject.Parse(configuration), false);
        }

        IChannel IChannelQueueManager.AddChannel(string function, string source)
        {
            return AddChannel(function, source);
        }

        void IChannelQueueManager.RemoveChannel(IChannel channel)
        {
            RemoveChannel(channel);
        }

        /// <summary>
        /// A latched source change that the model does not show yet is copied into the channel.
        /// </summary>
        protected void SynchronizeLatchedSourcesFromDriverToModel()
        {
            foreach (var channel in Memento.HardwareChannels.Where(channel => channel.IsSourceChangeLatched()))
            {
                if (channel.Source.CurrentValue != channel.LatchedCurrentSource)
                {
                    channel.Source.CurrentValue = channel.LatchedCurrentSource;
                }
            }
        }

        protected void UpdateDeviceListForSourceChange(string previousSource, string currentSource)
        {
            DeviceListInformation.Add(DeviceNames.FromSource(currentSource));
            RemoveDeviceFromList(previousSource);
        }

        protected abstract bool TryGetCustomInstrumentErrorStrategy(Exception e, out IInstrumentErrorStrategy errorStrategy);

        protected abstract string GetDefaultFunctionForDevice(IDeviceCapabilities deviceCapabilities);

        protected abstract IDeviceInformation GetDefaultDevice(IDeviceManager deviceManager);

        protected abstract IExceptionTranslator GetCustomExceptionTranslator();

        protected abstract IRunModeInformation CreateRunModeInformation();

        protected abstract TMemento CreateInstrumentMemento(IDeviceManager deviceManager, IChannelQueueManager channelQueueManager, IDriverAttributeFactory driverAttributeFactory);

        protected abstract IInstrumentOperations<TMemento, TDriverOperations> CreateInstrumentOperations(IDriverFactory driverFactory, TDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection);

        protected abstract IConfigurationLexicon CreateConfigurationLexicon();

        private IChannel OnChannelAdded(IChannel channel)
        {
            DeviceListInformation.Add(DeviceNames.FromSource(channel.Source.CurrentValue));
            Memento.OnChannelsAdded(new[] { channel }, DeviceListInformation);
            return channel;
        }

        private void RemoveDeviceFromList(string source)
        {
            string device = DeviceNames.FromSource(source);
            bool referenced = Memento.HardwareChannels.Any(channel => DeviceNames.FromSource(channel.Source.CurrentValue) == device);
            if (!RemoveDeviceListInformationOnlyIfNotReferenced || !referenced)
            {
                DeviceListInformation.Remove(device);
            }
        }

        /// <summary>
        /// Errors go to the instrument's error strategy or exception translator when it has one.
        /// </summary>
        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (TryGetCustomInstrumentErrorStrategy(e, out var strategy))
            {
                strategy.HandleError(e);
            }
            catch (Exception e) when (GetCustomExceptionTranslator() != null)
            {
                throw GetCustomExceptionTranslator().Translate(e);
            }
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Document
{
    public sealed class InstrumentPanelsPresentation
    {
    }

    public interface IInstrumentFactory
    {
        string Name { get; }

        string Description { get; }

        string SignalType { get; }

        ImageSource IconDropdown { get; }

        ImageSource IconSmall { get; }

        ImageSource IconMedium { get; }

        ImageSource IconLarge { get; }

        bool HasInputChannels { get; }

        bool HasOutputChannels { get; }

        bool SupportsChannelExpansion { get; }

        bool EnableUsageLogger { get; }

        double Weight { get; }

        IEnumerable<InstrumentPanelsPresentation> SupportedPanelsPresentations { get; }

        IInstrument CreateInstrument(InstrumentConstructorParameters parameters);
    }

    /// <summary>
    /// Exports an instrument factory under its instrument name (metadata "InstrumentName").
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportInstrumentFactoryAttribute : ExportAttribute
    {
        public ExportInstrumentFactoryAttribute(string instrumentName)
            : base(typeof(IInstrumentFactory))
        {
            InstrumentName = instrumentName;
        }

        public string InstrumentName { get; }
    }
}
