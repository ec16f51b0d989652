/*
 * Extends the shared channel fields with a terminal source and a terminal name. The constructor
 * passes name, enabled and source to the base constructor and stores the other two itself.
 */
namespace NationalInstruments.InstrumentFramework.CounterInput
{
    public class CounterChannelParameters : ChannelParameters, IChannelParameters
    {
        public CounterChannelParameters(string name, bool enabled, string source, TerminalSource terminalSource, string terminal) : base(name, enabled, source)
        {
            TerminalSource = terminalSource;
			Terminal = terminal;
        }

	    public TerminalSource TerminalSource { get; private set; }

        public string Terminal { get; private set; }
    }
}
