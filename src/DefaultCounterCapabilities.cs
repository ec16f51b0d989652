namespace NationalInstruments.InstrumentFramework.CounterInput
{
    /// <summary>
    /// Contains a default implementation of ICounterCapabilties that returns empty collections for the properties.
    /// </summary>
    public class DefaultCounterCapabilities : CounterCapabilities
    {
        public DefaultCounterCapabilities() : base()
        {
        }
    }
}
