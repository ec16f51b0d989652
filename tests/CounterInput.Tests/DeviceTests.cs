/*
 * Checks how devices shape the instrument. The device list follows the channel sources on
 * ApplyChanges, and OnDevicesChanged reconfigures the driver only for devices that channels use.
 * The capabilities of all registered devices are merged into one set per channel.
 */
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.CounterInput;
using SimulatedCounters;
using Xunit;

namespace CounterInput.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void SourceChangeIsReportedToTheDeviceListOnce()
        {
            var host = new Host(new SimulatedCounterDevice("Dev1"), new SimulatedCounterDevice("Dev2"));
            var channel = host.Add(MeasurementType.Frequency);
            host.Instrument.ApplyChanges();
            Assert.Equal(new[] { "Dev1" }, host.Instrument.DeviceListInformation.Devices);

            channel.Source.CurrentValue = "Dev2/ctr1";
            host.Instrument.ApplyChanges();
            // Moving the only channel to Dev2 replaces Dev1 in the list rather than adding Dev2,
            // and the source change is no longer latched after the apply.
            Assert.Equal(new[] { "Dev2" }, host.Instrument.DeviceListInformation.Devices);
            Assert.False(channel.IsSourceChangeLatched());

            host.Instrument.DeviceListInformation.Add("Dev1");
            host.Instrument.ApplyChanges();
            // A device added to the list by hand is kept and appended after Dev2.
            Assert.Equal(new[] { "Dev2", "Dev1" }, host.Instrument.DeviceListInformation.Devices);
        }

        [Fact]
        public void DeviceEventsReconfigureOnlyForInvolvedDevicesAndAMissingDeviceKeepsSettings()
        {
            var host = new Host(new SimulatedCounterDevice("Dev1"), new SimulatedCounterDevice("Dev2"));
            var channel = host.Add(MeasurementType.Frequency);
            host.Instrument.ApplyChanges();
            // This is set without ApplyChanges, so only a device event that reconfigures can bring
            // 100 to the driver.
            channel.ActiveCounterConfiguration.Minimum.CurrentValue = 100;

            host.Instrument.OnDevicesChanged(new[] { "Dev2" });
            host.Driver.QueryCounter(channel.Alias.CurrentValue, MeasurementType.Frequency, out _, out var parameters);
            // Dev2 holds none of the channels, so the driver still has the minimum of 2 set up by
            // the first apply.
            Assert.Equal(2, parameters.Minimum);
            host.Instrument.OnDevicesChanged(new[] { "Dev1" });
            host.Driver.QueryCounter(channel.Alias.CurrentValue, MeasurementType.Frequency, out _, out parameters);
            Assert.Equal(100, parameters.Minimum);

            host.DeviceInformation[0].DevicePresence = DevicePresence.NotPresent;
            // With Dev1 gone, the event throws, yet the channel keeps its source and settings and
            // is marked not present. No counter stays configured, so Start fails the same way, and
            // the pane shows only the listed fields.
            Assert.Throws<MissingChannelException>(() => host.Instrument.OnDevicesChanged(new[] { "Dev1" }));
            Assert.Equal((DevicePresence.NotPresent, "Dev1/ctr0", 100.0), (channel.DevicePresence, channel.Source.CurrentValue, channel.ActiveCounterConfiguration.Minimum.CurrentValue));
            Assert.Empty(host.Driver.ConfiguredCounters);
            Assert.Throws<MissingChannelException>(() => host.Instrument.Start());
            Assert.Equal(new[] { "Default", "Name", "Value", "Measurement Type", "Counter", "Terminal", "Device Model", "Accessory Model" }, host.PaneLabels(channel));
        }

        [Fact]
        public void SeveralDevicesMergeIntoOneSetOfCapabilities()
        {
            var second = new SimulatedCounterDevice("Dev2", 2) { SupportedMeasurementTypes = new[] { MeasurementType.Frequency, MeasurementType.PulseWidth } };
            second.SetTimebaseRate(1, 80e6);
            var host = new Host(new SimulatedCounterDevice("Dev1", 2) { SupportedMeasurementTypes = new[] { MeasurementType.Frequency, MeasurementType.EventCounter } }, second);
            var capabilities = host.Add(MeasurementType.Frequency).DeviceCapabilities;

            // Sources of both two-counter devices are listed in device order, and the types are
            // the union of what each device supports.
            Assert.Equal(new[] { "Dev1/ctr0", "Dev1/ctr1", "Dev2/ctr0", "Dev2/ctr1" }, capabilities.Sources);
            Assert.Equal(new[] { MeasurementType.EventCounter, MeasurementType.Frequency, MeasurementType.PulseWidth }, capabilities.SupportedMeasurementTypes.OrderBy(type => type));
            var pulseWidth = capabilities.CapabilitiesForMeasurementType(MeasurementType.PulseWidth);
            // Only Dev2 supports pulse width, so only its counters are offered for it.
            Assert.Equal(new[] { "Dev2/ctr0", "Dev2/ctr1" }, pulseWidth.Sources);
            Assert.Equal(new[] { Units.Seconds, Units.Ticks }, pulseWidth.Units);

            var range = ((NationalInstruments.InstrumentFramework.CounterInput.FrequencyCounter.ICounterCapabilities)capabilities.CapabilitiesForMeasurementType(MeasurementType.Frequency))
                .GetCounterRange(capabilities, new CounterChannelParameters("c", true, "Dev2/ctr1", TerminalSource.Default, null), new NationalInstruments.InstrumentFramework.CounterInput.FrequencyCounter.CounterParameters(0, 1, Units.Hertz));
            // With the 80e6 timebase set on Dev2 above, the frequency range for Dev2/ctr1 has a
            // maximum of 40e6.
            Assert.Equal(40e6, range.Maximum);
        }
    }
}
