/*
 * Drives an AI enemy player. The constructor fills a BotLogic.BotInfo with this player and its
 * squad, and builds a class mask by ORing the Class of every non-null hero. Each YourTurn starts
 * BotLogic.SimpleLogic as a coroutine and keeps its handle in that info. TurnOfTheEnemy taps any
 * hero the logic left selected, clears it, and aborts the running coroutine, so the bot stops
 * acting on the other side's turn.
 */
using Local;
using Match3.Common;

namespace Game.Battle
{
	using Coroutiner = Match3.Game.Utils.Coroutiner;

	/// <summary> Бот из ИИ. </summary>
	public sealed class PlayerBot : PlayerEnemy
	{
        #region Field and property
        BotLogic.BotInfo botInfo;
        #endregion

        #region Constructor
        public PlayerBot(PlayerProgress player) : base(player)
		{ 
            botInfo=new BotLogic.BotInfo();
            botInfo.player = this;
            botInfo.logic = null;
            botInfo.selectedHero = null;
            botInfo.squad = Squad;
            botInfo.squadColor = HeroClass.None;
            for(int i = 0, ic = Squad.Length; i < ic; i++)
            {
                var hero = Squad[i];
                if (hero != null)
                {
                    botInfo.squadColor |= hero.Class;
                }
            }
        }
        #endregion

        #region Public methods
        public override void YourTurn()
		{
            base.YourTurn();
            Coroutiner.Global.Start(botInfo.logic=BotLogic.SimpleLogic(botInfo, true, true));
		}

        public override void TurnOfTheEnemy()
        {
            base.TurnOfTheEnemy();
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
	}
}
