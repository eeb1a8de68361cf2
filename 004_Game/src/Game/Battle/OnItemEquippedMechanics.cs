/*
 * Applies the effects with the item when the owner's player equips the owner hero with an item
 * whose settings are the configured item. Other players, other heroes and other items are ignored.
 */
using Game.Settings;

namespace Game.Battle
{
	public class OnItemEquippedMechanics : AbilityMechanics
	{
		private Game.Settings.OnItemEquippedMechanics	info;



		public OnItemEquippedMechanics(Game.Settings.OnItemEquippedMechanics info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			base.OnEvent (_event);
			if (_event.EventType != Game.Settings.AbilityMechanics.EventType.ITEM_EQUIPPED) return;

			ItemEquippedEvent itemEvent = (ItemEquippedEvent)_event;

			if (itemEvent.Player != Owner.Owner || itemEvent.Hero != Owner ||
				itemEvent.Item.Settings != info.Item)
				return;

			ApplyForEachEffect ( new ItemEquippedArgs ( itemEvent.Item ) );
		}
	}
}
