/*
 * Holds the name, enabled flag and source shared by every channel's parameters; the constructor
 * sets all three, and they are read-only after that.
 */
namespace NationalInstruments.InstrumentFramework.CounterInput
{
    public abstract class ChannelParameters : IChannelParameters
    {
        public ChannelParameters(string name, bool enabled, string source)
        {
            Name = name;
            Enabled = enabled;
            Source = source;
        }

        public string Name { get; private set; }

        public bool Enabled { get; private set; }

        public string Source { get; private set; }
    }
}
