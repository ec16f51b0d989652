/*
 * Holds the settings for one encoder channel. It adds the A and B terminals, and the source of
 * each, to the base channel's name, enabled flag and source. All four values are set once, in the
 * constructor.
 */
namespace NationalInstruments.InstrumentFramework.CounterInput.Encoder
{
    public sealed class ChannelParameters : CounterInput.ChannelParameters, IChannelParameters
    {
        public ChannelParameters(string name, bool enabled, string source, TerminalSource terminalSourceA, string terminalA, TerminalSource terminalSourceB, string terminalB)
            : base(name, enabled, source)
        {
            TerminalA = terminalA;
            TerminalB = terminalB;
            TerminalSourceA = terminalSourceA;
            TerminalSourceB = terminalSourceB;
        }

        /// <summary>
        /// Key names for the A, B and Z terminals. No Z terminal property is stored in this class.
        /// </summary>
        public const string TerminalAName = "TerminalA";
        public const string TerminalBName = "TerminalB";
        public const string TerminalZName = "TerminalZ";

        public string TerminalA { get; private set; }

        public string TerminalB { get; private set; }

        public TerminalSource TerminalSourceA { get; private set; }

        public TerminalSource TerminalSourceB { get; private set; }
    }
}
