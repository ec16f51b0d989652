/*
 * Builds one instrument per test over simulated devices and gives tests short ways to reach its
 * driver, its channels and its configuration pane attributes by label.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.CounterInput;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using SimulatedCounters;

namespace CounterInput.Tests
{
    /// <summary>
    /// Does the host's part for a test: registers simulated devices and creates the instrument
    /// through the plug-in's InstrumentFactory.
    /// </summary>
    internal sealed class Host
    {
        public Host(params SimulatedCounterDevice[] devices)
        {
            // Without arguments, a single default simulated device is used.
            Devices = devices.Length > 0 ? devices : new[] { new SimulatedCounterDevice() };
            // DeviceManager is created by its property initializer before this body runs. The
            // devices are registered in it before the instrument is created over the same manager,
            // so the instrument sees them from the start.
            DeviceInformation = Devices.Select(device => device.Register(DeviceManager)).ToList();
            DriverFactory = new SimulatedDriverFactory(DeviceManager);
            Instrument = new InstrumentFactory().CreateInstrument(new InstrumentConstructorParameters(DeviceManager, DriverFactory));
        }

        public DeviceManager DeviceManager { get; } = new DeviceManager();

        public SimulatedCounterDevice[] Devices { get; }

        public List<DeviceInformation> DeviceInformation { get; }

        public SimulatedDriverFactory DriverFactory { get; }

        /// <summary>
        /// The driver that the factory created last, which is the one the tests query for a single
        /// instrument.
        /// </summary>
        public SimulatedCounterDriver Driver => DriverFactory.LastDriver;

        public IInstrument Instrument { get; }

        public IEnumerable<Channel> Channels => ((InstrumentMemento)Instrument.Memento).Channels;

        public Channel Add(MeasurementType measurementType, string source = "Dev1/ctr0")
        {
            // The measurement type goes in as its enum name, the function string that AddChannel
            // parses.
            return (Channel)Instrument.AddChannel(measurementType.ToString(), source);
        }

        public static IEnumerable<IViewModelAttribute> Flatten(IEnumerable<IViewModelAttribute> attributes)
        {
            // Depth first: each attribute comes before the children of its group.
            return attributes.SelectMany(attribute => new[] { attribute }.Concat(attribute is IGroupViewModelAttribute group ? Flatten(group.Children) : Enumerable.Empty<IViewModelAttribute>()));
        }

        public List<string> PaneLabels(Channel channel)
        {
            return Flatten(channel.CreateConfigurationPaneViewModelAttributes(Instrument)).Select(attribute => attribute.Label).ToList();
        }

        public T PaneAttribute<T>(Channel channel, string label)
        {
            // Builds the pane again on each call and takes the first attribute with the label;
            // First throws if none matches.
            return (T)Flatten(channel.CreateConfigurationPaneViewModelAttributes(Instrument)).First(attribute => attribute.Label == label).Attribute;
        }
    }
}
