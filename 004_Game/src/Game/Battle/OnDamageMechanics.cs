/*
 * Fires on DEAL_DAMAGE events whose cause matches and whose damage reaches a threshold computed by
 * formula. The damage must hit the owner's player or the other side, as configured, and the owner
 * must hold at least MinMana. Each firing uses up one durability, and at zero durability every
 * event is ignored.
 */
using System;
using Game.Common;
using Game.Settings;
using Match3.Common;

namespace Game.Battle
{
	public class OnDamageMechanics : AbilityMechanics
	{
		private const int	UNDEFINED = -1;
		private Game.Settings.OnDamageMechanics	info;
		/// <summary>
		/// The constructor overwrites this with MaxDurability. MaxDurability 2 fires twice and then
		/// stops, and 0 never fires. With -1, Math.Max keeps it at -1, so it never reaches 0 and
		/// firings are unlimited.
		/// </summary>
		private int				currentDurability = UNDEFINED;



		public OnDamageMechanics(Game.Settings.OnDamageMechanics info) : base (info)
		{
			this.info = info;
			this.currentDurability = info.MaxDurability;
		}



		protected override void OnEvent (Event _event)
		{
			if (this.currentDurability == 0) return;
			if (_event.EventType != Game.Settings.AbilityMechanics.EventType.DEAL_DAMAGE) return;

			DamageDealtEvent damageEvent = (DamageDealtEvent)_event;

			if (info.Cause != Game.Settings.OnDamageMechanics.DamageCause.ANY &&
				info.Cause != damageEvent.Cause)
				return;

			bool match;
			// Targets other than OWNER and ENEMY_SQUAD return without applying effects.
			switch (info.Target)
			{
				case Game.Settings.OnDamageMechanics.EffectTarget.OWNER :
					match = damageEvent.Victim == Owner.Owner && damageEvent.Damage >= this.Damage;
					break;
				case Game.Settings.OnDamageMechanics.EffectTarget.ENEMY_SQUAD:
					match = damageEvent.Victim != Owner.Owner && damageEvent.Damage >= this.Damage;
					break;
				default:
					return;
			}

			if (match && this.Owner.Mana >= info.MinMana)
			{
				ApplyForEachEffect(new OnDamageArgs ( damageEvent.Damage,
					damageEvent.AggressorSquad, damageEvent.VictimSquad ) );
				this.currentDurability = Math.Max ( OnDamageMechanics.UNDEFINED, this.currentDurability-1 );
			}
		}
		/// <summary>
		/// The threshold formula is evaluated anew on each check, so it follows the owner's current
		/// stats.
		/// </summary>
		protected int Damage
		{
			get
			{
				return FormulaManager.GetFormula( info.Damage, Owner.Info, Owner,
					Owner.Owner, null, item ).ValueInt;
			}
		}
	}
}
