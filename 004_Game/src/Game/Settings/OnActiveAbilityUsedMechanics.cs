/*
 * Mechanics holding a duration and which side used the ability, typed with
 * OnDamageMechanics.EffectTarget.
 */
namespace Game.Settings
{
	using Match3.Common;

	[ClassByType("ON_ACTIVE_ABILITY_USED")]
	public class OnActiveAbilityUsedMechanics : AbilityMechanics
	{
		public OnDamageMechanics.EffectTarget AbilityUsedBy => abilityUsedBy;
		public int Duration => duration;

		#region Private members

		private OnDamageMechanics.EffectTarget abilityUsedBy;
		private int duration;
		#endregion //Private members
	}
}
