namespace UI.DailyBonus
{
	public enum DailyBonusObjectType
	{
		Item,
		Hero,
		TreasureChest,
		Gold,
		Diamond,
		Glory
	}
}
