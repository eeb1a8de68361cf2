/*
 * Read-only record of one instance of damage, tagged DEAL_DAMAGE: who dealt it, who took it, the
 * amount, both squads, the cause and the hero color. OnDamageMechanics filters on victim, amount
 * and cause. ActiveContinuousOnCombinationDamageMechanics filters on cause and color. Both pass
 * the amount and squads on to their effects.
 */
using Match3.Mechanics.Common;

namespace Battle
{
    public class DamageDealtEvent : Event
    {
        private Player aggressor;
        private Player victim;
        private int damage;
        private Hero[] aggressorSquad;
        private Hero[] victimSquad;
        private Match3.Mechanics.Common.HeroClass color;
        /// <summary>
        /// The constructor overwrites this ANY default with its cause argument.
        /// </summary>
        private Base.OnDamageMechanics.DamageCause cause = Base.OnDamageMechanics.DamageCause.ANY;
        public Player Aggressor
        {
            get { return aggressor; }
        }

        public Player Victim
        {
            get { return victim; }
        }

        public int Damage
        {
            get { return damage; }
        }

        public Hero[] AggressorSquad
        {
            get { return aggressorSquad; }
        }

        public Hero[] VictimSquad
        {
            get { return victimSquad; }
        }

        public Base.OnDamageMechanics.DamageCause Cause
        {
            get { return cause; }
        }

        public Match3.Mechanics.Common.HeroClass Color
        {
            get { return color; }
        }

        public DamageDealtEvent(Player aggressor, Player victim, int damage, Hero[] aggressorSquad, Hero[] victimSquad,
            Base.OnDamageMechanics.DamageCause cause, Match3.Mechanics.Common.HeroClass color) : base(Base.AbilityMechanics.EventType.DEAL_DAMAGE)
        {
            this.aggressor = aggressor;
            this.victim = victim;
            this.damage = damage;
            this.aggressorSquad = aggressorSquad;
            this.victimSquad = victimSquad;
            this.cause = cause;
            this.color = color;
        }
    }
}
