/*
 * While active, it applies its effects on each damage event whose cause is ANY and whose color
 * matches the configured color. A configured color of All accepts every color. The cast requires
 * the configured event to be a DamageDealtEvent.
 */
namespace Battle
{
    public class ActiveContinuousOnCombinationDamageMechanics : ActiveContinuousMechanics
    {
        private Base.ActiveContinuousOnCombinationDamageMechanics info;
        public ActiveContinuousOnCombinationDamageMechanics(Base.ActiveContinuousOnCombinationDamageMechanics info) :
            base(info)
        {
            this.info = info;
        }

        protected override void ReactOnEvent(Event @event)
        {
            var damage = (DamageDealtEvent) @event;
            if (damage.Cause != Base.OnDamageMechanics.DamageCause.ANY)
            {
                return;
            }

            if (info.Color == Match3.Mechanics.Common.HeroClass.All || info.Color == damage.Color)
            {
                ApplyForEachEffect(new OnDamageArgs(damage.Damage, damage.AggressorSquad, damage.VictimSquad));
            }
        }
    }
}
