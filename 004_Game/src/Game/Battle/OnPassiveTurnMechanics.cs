/*
 * Detects turns in which the owner hero did nothing of its own. When a turn of the owner's player
 * starts, the flag is set to passive. Activating the hero's active ability, or collecting a
 * combination or destroying runes of the hero's class, clears it. When play passes to another
 * player while the flag is still set, the effects are applied.
 */
using Game.Common;
using Game.Settings;
using Match3.Common;

namespace Game.Battle
{
	public class OnPassiveTurnMechanics : AbilityMechanics
	{
		private Game.Settings.OnPassiveTurnMechanics	info;
		/// <summary>
		/// Starts false, so another player's turn before the owner's first turn applies nothing.
		/// </summary>
		private bool					isPassive;
		private Player					activePlayer;



		public OnPassiveTurnMechanics(Game.Settings.OnPassiveTurnMechanics info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			base.OnEvent (_event);

			if (_event.EventType == Game.Settings.AbilityMechanics.EventType.ACTIVATE_ABILITY)
			{
				ActivateAbilityEvent activateEvent = (ActivateAbilityEvent)_event;
				if (Owner.Owner == activateEvent.Player && Owner == activateEvent.Hero &&
					Owner.AbilityActive == activateEvent.Ability)
					isPassive = false;
				return;
			}

			if (_event.EventType == Game.Settings.AbilityMechanics.EventType.COMBINATION_COLLECTED)
			{
				CombinationCollectedEvent combinationEvent = (CombinationCollectedEvent)_event;
				if (combinationEvent.Color == Owner.Class &&
					combinationEvent.Player == Owner.Owner)
					isPassive = false;
				return;
			}

			if (_event.EventType == Game.Settings.AbilityMechanics.EventType.RUNES_DESTROYED)
			{
				RunesDestroyedEvent destroyEvent = (RunesDestroyedEvent)_event;
				if (destroyEvent.Color == Owner.Class &&
					destroyEvent.Aggressor == Owner.Owner)
					isPassive = false;
				return;
			}

			// Only a change of active player counts, so a repeated START_TURN for the same player
			// is ignored. A START_TURN for the owner's player sets the flag again.
			if (_event.EventType == Game.Settings.AbilityMechanics.EventType.START_TURN &&
				(_event as StartTurnEvent).ActivePlayer != activePlayer)
			{
				activePlayer = (_event as StartTurnEvent).ActivePlayer;
				if (activePlayer != Owner.Owner)
				{
					if (isPassive)
						ApplyForEachEffect ( new PassiveTurnArgs() );
				}
				else isPassive = true;
			}
		}
	}
}
