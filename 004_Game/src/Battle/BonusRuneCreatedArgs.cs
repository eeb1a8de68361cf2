/*
 * Wraps the list of created bonus runes for the BONUS_RUNE_CREATED trigger; the list reference is
 * stored and returned as is, so callers share one list.
 */
namespace Battle
{
	public class BonusRuneCreatedArgs : AbilityMechanicsArgs
	{
		private System.Collections.Generic.List<Match3.Mechanics.Runes.Rune> bonusRunes;
		
		public BonusRuneCreatedArgs(System.Collections.Generic.List<Match3.Mechanics.Runes.Rune> bonusRunes) : base(AbilityMechanicsArgs.Type.BONUS_RUNE_CREATED)
		{
			this.bonusRunes = bonusRunes;
		}
		
		// список созданных руны
		public System.Collections.Generic.List<Match3.Mechanics.Runes.Rune> BonusRunes
		{
			get { return bonusRunes; }
		}
	}
}
