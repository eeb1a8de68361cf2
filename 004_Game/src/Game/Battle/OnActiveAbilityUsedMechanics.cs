using Game.Common;
using Game.Settings;
using Match3.Common;

namespace Game.Battle
{
	/// <summary>
	/// Applies effects for info.Duration turns after a matching active ability is activated, and
	/// cancels them when that time runs out. Countdown steps come from FINISH_TURN events from any
	/// player. A new matching activation while the effects are running cancels them and starts the
	/// duration again.
	/// </summary>
	public class OnActiveAbilityUsedMechanics : AbilityMechanics
	{
		private Game.Settings.OnActiveAbilityUsedMechanics	info;
		private int							turns;
		private bool						active;



		public OnActiveAbilityUsedMechanics(Game.Settings.OnActiveAbilityUsedMechanics info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			if (Matches (_event))
			{
				// The running effects are cancelled before they are applied again, so they do not
				// stack.
				if (turns > 0)
					DeactivateMechanics ();
				ActivateMechanics();
			}

			if (!active)
				return;

			// A Duration of 2 cancels the effects on the second FINISH_TURN. A Duration of 0 or
			// less cancels them on the first one, because turns drops to 0 or below at once.
			if (_event.EventType == Game.Settings.AbilityMechanics.EventType.FINISH_TURN)
			{
				if ( (turns -= 1) <= 0)
					DeactivateMechanics();
			}
		}

		protected void ActivateMechanics()
		{
			turns = info.Duration;
			active = true;
			ApplyForEachEffect ( new OnActivateAbilityArgs() );
		}
		protected void DeactivateMechanics()
		{
			turns = 0;
			active = false;
			foreach (Effect effect in base.Effects)
				effect.Cancel();
		}
		private bool Matches (Event _event)
		{
			if (_event.EventType != Game.Settings.AbilityMechanics.EventType.ACTIVATE_ABILITY) return false;

			ActivateAbilityEvent _activateEvent = (ActivateAbilityEvent)_event;

			if (!_activateEvent.IsActiveAbility) return false;

			// OWNER needs both the owner's player and this hero. MY_SQUAD accepts any hero of the
			// owner's player. ENEMY_SQUAD needs the opposing player. Any other target returns
			// false.
			switch (info.AbilityUsedBy )
			{
				case Game.Settings.OnDamageMechanics.EffectTarget.OWNER:
					return _activateEvent.Player == Owner.Owner && _activateEvent.Hero == Owner;
				case Game.Settings.OnDamageMechanics.EffectTarget.MY_SQUAD:
					return _activateEvent.Player == Owner.Owner;
				case Game.Settings.OnDamageMechanics.EffectTarget.ENEMY_SQUAD:
					return 	_activateEvent.Player == SingletonBehaviour<Session>.Instance.GetEnemyOf(Owner.Owner);
			}
			return false;
		}
	}
}
