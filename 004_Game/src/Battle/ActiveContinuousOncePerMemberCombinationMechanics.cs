/*
 * While active, it reacts to collected combinations by applying its effects with the single hero
 * that received the combination's mana and the amount of that mana. The filters run in order. When
 * OnlyOwnerCombo is set, the owner's player must have collected the combination. When Handmade is
 * set, it must have been collected manually. There must be exactly one mana receiver, and it must
 * not be null. Any failed check drops the event.
 */
namespace Battle
{
    public class ActiveContinuousOncePerMemberCombinationMechanics : ActiveContinuousMechanics
    {
        private Base.ActiveContinuousOncePerMemberCombinationMechanics info;
        public ActiveContinuousOncePerMemberCombinationMechanics(Base.ActiveContinuousOncePerMemberCombinationMechanics info) :
            base(info)
        {
            this.info = info;
        }

        protected override void ReactOnEvent(Event @event)
        {
            var collection = (CombinationCollectedEvent) @event;
            if (info.OnlyOwnerCombo)
            {
                if (collection.Player != Owner.Owner)
                {
                    return;
                }
            }

            if (info.Handmade)
            {
                if (!collection.CollectedManually)
                {
                    return;
                }
            }

            // A combination that fed two heroes, or none, is skipped.
            if (collection.ManaReceiver.Count != 1)
            {
                return;
            }

            var managReceiver = collection.ManaReceiver[0];
            if (managReceiver == null)
            {
                return;
            }

            ApplyForEachEffect(new ActiveContinuousOncePerMemberCombinationArgs(managReceiver, collection.ManaForThisCombination));
        }
    }
}
