/*
 * Event of type ITEM_EQUIPPED that carries the player, hero and item progress passed to its
 * constructor.
 */
using Local;
using Match3.Common;

namespace Game.Battle
{
    public class ItemEquippedEvent : Event
    {
	    private Player player;
	    private Hero hero;
	    private ItemProgress item;

	    public Player Player { get { return player; } }
	    public Hero Hero { get { return hero; } }
	    public ItemProgress Item { get { return item; } }

	    public ItemEquippedEvent(Player player, Hero hero, ItemProgress item) :
            base(global::Game.Settings.AbilityMechanics.EventType.ITEM_EQUIPPED)
	    {
		    this.player = player;
		    this.hero = hero;
		    this.item = item;
	    }
    }
}
