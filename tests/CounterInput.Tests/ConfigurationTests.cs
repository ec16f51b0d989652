/*
 * Checks the unit conversions and range limits of counter configurations. Each test changes a
 * setting, calls ApplyChanges and reads the converted values from the configuration and, where
 * shown, from the driver's QueryCounter. Conversions therefore happen on apply, and the driver
 * sees the same numbers as the pane.
 */
using System;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.CounterInput;
using SimulatedCounters;
using Xunit;
using PositionConfiguration = NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.Internal.CounterConfiguration;
using PulseWidthConfiguration = NationalInstruments.InstrumentFramework.CounterInput.PulseWidth.Internal.CounterConfiguration;

namespace CounterInput.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void LinearPositionUnitChangeConvertsRangeAndDistancePerPulse()
        {
            var host = new Host();
            var channel = host.Add(MeasurementType.LinearPosition);
            var configuration = (PositionConfiguration)channel.ActiveCounterConfiguration;
            // The first apply sets up the defaults. The second turns them into meters before the
            // initial position is set in meters.
            host.Instrument.ApplyChanges();
            configuration.Units.CurrentValue = Units.Meter;
            host.Instrument.ApplyChanges();
            // 0.0254 m is one inch, which becomes 1.0 once the units turn to inches below.
            configuration.InitialPosition.CurrentValue = 0.0254;
            configuration.Units.CurrentValue = Units.Inch;
            host.Instrument.ApplyChanges();

            // The range was -1 m to 1 m, that is ±1000/25.4 in, and the distance per pulse was
            // 1e-5 m, that is 0.01/25.4 in; the unit text of the range turns to in.
            Assert.Equal(-1000 / 25.4, configuration.Minimum.CurrentValue, 9);
            Assert.Equal(1000 / 25.4, configuration.Maximum.CurrentValue, 9);
            Assert.Equal(0.01 / 25.4, configuration.PulseRatio.CurrentValue, 12);
            Assert.Equal(1.0, configuration.InitialPosition.CurrentValue, 9);
            Assert.Equal("in", configuration.Minimum.Units.Units);

            // The driver got the converted values.
            host.Driver.QueryCounter(channel.Alias.CurrentValue, MeasurementType.LinearPosition, out _, out var parameters);
            Assert.Equal((Units.Inch, configuration.PulseRatio.CurrentValue), (parameters.Units, ((NationalInstruments.InstrumentFramework.CounterInput.Encoder.CounterParameters)parameters).PulseRatio));
        }

        [Fact]
        public void AngularPositionConvertsBetweenDegreesAndRadians()
        {
            var host = new Host();
            var configuration = (PositionConfiguration)host.Add(MeasurementType.AngularPosition).ActiveCounterConfiguration;
            host.Instrument.ApplyChanges();
            configuration.Units.CurrentValue = Units.Degree;
            host.Instrument.ApplyChanges();
            // A maximum of 1000 rad is 1000 * 180 / π degrees.
            Assert.Equal(1000 * 180 / Math.PI, configuration.Maximum.CurrentValue, 6);

            configuration.Maximum.CurrentValue = 180;
            configuration.Units.CurrentValue = Units.Radian;
            host.Instrument.ApplyChanges();
            // 180 degrees is π in radians. The pulse ratio is expected at 1024 after the unit
            // change, while the linear distance per pulse above was converted.
            Assert.Equal(Math.PI, configuration.Maximum.CurrentValue, 9);
            Assert.Equal(1024, configuration.PulseRatio.CurrentValue);
        }

        [Fact]
        public void PulseWidthConvertsToTicksWithTheQueriedTimebase()
        {
            var host = new Host();
            var configuration = (PulseWidthConfiguration)host.Add(MeasurementType.PulseWidth, "Dev1/ctr2").ActiveCounterConfiguration;
            host.Instrument.ApplyChanges();
            // Default pulse width settings on Dev1/ctr2: a 20 MHz timebase queried for that
            // counter and a range of 1e-6 s to 0.1 s.
            Assert.Equal((20e6, 1e-6, 0.1), (configuration.TimebaseRate, configuration.Minimum.CurrentValue, configuration.Maximum.CurrentValue));

            // The default range in seconds becomes 20 and 2e6 ticks at 20 MHz, inside the range in ticks.
            configuration.Units.CurrentValue = Units.Ticks;
            host.Instrument.ApplyChanges();
            // Rounding to nine places removes floating point error from the conversion.
            Assert.Equal((20.0, 2e6, "Ticks"), (Math.Round(configuration.Minimum.CurrentValue, 9), Math.Round(configuration.Maximum.CurrentValue, 9), configuration.Maximum.Units.Units));
        }

        [Fact]
        public void FrequencyBoundsFloorAndTheRangeFollowsTheSource()
        {
            var host = new Host();
            var channel = host.Add(MeasurementType.Frequency);
            host.Instrument.ApplyChanges();
            var configuration = channel.ActiveCounterConfiguration;
            Assert.Equal(50e6, configuration.Maximum.CurrentValue);

            configuration.Minimum.CurrentValue = 12.7;
            configuration.Maximum.CurrentValue = 1000.5;
            host.Instrument.ApplyChanges();
            // Both bounds are floored to whole hertz: 12.7 gives 12 and 1000.5 gives 1000.
            Assert.Equal((12.0, 1000.0), (configuration.Minimum.CurrentValue, configuration.Maximum.CurrentValue));

            configuration.Maximum.CurrentValue = 40e6;
            // On ctr2 the upper limit is 10e6, so the 40e6 maximum set just before is clamped to
            // it. The driver gets the new source and the clamped value.
            channel.Source.CurrentValue = "Dev1/ctr2";
            host.Instrument.ApplyChanges();
            Assert.Equal((10e6, 10e6), (configuration.Maximum.Maximum, configuration.Maximum.CurrentValue));
            host.Driver.QueryCounter(channel.Alias.CurrentValue, MeasurementType.Frequency, out var channelParameters, out var counterParameters);
            Assert.Equal(("Dev1/ctr2", 10e6), (channelParameters.Source, counterParameters.Maximum));
        }

        [Fact]
        public void TimingIsConfiguredAndQueriedBack()
        {
            var host = new Host(new SimulatedCounterDevice { PollInterval = 0.5 });
            host.Add(MeasurementType.Frequency);
            // Timing lives on the instrument memento, not on a channel.
            var timing = ((NationalInstruments.InstrumentFramework.CounterInput.Internal.InstrumentMemento)host.Instrument.Memento).Timing;
            timing.SampleRate.CurrentValue = 2000;
            timing.SampleCount.CurrentValue = 50;
            host.Instrument.ApplyChanges();

            Assert.Equal((2000.0, 50L), (host.Driver.SampleRate, host.Driver.SamplesPerRead));
            Assert.Equal(0.5, host.Instrument.PollInterval);
            host.Devices[0].PollInterval = 0.01;
            // The instrument reads its poll interval from the device on each access: 0.5 passes
            // through, while a device interval of 0.01 is reported as 0.025.
            Assert.Equal(0.025, host.Instrument.PollInterval);
        }
    }
}
