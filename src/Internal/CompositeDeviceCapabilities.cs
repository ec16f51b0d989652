/*
 * Answers counter capability questions across every counter device the device manager knows, in
 * one of three ways: by merging all devices' answers, by asking the first counter device, or by
 * routing to the device that owns a given source. Merged queries walk the devices with ForEach
 * filtered to counter devices. Per-measurement-type capabilities are collected from each device
 * and handed to CounterManager, whose matching factory wraps them in a composite. Each cast
 * assumes a counter device's capabilities implement this namespace's IDeviceCapabilities.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.CounterInput.Encoder;
using NationalInstruments.InstrumentFramework.Timing;

namespace NationalInstruments.InstrumentFramework.CounterInput.Internal
{
    internal sealed class CompositeDeviceCapabilities
        : BaseCompositeDeviceCapabilities<IDeviceCapabilities>
        , IDeviceCapabilities
    {
        public CompositeDeviceCapabilities(IDeviceManager deviceManager)
            : base(deviceManager)
        {
        }

        public MeasurementType DefaultMeasurementType
        {
            get
            {
                // Each counter device contributes its default, the deferred Union chain removes
                // repeats, and First returns the default of the first device visited; with no
                // counter devices the sequence is empty and First throws
                // InvalidOperationException.
                IEnumerable<MeasurementType> measurementTypes = new List<MeasurementType>();
                DeviceManager.ForEach(
                    di =>
                    {
                        var deviceCapabilities = (IDeviceCapabilities) di.DeviceCapabilities;
                        measurementTypes = measurementTypes.Union(new List<MeasurementType> { deviceCapabilities.DefaultMeasurementType });
                    },
                    DeviceType.Counter);
                return measurementTypes.First();
            }
        }

        public IEnumerable<MeasurementType> SupportedMeasurementTypes
        {
            get
            {
                // Materialized after each device, so the result is a distinct list in first-seen
                // order; with no counter devices it stays empty.
                var supportedTypes = new List<MeasurementType>();
                DeviceManager.ForEach(
                    di =>
                    {
                        var deviceCapabilities = (IDeviceCapabilities) di.DeviceCapabilities;
                        supportedTypes = supportedTypes.Union(deviceCapabilities.SupportedMeasurementTypes).ToList();
                    },
                    DeviceType.Counter);
                return supportedTypes;
            }
        }

        public TimingType DefaultSampleTimingType
        {
            get
            {
                // Only the first counter device decides the sample timing; with none,
                // TimingType.None is returned instead of failing.
                var deviceInformation = DeviceManager.FirstOrDefault(DeviceType.Counter);
                if (deviceInformation == null)
                {
                    return TimingType.None;
                }

                return ((IDeviceCapabilities) deviceInformation.DeviceCapabilities).DefaultSampleTimingType;
            }
        }

        public override IEnumerable<string> Sources
        {
            get
            {
                // Narrows the base class's merged sources to those the device manager reports as
                // available now, copied into a list at read time.
                return base.Sources
                    .Where(source => DeviceManager.IsSourceAvailable(source))
                    .ToList();
            }
        }

        public ICounterCapabilities CapabilitiesForMeasurementType(MeasurementType measurementType)
        {
            // One entry per counter device in ForEach order, each already scoped to the requested
            // measurement type.
            var counterCapabilitiesList = new List<ICounterCapabilities>();
            DeviceManager.ForEach(di =>
            {
                var deviceCapabilities = (IDeviceCapabilities) di.DeviceCapabilities;
                counterCapabilitiesList.Add(deviceCapabilities.CapabilitiesForMeasurementType(measurementType));
            },
            DeviceType.Counter);

            // The factory registered for this measurement type builds the composite;
            // CounterManager uses First, so a type with no factory throws
            // InvalidOperationException.
            return CounterManager.Instance.CreateCompositeCounterCapabilitiesForMeasurementType(measurementType, counterCapabilitiesList);
        }

        /// <summary>
        /// Pulse ratio, decoding type, encoder limits and units all come from the first counter
        /// device alone, not from a merge.
        /// </summary>
        public double DefaultPulseRatioForMeasurementType(MeasurementType measurementType)
        {
            return ((IDeviceCapabilities) DeviceManager.FirstOrDefault(DeviceType.Counter).DeviceCapabilities).DefaultPulseRatioForMeasurementType(measurementType);
        }

        public DecodingType DefaultDecodingTypeForEncoderMeasurementType()
        {
            return ((IDeviceCapabilities) DeviceManager.FirstOrDefault(DeviceType.Counter).DeviceCapabilities).DefaultDecodingTypeForEncoderMeasurementType();
        }

        public double DefaultMaximumValueForEncoderMeasurementType(MeasurementType measurementType)
        {
            return ((IDeviceCapabilities) DeviceManager.FirstOrDefault(DeviceType.Counter).DeviceCapabilities).DefaultMaximumValueForEncoderMeasurementType(measurementType);
        }

        public double DefaultMinimumValueForEncoderMeasurementType(MeasurementType measurementType)
        {
            return ((IDeviceCapabilities) DeviceManager.FirstOrDefault(DeviceType.Counter).DeviceCapabilities).DefaultMinimumValueForEncoderMeasurementType(measurementType);
        }

        public double DefaultMaximumValueForPulseWidth()
        {
            // Picks the device that lists PulseWidth among its supported types, so a device
            // without pulse width never supplies this limit.
            var pulseWidthDeviceInformation = DeviceManager.GetDeviceInformation(SupportsPulseWidth, DeviceType.Counter);

            if (pulseWidthDeviceInformation != null)
            {
                return ((IDeviceCapabilities) pulseWidthDeviceInformation.DeviceCapabilities).DefaultMaximumValueForPulseWidth();
            }

            // With no pulse-width device the maximum is left unbounded at double.MaxValue.
            return double.MaxValue;
        }

        public double DefaultMinimumValueForPulseWidth()
        {
            var pulseWidthDeviceInformation = DeviceManager.GetDeviceInformation(SupportsPulseWidth, DeviceType.Counter);

            if (pulseWidthDeviceInformation != null)
            {
                return ((IDeviceCapabilities) pulseWidthDeviceInformation.DeviceCapabilities).DefaultMinimumValueForPulseWidth();
            }

            // double.MinValue is the most negative finite double, about -1.8e308, not the smallest
            // positive one, so the lower limit is unbounded as well.
            return double.MinValue;
        }

        public IEnumerable<MeasurementType> MeasurementTypesForSource(string source)
        {
            // Source-keyed queries go to the device that owns that source, so each answer reflects
            // only that device.
            return ((IDeviceCapabilities) DeviceManager.GetDeviceCapabilitiesForSource(source)).MeasurementTypesForSource(source);
        }

        public IEnumerable<Units> UnitsForMeasurementType(MeasurementType measurementType)
        {
            return ((IDeviceCapabilities) DeviceManager.FirstOrDefault(DeviceType.Counter).DeviceCapabilities).UnitsForMeasurementType(measurementType);
        }

        public IReadOnlyDictionary<string, string> TerminalsForSource(string source)
        {
            // A null source gets an empty map and never reaches the device lookup.
            if (source == null)
            {
                return new Dictionary<string, string>();
            }

            // Declared as the framework-wide interface because the Try lookup returns that type;
            // it is cast to the counter interface only on success, and an unknown source also
            // yields an empty map.
            NationalInstruments.InstrumentFramework.IDeviceCapabilities deviceCapabilities;
            return !DeviceManager.TryGetDeviceCapabilitiesForSource(source, out deviceCapabilities)
                ? new Dictionary<string, string>()
                : ((IDeviceCapabilities) deviceCapabilities).TerminalsForSource(source);
        }

        public IEnumerable<TimingType> SupportedTimingTypes(IEnumerable<IChannel> channels)
        {
            // The first channel's current source picks the device that answers for all the
            // channels; an empty channel sequence makes First throw InvalidOperationException.
            string customSource = channels.First().Source.CurrentValue;
            return ((IDeviceCapabilities) DeviceManager.GetDeviceCapabilitiesForSource(customSource)).SupportedTimingTypes(channels);
        }

        public string DefaultTerminal(MeasurementType measurementType, string source, string terminalName)
        {
            return ((IDeviceCapabilities) DeviceManager.GetDeviceCapabilitiesForSource(source)).DefaultTerminal(measurementType, source, terminalName);
        }

        public double GetPollInterval(string source)
        {
            return ((IDeviceCapabilities) DeviceManager.GetDeviceCapabilitiesForSource(source)).GetPollInterval(source);
        }

        private static bool SupportsPulseWidth(IDeviceInformation deviceInformation)
        {
            // Predicate for GetDeviceInformation: true when the device lists PulseWidth among its
            // supported measurement types.
            return ((IDeviceCapabilities) deviceInformation.DeviceCapabilities).SupportedMeasurementTypes.Any(meaType => meaType == MeasurementType.PulseWidth);
        }
    }
}
