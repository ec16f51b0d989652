// Stand-in for the instrument-framework host program: document and shell registration (MEF export
// attributes and base classes), host resources, rendering and helpers.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using NationalInstruments.Core;
using NationalInstruments.Shell;
using NationalInstruments.SoftFrontPanel.Design;

namespace NationalInstruments
{
    /// <summary>
    /// Imitates host resources, rendering and MEF registration. A pack URI is split at
    /// ";component/" to find the assembly, from those already loaded or else loaded by name, and
    /// the rest of the path, lower-cased, is opened as a manifest resource stream; NineGridData
    /// gives null when that stream is missing. Rendering ignores the nine grid and returns a blank
    /// image of the asked size. The export attributes keep only some of their arguments as
    /// metadata; ExportDocumentAndFileTypeAttribute, for instance, keeps only the instrument name,
    /// file extension and relative importance. ForeachWithDeferredThrow runs the action on every
    /// item before throwing: a single failure is rethrown through ExceptionDispatchInfo, which
    /// keeps its original stack trace, and several failures are thrown together as an
    /// AggregateException.
    /// </summary>
    public static class ResourceHelpers
    {
        static ResourceHelpers()
        {
            // Pack URIs ("pack://application:,,,/Assembly;component/path") need their scheme registered.
            if (!UriParser.IsKnownScheme("pack"))
            {
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }
        }

        /// <summary>
        /// Makes the pack URI of a resource that the assembly of the anchor type embeds.
        /// </summary>
        public static Uri MakeResourceUri(Type assemblyAnchor, string relativePath)
        {
            return new Uri($"pack://application:,,,/{assemblyAnchor.Assembly.GetName().Name};component/{relativePath}");
        }

        /// <summary>
        /// Opens the embedded resource that a pack URI names (resource names are lower case), or
        /// gives null when the assembly does not embed it.
        /// </summary>
        public static Stream OpenResource(Uri packUri)
        {
            string path = Uri.UnescapeDataString(packUri.AbsolutePath).TrimStart('/');
            int component = path.IndexOf(";component/", StringComparison.Ordinal);
            string assemblyName = path.Substring(0, component);
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(loaded => loaded.GetName().Name == assemblyName) ?? Assembly.Load(assemblyName);
            return assembly.GetManifestResourceStream(path.Substring(component + ";component/".Length).ToLowerInvariant());
        }
    }

    public static class EnumerableHelper
    {
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> source)
        {
            foreach (var pair in source)
            {
                target.Add(pair.Key, pair.Value);
            }
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}

namespace NationalInstruments.Restricted
{
    public static class EnumerableExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> items)
        {
            return !items.Any();
        }

        /// <summary>
        /// Runs the action on every item; exceptions are thrown after the last item (one as it is,
        /// several together).
        /// </summary>
        public static void ForeachWithDeferredThrow<T>(this IEnumerable<T> items, Action<T> action)
        {
            var exceptions = new List<Exception>();
            foreach (var item in items)
            {
                try
                {
                    action(item);
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            if (exceptions.Count == 1)
            {
                ExceptionDispatchInfo.Capture(exceptions[0]).Throw();
            }

            if (exceptions.Count > 1)
            {
                throw new AggregateException(exceptions);
            }
        }
    }
}

namespace NationalInstruments.Composition
{
    public interface ICompositionHost
    {
    }
}

namespace NationalInstruments.Core
{
    /// <summary>
    /// A nine-grid image description read from an embedded XML resource.
    /// </summary>
    public sealed class NineGridData
    {
        private NineGridData(XDocument document)
        {
            Document = document;
        }

        public XDocument Document { get; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public static NineGridData FromUri(Uri uri)
        {
            using (var stream = ResourceHelpers.OpenResource(uri))
            {
                return stream == null ? null : new NineGridData(XDocument.Load(stream));
            }
        }
    }

    /// <summary>
    /// Nothing is drawn here: a nine grid renders to a blank image of the asked size.
    /// </summary>
    public static class RenderData
    {
        public static ImageSource NineGridToImage(NineGridData nineGrid, Size size)
        {
            return new BlankImage(size);
        }

        private sealed class BlankImage : ImageSource
        {
            public BlankImage(Size size)
            {
                Width = size.Width;
                Height = size.Height;
            }
        }
    }
}

namespace NationalInstruments.SoftFrontPanel.Design
{
    public interface ISoftFrontPanel
    {
        string InstrumentName { get; }
    }
}

namespace NationalInstruments.SourceModel.Envoys
{
    public interface IInitializeEnvoy
    {
    }

    /// <summary>
    /// Exports an envoy service factory for a service type (metadata "ServiceType").
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportEnvoyServiceFactoryAttribute : ExportAttribute
    {
        public const string FactoryContractName = "EnvoyServiceFactory";

        public ExportEnvoyServiceFactoryAttribute(Type serviceType)
            : base(FactoryContractName, typeof(object))
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }
    }

    /// <summary>
    /// Binds an export to the model definition (instrument) it serves (metadata "ModelDefinitionType").
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class BindsToModelDefinitionTypeAttribute : Attribute
    {
        public BindsToModelDefinitionTypeAttribute(string modelDefinitionType)
        {
            ModelDefinitionType = modelDefinitionType;
        }

        public string ModelDefinitionType { get; }
    }

    /// <summary>
    /// Names an interface that an exported factory's product provides (metadata "ProvidedInterface").
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ProvidedInterfaceAttribute : Attribute
    {
        public ProvidedInterfaceAttribute(Type providedInterface)
        {
            ProvidedInterface = providedInterface;
        }

        public Type ProvidedInterface { get; }
    }
}

namespace NationalInstruments.ProjectExplorer
{
    public interface IProjectItemInfo
    {
    }

    public interface IProjectItemProvideContextMenuItems
    {
    }
}

namespace NationalInstruments.InstrumentFramework.Document.SourceModel
{
    public abstract class BaseSoftFrontPanel : ISoftFrontPanel
    {
        protected BaseSoftFrontPanel(string instrumentName)
        {
            InstrumentName = instrumentName;
        }

        public string InstrumentName { get; }
    }

    public abstract class BaseTaskDocumentType
    {
    }

    public abstract class BaseTaskInitializeEnvoyFactory
    {
    }

    public abstract class BaseTaskProjectItemInfoFactory
    {
    }

    /// <summary>
    /// Exports a document type and its file type. The host reads the metadata InstrumentName,
    /// FileExtension and RelativeImportance.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportDocumentAndFileTypeAttribute : ExportAttribute
    {
        public ExportDocumentAndFileTypeAttribute(
            string instrumentName,
            Type nameResourceType,
            string nameResourceKey,
            Type descriptionResourceType,
            string descriptionResourceKey,
            Type fileExtensionNameResourceType,
            string fileExtensionNameResourceKey,
            string documentTypeIdentifier,
            string fileExtension,
            string fileTypeIdentifier,
            bool isHidden,
            string nameFormat,
            double relativeImportance,
            string category,
            bool canCreateNew,
            bool canOpen,
            string openCommandFormat,
            string smallImage,
            string largeImage,
            string nineGridImage,
            bool showInNewDialog,
            UserAddableState userAddableState,
            bool supportsSaveAs,
            bool supportsRename,
            string smallFileImage,
            string largeFileImage,
            bool showInProjectExplorer,
            bool isDefaultEditor,
            CodeReadiness codeReadiness,
            string featureToggle,
            CodeReadiness fileTypeCodeReadiness,
            bool supportsMultipleInstances,
            bool isSystemDocument)
            : base(typeof(BaseTaskDocumentType))
        {
            InstrumentName = instrumentName;
            FileExtension = fileExtension;
            RelativeImportance = relativeImportance;
        }

        public string InstrumentName { get; }

        public string FileExtension { get; }

        public double RelativeImportance { get; }
    }
}

namespace NationalInstruments.InstrumentFramework.Documentation
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class SuppressMessageUntilFalseAttribute : Attribute
    {
    }
}

namespace NationalInstruments.InstrumentFramework.Resources
{
    /// <summary>
    /// The host's own strings.
    /// </summary>
    public static class Strings
    {
        public static string Input => "Input";
        public static string FunctionNotValid => "'{0}' is not a valid function for {1}.";
        public static string Units => "Units";
        public static string Default => "Default";
        public static string Appearance => "Appearance";
        public static string Documentation => "Documentation";
        public static string Name => "Name";
        public static string Counter => "Counter";
        public static string Color => "Color";
        public static string PlotThickness => "Plot Thickness";
        public static string PlotVisible => "Plot Visible";
        public static string Description => "Description";
        public static string Value => "Value";
        public static string DeviceModelName => "Device Model";
        public static string AccessoryModelName => "Accessory Model";
        public static string Timing => "Timing";
        public static string SampleRate => "Sample Rate";
        public static string SamplesPerRead => "Samples Per Read";
        public static string CannotAddChannel => "No channel can be added to this instrument.";
        public static string CannotRemoveChannel => "No channel can be removed from this instrument.";
        public static string ChannelsAreMissing => "The device of these channels is not present: {0}.";
        public static string ConfigurationNotApplied => "The configuration has not been applied.";
    }
}

namespace NationalInstruments.InstrumentFramework.Document.Resources
{
    public static class Strings
    {
        public static string FileExtensionName => "Task";
    }
}
