/*
 * Immutable args for the MANA_CHANGED trigger, holding the hero plus current, previous and maximum
 * mana; ChangeAbilityDamageMultiplierProportionalToManaEffect reads only Hero and takes the mana
 * share from the hero itself.
 */
namespace Battle
{

	public class ManaChangeArgs : AbilityMechanicsArgs
	{

		private Hero hero;
		private int currentMana;
		private int previousMana;
		private int maxMana;

		public ManaChangeArgs(Hero hero, int currentMana, int previousMana, int maxMana) : base (AbilityMechanicsArgs.Type.MANA_CHANGED)
		{
			this.hero = hero;
			this.currentMana = currentMana;
			this.previousMana = previousMana;
			this.maxMana = maxMana;
		}
		//герой, котороый получил манну
		public Hero Hero
		{
			get { return hero; }
		}
		
		public int CurrentMana
		{
			get { return currentMana; }
		}
		
		public int PreviousMana
		{
			get { return previousMana; }
		}
		
		public int MaxMana
		{
			get { return maxMana; }
		}
	}
}
