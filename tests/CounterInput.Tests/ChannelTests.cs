/*
 * Checks how channels are created, named, typed, copied and limited. Channels come from the
 * instrument's AddChannel, AddChannels and DuplicateChannel, and their settings reach the
 * simulated driver only after ApplyChanges; the tests read them back with QueryCounter. Device
 * capabilities decide which measurement types a channel may take and whether another channel may
 * be added.
 */
using System;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.CounterInput;
using NationalInstruments.InstrumentFramework.CounterInput.Encoder;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using SimulatedCounters;
using Xunit;
using PositionConfiguration = NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.Internal.CounterConfiguration;
using EventCounterConfiguration = NationalInstruments.InstrumentFramework.CounterInput.EventCounter.Internal.CounterConfiguration;

namespace CounterInput.Tests
{
    public class ChannelTests
    {
        [Fact]
        public void ChannelsAreAddedNamedAndRemoved()
        {
            var host = new Host();
            var first = (Channel)host.Instrument.AddChannels().Single();
            // The function name is given in lower case and is still taken as PulseWidth.
            var second = (Channel)host.Instrument.AddChannel("pulsewidth", "Dev1/ctr1");
            // A null function falls back to Frequency.
            var third = (Channel)host.Instrument.AddChannel(null, "Dev1/ctr2");

            Assert.Equal(("Counter 0", "Frequency Counter 0", "Dev1/ctr0", MeasurementType.Frequency), (first.Name, first.Alias.CurrentValue, first.Source.CurrentValue, first.MeasurementType.CurrentValue));
            Assert.Equal(("Counter 1", MeasurementType.PulseWidth, "PulseWidth"), (second.Name, second.MeasurementType.CurrentValue, second.ActiveFunction.CurrentValue));
            Assert.Equal(MeasurementType.Frequency, third.MeasurementType.CurrentValue);

            host.Instrument.RemoveChannel(second);
            var again = host.Add(MeasurementType.DutyCycle, "Dev1/ctr3");
            // Once Counter 1 is removed, its name is the first free one, so the new channel takes
            // it but is listed last, after Counter 2; the new alias "Frequency Counter 1" carries
            // the same number.
            Assert.Equal(new[] { "Counter 0", "Counter 2", "Counter 1" }, host.Channels.Select(channel => channel.Name));
            Assert.Equal("Frequency Counter 1", again.Alias.CurrentValue);

            // Voltage is not a counter function, so AddChannel throws with the message checked
            // next.
            var error = Assert.Throws<ArgumentException>(() => host.Instrument.AddChannel("Voltage", "Dev1/ctr3"));
            Assert.Equal("'Voltage' is not a valid function for Counter Input.", error.Message);
        }

        [Fact]
        public void EachMeasurementTypeIsConfiguredAndUnsupportedTypesShowDisabled()
        {
            var host = new Host();
            var channel = host.Add(MeasurementType.Frequency);
            // Every type is set on the same channel in turn. After each ApplyChanges, the driver
            // must hold the channel enabled with that type, the active function must be the type's
            // name, and the units must be the first ones the device lists for it.
            foreach (var type in Enum.GetValues<MeasurementType>())
            {
                channel.MeasurementType.CurrentValue = type;
                host.Instrument.ApplyChanges();
                host.Driver.QueryCounter(channel.Alias.CurrentValue, out bool enabled, out var configured);
                Assert.Equal((true, type, type.ToString()), (enabled, configured, channel.ActiveFunction.CurrentValue));
                Assert.Equal(host.Devices[0].UnitsForMeasurementType(type).First(), channel.ActiveCounterConfiguration.Units.CurrentValue);
            }

            var limited = new Host(new SimulatedCounterDevice { SupportedMeasurementTypes = new[] { MeasurementType.Frequency, MeasurementType.EventCounter, MeasurementType.LinearPosition } });
            var coerced = limited.Add(MeasurementType.PulseWidth);

            // PulseWidth is not supported, so the first supported type is taken; all eight stay listed.
            Assert.Equal(MeasurementType.Frequency, coerced.MeasurementType.CurrentValue);
            var choices = coerced.MeasurementType.SupportedEnumValueInformationPairs;
            // The device offers three types, yet all eight enum values stay in the choices, with
            // only the supported three enabled.
            Assert.Equal(8, choices.Count);
            Assert.Equal(new[] { MeasurementType.EventCounter, MeasurementType.Frequency, MeasurementType.LinearPosition }, choices.Where(pair => pair.Value.Enabled).Select(pair => pair.Key).OrderBy(type => type));

            // When the device stops offering the channel's type, the channel moves to a supported one.
            limited.Devices[0].SupportedMeasurementTypes = new[] { MeasurementType.EventCounter };
            // Only the channel's current type was dropped, so the notification for Dev1 must move
            // the channel to EventCounter and reconfigure the driver without a call to
            // ApplyChanges.
            limited.Instrument.OnDevicesChanged(new[] { "Dev1" });
            limited.Driver.QueryCounter(coerced.Alias.CurrentValue, out _, out var reconfigured);
            Assert.Equal((MeasurementType.EventCounter, MeasurementType.EventCounter), (coerced.MeasurementType.CurrentValue, reconfigured));
        }

        [Fact]
        public void EncoderSettingsAndTerminalsReachTheDriver()
        {
            var host = new Host();
            var channel = host.Add(MeasurementType.LinearPosition, "Dev1/ctr1");
            // Before any change, both encoder terminals are on their defaults, shown with the
            // terminal in parentheses.
            Assert.Equal("Default (PFI2)", host.PaneAttribute<IEnumAttribute<string>>(channel, "A").CurrentValueAsString);
            Assert.Equal("Default (PFI3)", host.PaneAttribute<IEnumAttribute<string>>(channel, "B").CurrentValueAsString);

            var configuration = (PositionConfiguration)channel.ActiveCounterConfiguration;
            configuration.DecodingType.CurrentValue = DecodingType.X1;
            configuration.InitialPosition.CurrentValue = 5;
            configuration.ZIndexEnabled.CurrentValue = true;
            // Setting a full terminal path makes that terminal Custom; A is left alone and stays
            // Default.
            host.PaneAttribute<IEnumAttribute<string>>(channel, "B").CurrentValue = "/Dev1/PFI7";
            host.PaneAttribute<IEnumAttribute<string>>(channel, "Z").CurrentValue = "/Dev1/PFI11";
            host.Instrument.ApplyChanges();

            host.Driver.QueryCounter(channel.Alias.CurrentValue, MeasurementType.LinearPosition, out var channelParameters, out var counterParameters);
            var encoder = (NationalInstruments.InstrumentFramework.CounterInput.Encoder.ChannelParameters)channelParameters;
            var position = (NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.CounterParameters)counterParameters;
            Assert.Equal((TerminalSource.Default, TerminalSource.Custom, "/Dev1/PFI7"), (encoder.TerminalSourceA, encoder.TerminalSourceB, encoder.TerminalB));
            Assert.Equal((DecodingType.X1, 5.0, true, TerminalSource.Custom, "/Dev1/PFI11"), (position.DecodingType, position.InitialPosition, position.ZIndexEnabled, position.TerminalSourceZ, position.TerminalZ));
            // The driver keeps the full path, while the pane shows it without the device prefix.
            Assert.Equal("PFI7", host.PaneAttribute<IEnumAttribute<string>>(channel, "B").CurrentValueAsString);
        }

        [Fact]
        public void DuplicateCopiesEveryConfigurationWithoutSharingIt()
        {
            var host = new Host();
            var original = host.Add(MeasurementType.EventCounter);
            var events = (EventCounterConfiguration)original.ActiveCounterConfiguration;
            events.InitialCount.CurrentValue = 5;
            // Frequency is not the active type here; setting its minimum checks that inactive
            // configurations are copied too.
            original.ConfigurationForMeasurementType[MeasurementType.Frequency].Minimum.CurrentValue = 10;

            var copy = (Channel)host.Instrument.DuplicateChannel(original);
            var copiedEvents = (EventCounterConfiguration)copy.ActiveCounterConfiguration;
            // The copy gets the next free name but the same source as the original, so two
            // channels may share a source.
            Assert.Equal(("Counter 1", MeasurementType.EventCounter, "Dev1/ctr0"), (copy.Name, copy.MeasurementType.CurrentValue, copy.Source.CurrentValue));
            Assert.Equal(5, copiedEvents.InitialCount.CurrentValue);
            Assert.Equal(10, copy.ConfigurationForMeasurementType[MeasurementType.Frequency].Minimum.CurrentValue);

            // The copy is changed in three ways and then the original is read, which proves that
            // no configuration object is shared between the two.
            copiedEvents.InitialCount.CurrentValue = 9;
            copy.ConfigurationForMeasurementType[MeasurementType.Frequency].Minimum.CurrentValue = 20;
            copy.MeasurementType.CurrentValue = MeasurementType.DutyCycle;
            Assert.Equal(5, events.InitialCount.CurrentValue);
            Assert.Equal(10, original.ConfigurationForMeasurementType[MeasurementType.Frequency].Minimum.CurrentValue);
            Assert.Equal(MeasurementType.EventCounter, original.MeasurementType.CurrentValue);
        }

        [Fact]
        public void CanAddChannelFollowsSourcesAndTheActiveSource()
        {
            var noDevices = new DeviceManager();
            // With no registered device, nothing can be added.
            Assert.False(new InstrumentFactory().CreateInstrument(new InstrumentConstructorParameters(noDevices, new SimulatedDriverFactory(noDevices))).Memento.CanAddChannel);

            var missing = new Host();
            // A registered device that is not present also blocks adding.
            missing.DeviceInformation[0].DevicePresence = DevicePresence.NotPresent;
            Assert.False(missing.Instrument.Memento.CanAddChannel);

            var single = new Host(new SimulatedCounterDevice { AllowMultipleChannels = false });
            Assert.True(single.Instrument.Memento.CanAddChannel);
            // This device takes only one channel, so after one channel CanAddChannel turns false
            // and a second Add throws.
            single.Add(MeasurementType.Frequency);
            Assert.False(single.Instrument.Memento.CanAddChannel);
            Assert.Throws<InvalidOperationException>(() => single.Add(MeasurementType.Frequency, "Dev1/ctr1"));

            var several = new Host();
            several.Add(MeasurementType.Frequency);
            // The default simulated device takes several channels.
            Assert.True(several.Instrument.Memento.CanAddChannel);

            // An active source that no device offers does not limit the channels.
            var unknown = new Host(new SimulatedCounterDevice { AllowMultipleChannels = false });
            unknown.Add(MeasurementType.Frequency, "Dev9/ctr0");
            Assert.True(unknown.Instrument.Memento.CanAddChannel);
        }
    }
}
