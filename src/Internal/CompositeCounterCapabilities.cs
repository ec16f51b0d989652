/*
 * Presents several counter capability sets as one, answering Sources and Units with the distinct
 * union of every member's values for derived classes to build on.
 */
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    internal abstract class CompositeCounterCapabilities : ICounterCapabilities
    {
        protected readonly IEnumerable<ICounterCapabilities> CounterCapabilitiesList;

        public CompositeCounterCapabilities(IEnumerable<ICounterCapabilities> counterCapabilitiesList)
        {
            CounterCapabilitiesList = counterCapabilitiesList;
        }

        /// <summary>
        /// Recomputed on each read: Union keeps first-seen order and drops repeats, so members {a,
        /// b} and {b, c} yield {a, b, c}, and an empty member list yields an empty result.
        /// </summary>
        public IEnumerable<string> Sources => CounterCapabilitiesList.Aggregate(
            new List<string>(),
            (current, counterCapabilities) => current.Union(counterCapabilities.Sources).ToList());

        public IEnumerable<Units> Units => CounterCapabilitiesList.Aggregate(
            new List<Units>(),
            (current, counterCapabilities) => current.Union(counterCapabilities.Units).ToList());
    }
}
