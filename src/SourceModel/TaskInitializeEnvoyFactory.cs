/*
 * Exports the base initialize-envoy factory as an IInitializeEnvoy service bound to model
 * definitions of the counter input type, identified by the factory's unlocalized name. All of its
 * behavior comes from the base class.
 */
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using System.ComponentModel.Composition;
using NationalInstruments.InstrumentFramework.CounterInput;

namespace NationalInstruments.InstrumentFramework.CounterInput.SourceModel
{
    [ExportEnvoyServiceFactory(typeof(IInitializeEnvoy))]
    [BindsToModelDefinitionType(InstrumentFactory.UnlocalizedInstrumentName)]
    public sealed class TaskInitializeEnvoyFactory : BaseTaskInitializeEnvoyFactory
    {
    }
}
