// Stand-in for the instrument-framework host program: waveforms, the data store and recording.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework;

namespace NationalInstruments
{
    public struct PrecisionDateTime
    {
        public PrecisionDateTime(DateTime dateTime)
        {
            DateTime = dateTime;
        }

        public DateTime DateTime { get; }

        public PrecisionDateTime ToLocalTime()
        {
            return new PrecisionDateTime(DateTime.ToLocalTime());
        }
    }

    public struct PrecisionTimeSpan
    {
        public PrecisionTimeSpan(double seconds)
        {
            TotalSeconds = seconds;
        }

        public double TotalSeconds { get; }
    }

    public sealed class AnalogWaveform<T> : IData
    {
        public AnalogWaveform(string channelName, T[] samples, PrecisionDateTime startTime, PrecisionTimeSpan sampleInterval, IUnits units)
        {
            ChannelName = channelName;
            Samples = samples;
            StartTime = startTime;
            SampleInterval = sampleInterval;
            Units = units;
        }

        public string ChannelName { get; }

        public T[] Samples { get; }

        public PrecisionDateTime StartTime { get; }

        public PrecisionTimeSpan SampleInterval { get; }

        public IUnits Units { get; }

        public IDictionary<string, object> ExtendedProperties { get; } = new Dictionary<string, object>();

        string IData.Name => ChannelName;
    }
}

namespace NationalInstruments.DataManagement.SourceModel
{
    public static class WaveformMetadataKeys
    {
        public const string PlotMaximum = "NI_Plot_Maximum";
        public const string PlotMinimum = "NI_Plot_Minimum";
        public const string PlotColorARGB = "NI_Plot_ColorARGB";
        public const string BaseUnit = "NI_UnitDescription";
        public const string FormatFactoryIdentifier = "NI_FormatFactoryIdentifier";
        public const string FormatFactoryParameters = "NI_FormatFactoryParameters";
    }
}

namespace NationalInstruments.InstrumentFramework
{
    public interface IData
    {
        string Name { get; }
    }

    public interface IDataInformation
    {
        string Name { get; }

        DataTypes.NITypes DataType { get; }
    }

    public static class DataTypes
    {
        public enum NITypes
        {
            DoubleAnalogWaveform
        }
    }

    public sealed class DataInformation : IDataInformation
    {
        public DataInformation(string name, DataTypes.NITypes dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; }

        public DataTypes.NITypes DataType { get; }
    }

    public interface IDataStore
    {
        bool CanCapture { get; }

        void AppendData(AnalogWaveform<double>[] waveforms);

        IEnumerable<IData> GetDataItems();
    }

    /// <summary>
    /// Keeps every waveform appended to it; it can be captured once it holds data.
    /// </summary>
    public sealed class DataStore : IDataStore
    {
        private readonly List<AnalogWaveform<double>> waveforms = new List<AnalogWaveform<double>>();

        public bool CanCapture => waveforms.Any();

        public void AppendData(AnalogWaveform<double>[] newWaveforms)
        {
            waveforms.AddRange(newWaveforms.Where(waveform => waveform != null));
        }

        public IEnumerable<IData> GetDataItems()
        {
            return waveforms.ToList();
        }
    }

    public interface IDataRecorder
    {
        IDataRecorderObserver RecorderObserver { get; set; }

        bool CanCapture { get; }
    }

    public interface IDataRecorderObserver
    {
        void OnNewData(IDataRecorder recorder, string[] channelNames, AnalogWaveform<double>[] waveforms, IInstrumentNotificationCollection notifications);
    }
}
