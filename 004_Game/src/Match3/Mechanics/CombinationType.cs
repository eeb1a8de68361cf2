namespace Match3.Mechanics
{
	public enum CombinationType
	{
		Invalid,
		Line3 = 3,
		BonusLine,
		BonusBomb,
		Super = 10
	}
}
