/*
 * Mechanics bound to ON_DAMAGE, declaring the EffectTarget enum also used by
 * OnActiveAbilityUsedMechanics and a DamageCause enum; when not configured, the target is
 * ENEMY_SQUAD, the cause is ABILITY and MinMana is 0.
 */
using Match3.Common;

namespace Game.Settings
{
	[ClassByType("ON_DAMAGE")]
	public class OnDamageMechanics : AbilityMechanics
	{
		public enum EffectTarget
		{
			OWNER,
			MY_SQUAD,
			ENEMY_SQUAD
		}

		public enum DamageCause
		{
			COMBINATION,
			ABILITY,
			ANY,
			WEAPON
		}

		public FormulaSettings Damage => damage;
		public EffectTarget Target => target;
		public DamageCause Cause => cause;
		public HeroClass Color => color;
		public int MinMana => minMana;
		public int MaxDurability => maxDurability;

		#region Private members
		private const int UNDEFINED = -1;

		private FormulaSettings damage;
		private HeroClass color;
		private int minMana = 0;
		private EffectTarget target = EffectTarget.ENEMY_SQUAD;
		private DamageCause cause = DamageCause.ABILITY;
		/// <summary>
		/// Stays -1 (UNDEFINED) unless the configuration sets it.
		/// </summary>
		private int maxDurability = UNDEFINED;

		#endregion //Private members
	}
}
