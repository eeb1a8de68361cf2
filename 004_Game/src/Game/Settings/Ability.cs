/*
 * Ability settings pairing a mechanics object with effects, an activation priority and an
 * animation duration that defaults to 10.
 */
namespace Game.Settings
{
	using Match3.Common;

	public class Ability : ImagedInfo<Ability>
	{
		public Ability()
		{
		}

		public AbilityMechanics Mechanics => mechanics;
		public Effect[] Effects => effects;
		/// <summary>
		/// A null mechanics makes the ability inactive and its mana cost null.
		/// </summary>
		public bool IsActive => mechanics != null && mechanics.IsActive;
		public virtual FormulaSettings ManaCost => mechanics != null ? mechanics.ManaCost : null;
		public int AnimationDuration => animationDuration;
		public int ActivationPriority => activationPriority;

		private AbilityMechanics mechanics;
		private Effect[] effects;
		private int activationPriority;
		private int animationDuration = 10;
	}
}
