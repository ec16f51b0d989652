/*
 * Registers the counter input ".task" document and file type with the shell through a single
 * export attribute. The class body adds no behavior beyond its base. The registration reuses the
 * factory's unlocalized name and relative importance, and it pairs resource types with the keys of
 * their display strings.
 */
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.InstrumentFramework.CounterInput.SourceModel
{
    // The first argument is the factory's unlocalized name. "CounterInput" is paired with this
    // plugin's Strings type, and "FileExtensionName" is paired with the document library's Strings
    // type. The pack URIs point to image and nine-grid resources inside the named plugin assembly,
    // so renaming or moving those resource files breaks the lookups.
    [ExportDocumentAndFileType(
        InstrumentFactory.UnlocalizedInstrumentName,
        typeof(NationalInstruments.InstrumentFramework.CounterInput.Resources.Strings),
        "CounterInput",
        typeof(NationalInstruments.InstrumentFramework.CounterInput.Resources.Strings),
        "CounterInput",
        typeof(NationalInstruments.InstrumentFramework.Document.Resources.Strings),
        "FileExtensionName",
        "CounterInput",
       ".task",
       null,
       false,
       "{1}",
       InstrumentFactory.RelativeImportance,
       "",
       true,
       true,
       "openDocument {0}",
       "pack://application:,,,/NationalInstruments.InstrumentFramework.CounterInput.Plugin;component/resources/images/counterInput_16x16.png",
       "pack://application:,,,/NationalInstruments.InstrumentFramework.CounterInput.Plugin;component/resources/images/counterInput_32x32.png",
       "pack://application:,,,/NationalInstruments.InstrumentFramework.CounterInput.Plugin;component/resources/ninegridimages/counterInput_40x40.xml",
       true,
       default(UserAddableState),
       true,
       true,
       "pack://application:,,,/NationalInstruments.InstrumentFramework.CounterInput.Plugin;component/resources/images/counterInput_16x16.png",
       "pack://application:,,,/NationalInstruments.InstrumentFramework.CounterInput.Plugin;component/resources/images/counterInput_32x32.png",
       true,
       false,
       default(CodeReadiness),
       null,
       default(CodeReadiness),
       true,
       false)]
    public sealed class TaskDocumentType : BaseTaskDocumentType
    {
        // Holds the same text as the "CounterInput" resource key given in the attribute above.
        private const string NameResourceKey = "CounterInput";
    }
}
