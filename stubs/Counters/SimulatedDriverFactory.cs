// Stand-in for the counter hardware and its driver: the factory the host asks for a driver.
using NationalInstruments.InstrumentFramework;

namespace SimulatedCounters
{
    /// <summary>
    /// Creates <see cref="SimulatedCounterDriver"/> instances on one device manager.
    /// </summary>
    public sealed class SimulatedDriverFactory : IDriverFactory
    {
        public SimulatedDriverFactory(IDeviceManager deviceManager)
        {
            DeviceManager = deviceManager;
        }

        public IDeviceManager DeviceManager { get; }

        /// <summary>
        /// Gets the driver made by the last CreateDriverOperations call, or null before the first.
        /// </summary>
        public SimulatedCounterDriver LastDriver { get; private set; }

        public IDriverOperations CreateDriverOperations()
        {
            LastDriver = new SimulatedCounterDriver(DeviceManager);
            return LastDriver;
        }

        public INameValidator CreateNameValidator()
        {
            return new NameValidator();
        }
    }
}
