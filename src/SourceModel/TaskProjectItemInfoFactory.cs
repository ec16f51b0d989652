/*
 * Exports the base project-item-info factory as an IProjectItemInfo service for counter input
 * models, keyed by the factory's unlocalized name. It also declares
 * IProjectItemProvideContextMenuItems as a provided interface. The class adds no members of its
 * own.
 */
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.Shell;
using System.ComponentModel.Composition;
using NationalInstruments.InstrumentFramework.CounterInput;

namespace NationalInstruments.InstrumentFramework.CounterInput.SourceModel
{
	[ExportEnvoyServiceFactory(typeof(IProjectItemInfo))]
    [ProvidedInterface(typeof(IProjectItemProvideContextMenuItems))]
	[BindsToModelDefinitionType(InstrumentFactory.UnlocalizedInstrumentName)]
    public sealed class TaskProjectItemInfoFactory : BaseTaskProjectItemInfoFactory
    {
    }
}
