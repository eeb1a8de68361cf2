namespace Match3.Common
{
	public enum HeroClass
	{
		None = 0,
		Warrior = 1,
		Berserk = 2,
		Ranger = 4,
		Thief = 8,
		Wizard = 16,
		All = -1
	}
}
