/*
 * Continuous ability that stuns one enemy hero named by the activation event. It records the
 * target, registers itself on that hero as a negative and applies its effects with the target.
 * Cancel or expiry removes it from the hero. Turn counting comes from the base class.
 */
namespace Battle
{
    public class StunMechanics : ActiveContinuousMechanics, ICancellable
    {
        private Base.StunMechanics info;
        private Hero target;
        public StunMechanics(Base.StunMechanics info) : base(info)
        {
            this.info = info;
        }

        EffectType ICancellable.GetEffectType()
        {
            return EffectType.Stun;
        }

        int ICancellable.GetTurnsCount()
        {
            return Turns;
        }

        public override bool IsParametrized
        {
            get { return true; }
        }

        protected override void OnEvent(Event @event)
        {
            if (@event.EventType == Base.AbilityMechanics.EventType.ACTIVATE_ABILITY)
            {
                if (CanActivateThis(@event))
                {
                    // The target is stored before base.OnEvent runs, because activation inside
                    // that call uses target.AddNegative.
                    target = ((ActivateAbilityEvent) @event).Target;
                }
            }

            base.OnEvent(@event);
        }

        protected override bool CanActivateThis(Event @event)
        {
            // Adds to the base checks that the event names a target owned by the enemy of the
            // owner's player. A null target is rejected.
            return base.CanActivateThis(@event) && @event is ActivateAbilityEvent &&
                   ((ActivateAbilityEvent) @event).Target != null &&
                   ((ActivateAbilityEvent) @event).Target.Owner ==
                   Game.Instance.GetEnemyOf(Owner.Owner);
        }

        protected override void ActivateMechanics()
        {
            base.ActivateMechanics();

            target.AddNegative(this);
            ApplyForEachEffect(new StunArgs(target));
        }

        protected override void ReactOnEvent(Event @event)
        {
        }

        protected override void DeactivateMechanics()
        {
            base.DeactivateMechanics();
            target.RemoveNegative(this);
            // Zeroing turns after a cancel from outside stops the base countdown.
            turns = 0;
        }

        public void Cancel()
        {
            DeactivateMechanics();
        }
    }
}
