/*
 * Immutable arguments holding a target hero and a mana amount for a combination;
 * ChangeDamageMultiplierEffect reads Hero as its Affected_Hero target.
 */
namespace Battle
{
	public class ActiveContinuousOncePerMemberCombinationArgs : AbilityMechanicsArgs
	{
		private Hero target;

		private int manaForCombination;

		public ActiveContinuousOncePerMemberCombinationArgs(Hero target, int manaForCombination) : base(AbilityMechanicsArgs.Type.ACTIVE_CONTINUOUS_ONCE_PER_COMBINATION_EFFECT)
		{
			this.target = target;
			this.manaForCombination = manaForCombination;
		}

		public Hero Hero
		{
			get { return target; }
		}

		public int ManaForCombination
		{
			get { return manaForCombination; }
		}
	}
}
