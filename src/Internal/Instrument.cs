/*
 * Connects a counter-input instrument to the base instrument framework by building its parts: the
 * memento that holds state, the operations object that drives the driver, the view model, the run
 * mode information and the configuration lexicon. Throughput and data names come from the memento,
 * recording readiness from the notification collection, and capture readiness from the data store.
 * The operations object gets this instance as its DataRecorder, so each read reports new data
 * through the RecorderObserver stored here. OnNotifyUpdateConfiguration applies the source changes
 * that the operations latched during an update to the device list, then checks for missing
 * channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Composition;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    /// <summary>
    /// The instrument developer should rename this class and implement the methods provided by
    /// the abstract class.
    /// </summary>
    internal sealed class Instrument
        : BaseInstrument<InstrumentMemento, IDriverOperations, IDeviceCapabilities>
    {
        /// <summary>
        /// Initialize base with parameters.  Create BaseInstrumentMemento
        /// custom derivation, BaseInstrumentMementViewModel
        /// custom derivation, and BaseInstrumentOperations
        /// custom derivation.
        /// </summary>
        public Instrument(InstrumentConstructorParameters parameters)
            : base(parameters)
        {
        }

        #region Capture

        /// <inheritdoc/>
        public override bool SupportsRecording
        {
            get
            {
                return true;
            }
        }

        /// <inheritdoc/>
        public override bool CanRecord
        {
            get
            {
                // Recording readiness comes from the shared notification collection, not from the
                // memento.
                return this.NotificationCollection.CanRecord;
            }
        }

        /// <inheritdoc/>
        public override bool CanCapture
        {
            get
            {
                return DataStore.CanCapture;
            }
        }

        /// <inheritdoc/>
        public override IDataRecorderObserver RecorderObserver { get; set; }

        #endregion Capture

        /// <inheritdoc/>
        public override double Throughput
        {
            get
            {
                // The memento computes this as max(8 * enabledChannels * sampleRate / 1e6,
                // 0.0005); for example, 2 enabled channels at 1000 Hz give 0.016, and no enabled
                // channels give the 0.0005 floor.
                return Memento.Throughput;
            }
        }

        /// <inheritdoc/>
        public override IEnumerable<IDataInformation> DataNamesAndTypes
        {
            get
            {
                // Only enabled channels are listed, each named by its alias and typed as a double
                // analog waveform.
                return Memento.DataNamesAndTypes;
            }
        }

        /// <inheritdoc/>
        public override bool SupportsMultipleChannels
        {
            get { return true; }
        }

        /// <inheritdoc/>
        public override bool ShowTargetSelector
        {
            // Whether the target selector shows is decided by a feature toggle, not by instrument
            // state.
            get { return Features.UseSystemDesignerDesignDevicesInPanels.IsToggled; }
        }

        /// <inheritdoc/>
        public override ViewType SupportedViewTypes
        {
            get { return ViewType.Graph | ViewType.Table | ViewType.Config; }
        }

        /// <inheritdoc/>
        public override bool SupportsSavingRunState
        {
            get { return false; }
        }

        /// <inheritdoc/>
        public override StartupBehavior StartupBehavior
        {
            get { return StartupBehavior.StartIfNeeded; }
        }

        /// <inheritdoc/>
        public override bool SupportsExportConfigurationFile
        {
            get { return false; }
        }

        /// <inheritdoc/>
        public override UpdateBehavior HardwareChangeUpdateBehavior
        {
            get { return UpdateBehavior.ReconfigureInstrument; }
        }

        /// <inheritdoc/>
        public override IInstrumentViewModel CreateInstrumentViewModel(ICompositionHost host)
        {
            return new InstrumentViewModel(this, host);
        }

        /// <inheritdoc/>
        protected override bool RemoveDeviceListInformationOnlyIfNotReferenced
        {
            get { return true; }
        }

        /// <inheritdoc/>
        public override IEnumerable<IAttributeSourceManager> CreateAttributeSourceManagersForInstruments()
        {
            return Enumerable.Empty<IAttributeSourceManager>();
        }

        /// <inheritdoc/>
        public override void OnNotifyUpdateConfiguration()
        {
            // Latched sources must be processed before before channels are removed. Otherwise, the
            // configuration of those channels will not be reported and previously configured devices
            // will not be removed from DeviceListInformation.
            SynchronizeLatchedSourcesFromDriverToModel();

            // A channel is latched when InstrumentOperations.UpdateConfiguration records its
            // previous and current source. Each latched channel moves its device-list entry from
            // the old source to the new one and is then unlatched, so the next notification does
            // not apply the same change again.
            foreach (IHardwareChannel channel in Memento.HardwareChannels)
            {
                if (channel.IsSourceChangeLatched())
                {
                    UpdateDeviceListForSourceChange(channel.LatchedPreviousSource, channel.LatchedCurrentSource);
                    channel.UnlatchSourceChange();
                }
            }

            // This check runs only after the device list has been reconciled, so a missing channel
            // cannot stop stale devices from being removed.
            Memento.ThrowIfAnyChannelsAreMissing();
        }

        /// <inheritdoc/>
        protected override int DefaultNumberOfChannelsToAdd
        {
            get { return 1; }
        }

        /// <inheritdoc/>
        protected override IDeviceDiscoveryNotificationFilter FilterForDeviceEvents
        {
            // The filter is read from the memento through its IDeviceDiscoveryObserver interface.
            get { return ((IDeviceDiscoveryObserver)Memento).NotificationFilter; }
        }

        #region ConfigurationIO

        /// <inheritdoc/>
        protected override bool TryGetCustomInstrumentErrorStrategy(Exception e, out IInstrumentErrorStrategy errorStrategy)
        {
            // Returning false with a null strategy leaves error handling to the base class.
            errorStrategy = null;
            return false;
        }

        /// <inheritdoc/>
        protected override string GetDefaultFunctionForDevice(InstrumentFramework.IDeviceCapabilities deviceCapabilities)
        {
            // The general capabilities are cast to the counter-specific interface, and the default
            // measurement type's enum name becomes the function string.
            return ((IDeviceCapabilities)deviceCapabilities).DefaultMeasurementType.ToString();
        }

        /// <inheritdoc/>
        protected override IDeviceInformation GetDefaultDevice(IDeviceManager deviceManager)
        {
            // Only counter-type devices are considered. A device qualifies when its default
            // function string equals the name of MeasurementType.Frequency.
            return deviceManager.GetDefaultDevice(deviceInformation => GetDefaultFunctionForDevice(deviceInformation.DeviceCapabilities).Equals(MeasurementType.Frequency.ToString()), DeviceType.Counter);
        }

        /// <inheritdoc/>
        protected override IExceptionTranslator GetCustomExceptionTranslator()
        {
            // A null translator means no custom exception translation is supplied.
            return null;
        }

        #endregion ConfigurationIO

        /// <inheritdoc/>
        protected override IRunModeInformation CreateRunModeInformation()
        {
            return new RunModeInformation();
        }

        /// <inheritdoc/>
        protected override InstrumentMemento CreateInstrumentMemento(
            IDeviceManager deviceManager,
            IChannelQueueManager channelQueueManager,
            IDriverAttributeFactory driverAttributeFactory)
        {
            // The memento shares this instrument's notification collection and logger and gets a
            // new name validator from the driver factory.
            return new InstrumentMemento(deviceManager, channelQueueManager, NotificationCollection, driverAttributeFactory, DriverFactory.CreateNameValidator(), Logger);
        }

        /// <inheritdoc/>
        protected override IInstrumentOperations<InstrumentMemento, IDriverOperations> CreateInstrumentOperations(
            IDriverFactory driverFactory,
            IDriverOperations driverOperations,
            IInstrumentNotificationCollection notificationCollection)
        {
            // Setting DataRecorder to this instrument lets InstrumentOperations.Read hand
            // waveforms to the RecorderObserver held here.
            return new InstrumentOperations(driverFactory, driverOperations, notificationCollection) { DataRecorder = this };
        }

        /// <inheritdoc/>
        protected override IConfigurationLexicon CreateConfigurationLexicon()
        {
            return new ConfigurationLexicon();
        }
    }
}
