using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Composition;

namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    /// <summary>
    /// This view model is the bridge between the UI and the instrument logic for a software device
    /// and layout device.
    ///
    /// Any code that directly accesses the instrument logic (AttributesCore) or the UI that doesn't
    /// fit well in the IView should be here.
    /// </summary>
    internal sealed class InstrumentViewModel : BaseInstrumentViewModel
    {
        private bool canCapture;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="host"></param>
        public InstrumentViewModel(IInstrument instrument, ICompositionHost host)
            : base(instrument, host)
        {
        }

        /// <inheritdoc/>
        public override IEnumerable<IData> CaptureData
        {
            // Evaluates to null when no data store is attached.
            get { return DataStore?.GetDataItems(); }
        }

        /// <inheritdoc/>
        public override bool CanCapture
        {
            get
            {
                bool hasVisibleChannels = SelectableItems.Any(channel => ((IChannelViewModel)channel).IsPlotVisible);
                bool hideGraph = InstrumentMemento.DisplaySettings.HideGraph.CurrentValue;

                // Capture needs at least one attribute change since construction, instrument
                // support, a visible plot and a shown graph.
                return canCapture && ((IDataRecorder)Instrument).CanCapture && hasVisibleChannels && !hideGraph;
            }
        }

        /// <inheritdoc/>
        public override bool SupportsCapture
        {
            get { return true; }
        }

        private InstrumentMemento InstrumentMemento
        {
            get { return (InstrumentMemento)Instrument.Memento; }
        }

        /// <inheritdoc/>
        public override IInstrumentView CreateVisualizationView()
        {
            return null;
        }

        /// <inheritdoc/>
        public override void OnChangeAttributes(IInstrument instrument, IReadOnlyCollection<IAttribute> attributes)
        {
            base.OnChangeAttributes(instrument, attributes);

            // Set after the base handler runs, and never reset in this class.
            canCapture = true;
        }

        /// <inheritdoc/>
        protected override IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return InstrumentMemento.GetAttributesCausingLayoutChange();
        }
    }
}
