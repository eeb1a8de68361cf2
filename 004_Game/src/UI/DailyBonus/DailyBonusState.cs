namespace UI.DailyBonus
{
	public enum DailyBonusState
	{
		Switching,
		Static,
		HeroReceiving,
		ItemReceiving,
		CurrencyReceiving,
		TreasureReceiving
	}
}
