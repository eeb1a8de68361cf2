/*
 * Base for opponent players; it only adds a public TapOnHero that forwards to Player.
 */
namespace Battle
{
    public abstract class PlayerEnemy : Player
    {
        public PlayerEnemy(Local.PlayerProgress player) : base(player)
        {
        }

        #region AbstractPlayer


        public new void TapOnHero(Hero hero)
        {
            base.TapOnHero(hero);
        }


        #endregion
    }
}
