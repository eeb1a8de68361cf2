/*
 * Continuous ability whose effects are applied once at activation, with the negative flag from its
 * info. They are canceled when the duration runs out or the ability is activated again.
 * ReactOnEvent ignores events while it is active.
 */
using Local;

namespace Battle
{
    public class ActiveContinuousEffectMechanics : ActiveContinuousMechanics
    {
        private Base.ActiveContinuousEffectMechanics info;
        public ActiveContinuousEffectMechanics(Base.ActiveContinuousEffectMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void ReactOnEvent(Event @event)
        {
        }

        protected override void ActivateMechanics()
        {
            base.ActivateMechanics();
            ApplyForEachEffect(new OnActivateAbilityArgs(info.IsNegative));
        }
    }
}
