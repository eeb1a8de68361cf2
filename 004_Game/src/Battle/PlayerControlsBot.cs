/*
 * A bot-driven player that starts the simple bot logic on each of its turns and keeps the running
 * enumerator. When the enemy's turn begins, it taps any hero it left selected, clears the
 * selection, and aborts any logic still running.
 */
using Match3.Game.Utils;

namespace Battle
{
    /// <summary>
    /// Управляемый бот (в режиме ПвБ), он же эмулятор игрока.
    /// </summary>
    public class PlayerControlsBot : PlayerControls
    {
        /// <summary>
        /// Separate from the base class's private botInfo, which the base creates only in offline
        /// games. This one is always created.
        /// </summary>
        BotLogic.BotInfo botInfo;

        public PlayerControlsBot(Local.PlayerProgress player) : base(player)
        {
            botInfo = new BotLogic.BotInfo();
            botInfo.player = this;
            botInfo.logic = null;
            botInfo.selectedHero = null;
            botInfo.squad = this.Squad;
            botInfo.squadColor = Match3.Mechanics.Common.HeroClass.None;
            for (int i = 0, n = this.Squad.Length; i < n; i++)
            {
                Hero hero = this.Squad[i];
                if (hero != null)
                    botInfo.squadColor |= hero.Class;
            }
        }

        #region method overrides

        public override void YourTurn()
        {
            base.YourTurn();
            // The started enumerator is stored in botInfo.logic so TurnOfTheEnemy can abort it.
            Coroutiner.Global.Start(botInfo.logic = BotLogic.SimpleLogic(botInfo, true, true));
        }

        public override void TurnOfTheEnemy()
        {
            base.TurnOfTheEnemy();
            // A hero still selected when the turn ends is tapped once more before the selection is
            // cleared.
            if (botInfo.selectedHero != null)
            {
                TapOnHero(botInfo.selectedHero);
                botInfo.selectedHero = null;
            }
            if (botInfo.logic != null)
            {
                Coroutiner.Global.Abort(botInfo.logic);
                botInfo.logic = null;
            }
        }
        #endregion

        public new void TapOnCell(Match3.Mechanics.Field.Cell cell)
        {
            base.TapOnCell(cell);
        }

        public new void TapOnHero(Hero hero)
        {
            base.TapOnHero(hero);
        }
    }
}
