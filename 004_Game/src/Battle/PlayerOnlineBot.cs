/*
 * Bot opponent for the online match that plays through BotAdvLogic. Its parameters are rolled
 * once, on its first turn, and each turn starts a new logic coroutine that is aborted when the
 * turn passes.
 */
using Local;
using Match3.Game;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Match3;
using System;

namespace Battle
{
    public sealed class PlayerOnlineBot : PlayerEnemy
    {
        /// <summary>
        /// Maps rank to a minimum and maximum skill; ranks outside 0–3 are clamped to the nearest
        /// row.
        /// </summary>
        private static readonly Dictionary<int, KeyValuePair<float, float>> intellectuality = new Dictionary<int, KeyValuePair<float, float>>
        {
            { 0, new KeyValuePair<float, float>(0.25f, 0.4f) },
            { 1, new KeyValuePair<float, float>(0.4f, 0.6f) },
            { 2, new KeyValuePair<float, float>(0.6f, 0.8f) },
            { 3, new KeyValuePair<float, float>(0.8f, 1f) },
        };

        BotAdvLogic.BotInfo botInfo;
        IEnumerator logic;

        public PlayerOnlineBot(PlayerProgress player) : base(player)
        {
        }

        public override void YourTurn()
        {
            base.YourTurn();

            if (botInfo == null)
            {
                botInfo = new BotAdvLogic.BotInfo();
                int rank = Mathf.Clamp(Info.Rank, 0, intellectuality.Count - 1);
				// Picks a skill inside the range: rank 2 with a random value of 0.5 gives 0.6 +
				// 0.2 × 0.5 = 0.7.
				botInfo.intellectuality = intellectuality[rank].Key + (intellectuality[rank].Value - PlayerOnlineBot.intellectuality[rank].Key) * Match3.Random.value;
                botInfo.adaptability = 1f;
                // Pass chance is at most 0.07 and surrender chance at most 0.05.
                botInfo.pass = Match3.Random.value * 0.07f;
                botInfo.surrender = Match3.Random.value * 0.05f;
                botInfo.player = new BotAdvLogic.PlayerInfo(this);
                botInfo.enemy = new BotAdvLogic.PlayerInfo(SingletonBehaviour<Match3.Game.Game>.Instance.GetEnemyOf(this));
                botInfo.Initialize();

                UnityEngine.Debug.LogWarning(string.Concat("Bot intellectuality = ", Mathf.RoundToInt(botInfo.intellectuality * 100f), "%"));
            }

            Match3.Game.Utils.Coroutiner.Global.Start(logic = BotAdvLogic.Logic(botInfo));
        }

        public override void TurnOfTheEnemy()
        {
            base.TurnOfTheEnemy();
            // Stops the running logic so the bot makes no moves during the other side's turn.
            if (logic != null)
            {
                Match3.Game.Utils.Coroutiner.Global.Abort(logic);
                logic = null;
            }
        }
    }
}
