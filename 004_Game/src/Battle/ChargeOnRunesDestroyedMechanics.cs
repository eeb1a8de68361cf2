/*
 * Builds up charge from destroyed runes of its color. It fires its effects once the charge is
 * greater than EffectLevel and then starts again from zero.
 */
using Match3.Mechanics.Common;

namespace Battle
{
    public class ChargeOnRunesDestroyedMechanics : AbilityMechanics
    {
        private Base.ChargeOnRunesDestroyedMechanics info;
        private int currentChargeLevel = 0;
        public ChargeOnRunesDestroyedMechanics(Base.ChargeOnRunesDestroyedMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void OnEvent(Event @event)
        {
            base.OnEvent(@event);

            if (@event.EventType != Base.AbilityMechanics.EventType.RUNES_DESTROYED)
            {
                return;
            }

            var e = (RunesDestroyedEvent) @event;

            if (e.Color != info.Color)
            {
                return;
            }

            // Integer division drops leftover runes within each event. With RuneAmountPerOnePoint
            // 3, destroying 7 runes adds 2, and the extra rune is not carried over. With
            // EffectLevel 4, a charge of 5 fires and passes 5 to the effects.
            currentChargeLevel += e.Amount / info.RuneAmountPerOnePoint;
            if (currentChargeLevel > info.EffectLevel)
            {
                ApplyForEachEffect(new ChargeOnRuneDestructionArgs(info.Color, currentChargeLevel));
                currentChargeLevel = 0;
            }
        }
    }
}
