/*
 * Applies its effects, passing the equipped item, when the owner hero of the owner's player equips
 * an item whose base item is the configured one. Other ITEM_EQUIPPED events and other event types
 * are ignored.
 */
namespace Battle
{
    public class OnItemEquippedMechanics : AbilityMechanics
    {
        private Base.OnItemEquippedMechanics info;
        public OnItemEquippedMechanics(Base.OnItemEquippedMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void OnEvent(Event @event)
        {
            base.OnEvent(@event);

            if (@event.EventType != Base.AbilityMechanics.EventType.ITEM_EQUIPPED)
            {
                return;
            }

            var e = (ItemEquippedEvent) @event;
            if (e.Player != Owner.Owner || e.Hero != Owner || e.Item.BaseItem != info.Item)
            {
                return;
            }

            ApplyForEachEffect(new ItemEquippedArgs(e.Item));
        }
    }
}
