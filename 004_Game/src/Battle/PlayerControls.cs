/*
 * A touch-controlled player whose input is enabled only during its own turn. In an offline game it
 * also saves the local profile when the battle starts. It also runs the simple bot logic alongside
 * the player each turn, using a turn counter that stops the previous turn's coroutine once the
 * turn changes.
 */
using Match3;
using Match3.Game;
using Match3.Game.Interfaces;
using Match3.Game.Utils;
using Match3.Mechanics;
using Match3.Mechanics.Field;

using UnityEngine;

namespace Battle
{
    /// <summary>
    /// Управляемый  игрок, через тач скрин.
    /// </summary>
    public class PlayerControls : Player
    {
        /// <summary>
        /// Created only for offline games. It stays null online, so no bot logic runs per turn.
        /// </summary>
        BotLogic.BotInfo botInfo;
        int botTurn;

        public PlayerControls(Local.PlayerProgress player)
            : base(player)
        {
            this.IsInputEnabled = false;

            // The handler saves the profile only when this player's progress is the local profile.
            if (Game.Instance is GameOffline)
                Game.Instance.OnBattleStart += () =>
                {
                    if (player == Local.PlayerProgress.Instance)
                        Local.Manager.SaveProfile(player);
                };

            if (Game.Instance is GameOffline)
            {
                botInfo = new BotLogic.BotInfo();
                botInfo.player = this;
                botInfo.logic = null;
                botInfo.selectedHero = null;
                botInfo.squad = this.Squad;
                botInfo.squadColor = Match3.Mechanics.Common.HeroClass.None;
                // The squad colour is the bitwise OR of every hero's class, skipping empty slots.
                for (int i = 0, n = this.Squad.Length; i < n; i++)
                {
                    Hero hero = this.Squad[i];
                    if (hero != null)
                        botInfo.squadColor |= hero.Class;
                }
            }
        }

        #region AbstractPlayer override
        /// <summary> Включает/выключает обработку ввода (тачскрин, клавиатура).</summary>
        public override bool IsInputEnabled
        {
            // Reads and writes the enabled flag of the IControls interface rather than a field on
            // this player.
            get { return Match3.Game.Interface.Get<IControls>().Enabled; }
            set { Match3.Game.Interface.Get<IControls>().Enabled = value; }
        }

        public BotLogic.BotInfo BotInfo { get { return botInfo; } }
        #endregion

        #region AbstractPlayer methods
        public new void TapOnCell(Cell cell)
        {
            base.TapOnCell(cell);
        }

        public new void TapOnHero(Hero hero)
        {
            base.TapOnHero(hero);
        }
        #endregion

        public override void YourTurn()
        {
            this.IsInputEnabled = true;
            base.YourTurn();

            // Each turn change increments botTurn, so the coroutine started here stops at its next
            // step once TurnOfTheEnemy runs.
            botTurn++;
            if (botInfo != null)
                Coroutiner.Global.Start(RunWhileTurn(BotLogic.SimpleLogic(botInfo, !Tutorial.IsComplete, false), botTurn));
        }

        public override void TurnOfTheEnemy()
        {
            botTurn++;
            base.TurnOfTheEnemy();
            this.IsInputEnabled = false;
        }

        /// <summary>
        /// Steps the logic only while turn still equals botTurn, so a coroutine from an earlier
        /// turn ends at its next step instead of acting later.
        /// </summary>
        private System.Collections.IEnumerator RunWhileTurn(System.Collections.IEnumerator logic, int turn)
        {
            while (turn == botTurn && logic.MoveNext())
                yield return logic.Current;
        }
    }
}
