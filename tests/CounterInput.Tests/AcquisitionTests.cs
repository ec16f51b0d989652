/*
 * Drives the instrument end to end against simulated counter devices. Each test builds a Host,
 * adds or configures channels, applies the changes, starts and polls, then checks what reached the
 * channel displays, the data store, a recorder observer and the driver. ApplyChanges comes before
 * Start, and each Poll delivers one read of samples, so values are checked only after a Poll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments;
using NationalInstruments.DataManagement.SourceModel;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.CounterInput;
using Newtonsoft.Json.Linq;
using SimulatedCounters;
using Xunit;
using EventCounterConfiguration = NationalInstruments.InstrumentFramework.CounterInput.EventCounter.Internal.CounterConfiguration;

namespace CounterInput.Tests
{
    public class AcquisitionTests
    {
        [Fact]
        public void FrequencyChannelDisplaysTheSimulatedFrequency()
        {
            // The signal runs at 2500 Hz, so the single default channel that AddChannels adds, a
            // frequency counter, is expected to show exactly 2500 after one poll.
            var host = new Host(new SimulatedCounterDevice("Dev1", 4, new SimulatedSignal(2500, 0.3)));
            host.Instrument.AddChannels();
            host.Instrument.ApplyChanges();
            host.Instrument.Start();
            host.Instrument.Poll();

            Assert.Equal(2500, host.Channels.Single().DisplayValue.CurrentValue);
        }

        [Fact]
        public void EventCounterCountsDownFromItsInitialCount()
        {
            var host = new Host(new SimulatedCounterDevice("Dev1", 4, new SimulatedSignal(300, 0.5)));
            var channel = host.Add(MeasurementType.EventCounter);
            var configuration = (EventCounterConfiguration)channel.ActiveCounterConfiguration;
            configuration.InitialCount.CurrentValue = 1000;
            configuration.CountDirection.CurrentValue = CountDirection.CountDown;
            configuration.ActiveEdge.CurrentValue = ActiveEdge.RisingEdge;
            host.Instrument.ApplyChanges();
            host.Instrument.Start();
            host.Instrument.Poll();
            // The first poll has already counted some edges down from 1000, so only the difference
            // to the second poll is checked exactly.
            double first = channel.DisplayValue.CurrentValue;
            host.Instrument.Poll();

            // 100 samples at 1 kS/s see 30 edges of a 300 Hz signal.
            Assert.True(first < 1000);
            Assert.Equal(first - 30, channel.DisplayValue.CurrentValue);
        }

        [Fact]
        public void ReadsGoToWaveformsDataStoreAndRecorderUntilCancelled()
        {
            var host = new Host(new SimulatedCounterDevice("Dev1", 4, new SimulatedSignal(500, 0.25)));
            var frequency = host.Add(MeasurementType.Frequency);
            var duty = host.Add(MeasurementType.DutyCycle, "Dev1/ctr1");
            var disabled = host.Add(MeasurementType.PulseWidth, "Dev1/ctr2");
            // Disabled before ApplyChanges, so this channel must stay out of the recorder names
            // and the data store.
            disabled.Enabled.CurrentValue = false;
            var recorder = new Recorder();
            ((IDataRecorder)host.Instrument).RecorderObserver = recorder;

            // Start before any ApplyChanges is refused.
            Assert.Throws<InvalidOperationException>(() => host.Instrument.Start());
            host.Instrument.ApplyChanges();
            host.Instrument.Start();
            host.Instrument.Poll();

            Assert.False(disabled.Enabled.CurrentValue);
            Assert.Equal(new[] { frequency.Alias.CurrentValue, duty.Alias.CurrentValue }, recorder.Names);
            var waveforms = host.Instrument.DataStore.GetDataItems().Cast<AnalogWaveform<double>>().ToList();
            Assert.Equal(2, waveforms.Count);
            Assert.Equal(100, waveforms[0].Samples.Length);
            Assert.Equal(0.001, waveforms[0].SampleInterval.TotalSeconds);
            // With a duty cycle of 0.25, every duty sample reads 25.
            Assert.All(waveforms[1].Samples, sample => Assert.Equal(25, sample));
            var properties = waveforms[0].ExtendedProperties;
            // Checks the plot range, color and base unit that the first waveform carries as
            // metadata.
            Assert.Equal((50e6, 2.0, "#FF1F77B4", "Hertz"), ((double)properties[WaveformMetadataKeys.PlotMaximum], (double)properties[WaveformMetadataKeys.PlotMinimum], (string)properties[WaveformMetadataKeys.PlotColorARGB], (string)properties[WaveformMetadataKeys.BaseUnit]));
            Assert.Equal("Hz", (string)JObject.Parse((string)properties[WaveformMetadataKeys.FormatFactoryParameters])["Units"]);

            host.Instrument.Stop();
            Assert.False(host.Driver.IsAcquiring);
        }

        private sealed class Recorder : IDataRecorderObserver
        {
            public List<string> Names { get; } = new List<string>();

            /// <summary>
            /// Appends on every call, so after a single Poll the list holds each enabled channel's
            /// alias once.
            /// </summary>
            public void OnNewData(IDataRecorder recorder, string[] channelNames, AnalogWaveform<double>[] waveforms, IInstrumentNotificationCollection notifications)
            {
                Names.AddRange(channelNames);
            }
        }
    }
}
