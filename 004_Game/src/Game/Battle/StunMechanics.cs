/*
 * Stuns an enemy hero chosen by the activation event. Activation stores that target, adds this
 * mechanics to the target's negatives and applies StunArgs. Deactivation removes it from the
 * target's negatives and sets turns to zero. Through ICancellable it can be cancelled from
 * outside, reporting the Stun type and its remaining turns.
 */
using Game.Common;
using Game.Settings;

namespace Game.Battle
{
	public class StunMechanics : ActiveContinuousMechanics, ICancellable
	{
		private Game.Settings.StunMechanics	info;
		private Hero			target;



		public StunMechanics(Game.Settings.StunMechanics info) : base (info)
		{
			this.info = info;
		}
		public override bool IsParametrized { get { return true; } }



		/// <summary>
		/// The target is stored before base.OnEvent runs, so any ActivateMechanics call made while
		/// the base class handles the event sees this event's target.
		/// </summary>
		protected override void OnEvent (Event _event)
		{
			if (_event.EventType == Game.Settings.AbilityMechanics.EventType.ACTIVATE_ABILITY && CanActivateThis (_event))
				this.target = ((ActivateAbilityEvent)_event).Target;
			base.OnEvent (_event);
		}
		protected override bool CanActivateThis (Event _event)
		{
			// Beyond the base checks, the event must name a non-null target owned by the opponent
			// of the owner's player.
			return base.CanActivateThis (_event) && _event is ActivateAbilityEvent &&
				((ActivateAbilityEvent)_event).Target != null &&
				((ActivateAbilityEvent)_event).Target.Owner == SingletonBehaviour<Session>.Instance.GetEnemyOf (Owner.Owner);
		}
		protected override void ActivateMechanics()
		{
			base.ActivateMechanics();
			target.AddNegative ( this );
			ApplyForEachEffect ( new StunArgs (target) );
		}
		/// <summary>
		/// Left empty so that events passed to ReactOnEvent have no effect on the stun.
		/// </summary>
		protected override void ReactOnEvent(Event _event) { }
		protected override void DeactivateMechanics()
		{
			base.DeactivateMechanics();
			target.RemoveNegative ( this );
			turns = 0;
		}
		/// <summary>
		/// Cancelling goes through DeactivateMechanics, so the target's negatives are cleaned up
		/// the same way as on normal expiry.
		/// </summary>
		public void Cancel() { DeactivateMechanics(); }
		EffectType ICancellable.GetEffectType() { return EffectType.Stun; }
		int ICancellable.GetTurnsCount() { return Turns; }
	}
}
