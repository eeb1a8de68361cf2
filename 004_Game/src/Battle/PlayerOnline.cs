using Local;
using Match3.Mechanics.Field;

namespace Battle
{
    /// <summary> Игрок из которого приходят игровые действия с сервера через репликацию герое. </summary>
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

	    /// <summary>
	    /// Public wrapper that hides the base TapOnCell so the game can replay server moves through
	    /// this player.
	    /// </summary>
	    public new void TapOnCell(Cell cell)
	    {
	        base.TapOnCell(cell);
	    }

		/// <summary>
		/// Public wrapper over the base TapOnHero, like TapOnCell.
		/// </summary>
		public new void TapOnHero(Hero hero)
		{
			base.TapOnHero(hero);
		}
		
    }
}
