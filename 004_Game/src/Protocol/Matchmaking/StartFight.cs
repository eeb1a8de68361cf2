using Newtonsoft.Json;

namespace Protocol.Matchmaking
{
    public sealed class StartFight : Message
    {
        [JsonConstructor]
        public StartFight(string host, int port, string sessionId, EnemyStartInfo enemyInfo, long eventHealth)
        {
            Host = host;
            Port = port;
            SessionId = sessionId;
            EnemyInfo = enemyInfo;
            EventHealth = eventHealth;
        }

        #region Json-properties

        [JsonProperty] public string Host { get; private set; }
        [JsonProperty] public int Port { get; private set; }
        [JsonProperty] public string SessionId { get; private set; }
        [JsonProperty] public EnemyStartInfo EnemyInfo { get; private set; }
        [JsonProperty] public long EventHealth { get; private set; }

        #endregion

        #region Nested

        public sealed class EnemyStartInfo
        {
            [JsonConstructor]
            public EnemyStartInfo(string enemyJson)
            {
                EnemyJson = enemyJson;
            }

            [JsonProperty] public string EnemyJson { get; private set; }
        }
        #endregion
    }
}
