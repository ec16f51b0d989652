/*
 * Checks the view models a counter-input instrument builds for its channels. The tests cover which
 * labels a channel's settings pane shows and how that list follows the event counter's control
 * types and the encoder's A, B and Z-Index terminals. Other tests cover which attributes a table
 * row keeps, how throughput and data names follow the enabled channels, and which conditions allow
 * a capture.
 */
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.CounterInput;
using Xunit;
using EventCounterConfiguration = NationalInstruments.InstrumentFramework.CounterInput.EventCounter.Internal.CounterConfiguration;

namespace CounterInput.Tests
{
    public class ViewModelTests
    {
        [Fact]
        public void EventCounterPaneFollowsItsControlTypes()
        {
            var host = new Host();
            var channel = host.Add(MeasurementType.EventCounter);
            var configuration = (EventCounterConfiguration)channel.ActiveCounterConfiguration;

            var labels = host.PaneLabels(channel);
            // "Direction" appears twice here: once before "Direction Control" and once after it.
            Assert.Equal(new[] { "Default", "Name", "Value", "Measurement Type", "Counter", "Terminal", "Device Model", "Accessory Model", "Input", "Count", "Active Edge", "Initial Count", "Direction", "Direction Control", "Direction", "Reset", "Reset Control", "Reset Command", "Appearance", "Color", "Plot Thickness", "Plot Visible", "Documentation", "Description" }, labels);

            configuration.CountDirectionControl.CurrentValue = ControlType.ExternallyControlled;
            configuration.ResetControl.CurrentValue = ControlType.ExternallyControlled;
            labels = host.PaneLabels(channel);
            Assert.Contains("Direction Terminal", labels);
            Assert.Contains("Reset Terminal", labels);
            Assert.DoesNotContain("Reset Command", labels);
            // With direction externally controlled, one "Direction" label is gone and "Direction
            // Terminal" takes its place.
            Assert.Equal(1, labels.Count(label => label == "Direction"));
        }

        [Fact]
        public void EncoderPaneShowsTerminalsAAndBAndTheZIndexGroup()
        {
            var host = new Host();
            var labels = host.PaneLabels(host.Add(MeasurementType.AngularPosition));

            Assert.Contains("A", labels);
            Assert.Contains("B", labels);
            Assert.DoesNotContain("Terminal", labels);
            // The five labels after the group heading must come in exactly this order.
            Assert.Equal(new[] { "Z-Index", "Z-Index Enabled", "Z", "Z-Index Value", "Z-Index Phase" }, labels.SkipWhile(label => label != "Z-Index").Take(5));
        }

        [Fact]
        public void TableRowKeepsOnlyAttributesShownInTheTable()
        {
            var host = new Host();
            var row = host.Add(MeasurementType.EventCounter).CreateTableRowViewModel(host.Instrument);

            // Flatten is used so attributes nested under groups are checked as well as top-level
            // ones.
            var labels = Host.Flatten(row.Attributes).Select(attribute => attribute.Label).ToList();
            Assert.Contains("Initial Count", labels);
            Assert.DoesNotContain("Reset Command", labels);
            Assert.All(Host.Flatten(row.Attributes), attribute => Assert.True(attribute.ShowInTable));
        }

        [Fact]
        public void ThroughputAndDataNamesFollowTheEnabledChannels()
        {
            var host = new Host();
            // Throughput is compared against fixed values: 0.0005 with no channels, 0.016 with two
            // enabled channels and 0.008 with one, each checked to 12 decimal places.
            Assert.Equal(0.0005, host.Instrument.Throughput);
            var first = host.Add(MeasurementType.Frequency);
            var second = host.Add(MeasurementType.DutyCycle, "Dev1/ctr1");
            Assert.Equal(0.016, host.Instrument.Throughput, 12);

            second.Enabled.CurrentValue = false;
            Assert.Equal(0.008, host.Instrument.Throughput, 12);
            // Turning off the second channel also removes its data name, leaving only the first
            // channel's alias.
            Assert.Equal(new[] { first.Alias.CurrentValue }, host.Instrument.DataNamesAndTypes.Select(data => data.Name));
        }

        [Fact]
        public void CaptureNeedsAnAttributeChangeAVisiblePlotAndData()
        {
            var host = new Host();
            var channel = host.Add(MeasurementType.Frequency);
            var viewModel = host.Instrument.CreateInstrumentViewModel(null);
            host.Instrument.ApplyChanges();
            host.Instrument.Start();
            host.Instrument.Poll();
            Assert.True(host.Instrument.CanCapture);
            // The instrument can capture after Start and Poll, yet the view model still refuses
            // until it has been told of an attribute change.
            Assert.False(viewModel.CanCapture);

            viewModel.OnChangeAttributes(host.Instrument, new IAttribute[] { channel.Source });
            Assert.True(viewModel.CanCapture);
            // One enabled channel yields exactly one capture data entry.
            Assert.Single(viewModel.CaptureData);

            channel.PlotVisible.CurrentValue = false;
            Assert.False(viewModel.CanCapture);
            channel.PlotVisible.CurrentValue = true;
            // Hiding the graph in the display settings stops capture even though the channel's
            // plot is visible again.
            host.Instrument.Memento.DisplaySettings.HideGraph.CurrentValue = true;
            Assert.False(viewModel.CanCapture);
        }
    }
}
