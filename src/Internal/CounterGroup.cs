namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    /// <summary>
    /// The counter group.
    /// </summary>
    public enum CounterGroup
    {
        /// <summary>
        /// The Basic Counter group see <see cref="NationalInstruments.InstrumentFramework.CounterInput.EventCounter.CounterConfiguration"/>,
        /// <see cref="NationalInstruments.InstrumentFramework.CounterInput.FrequencyCounter.CounterConfiguration"/>,
        /// <see cref="NationalInstruments.InstrumentFramework.CounterInput.PulseWidth.CounterConfiguration"/>, 
        /// and <see cref="NationalInstruments.InstrumentFramework.CounterInput.DutyCycle.CounterConfiguration"/>
        /// configurations.
        /// </summary>
        BasicCounter = 0,

        /// <summary>
        /// The Position Encoder group see <see cref="NationalInstruments.InstrumentFramework.CounterInput.Encoder.Position.CounterConfiguration"/> configuration.
        /// </summary>
        PositionEncoder = 1,

        /// <summary>
        /// The Velocity Encoder group see <see cref="NationalInstruments.InstrumentFramework.CounterInput.Encoder.Velocity.CounterConfiguration"/> configuration.
        /// </summary>
        VelocityEncoder = 2
    }
}
