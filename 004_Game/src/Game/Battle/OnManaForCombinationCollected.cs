/*
 * Filters COMBINATION_COLLECTED events like the combination mechanics do: color must match unless
 * All is configured, and the collector must be the owner's player, its opponent, or anyone for
 * other settings. In addition, the combination must have yielded at least the configured mana.
 */
using Game.Settings;
using Match3.Common;
using Game.Common;

namespace Game.Battle
{
	public class OnManaForCombinationCollected : AbilityMechanics
	{
		private Game.Settings.OnManaForCombinationCollected	info;



		public OnManaForCombinationCollected(Game.Settings.OnManaForCombinationCollected info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			base.OnEvent (_event);
			if (_event.EventType != Game.Settings.AbilityMechanics.EventType.COMBINATION_COLLECTED) return;

			CombinationCollectedEvent combinationEvent = (CombinationCollectedEvent)_event;
			if (info.Color != HeroClass.All && info.Color != combinationEvent.Color) return;

			bool match = false;
			switch ( info.ComboCollector )
			{
				case Game.Settings.AbilityMechanics.Collector.MY_PLAYER:
					match = Owner.Owner == combinationEvent.Player;
					break;
				case Game.Settings.AbilityMechanics.Collector.ENEMY_PLAYER:
					match = SingletonBehaviour<Session>.Instance.GetEnemyOf(Owner.Owner) == combinationEvent.Player;
					break;
				default:
					match = true;
					break;
			}

			// With info.Mana 5, a combination worth 4 mana does nothing; one worth 5 or more
			// fires.
			if (!match || combinationEvent.ManaForThisCombination < info.Mana)
				return;
			
			// The configured color is passed on rather than the event's, so All stays All in the
			// effects.
			ApplyForEachEffect ( new CombinationCollectedArgs ( combinationEvent.Player,
				this.info.Color, combinationEvent.Amount, combinationEvent.ManaForThisCombination ) );
		}
	}
}
