/*
 * Enemy player driven by server messages, built from the enemy's progress. Its overrides only call
 * the base versions. The public TapOnCell and TapOnHero forward to the base, letting GameOnlinePvP
 * replay received moves as taps.
 */
using Local;

namespace Game.Battle
{
    using Game.Common;


    using Match3.Field;

    using UnityEngine;

    public sealed class PlayerOnline : PlayerEnemy
    {
        public PlayerOnline(PlayerProgress player) : base(player) { }

        public override void YourTurn()
        {
            base.YourTurn();
        }

        public override void TurnOfTheEnemy()
        {
            base.TurnOfTheEnemy();
        }

        public void TapOnCell(Cell cell)
        {
            base.TapOnCell(cell);
        }

        public void TapOnHero(Hero hero)
        {
            base.TapOnHero(hero);
        }
    }
}
