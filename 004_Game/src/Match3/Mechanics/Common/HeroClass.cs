namespace Match3.Mechanics.Common
{

    /**
	 * Hero classes.
	 */
    public enum HeroClass
    {
        /**
		 * Indefinite class.
		 */
        None = 0,

        /**
		 * Warrior class.
		 */
        Warrior = 1 << 0,

        /**
		 * Berserk class.
		 */
        Berserk = 1 << 1,

        /**
		 * Ranger class.
		 */
        Ranger = 1 << 2,

        /**
		 * Thief class.
		 */
        Thief = 1 << 3,

        /**
		 * Wizard class.
		 */
        Wizard = 1 << 4,

        /**
		 * Every class possibility.
		 */
        All = -1

    }
}
