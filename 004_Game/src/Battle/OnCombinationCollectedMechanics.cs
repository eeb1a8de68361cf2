/*
 * Ability trigger that fires its effects when a combination of a matching color is collected by
 * the configured side: the owning hero's player, that player's enemy, or anyone.
 */
using UnityEngine;
using Local;

namespace Battle
{
    public class OnCombinationCollectedMechanics : AbilityMechanics
    {
        private Base.OnCombinationCollectedMechanics info;

        public OnCombinationCollectedMechanics(Base.OnCombinationCollectedMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void OnEvent(Event @event)
        {
            base.OnEvent(@event);

            // The base handler has already run for every event type, and only combination events
            // reach the checks below.
            if (@event.EventType != Base.AbilityMechanics.EventType.COMBINATION_COLLECTED) return;

            var combinationEvent = (CombinationCollectedEvent)@event;
			// Учет цвета
			if(info.Color != Match3.Mechanics.Common.HeroClass.All &&  info.Color != combinationEvent.Color) return;
			// Учет, кто собрал комбинацию
			var comboApply = false;
			switch(info.ComboCollector) {
				case Base.AbilityMechanics.Collector.MY_PLAYER:
					comboApply  = Owner.Owner == combinationEvent.Player;
					break;
				case Base.AbilityMechanics.Collector.ENEMY_PLAYER:
					comboApply = Game.Instance.GetEnemyOf(Owner.Owner) == combinationEvent.Player;
					break;
				default:
					comboApply = true;
					break;
			}

			if(comboApply) {
            	// The args carry the configured color, so a trigger set to All passes All rather
            	// than the collected color.
            	ApplyForEachEffect(new CombinationCollectedArgs(combinationEvent.Player, info.Color, combinationEvent.Amount, combinationEvent.ManaForThisCombination));
			}
        }
    }
}
