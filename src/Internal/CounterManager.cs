/*
 * Singleton that finds every counter factory by reflection once, then answers per-measurement-type
 * requests from that list. It builds one configuration per factory, builds composite capabilities
 * through the matching factory, and returns a factory's UI information.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    internal sealed class CounterManager
    {
        /// <summary>
        /// Created during static initialization, so factory discovery runs once per application
        /// domain.
        /// </summary>
        private static CounterManager instance = new CounterManager();
        private readonly IEnumerable<ICounterFactory> factoryList;

        private CounterManager()
        {
            factoryList = CreateFactoryList();
        }

        public static CounterManager Instance => instance;

        public IReadOnlyDictionary<MeasurementType, CounterConfiguration> CreateConfigurations(IDeviceCapabilities deviceCapabilities)
        {
            var configurations = new Dictionary<MeasurementType, CounterConfiguration>();
            foreach (ICounterFactory factory in factoryList)
            {
                MeasurementType measurementType = factory.MeasurementType;

                CounterConfiguration configuration = factory.CreateConfiguration(deviceCapabilities);
                // Keyed by each factory's measurement type, so two factories for the same type
                // make Add throw ArgumentException.
                configurations.Add(measurementType, configuration);
            }

            return new ReadOnlyDictionary<MeasurementType, CounterConfiguration>(configurations);
        }

        public ICounterCapabilities CreateCompositeCounterCapabilitiesForMeasurementType(MeasurementType measurementType, IEnumerable<ICounterCapabilities> counterCapabilitiesList)
        {
            return factoryList.First(f => f.MeasurementType == measurementType).CreateCompositeCounterCapabilities(counterCapabilitiesList);
        }

        public UIInformation GetUIInformation(MeasurementType measurementType)
        {
            return factoryList.FirstOrDefault(f => f.MeasurementType == measurementType).UIInformation;
        }

        private IEnumerable<ICounterFactory> CreateFactoryList()
        {
            var iCounterFactoryType = typeof(ICounterFactory);

            // Scans only the assembly that declares ICounterFactory, and IsAbstract also excludes
            // the interface itself; Activator.CreateInstance needs a public parameterless
            // constructor on each type found.
            var types = iCounterFactoryType.Assembly.GetTypes().Where(t => !t.IsAbstract && iCounterFactoryType.IsAssignableFrom(t));

            var factories = new List<ICounterFactory>();
            foreach (var type in types)
            {
                var factory = Activator.CreateInstance(type) as ICounterFactory;
                if (factory != null)
                {
                    factories.Add(factory);
                }
            }

            return factories;
        }
    }
}
