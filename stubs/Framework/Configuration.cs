// Stand-in for the instrument-framework host program: the configuration (.task JSON) exchange.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Configuration;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public interface IConfigurationExchange
    {
        void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);
    }

    public interface IConfigurationLexicon
    {
        string InstrumentCategory { get; }

        string Channels { get; }

        string ChannelName { get; }

        string ChannelAlias { get; }

        string ChannelEnabled { get; }

        string ChannelSource { get; }

        string Timing { get; }

        string GetFunction(JContainer container);

        void ExchangeConfiguration<T>(JContainer container, string key, IEnumAttribute<T> attribute, bool export);

        void ExchangeConfiguration(JContainer container, string key, IDoubleAttribute attribute, bool export);

        void ExchangeConfiguration(JContainer container, string key, IIntegerAttribute attribute, bool export);

        void ExchangeConfiguration(JContainer container, string key, IBooleanAttribute attribute, bool export);

        void ExchangeConfiguration(JContainer container, string key, IStringAttribute attribute, bool export);

        void ExchangeConfiguration(JContainer container, string key, IConfigurationExchange configuration, bool export);

        void ExchangeConfiguration<TChannel>(JContainer container, string key, List<TChannel> channels, bool export, IChannelQueueManager channelQueueManager)
            where TChannel : IChannel;
    }

    /// <summary>
    /// Writes each value under its key on export and reads it back on import; a key that is absent
    /// on import leaves the value as it is.
    /// </summary>
    public abstract class BaseConfigurationLexicon : IConfigurationLexicon
    {
        private const string FunctionKey = "Function";

        public abstract string InstrumentCategory { get; }

        public string Channels => "Channels";

        public string ChannelName => "Name";

        public string ChannelAlias => "Alias";

        public string ChannelEnabled => "Enabled";

        public string ChannelSource => "ChannelSource";

        public string Timing => "Timing";

        public virtual string GetFunction(JContainer container)
        {
            return (string)container[FunctionKey];
        }

        public void ExchangeConfiguration<T>(JContainer container, string key, IEnumAttribute<T> attribute, bool export)
        {
            if (export)
            {
                container[key] = attribute.CurrentValue?.ToString();
            }
            else if (ConfigurationValues.TryRead(container, key, out string text))
            {
                attribute.CurrentValue = ConfigurationValues.Parse<T>(text);
            }
        }

        public void ExchangeConfiguration(JContainer container, string key, IDoubleAttribute attribute, bool export)
        {
            if (export)
            {
                container[key] = attribute.CurrentValue;
            }
            else if (ConfigurationValues.TryRead(container, key, out double value))
            {
                attribute.CurrentValue = value;
            }
        }

        public void ExchangeConfiguration(JContainer container, string key, IIntegerAttribute attribute, bool export)
        {
            if (export)
            {
                container[key] = attribute.CurrentValue;
            }
            else if (ConfigurationValues.TryRead(container, key, out long value))
            {
                attribute.CurrentValue = value;
            }
        }

        public void ExchangeConfiguration(JContainer container, string key, IBooleanAttribute attribute, bool export)
        {
            if (export)
            {
                container[key] = attribute.CurrentValue;
            }
            else if (ConfigurationValues.TryRead(container, key, out bool value))
            {
                attribute.CurrentValue = value;
            }
        }

        public void ExchangeConfiguration(JContainer container, string key, IStringAttribute attribute, bool export)
        {
            if (export)
            {
                container[key] = attribute.CurrentValue;
            }
            else if (ConfigurationValues.TryRead(container, key, out string value))
            {
                attribute.CurrentValue = value;
            }
        }

        public void ExchangeConfiguration(JContainer container, string key, IConfigurationExchange configuration, bool export)
        {
            if (export)
            {
                var nested = new JObject();
                configuration.ExchangeConfiguration(this, nested, true);
                container[key] = nested;
            }
            else if (container[key] is JObject nested)
            {
                configuration.ExchangeConfiguration(this, nested, false);
            }
        }

        /// <summary>
        /// On import, the channels listed under the key replace the current ones: each is created
        /// with the function GetFunction reads from it, then reads its own settings.
        /// </summary>
        public void ExchangeConfiguration<TChannel>(JContainer container, string key, List<TChannel> channels, bool export, IChannelQueueManager channelQueueManager)
            where TChannel : IChannel
        {
            if (export)
            {
                var array = new JArray();
                foreach (var channel in channels)
                {
                    var item = new JObject();
                    channel.ExchangeConfiguration(this, item, true);
                    array.Add(item);
                }

                container[key] = array;
                return;
            }

            if (!(container[key] is JArray items))
            {
                return;
            }

            channels.ForEach(channel => channelQueueManager.RemoveChannel(channel));
            foreach (var item in items.OfType<JObject>())
            {
                var channel = channelQueueManager.AddChannel(GetFunction(item), (string)item[ChannelSource]);
                channel.ExchangeConfiguration(this, item, false);
            }
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Configuration
{
    /// <summary>
    /// Reads JSON values back into attribute values.
    /// </summary>
    public static class ConfigurationValues
    {
        public static bool TryRead<T>(JContainer container, string key, out T value)
        {
            var token = container[key];
            value = token == null || token.Type == JTokenType.Null ? default(T) : token.ToObject<T>();
            return token != null && token.Type != JTokenType.Null;
        }

        public static T Parse<T>(string text)
        {
            return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text, true) : (T)Convert.ChangeType(text, typeof(T));
        }
    }
}
