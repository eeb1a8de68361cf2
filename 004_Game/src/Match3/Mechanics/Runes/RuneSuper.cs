/*
 * Base for super runes, which fire their effect when destroyed. They use the rune set by
 * ActivateWith or, failing that, one chosen by the subclass. Activation happens at most once and
 * is skipped when ActivateOnDestroy has been turned off, as RuneMixture does.
 */
using Match3.Mechanics.Common;
using Match3.Mechanics.Field;

namespace Match3.Mechanics.Runes
{
	public abstract class RuneSuper : Rune, IRuneActivatable
	{
		private bool activated;

		bool IRuneActivatable.ActivateOnDestroy {get; set;}
		public Rune ActivationRune {get; private set;}

		internal RuneSuper(Field.Field field) : base(field)
		{
			(this as IRuneActivatable).ActivateOnDestroy = true;
		}

		/// <summary>
		/// forceActivate bypasses CanActivateWith. Without destroy, the rune is only recorded and
		/// the effect waits for a later destruction.
		/// </summary>
		internal bool ActivateWith(Rune rune, bool destroy, bool forceActivate = false)
		{
			if(forceActivate || this.CanActivateWith(rune))
			{
				this.ActivationRune = rune;
				if(destroy)
					this.Destroy();
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// Only movable colored runes that are not bonuses qualify.
		/// </summary>
		internal virtual bool CanActivateWith(Rune rune)
		{
			return rune != null && rune.IsMovable && rune as RuneColored != null && !(rune as RuneBonus != null);
		}

		protected override void OnDestroy()
		{
			if ((this as IRuneActivatable).ActivateOnDestroy)
			{
				// Guards against running the effect twice if destruction reaches this rune again.
				if (this.activated)
					return;
				this.activated = true;
				if (this.ActivationRune == null)
					this.ActivationRune = this.ChooseActivationRune();
				// With no activation rune, for example no candidate on the field, the effect is
				// skipped and the rune is simply destroyed.
				if (this.ActivationRune != null)
					this.OnActivate();
			}
			base.OnDestroy();
		}

		protected abstract Rune ChooseActivationRune();
		protected abstract void OnActivate();

		public override string ToString()
		{
			// Strips the class prefix, so RuneSuperCleanUp prints as "CleanUp".
			return GetType().Name.Remove(0, nameof(RuneSuper).Length);
		}
	}
}
