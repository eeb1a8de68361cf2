/*
 * Server message carrying the game configs as raw texts grouped by kind, per-language localization
 * texts, and one SHA-1 string covering them all. Json.NET builds it through the annotated
 * constructor. The copy constructor gives the copy its own arrays and Localization objects, so
 * changing the copy's arrays leaves the original untouched.
 */
using Newtonsoft.Json;



namespace Protocol.Common
{
    public sealed class ConfigsUpdate : Message
    {
        /// <summary>
        /// Pair of a language and the content text for that language, fixed once constructed.
        /// </summary>
        public sealed class Localization
        {
            [JsonConstructor]
            public Localization(string language, string content)
            {
                Language = language;
                Content = content;
            }



            [JsonProperty]
            public string Language
            {
                get; private set;
            }

            [JsonProperty]
            public string Content
            {
                get; private set;
            }
        }



        [JsonConstructor]
        public ConfigsUpdate(string allConfigsSha1, string[] baseConfigs, string[] instancesConfigs, string[] areaConfigs, string[] eventsConfigs, Localization[] localizations)
        {
            AllConfigsSha1 = allConfigsSha1;

            BaseConfigs = baseConfigs;
            InstancesConfigs = instancesConfigs;
            AreaConfigs = areaConfigs;
            EventsConfigs = eventsConfigs;
            Localizations = localizations;
        }



        public ConfigsUpdate(ConfigsUpdate original)
        {
            AllConfigsSha1 = original.AllConfigsSha1;

            // Every array of the original must be non-null: a null array throws a
            // NullReferenceException here, even though the JSON constructor accepts null arrays.
            BaseConfigs = new string[original.BaseConfigs.Length];
            InstancesConfigs = new string[original.InstancesConfigs.Length];
            AreaConfigs = new string[original.AreaConfigs.Length];
            EventsConfigs = new string[original.EventsConfigs.Length];
            Localizations = new Localization[original.Localizations.Length];

            // Array.Copy copies string references; strings are immutable, so the new arrays are
            // independent of the original's.
            System.Array.Copy(original.BaseConfigs, BaseConfigs, BaseConfigs.Length);
            System.Array.Copy(original.InstancesConfigs, InstancesConfigs, InstancesConfigs.Length);
            System.Array.Copy(original.AreaConfigs, AreaConfigs, AreaConfigs.Length);
            System.Array.Copy(original.EventsConfigs, EventsConfigs, EventsConfigs.Length);

            // Each Localization is rebuilt from its language and content, so the copy shares no
            // Localization objects with the original; count is the new array's length, equal to
            // the original's.
            for(int i = 0, count = Localizations.Length; i < count; ++i)
            {
                var lc = original.Localizations[i];
                Localizations[i] = new Localization(lc.Language, lc.Content);
            }
        }



        [JsonProperty]
        public string AllConfigsSha1
        {
            get; private set;
        }

        /// <summary> Тексты базовых конфигов игры. </summary>
        [JsonProperty]
        public string[] BaseConfigs
        {
            get; private set;
        }

        /// <summary> Тексты конфигов подземелий. </summary>
        [JsonProperty]
        public string[] InstancesConfigs
        {
            get; private set;
        }

        /// <summary> Тексты конфигов наземных локаций. </summary>
        [JsonProperty]
        public string[] AreaConfigs
        {
            get; private set;
        }

        [JsonProperty]
        public string[] EventsConfigs
        {
            get; private set;
        }

        /// <summary> Тексты конфигов локализации. </summary>
        [JsonProperty]
        public Localization[] Localizations
        {
            get; private set;
        }
    }
}
