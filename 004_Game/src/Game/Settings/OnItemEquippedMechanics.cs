/*
 * Mechanics bound to ON_ITEM_EQUIPPED, holding the item settings it refers to.
 */
namespace Game.Settings
{
	[ClassByType("ON_ITEM_EQUIPPED")]
	public class OnItemEquippedMechanics : AbilityMechanics
	{
		public ItemSettings Item => item;

		private ItemSettings item;
	}
}
