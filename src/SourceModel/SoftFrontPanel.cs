/*
 * Exports a soft front panel through MEF as ISoftFrontPanel and hands the base panel the factory's
 * unlocalized instrument name, which ties the panel to the counter input instrument.
 */
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using System.ComponentModel.Composition;
using NationalInstruments.InstrumentFramework.CounterInput;
using NationalInstruments.SoftFrontPanel.Design;

namespace NationalInstruments.InstrumentFramework.CounterInput.SourceModel
{
    [Export(typeof(ISoftFrontPanel))]
    public sealed class SoftFrontPanel : BaseSoftFrontPanel
    {
        public SoftFrontPanel() : base(InstrumentFactory.UnlocalizedInstrumentName)
        {
        }
    }
}
