/*
 * Registers the counter input instrument with the framework through its export attribute and
 * describes it. The name and descriptions come from localized resources, and the icons are
 * rendered from nine-grid images at fixed sizes. It declares input channels only and a relative
 * weight. CreateInstrument is where instrument objects are built, by wrapping the given
 * constructor parameters in the internal Instrument type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Document;
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.CounterInput
{
    /// <summary>
    /// The soft front panel, the document type and both envoy factories all bind to this same
    /// unlocalized name, so any change to the name affects all of them.
    /// </summary>
    [ExportInstrumentFactory(InstrumentFactory.UnlocalizedInstrumentName)]
    public sealed class InstrumentFactory : IInstrumentFactory
    {
        public const string UnlocalizedInstrumentName = "NationalInstruments.InstrumentFramework.CounterInput";
        /// <summary>
        /// Returned by Weight and also passed as the importance in the document type's registration
        /// attribute.
        /// </summary>
        public const double RelativeImportance = 0.25;

        public string Name
        {
            get { return NationalInstruments.InstrumentFramework.CounterInput.Resources.Strings.CounterInput; }
        }

        public string Description
        {
            get 
            {
                return NationalInstruments.InstrumentFramework.CounterInput.Resources.Strings.CounterInputMeasurementDescription;
            }
        }

        public string SignalType
        {
            get
            {
                // Uses a different resource string from Description, which returns the measurement
                // description.
                return NationalInstruments.InstrumentFramework.CounterInput.Resources.Strings.CounterInputDescription;
            }
        }

        public ImageSource IconDropdown
        {
            get
            {
				// Each icon getter calls the renderer on every access. The Size passed matches the
				// pixel size in the image name, for example 255 by 100 for the large icon.
				return RenderData.NineGridToImage(NineGridImages.counterinput_dropdown_16x16, new Size(16, 16));
            }
        }

        public ImageSource IconSmall
        {
            get
            {
                return RenderData.NineGridToImage(NineGridImages.counterinput_16x16, new Size(16,16));
            }
        }

        public ImageSource IconMedium
        {
            get
            {
                return RenderData.NineGridToImage(NineGridImages.counterinput_24x24, new Size(24, 24));
            }
        }

        public ImageSource IconLarge
        {
            get
            {
                return RenderData.NineGridToImage(NineGridImages.counterinput_255x100, new Size(255, 100));
            }
        }

        /// <summary>
        /// Input channels are reported and output channels are not.
        /// </summary>
        public bool HasInputChannels => true;

        public bool HasOutputChannels => false;
        public double Weight => RelativeImportance;

        public IEnumerable<InstrumentPanelsPresentation> SupportedPanelsPresentations
        {
            // No panel presentations are offered, and an empty sequence is returned rather than
            // null.
            get { return Enumerable.Empty<InstrumentPanelsPresentation>(); }
        }

        public bool SupportsChannelExpansion
        {
            get { return true; }
        }

        public IInstrument CreateInstrument(InstrumentConstructorParameters parameters)
        {
            // Each call builds a new instrument from the given parameters, and the factory keeps
            // no reference to it.
            return new Internal.Instrument(parameters);
        }

        public bool EnableUsageLogger
        {
            get { return true;  }
        }

    }
}
