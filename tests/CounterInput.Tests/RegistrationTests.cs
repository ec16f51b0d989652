/*
 * Checks what the plug-in assembly exports through MEF, and the metadata and strings those exports
 * carry. Each test composes a fresh container over the assembly that holds InstrumentFactory, so
 * only that assembly's exports are found, and disposes it at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.CounterInput;
using NationalInstruments.InstrumentFramework.Document;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.SoftFrontPanel.Design;
using NationalInstruments.SourceModel.Envoys;
using Xunit;

namespace CounterInput.Tests
{
    public class RegistrationTests
    {
        private const string InstrumentName = "NationalInstruments.InstrumentFramework.CounterInput";

        /// <summary>
        /// A new container per call, so no export instance is shared between tests.
        /// </summary>
        private static CompositionContainer Container() => new CompositionContainer(new AssemblyCatalog(typeof(InstrumentFactory).Assembly));

        [Fact]
        public void InstrumentFactoryIsExportedUnderItsNameWithItsStrings()
        {
            using var container = Container();
            // Exactly one instrument factory must be exported; Single throws otherwise.
            var export = container.GetExports<IInstrumentFactory, IDictionary<string, object>>().Single();
            var factory = export.Value;

            // The same instrument name ties the factory to the document type, panel and envoys
            // checked in the next test.
            Assert.Equal(InstrumentName, export.Metadata["InstrumentName"]);
            Assert.Equal("Counter Input", factory.Name);
            Assert.Equal("Configures a Counter Input Operation (Counter Input Operation)", factory.Description);
            Assert.Equal("Configure counter input", factory.SignalType);
            Assert.Equal(0.25, factory.Weight);
            Assert.True(factory.HasInputChannels && !factory.HasOutputChannels);
            // The large icon is expected at 255 by 100, and the small image at 32 wide.
            Assert.Equal((255.0, 100.0), (factory.IconLarge.Width, factory.IconLarge.Height));
            Assert.NotNull(NationalInstruments.InstrumentFramework.CounterInput.Resources.NineGridImages.counterinput_40x40);
            Assert.Equal(32, NationalInstruments.InstrumentFramework.CounterInput.Resources.Images.counterinput_32x32.Width);
        }

        [Fact]
        public void DocumentTypePanelAndEnvoyFactoriesAreBoundToTheInstrument()
        {
            using var container = Container();
            var document = container.GetExports<BaseTaskDocumentType, IDictionary<string, object>>().Single();
            // Envoy factories are exported as object under the factory contract name, so their
            // metadata is all that identifies them.
            var envoys = container.GetExports<object, IDictionary<string, object>>(ExportEnvoyServiceFactoryAttribute.FactoryContractName).ToList();

            Assert.Equal(".task", document.Metadata["FileExtension"]);
            Assert.Equal(InstrumentName, document.Metadata["InstrumentName"]);
            Assert.Equal(InstrumentName, container.GetExportedValues<ISoftFrontPanel>().Single().InstrumentName);
            // Sorted by type name, so the check does not depend on export order.
            Assert.Equal(new[] { typeof(IInitializeEnvoy), typeof(IProjectItemInfo) }, envoys.Select(envoy => (Type)envoy.Metadata["ServiceType"]).OrderBy(type => type.Name));
            Assert.All(envoys, envoy => Assert.Equal(InstrumentName, envoy.Metadata["ModelDefinitionType"]));
            // At least one envoy factory also provides context menu items for project items.
            Assert.Contains(envoys, envoy => envoy.Metadata.TryGetValue("ProvidedInterface", out var provided) && (Type)provided == typeof(IProjectItemProvideContextMenuItems));
        }

        [Fact]
        public void UIInformationGivesLabelNameAndGroupOfEachMeasurementType()
        {
            // Group 0 holds the basic counters, group 1 the position types and group 2 the
            // velocity types.
            var expected = new Dictionary<MeasurementType, (string Name, int Group)>
            {
                { MeasurementType.EventCounter, ("Event Counter", 0) },
                { MeasurementType.DutyCycle, ("Duty Cycle", 0) },
                { MeasurementType.Frequency, ("Frequency Counter", 0) },
                { MeasurementType.PulseWidth, ("Pulse Width", 0) },
                { MeasurementType.LinearPosition, ("Linear Position", 1) },
                { MeasurementType.AngularPosition, ("Angular Position", 1) },
                { MeasurementType.LinearVelocity, ("Linear Velocity", 2) },
                { MeasurementType.AngularVelocity, ("Angular Velocity", 2) },
            };

            foreach (var pair in expected)
            {
                var information = UIInformationProvider.GetSupportedUIInformation(pair.Key);
                // Every type shares the label "Input", and its display name is in ValueAsString.
                Assert.Equal((pair.Key, "Input", pair.Value.Name, pair.Value.Group), ((MeasurementType)information.Key, information.Label, information.ValueAsString, information.Group));
            }
        }
    }
}
