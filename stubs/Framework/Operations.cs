// Stand-in for the instrument-framework host program: the instrument operations, which configure,
// query and run the driver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// Imitates the host's instrument operations. Configure clears Validated, runs the subclass's
    /// UpdateConfiguration and sets the flag again only if that call returns, so a throw leaves it
    /// false and a later Start throws until a configuration succeeds. The channel helpers filter
    /// the memento's hardware channels, and DetermineChannelsToConfigure returns every channel of
    /// the asked type, whatever the update information holds.
    /// </summary>
    public interface IUpdateInformation
    {
        IEnumerable<IChannel> RemovedChannels { get; }

        UpdateBehavior UpdateBehaviorFlags { get; }
    }

    public sealed class UpdateInformation : IUpdateInformation
    {
        public UpdateInformation(IEnumerable<IChannel> removedChannels, UpdateBehavior updateBehaviorFlags)
        {
            RemovedChannels = removedChannels.ToList();
            UpdateBehaviorFlags = updateBehaviorFlags;
        }

        public IEnumerable<IChannel> RemovedChannels { get; }

        public UpdateBehavior UpdateBehaviorFlags { get; }
    }

    public interface IInstrumentOperations<TMemento, TDriverOperations>
    {
        IDataStore DataStore { get; set; }

        TDriverOperations DriverOperations { get; }

        bool Validated { get; }

        void Configure(TMemento instrumentMemento, IUpdateInformation updateInformation);

        void QueryConfiguration(TMemento instrumentMemento);

        void UpdateImmediateAttributes(TMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes);

        void Start(TMemento instrumentMemento);

        bool ShouldClearConfiguration(IUpdateInformation updateInformation);
    }

    public interface IPollingInstrumentOperations<TMemento, TDriverOperations>
    {
        IDataRecorder DataRecorder { get; set; }

        double GetPollInterval(TMemento instrumentMemento);

        void Execute(TMemento instrumentMemento);
    }

    public interface ITriggeredInstrumentOperations<TMemento, TDriverOperations>
    {
        void Cancel();
    }

    public abstract class BaseInstrumentOperations<TMemento, TDriverOperations> : IInstrumentOperations<TMemento, TDriverOperations>
        where TMemento : BaseInstrumentMemento
        where TDriverOperations : IDriverOperations
    {
        protected BaseInstrumentOperations(IDriverFactory driverFactory, TDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection)
        {
            DriverFactory = driverFactory;
            DriverOperations = driverOperations;
            NotificationCollection = notificationCollection;
        }

        public abstract IDataStore DataStore { get; set; }

        public TDriverOperations DriverOperations { get; }

        public bool Validated { get; private set; }

        protected IDriverFactory DriverFactory { get; }

        protected IInstrumentNotificationCollection NotificationCollection { get; }

        /// <summary>
        /// Applies the configuration; it counts as validated once UpdateConfiguration succeeds.
        /// </summary>
        public void Configure(TMemento instrumentMemento, IUpdateInformation updateInformation)
        {
            Validated = false;
            UpdateConfiguration(instrumentMemento, updateInformation);
            Validated = true;
        }

        public abstract void QueryConfiguration(TMemento instrumentMemento);

        public abstract void UpdateConfiguration(TMemento instrumentMemento, IUpdateInformation updateInformation);

        public abstract void UpdateImmediateAttributes(TMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes);

        /// <summary>
        /// A configuration must have been applied before the instrument starts.
        /// </summary>
        public virtual void Start(TMemento instrumentMemento)
        {
            if (!Validated)
            {
                throw new InvalidOperationException(Resources.Strings.ConfigurationNotApplied);
            }
        }

        public abstract bool ShouldClearConfiguration(IUpdateInformation updateInformation);

        protected IEnumerable<IChannel> GetEnabledAndPresentChannelsFromMemento(TMemento instrumentMemento)
        {
            return instrumentMemento.HardwareChannels
                .Where(channel => channel.Enabled.CurrentValue && channel.DevicePresence != DevicePresence.NotPresent)
                .ToList();
        }

        protected IEnumerable<TChannel> DetermineChannelsToConfigure<TChannel, TDeviceCapabilities>(TMemento instrumentMemento, IUpdateInformation updateInformation)
            where TChannel : HardwareChannel<TDriverOperations, TDeviceCapabilities>
            where TDeviceCapabilities : IDeviceCapabilities
        {
            return instrumentMemento.HardwareChannels.OfType<TChannel>().ToList();
        }

        protected AnalogWaveform<double> CreateAnalogWaveform(PrecisionDateTime startTime, PrecisionTimeSpan increment, double[] data, string channelName, IUnits units)
        {
            return new AnalogWaveform<double>(channelName, data, startTime, increment, units);
        }
    }
}
