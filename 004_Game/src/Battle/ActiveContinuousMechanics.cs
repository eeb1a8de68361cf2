/*
 * Base for abilities that stay active for a set number of turns after activation. Turns count down
 * on SWITCH_TURN events, and while the count is positive, events of the configured type go to the
 * subclass's ReactOnEvent. Activation cancels running effects, spends mana through the base class
 * and restarts the count at the configured duration.
 */
using Local;

namespace Battle
{
    public abstract class ActiveContinuousMechanics : OnActivateInstantAbilityMechanics
    {
        private Base.ActiveContinuousMechanics info;
        protected int turns;
        public int Turns
        {
            get { return turns; }
        }

        public override Formula ManaCost
        {
            get
            {
                if (info == null || Owner == null)
                {
                    return null;
                }

                return FormulaManager.GetFormula(info.ManaCost, Owner.Info, Owner, Owner.Owner, null, item);
            }
        }

        public ActiveContinuousMechanics(Base.ActiveContinuousMechanics info) : base(info)
        {
            this.info = info;
        }

        protected abstract void ReactOnEvent(Event @event);

        protected override void OnEvent(Event @event)
        {
            // There is no return after ReactOnEvent, so when the configured event is SWITCH_TURN
            // it is both handled and counted down.
            if (@event.EventType == info.Event && turns > 0)
            {
                ReactOnEvent(@event);
            }
            else if (@event.EventType == Base.AbilityMechanics.EventType.ACTIVATE_ABILITY)
            {
                if (CanActivateThis(@event))
                {
                    if (turns > 0)
                    {
                        DeactivateMechanics();
                    }

                    // This class applies no effects on activation; subclasses do it in their
                    // ActivateMechanics overrides after calling base.
                    Owner.DealDamage();
                    ActivateMechanics();
                    return;
                }
            }

            if (@event.EventType == Base.AbilityMechanics.EventType.SWITCH_TURN && turns > 0)
            {
                // With a duration of 2, the first SWITCH_TURN leaves 1 and the second reaches 0.
                // That sets the pause before the switch and cancels the effects. A duration of 0
                // is never counted down.
                if (--turns == 0)
                {
                    Game.Instance.NeedPauseBeforeSwitchTurn = true;
                    DeactivateMechanics();
                }
            }
        }

        protected override void ActivateMechanics()
        {
            // Effects left from a previous activation are canceled before the new duration starts.
            DeactivateMechanics();
            base.ActivateMechanics();
            turns = info.Duration;
        }

        protected virtual void DeactivateMechanics()
        {
            foreach (var element in Effects)
            {
                element.Cancel();
            }
        }
    }
}
