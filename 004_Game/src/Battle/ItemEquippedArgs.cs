namespace Battle
{
	// используется с механизмом срабатывания ITEM_EQUIPPED, сообщает об экипировке предмета
	public class ItemEquippedArgs : AbilityMechanicsArgs
	{
		private Local.ItemProgress item;
		
		/// <summary>
		/// Keeps a reference to the equipped item's progress object.
		/// </summary>
		public ItemEquippedArgs(Local.ItemProgress item) : base(AbilityMechanicsArgs.Type.ITEM_EQUIPPED)
		{
			this.item = item;
		}
		
		public Local.ItemProgress Item
		{
			get { return item; }
		}
	}
}
