/*
 * Models one selectable counter terminal as an enum attribute whose choices are a Default entry
 * followed by the device's supported terminals. Selecting Default means the default terminal is
 * used: GetPhysicalTerminalString substitutes the default the caller passes in, while any other
 * selection is passed through as a custom terminal. Copies duplicate the attribute so each keeps
 * its own selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.CounterInput.Resources;
using NationalInstruments.InstrumentFramework.Help;

namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    internal sealed class Terminal
    {
        private const string DefaultTerminalString = "Default";
        private readonly string terminalResourceName;

        public Terminal(IReadOnlyDictionary<string, string> supportedTerminals, string terminalName, string terminalResourceName)
        {
            TerminalAttribute = CreateTerminalAttribute(supportedTerminals, terminalName);
            TerminalName = terminalName;
            this.terminalResourceName = terminalResourceName;
        }

        public Terminal(Terminal clone)
        {
            TerminalAttribute = clone.TerminalAttribute.Duplicate();
            TerminalName = clone.TerminalName;
            terminalResourceName = clone.terminalResourceName;
        }

        public string TerminalName { get; }

        public IEnumAttribute<string> TerminalAttribute { get; }

        /// <summary>
        /// The selection is compared with the Default key, not with its localized label.
        /// </summary>
        public TerminalSource TerminalSource => TerminalAttribute.CurrentValue.Equals(DefaultTerminalString) ? TerminalSource.Default : TerminalSource.Custom;

        public Terminal Duplicate()
        {
            return new Terminal(this);
        }

        public IViewModelAttribute CreateCounterTerminalViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            var terminalViewModelAttribute = TerminalAttribute.CreateEnumViewModelAttribute(instrument, parent, terminalResourceName, EnumControlType.ComboBox);
            // The terminal combo box is left out of multi-selection edits.
            terminalViewModelAttribute.ParticipatesInMultiselect = false;
            return terminalViewModelAttribute;
        }

        /// <summary>
        /// A Default selection is kept; only a custom selection is overwritten with the given
        /// terminal.
        /// </summary>
        public void UpdateTerminal(string terminal)
        {
            if (TerminalSource == TerminalSource.Custom)
            {
                TerminalAttribute.CurrentValue = terminal;
            }
        }

        public string GetPhysicalTerminalString(string defaultTerminal)
        {
            // Example: with the selection at Default and argument T1, T1 is returned; with the
            // selection at T2, T2 is returned whatever the argument.
            return TerminalSource == TerminalSource.Default ? defaultTerminal : TerminalAttribute.CurrentValue;
        }

        private IEnumAttribute<string> CreateTerminalAttribute(IReadOnlyDictionary<string, string> supportedTerminals, string terminalName)
        {
            // Default is the first choice and the initial value, shown with its localized label.
            var enumValuesDictionary = new Dictionary<string, string> { { DefaultTerminalString, Strings.Default } };
            EnumerableHelper.AddRange(enumValuesDictionary, supportedTerminals.ToDictionary(
               kvp => kvp.Key,
               kvp => kvp.Value));

            return AttributeFactory.CreateEnumAttribute(
                    AttributeAccessBehavior.MonitorModeReadOnly,
                    UpdateBehavior.UpdateOnConfigure,
                    new HelpSource(terminalName),
                    enumValuesDictionary,
                    DefaultTerminalString);
        }
    }
}
