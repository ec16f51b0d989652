/*
 * Drives the counter driver on behalf of the instrument. UpdateConfiguration pushes timing and
 * channel settings to the driver, QueryConfiguration reads them back, and Execute, which runs on
 * each poll or trigger, reads samples and turns them into waveforms with plot metadata. Read
 * appends those waveforms to DataStore, when one is set, and passes them to the DataRecorder's
 * observer. At the end of each update, every channel's source change is latched, and
 * Instrument.OnNotifyUpdateConfiguration later applies that change to the device list. Cancel
 * aborts the driver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DataManagement.SourceModel;
using NationalInstruments.InstrumentFramework.Timing;
using NationalInstruments.Restricted;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    /// <summary>
    /// Implements all polling methods to provide default
    /// polling operation.
    /// </summary>
    internal sealed class InstrumentOperations
        : BaseInstrumentOperations<InstrumentMemento, IDriverOperations>,
        IPollingInstrumentOperations<InstrumentMemento, IDriverOperations>,
        ITriggeredInstrumentOperations<InstrumentMemento, IDriverOperations>
    {
        public InstrumentOperations(IDriverFactory driverFactory, IDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection)
            : base(driverFactory, driverOperations, notificationCollection)
        {
        }

        /// <inheritdoc/>
        public override IDataStore DataStore { get; set; }

        /// <inheritdoc/>
        public IDataRecorder DataRecorder { get; set; }

        /// <inheritdoc/>
        public double GetPollInterval(InstrumentMemento instrumentMemento)
        {
            // Only enabled channels count toward the poll interval.
            IEnumerable<Channel> enabledChannels = instrumentMemento.Channels.Where(channel => channel.Enabled.CurrentValue);
            return instrumentMemento.Timing.GetPollInterval(enabledChannels);
        }

        /// <inheritdoc/>
        public override void QueryConfiguration(InstrumentMemento instrumentMemento)
        {
            // Nothing is queried until the base operations report a validated configuration.
            if (!Validated)
            {
                return;
            }

            foreach (Channel channel in instrumentMemento.Channels)
            {
                channel.Query(DriverOperations, NotificationCollection);
            }

            // Timing and history are refreshed only when at least one channel is enabled. With
            // none enabled, they keep their previous values.
            if (instrumentMemento.Channels.Where(channel => channel.Enabled.CurrentValue).Any())
            {
                instrumentMemento.Timing.Query();
                // This uses Throughput after the timing query, so it sees the sample rate that was
                // just read back.
                instrumentMemento.DisplaySettings.UpdateHistoryAttributes(instrumentMemento.Timing, instrumentMemento.Throughput);
            }
        }

        /// <inheritdoc/>
        public override void UpdateConfiguration(
            InstrumentMemento instrumentMemento,
            IUpdateInformation updateInformation)
        {
            // An empty constraint list is passed to both timing calls.
            IEnumerable<IAutoManageTimingConstraints> autoManageTimingConstraints = Enumerable.Empty<IAutoManageTimingConstraints>();
            // The same set of enabled, present channels drives both the channel-dependent timing
            // update and the final timing configuration.
            IEnumerable<IChannel> channelsWithCurrentValues = GetEnabledAndPresentChannelsFromMemento(instrumentMemento);
            instrumentMemento.Timing.UpdateChannelDependentAttributes(DriverOperations, channelsWithCurrentValues, autoManageTimingConstraints);

            // Only the channels that DetermineChannelsToConfigure selects from the update
            // information are configured, each through the shared driver operations.
            DetermineChannelsToConfigure<Channel, IDeviceCapabilities>(instrumentMemento, updateInformation)
                .ForeachWithDeferredThrow(channel => channel.Configure(DriverOperations, updateInformation));

            // Missing channels are checked after the channels are configured and before timing is
            // configured.
            instrumentMemento.ThrowIfAnyChannelsAreMissing();

            // Timing is configured last, using the poll interval derived from the enabled
            // channels.
            instrumentMemento.Timing.Configure(DriverOperations, channelsWithCurrentValues, GetPollInterval(instrumentMemento), autoManageTimingConstraints);

            foreach (Channel channel in instrumentMemento.Channels)
            {
                // The latch is taken before UpdatePreviousValues, so it records the values
                // PreviousSource and Source hold at this point.
                channel.LatchSourceChange(channel.PreviousSource.CurrentValue, channel.Source.CurrentValue);
                channel.UpdatePreviousValues();
            }
        }

        /// <inheritdoc/>
        public override void UpdateImmediateAttributes(InstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
            // Immediate attribute changes only refresh the hide-graph state.
            instrumentMemento.UpdateHideGraph();
        }

        /// <inheritdoc/>
        public override void Start(InstrumentMemento instrumentMemento)
        {
            // Starting fails early if any channel is missing; otherwise the base start runs.
            instrumentMemento.ThrowIfAnyChannelsAreMissing();
            base.Start(instrumentMemento);
        }

        /// <inheritdoc/>
        public void Execute(InstrumentMemento instrumentMemento)
        {
            Read(instrumentMemento);
        }

        /// <inheritdoc/>
        public void Cancel()
        {
            // Cancel aborts the driver.
            DriverOperations.Abort();
        }

        /// <inheritdoc/>
        public override bool ShouldClearConfiguration(IUpdateInformation updateInformation)
        {
            // The configuration is cleared if any channel was removed or the ReconfigureInstrument
            // flag is set. The non-short-circuit | evaluates both flags; for example, flags
            // containing ReconfigureInstrument give true even with no removed channels.
            var channelNeedsReset = updateInformation.RemovedChannels.Any();
            var reconfigureWithDeviceReset = (updateInformation.UpdateBehaviorFlags & UpdateBehavior.ReconfigureInstrument) == UpdateBehavior.ReconfigureInstrument;
            return channelNeedsReset | reconfigureWithDeviceReset;
        }

        private void Read(InstrumentMemento instrumentMemento)
        {
            string[] channelNames;
            DateTime time;
            double xIncrement;
            double[][] data;

            // The sample count requested from the driver is the timing configuration's active
            // sample count.
            int numberOfSamples = instrumentMemento.Timing.ActiveSampleCount;
            ITimingOperations timingOperations = instrumentMemento.Timing.TimingOperations;

            // Read the waveforms
            DriverOperations.Read(timingOperations, numberOfSamples, out channelNames, out time, out xIncrement, out data);

            // Create an AnalogWaveform from each of the channel's data
            var waveforms = new AnalogWaveform<double>[channelNames.Length];
            // acquiredChannels and waveforms share indices, so entry i of each belongs to the same
            // channel.
            var acquiredChannels = new string[channelNames.Length];

            // The memento is locked while its channels are read and their data updated.
            lock (instrumentMemento)
            {
                Channel[] channels = instrumentMemento.Channels.ToArray();
                PrecisionTimeSpan increment = new PrecisionTimeSpan(xIncrement);
                var lexicon = new ConfigurationLexicon();

                for (int i = 0; i < channelNames.Length; i++)
                {
                    string channelName = channelNames[i];

                    // Driver names are matched against channel aliases, and First throws if no
                    // alias matches.
                    var channel = channels.First(c => c.Alias.CurrentValue.Equals(channelName));

                    // Every waveform gets the same start time, converted to local time.
                    PrecisionDateTime startTime = new PrecisionDateTime(time).ToLocalTime();

                    double[] waveformData = data[i];
                    // If any channel returns no samples, Read exits at once, so nothing is
                    // appended or reported, not even waveforms built earlier in the loop.
                    if (waveformData.IsEmpty())
                    {
                        // No data was returned for this waveform so generated data will be corrupted.
                        return;
                    }

                    // The channel's own data is updated before the waveform for analysis is built.
                    channel.UpdateData(startTime, increment, waveformData);

                    // Generate a waveform from the newly acquired data
                    var waveform = CreateAnalogWaveform(startTime, increment, waveformData, channelName, channel.DisplayValue.Units);

                    // Add additional plot metadata so the user can configure how this data will plot when using standard data analysis
                    waveform.ExtendedProperties.Add(WaveformMetadataKeys.PlotMaximum, channel.ActiveCounterConfiguration.Maximum.CurrentValue);
                    // Plot limits come from the active counter configuration's minimum and
                    // maximum.
                    waveform.ExtendedProperties.Add(WaveformMetadataKeys.PlotMinimum, channel.ActiveCounterConfiguration.Minimum.CurrentValue);
                    waveform.ExtendedProperties.Add(WaveformMetadataKeys.PlotColorARGB, channel.PlotColor.CurrentValue);
                    // The base unit is stored as the enum name of the configuration's units.
                    waveform.ExtendedProperties.Add(WaveformMetadataKeys.BaseUnit, channel.ActiveCounterConfiguration.Units.CurrentValue.ToString());

                    // Add a serialized ITextFormatter object for data analysis to use in displaying formatted measurements
                    waveform.ExtendedProperties.Add(WaveformMetadataKeys.FormatFactoryIdentifier, "{5D2CAE8E-815A-45DD-916D-F2E1456952FD}");
                    // The value formatter is exported (export = true) into an empty JObject, and
                    // its JSON text becomes the format factory parameters.
                    var valueFormatterJson = new JObject();
                    channel.DisplayValue.ValueFormatter.ExchangeConfiguration(lexicon, valueFormatterJson, true);
                    var formatFactoryParameters = valueFormatterJson.ToString();
                    waveform.ExtendedProperties.Add(WaveformMetadataKeys.FormatFactoryParameters, formatFactoryParameters);

                    // Report waveforms collection
                    waveforms[i] = waveform;
                    acquiredChannels[i] = channelName;
                }
            }

            // Without a data store, waveforms are only reported to the recorder observer.
            if (DataStore != null)
            {
                DataStore.AppendData(waveforms);
            }

            var dataRecorder = DataRecorder;
            // The observer, when set, receives the recorder, the channel names and the waveforms
            // in matching order.
            if (dataRecorder.RecorderObserver != null)
            {
                dataRecorder.RecorderObserver.OnNewData(dataRecorder, acquiredChannels, waveforms, NotificationCollection);
            }
        }
    }
}
