/*
 * Round-trips counter-input instrument configurations through ExportConfiguration and
 * ImportConfiguration on hosts built around a simulated counter device. The main test gives each
 * measurement type its own channel, moves that channel's settings away from their defaults through
 * Change, and also moves the shared timing. It then requires a fresh host's export to match the
 * saved text both before and after ApplyChanges. Two narrower tests cover how a measurement-type
 * name the instrument does not support is rejected and how a linear velocity pulse ratio keeps its
 * per-pulse unit.
 */
using System;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.CounterInput;
using NationalInstruments.InstrumentFramework.CounterInput.Encoder;
using NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using Newtonsoft.Json.Linq;
using SimulatedCounters;
using Xunit;
using EncoderConfiguration = NationalInstruments.InstrumentFramework.CounterInput.Encoder.Internal.CounterConfiguration;
using EventCounterConfiguration = NationalInstruments.InstrumentFramework.CounterInput.EventCounter.Internal.CounterConfiguration;
using PositionConfiguration = NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.Internal.CounterConfiguration;
using PulseWidthConfiguration = NationalInstruments.InstrumentFramework.CounterInput.PulseWidth.Internal.CounterConfiguration;

namespace CounterInput.Tests
{
    public class SaveLoadTests
    {
        [Fact]
        public void EverySettingOfEveryMeasurementTypeSurvivesExportAndImport()
        {
            var host = new Host(new SimulatedCounterDevice("Dev1", 8));
            var types = Enum.GetValues<MeasurementType>();
            // Each measurement type gets its own counter, so index i picks both the type and the
            // "Dev1/ctrN" source, and no two channels share a counter.
            for (int i = 0; i < types.Length; i++)
            {
                var channel = host.Add(types[i], $"Dev1/ctr{i}");
                Change(host, channel);
            }

            // Timing lives on the instrument memento rather than on any channel, so it is changed
            // separately to show that instrument-level settings are saved too.
            var timing = ((InstrumentMemento)host.Instrument.Memento).Timing;
            timing.SampleRate.CurrentValue = 2500;
            timing.SampleCount.CurrentValue = 40;
            host.Instrument.ApplyChanges();
            string saved = host.Instrument.ExportConfiguration();

            var loaded = new Host(new SimulatedCounterDevice("Dev1", 8));
            // The empty channel set is prepared before the import, which must then recreate every
            // saved channel.
            loaded.Instrument.AddChannels();
            loaded.Instrument.ImportConfiguration(saved);
            // Comparing whole exports checks every setting at once; the second comparison shows
            // that applying the imported state changes nothing.
            Assert.Equal(saved, loaded.Instrument.ExportConfiguration());
            loaded.Instrument.ApplyChanges();
            // Matching exports alone would also pass if both sides held defaults, so the checks
            // below read back values that only Change sets.
            Assert.Equal(saved, loaded.Instrument.ExportConfiguration());

            // The values are real settings, not defaults: a few of them by name.
            var events = (EventCounterConfiguration)loaded.Channels.First().ActiveCounterConfiguration;
            Assert.Equal((7L, CountDirection.CountDown, ControlType.ExternallyControlled, "/Dev1/PFI6"), (events.InitialCount.CurrentValue, events.CountDirection.CurrentValue, events.ResetControl.CurrentValue, events.ResetTerminal.CurrentValue));
            // Both position types take the position branch of Change, so the linear one is picked
            // by its measurement type, since only it gets inches.
            var position = (PositionConfiguration)loaded.Channels.Single(channel => channel.MeasurementType.CurrentValue == MeasurementType.LinearPosition).ActiveCounterConfiguration;
            Assert.Equal((Units.Inch, DecodingType.X2, true, ZPhase.ALowBLow), (position.Units.CurrentValue, position.DecodingType.CurrentValue, position.ZIndexEnabled.CurrentValue, position.ZPhase.CurrentValue));
            Assert.Equal(2500, ((InstrumentMemento)loaded.Instrument.Memento).Timing.SampleRate.CurrentValue);
        }

        [Fact]
        public void UnknownMeasurementTypeIsRejectedWithThePluginsMessage()
        {
            var host = new Host();
            // Only the channel source and an unsupported "Measurement Type" are given, which is
            // enough to reach the measurement-type check during import.
            var configuration = new JObject { ["Channels"] = new JArray(new JObject { ["ChannelSource"] = "Dev1/ctr0", ["Measurement Type"] = "Voltage" }) };

            var error = Assert.Throws<ArgumentException>(() => host.Instrument.ImportConfiguration(configuration.ToString()));
            // The exact message text is asserted, so rewording it in the instrument breaks this
            // test.
            Assert.Equal("'Voltage' is not a valid function for Counter Input.", error.Message);
        }

        [Fact]
        public void LinearVelocityPulseRatioKeepsItsPerPulseUnitOnImport()
        {
            var host = new Host();
            // With no source argument, Add is given a measurement type only, and the loaded host
            // below is expected to hold exactly one channel.
            var configuration = (EncoderConfiguration)host.Add(MeasurementType.LinearVelocity).ActiveCounterConfiguration;
            configuration.Units.CurrentValue = Units.MetersPerSecond;
            host.Instrument.ApplyChanges();

            var loaded = new Host();
            loaded.Instrument.ImportConfiguration(host.Instrument.ExportConfiguration());
            var pulseRatio = ((EncoderConfiguration)loaded.Channels.Single().ActiveCounterConfiguration).PulseRatio;
            // Choosing meters per second should leave the pulse ratio in "m/pulse", and the
            // imported value must equal the one read from the original configuration.
            Assert.Equal(("m/pulse", configuration.PulseRatio.CurrentValue), (pulseRatio.Units.Units, pulseRatio.CurrentValue));
        }

        /// <summary>
        /// Changes the settings of the channel's measurement type from their defaults, then applies.
        /// </summary>
        private static void Change(Host host, Channel channel)
        {
            var configuration = channel.ActiveCounterConfiguration;
            // Every type starts with a minimum of 3; the pulse-width branch overrides it with
            // 1e-5.
            configuration.Minimum.CurrentValue = 3;
            switch (configuration)
            {
                // Setting both direction and reset to external control, with terminals, puts the
                // optional terminal settings into the export as well.
                case EventCounterConfiguration events:
                    events.ActiveEdge.CurrentValue = ActiveEdge.RisingEdge;
                    events.InitialCount.CurrentValue = 7;
                    events.CountDirection.CurrentValue = CountDirection.CountDown;
                    events.CountDirectionControl.CurrentValue = ControlType.ExternallyControlled;
                    events.CountDirectionTerminal.CurrentValue = "/Dev1/PFI5";
                    events.ResetControl.CurrentValue = ControlType.ExternallyControlled;
                    events.EnableReset.CurrentValue = true;
                    events.ResetTerminal.CurrentValue = "/Dev1/PFI6";
                    break;
                case PulseWidthConfiguration pulseWidth:
                    pulseWidth.ActiveEdge.CurrentValue = ActiveEdge.FallingEdge;
                    configuration.Minimum.CurrentValue = 1e-5;
                    break;
                // The position case sits ahead of the general encoder case, so position channels
                // get the full Z-index setup and only the velocity types reach the next case.
                case PositionConfiguration position:
                    position.Units.CurrentValue = channel.MeasurementType.CurrentValue == MeasurementType.LinearPosition ? Units.Inch : Units.Degree;
                    position.DecodingType.CurrentValue = DecodingType.X2;
                    position.PulseRatio.CurrentValue = 500;
                    position.InitialPosition.CurrentValue = 4;
                    position.ZIndexEnabled.CurrentValue = true;
                    position.ZValue.CurrentValue = 2;
                    position.ZPhase.CurrentValue = ZPhase.ALowBLow;
                    // The Z and A terminals are set through the channel's pane attributes, looked
                    // up by their labels.
                    host.PaneAttribute<IEnumAttribute<string>>(channel, "Z").CurrentValue = "/Dev1/PFI9";
                    host.PaneAttribute<IEnumAttribute<string>>(channel, "A").CurrentValue = "/Dev1/PFI1";
                    break;
                case EncoderConfiguration velocity:
                    velocity.Units.CurrentValue = channel.MeasurementType.CurrentValue == MeasurementType.LinearVelocity ? Units.MetersPerSecond : Units.DegreesPerSecond;
                    velocity.DecodingType.CurrentValue = DecodingType.TwoPulse;
                    velocity.PulseRatio.CurrentValue = 360;
                    break;
                default:
                    // Any other type has a single input terminal, which is also set by its pane
                    // label.
                    host.PaneAttribute<IEnumAttribute<string>>(channel, "Terminal").CurrentValue = "/Dev1/PFI3";
                    break;
            }
        }
    }
}
