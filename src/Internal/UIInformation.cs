/*
 * Counter-specific UI information that passes the counter group to the base class as an integer
 * and keeps the typed group for counter code.
 */
using System.Windows.Media;

namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    internal class UIInformation : NationalInstruments.InstrumentFramework.UIInformation<MeasurementType>
    {
        public UIInformation(MeasurementType function, CounterGroup group, ImageSource icon, string localizedFunctionLabel, string localizedFunctionName)
            : base(function, (int)group, icon, localizedFunctionLabel, localizedFunctionName, false)
        {
            CounterGroup = group;
        }

        public CounterGroup CounterGroup { get; private set; }
    }
}
