/*
 * Offers a static entry point that returns UI information for a measurement type by delegating to
 * the shared CounterManager instance.
 */
using NationalInstruments.InstrumentFramework.CounterInput.Internal;
namespace NationalInstruments.InstrumentFramework.CounterInput
{
    public class UIInformationProvider
    {
        public static IKeyedEnumValueInformation GetSupportedUIInformation(MeasurementType type)
        {
            return CounterManager.Instance.GetUIInformation(type);
        }
    }
}
