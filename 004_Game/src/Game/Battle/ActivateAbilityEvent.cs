/*
 * Event raised when a hero uses an ability; AbilityEvents fills it with the hero's owner and
 * active ability.
 */
namespace Game.Battle
{
    public class ActivateAbilityEvent : Event
    {
        private Player player;
        private Hero hero;
        private Ability ability;
        private Hero target;

        public Player Player { get { return player; } }
        public Hero Hero { get { return hero; } }
        public Ability Ability { get { return ability; } }
        public bool IsActiveAbility { get { return isActiveAbility; } }

        private bool isActiveAbility;

        public Hero Target { get { return target; } }

        /// <summary>
        /// isActiveAbility is stored as passed, apart from the ability object itself; target
        /// defaults to null.
        /// </summary>
        public ActivateAbilityEvent(Player player, Hero hero, Ability ability, bool isActiveAbility, Hero target = null) :
            base(global::Game.Settings.AbilityMechanics.EventType.ACTIVATE_ABILITY)
        {
            this.player = player;
            this.hero = hero;
            this.ability = ability;
            this.isActiveAbility = isActiveAbility;
            this.target = target;
        }
    }
}
