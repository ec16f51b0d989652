/*
 * Serves as the base for counter capabilities, exposing the supported sources and units as
 * sequences fixed at construction. The parameterless constructor chains to the other one with two
 * empty sequences, so on that path neither property is null.
 */
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.CounterInput
{
    public abstract class CounterCapabilities : ICounterCapabilities
    {
        protected CounterCapabilities() :
            this(Enumerable.Empty<string>(), Enumerable.Empty<Units>())
        {
        }

        protected CounterCapabilities(IEnumerable<string> sources, IEnumerable<Units> units)
        {
            Sources = sources;
            Units = units;
        }

        public IEnumerable<string> Sources { get; private set; }

        public IEnumerable<Units> Units { get; private set; }
    }
}
