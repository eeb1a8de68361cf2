namespace Game.Battle
{
    public abstract class PlayerEnemy : Player
    {
        public PlayerEnemy(Local.PlayerProgress player) : base(player)
        {
            if(GameEvent.EventsController.Instance.EnemyHealth > 0 && Session.Instance is GameOnlineEvent)
            {
                SetHealth((int) GameEvent.EventsController.Instance.EnemyHealth, false);
            }
        }

        /// <summary>
        /// Игрок тыкнул по одному из своих героев, находящихся в
        /// отряде. Активирует абилки и прочую фигню.
        /// </summary>
        public new void TapOnHero(Hero hero)
        {
            base.TapOnHero(hero);
        }
    }
}
