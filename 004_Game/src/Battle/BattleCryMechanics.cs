/*
 * Continuous ability that applies its effects once, with empty BattleCryArgs, when activated, and
 * keeps them until the duration ends. It ignores events in the meantime.
 */
namespace Battle
{
    public class BattleCryMechanics : ActiveContinuousMechanics
    {
        private Base.BattleCryMechanics info;
        public BattleCryMechanics(Base.BattleCryMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void ActivateMechanics()
        {
            base.ActivateMechanics();
            ApplyForEachEffect(new BattleCryArgs());
        }

        protected override void ReactOnEvent(Event @event)
        {
        }
    }
}
