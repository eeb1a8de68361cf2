// Реализация
using UnityEngine;
using Local;

namespace Battle
{
    /// <summary>
    /// Uses the same color and collector filtering as the combination trigger, adds a mana
    /// threshold, and passes the configured color in the args.
    /// </summary>
    public class OnManaForCombinationCollected : AbilityMechanics
    {
        private Base.OnManaForCombinationCollected info;

        public OnManaForCombinationCollected(Base.OnManaForCombinationCollected info) : base(info)
        {
			this.info = info;
        }

        protected override void OnEvent(Event @event)
        {
            base.OnEvent(@event);

            if (@event.EventType != Base.AbilityMechanics.EventType.COMBINATION_COLLECTED) return;

            var combinationEvent = (CombinationCollectedEvent)@event;
			// Учет цвета
			if(info.Color != Match3.Mechanics.Common.HeroClass.All &&  info.Color != combinationEvent.Color) return;
			// Учет, кто собрал комбинацию
			var comboApply = false;
			// MY_PLAYER matches the owning hero's player and ENEMY_PLAYER matches that player's
			// enemy. Any other collector value applies to both sides.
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

			// The combination must also have produced at least info.Mana mana. With info.Mana 5, a
			// combination worth 4 is ignored and one worth 5 fires.
			if(!comboApply) return;
			// проверка маны
			if(combinationEvent.ManaForThisCombination < info.Mana ) return;

			// применение
			ApplyForEachEffect(new CombinationCollectedArgs(combinationEvent.Player, info.Color, combinationEvent.Amount, combinationEvent.ManaForThisCombination));
        }
    }
}
