/*
 * Event for dealt damage. AbilityEvents resolves aggressor and victim from the damage info, takes
 * both squads from those players, and passes the mapped cause and the first damaged hero's class.
 */
using Match3.Common;

namespace Game.Battle
{
	public class DamageDealtEvent : Event
	{
		private Player aggressor;
		private Player victim;
		private int damage;
		private Hero[] aggressorSquad;
		private Hero[] victimSquad;
		/// <summary>
		/// ANY is only an initial value; the constructor always overwrites it.
		/// </summary>
		private global::Game.Settings.OnDamageMechanics.DamageCause cause = global::Game.Settings.OnDamageMechanics.DamageCause.ANY;
		/// <summary>
		/// None when the damage info listed no hero.
		/// </summary>
		private HeroClass color;

		public Player Aggressor { get { return aggressor; } }
		public Player Victim { get { return victim; } }

		public int Damage { get { return damage; } }
		public Hero[] AggressorSquad { get { return aggressorSquad; } }
		public Hero[] VictimSquad { get { return victimSquad; } }
		public global::Game.Settings.OnDamageMechanics.DamageCause Cause { get { return cause; } }
		public HeroClass Color { get { return color; } }

		public DamageDealtEvent(Player aggressor, Player victim, int damage, Hero[] aggressorSquad, Hero[] victimSquad,
			global::Game.Settings.OnDamageMechanics.DamageCause cause, HeroClass color)
			: base(global::Game.Settings.AbilityMechanics.EventType.DEAL_DAMAGE)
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
