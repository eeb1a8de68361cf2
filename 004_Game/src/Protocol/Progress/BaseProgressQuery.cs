/*
 * Abstract base for query messages that carry a progress snapshot and a config snapshot.
 * Subclasses pass both through this constructor, and after construction the private setters stop
 * other code from changing them, while Json.NET can still write them through JsonProperty.
 */
using Newtonsoft.Json;
using Protocol.Common;

namespace Protocol.Progress
{
    public abstract class BaseProgressQuery : Message
    {
        public BaseProgressQuery(
            SynchronizeProgress progress,
            SynchronizeConfigs configs)
        {
            Progress = progress;
            Configs = configs;
        }

        #region Json-properties

        [JsonProperty]
        public SynchronizeProgress Progress { get; private set; }

        [JsonProperty]
        public SynchronizeConfigs Configs { get; private set; }

        #endregion
    }
}
