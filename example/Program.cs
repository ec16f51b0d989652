// Does the host's part for the Counter Input plug-in: loads its exports with MEF, runs an
// instrument on a simulated counter device, prints the reads and panes, and exports the .task.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using NationalInstruments;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Document;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.SoftFrontPanel.Design;
using NationalInstruments.SourceModel.Envoys;
using SimulatedCounters;

internal static class Program
{
    private const string PluginAssembly = "NationalInstruments.InstrumentFramework.CounterInput.Plugin.dll";

    private static int Main(string[] args)
    {
        var signal = new SimulatedSignal(1000, 0.5);
        int reads = 3;
        string save = null;
        string taskFile = null;
        // Each option consumes the argument after it through ++i, so "--reads 5" sets reads to 5;
        // any other argument is taken as the task file, and a later one replaces an earlier one.
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--signal":
                    var parts = args[++i].Split(',');
                    // The two comma-separated numbers are parsed with the invariant culture and
                    // passed to SimulatedSignal in the given order, so "--signal 2000,0.25" means
                    // 2000 then 0.25.
                    signal = new SimulatedSignal(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                case "--reads":
                    reads = int.Parse(args[++i], CultureInfo.InvariantCulture);
                    break;
                case "--save":
                    save = args[++i];
                    break;
                default:
                    taskFile = args[i];
                    break;
            }
        }

        // Any exception thrown from Run is printed as "error: " plus its message and turns into
        // exit code 1; a normal return gives 0.
        try
        {
            Run(signal, reads, save, taskFile);
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("error: " + e.Message);
            return 1;
        }
    }

    private static void Run(SimulatedSignal signal, int reads, string save, string taskFile)
    {
        // The catalog loads only the plug-in assembly from the application folder, and disposing
        // the container at the end of Run also disposes the parts it created.
        using var container = new CompositionContainer(new DirectoryCatalog(AppContext.BaseDirectory, PluginAssembly));
        // Single throws unless exactly one instrument factory is exported, and that exception
        // reaches the error handler in Main.
        var factoryExport = container.GetExports<IInstrumentFactory, IDictionary<string, object>>().Single();
        string instrumentName = (string)factoryExport.Metadata["InstrumentName"];
        var factory = factoryExport.Value;
        Console.WriteLine($"instrument factory: {instrumentName}: {factory.Name} ({factory.Description}; {factory.SignalType}), weight {factory.Weight}");
        foreach (var document in container.GetExports<BaseTaskDocumentType, IDictionary<string, object>>())
        {
            Console.WriteLine($"document type: {document.Metadata["FileExtension"]} for {document.Metadata["InstrumentName"]}");
        }

        foreach (var panel in container.GetExportedValues<ISoftFrontPanel>())
        {
            Console.WriteLine($"soft front panel: {panel.InstrumentName}");
        }

        // Envoy service factories are fetched as plain objects by contract name, and their
        // metadata gives the service type as a Type.
        foreach (var envoy in container.GetExports<object, IDictionary<string, object>>(ExportEnvoyServiceFactoryAttribute.FactoryContractName))
        {
            Console.WriteLine($"envoy factory: {((Type)envoy.Metadata["ServiceType"]).Name} bound to {envoy.Metadata["ModelDefinitionType"]}");
        }

        var deviceManager = new DeviceManager();
        // The device is registered before the instrument is created, so a driver made on this
        // device manager can resolve sources such as Dev1/ctr0 through Dev1/ctr3.
        new SimulatedCounterDevice("Dev1", 4, signal).Register(deviceManager);
        var instrument = factory.CreateInstrument(new InstrumentConstructorParameters(deviceManager, new SimulatedDriverFactory(deviceManager)));
        if (taskFile != null)
        {
            // A task file supplies the channel configuration; without one, the instrument adds its
            // own channels.
            instrument.ImportConfiguration(File.ReadAllText(taskFile));
        }
        else
        {
            instrument.AddChannels();
        }

        instrument.ApplyChanges();
        // The channel list is taken once and shared with the ReadPrinter, which looks up each
        // reported channel by its alias in this same list.
        var channels = instrument.Memento.HardwareChannels.ToList();
        foreach (var channel in channels)
        {
            Console.WriteLine($"configured: {channel.Alias.CurrentValue} on {channel.Source.CurrentValue}: {channel.ActiveFunction.CurrentValue}, enabled {channel.Enabled.CurrentValue}");
        }

        ((IDataRecorder)instrument).RecorderObserver = new ReadPrinter(channels);
        // The observer is attached before Start, so data from the first Poll is printed.
        instrument.Start();
        // The loop runs reads times; each pass prints its header, then whatever OnNewData reports
        // for that poll.
        for (int read = 1; read <= reads; read++)
        {
            Console.WriteLine($"read {read}:");
            instrument.Poll();
        }

        instrument.Stop();
        foreach (var channel in channels)
        {
            Console.WriteLine($"pane of {channel.Alias.CurrentValue}:");
            PrintPane(channel.CreateConfigurationPaneViewModelAttributes(instrument), "  ");
        }

        Console.WriteLine("pane of the instrument:");
        PrintPane(instrument.Memento.CreateConfigurationPaneViewModelAttributesForDocument(instrument), "  ");
        // The configuration is exported after Stop and is either written to the --save path or
        // printed.
        string configuration = instrument.ExportConfiguration();
        if (save != null)
        {
            File.WriteAllText(save, configuration);
            Console.WriteLine($"saved {save}");
        }
        else
        {
            Console.WriteLine(configuration);
        }
    }

    /// <summary>
    /// Walks the attribute tree depth first: a group prints its label in brackets, then its
    /// children two spaces deeper, and any other attribute prints its label with its current value,
    /// left blank when Attribute is null.
    /// </summary>
    private static void PrintPane(IEnumerable<IViewModelAttribute> attributes, string indent)
    {
        foreach (var attribute in attributes)
        {
            if (attribute is IGroupViewModelAttribute group)
            {
                Console.WriteLine($"{indent}[{group.Label}]");
                PrintPane(group.Children, indent + "  ");
            }
            else
            {
                Console.WriteLine($"{indent}{attribute.Label}: {attribute.Attribute?.CurrentValueAsString}");
            }
        }
    }

    private sealed class ReadPrinter : IDataRecorderObserver
    {
        private readonly List<IHardwareChannel> channels;

        public ReadPrinter(List<IHardwareChannel> channels)
        {
            this.channels = channels;
        }

        public void OnNewData(IDataRecorder recorder, string[] channelNames, AnalogWaveform<double>[] waveforms, IInstrumentNotificationCollection notifications)
        {
            for (int i = 0; i < channelNames.Length; i++)
            {
                // First throws when a reported channel name matches no alias in the list.
                var channel = channels.First(c => c.Alias.CurrentValue == channelNames[i]);
                // Only the last sample of each waveform is printed, formatted G6 with the
                // invariant culture, so 0.123456789 prints as 0.123457.
                double value = waveforms[i].Samples.Last();
                Console.WriteLine($"  {channelNames[i]} {channel.Source.CurrentValue} {channel.ActiveFunction.CurrentValue}: {value.ToString("G6", CultureInfo.InvariantCulture)} {waveforms[i].Units?.Units}");
            }
        }
    }
}
