using Newtonsoft.Json;

namespace Protocol.Matchmaking
{
    public sealed class FoundTheEnemy : Message
    {
        [JsonConstructor]
        public FoundTheEnemy(ArenaType arena, string enemyJson, int winstreakStep, bool isBot)
        {
            Arena = arena;
            EnemyJson = enemyJson;
            WinstreakStep = winstreakStep;
            IsBot = isBot;
        }

        #region Json-properties

        [JsonProperty] public ArenaType Arena { get; private set; }
        [JsonProperty] public string EnemyJson { get; private set; }
        [JsonProperty] public int WinstreakStep { get; private set; }
        [JsonProperty] public bool IsBot { get; private set; }

        #endregion
    }
}
