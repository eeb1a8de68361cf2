/*
 * Combination kinds with the explicit values 3, 4, 5 and 10, with Invalid as 0 and therefore the
 * default value.
 */
namespace Match3.Mechanics.Mechanics {

	/**
	 * Represents combination type.
	 */
	public enum CombinationType {

		Invalid = 0,

		Line3 = 3,

		BonusLine = 4,

        BonusBomb = 5,

        Super = 10,

    }
}
