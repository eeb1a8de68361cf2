/*
 * Event describing a collected match. AbilityEvents takes Color from the combination's class,
 * Amount from its length, CollectedManually from its Handmade flag, and EnemySquad from the active
 * player's opponent.
 */
using System.Collections.Generic;
using Match3.Common;

namespace Game.Battle
{
	public class CombinationCollectedEvent : Event
	{
		private HeroClass color;
		private Player player;
		private int manaForThisCombination;
		private int amount;
		private Hero[] enemySquad;
		private bool collectedManually;
		/// <summary>
		/// Holds the list reference passed in, so the caller and the event share its contents.
		/// </summary>
		private List<Hero> manaReceiver;

		public HeroClass Color { get { return color; } }
		public Player Player { get { return player; } }
		/// <summary>
		/// The mana value handed to OnCombination, stored unchanged.
		/// </summary>
		public int ManaForThisCombination { get { return manaForThisCombination; } }
		public int Amount { get { return amount; } }
		public Hero[] EnemySquad { get { return enemySquad; } }
		public bool CollectedManually { get { return collectedManually; } }
		public List<Hero> ManaReceiver { get { return manaReceiver; } }


		public CombinationCollectedEvent(HeroClass color, Player player, int manaForThisCombination, int amount, Hero[] enemySquad, bool collectedManually, List<Hero> manaReceiver) :
			base(global::Game.Settings.AbilityMechanics.EventType.COMBINATION_COLLECTED)
		{
			this.color = color;
			this.player = player;
			this.manaForThisCombination = manaForThisCombination;
			this.amount = amount;
			this.enemySquad = enemySquad;
			this.collectedManually = collectedManually;
			this.manaReceiver = manaReceiver;
		}
	}
}
