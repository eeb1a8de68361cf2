/*
 * Runs an instant ability when an ACTIVATE_ABILITY event names this player, hero and ability.
 * Activation also requires enough mana and no cooldown or block. On activation it calls
 * Owner.DealDamage, spends the mana cost, raises the static OnActivate event, starts the cooldown
 * and then applies the effects. Cooldown and block both count down on each session turn start,
 * through the handler that Init registers. Subclasses change the activation test and steps by
 * overriding CanActivateThis and ActivateMechanics.
 */
using System;
using UnityEngine;
using Game.Common;
using Game.Settings;
using Match3.Common;

namespace Game.Battle
{
	public class OnActivateInstantAbilityMechanics : AbilityMechanics
	{
		/// <summary>
		/// Starting with an empty handler lets the event be invoked without a null check.
		/// </summary>
		public event Action<bool>		OnBlockChange = a => {};
		/// <summary>
		/// This event is static, so one subscriber hears activations from every instance.
		/// </summary>
		static public event Action<AbilityMechanics>	OnActivate = a => {};
		private Game.Settings.OnActivateInstantAbilityMechanics		info;
		private int										coolDown;
		private int										block;



		public OnActivateInstantAbilityMechanics(Game.Settings.OnActivateInstantAbilityMechanics info) : base (info)
		{
			this.info = info;
		}
		/// <summary>
		/// Returns null when info or Owner is missing; CanActivate and ActivateMechanics treat a
		/// null cost as 0.
		/// </summary>
		public override Local.Formula	ManaCost
		{
			get
			{
				if (info == null || Owner == null) return null;
				return FormulaManager.GetFormula ( info.ManaCost, Owner.Info, Owner,
					                               Owner.Owner, null, item );
			}
		}
		public override bool			OnCoolDown	{ get { return coolDown > 0;}}
		public override bool			OnBlock		{ get { return block > 0;}}
		public override int 			BlockTurns	{ get { return block;}}
		/// <summary>
		/// The setter never lowers the block: the result is the larger of the current and new
		/// values, capped at BlockLimit. With block 4, setting 2 keeps 4; setting 10 with limit 6
		/// gives 6. OnBlockChange fires on every set, even when the value is unchanged. The log
		/// halves each value when it reports turns.
		/// </summary>
		public int						Block		{
			get { return block; }
			set
			{
				int newValue = Mathf.Min ( Mathf.Max ( this.block, value ),
					SingletonBehaviour<BattleCoeffs>.Instance.BlockLimit );
				Debug.Log("Block changed from " + this.block/2 + " to " + 
					       newValue/2 + " turns. Limit: " +
					      SingletonBehaviour<BattleCoeffs>.Instance.BlockLimit/2 +
					      " full turns");
				this.block = newValue;
				this.OnBlockChange (this.block > 0);
			}
		}
		public bool 		CanActivate
		{
			get
			{
				return Owner.Mana >= (ManaCost == null ? 0 : ManaCost.ValueInt)
					   && !OnCoolDown && !OnBlock;
			}
		}

		/// <summary>
		/// Removing the handler before adding it keeps a repeated Init from registering it twice,
		/// which would count cooldown and block down twice per turn start.
		/// </summary>
		public override void Init (Ability ability, Hero owner, Hero[] mySquad,
			Hero[] enemySquad)
		{
			base.Init (ability, owner, mySquad, enemySquad);
			SingletonBehaviour<Session>.Instance.OnTurnStart -= Game_Instance_OnTurnStart;
			SingletonBehaviour<Session>.Instance.OnTurnStart += Game_Instance_OnTurnStart;
		}
		protected override void OnEvent (Event _event)
		{
			if (_event.EventType != Game.Settings.AbilityMechanics.EventType.ACTIVATE_ABILITY) return;
			ActivateAbilityEvent activateEvent = (ActivateAbilityEvent)_event;
			if (!CanActivateThis (_event)) return;
			this.Owner.DealDamage();
			ActivateMechanics ();
			ApplyForEachEffect(new OnActivateAbilityArgs());
		}



		protected virtual void ActivateMechanics()
		{
			this.Owner.SpendManaForAbility ( ManaCost == null ? 0 : ManaCost.ValueInt );
			OnActivate.Invoke (this);
			coolDown = info.Cooldown;
		}
		/// <summary>
		/// Runs on every turn start, whichever player it is for. A cooldown of 2 therefore clears
		/// after two turn starts. OnBlockChange(false) is raised only on the step that brings block
		/// to zero.
		/// </summary>
		protected void Game_Instance_OnTurnStart(Session.PlayerType obj)
		{
			if (OnCoolDown) coolDown--;
			if (OnBlock)
			{
				block--;
				if (!OnBlock) this.OnBlockChange.Invoke (false);
			}
		}
		protected virtual bool CanActivateThis(Event _event)
		{
			ActivateAbilityEvent activateEvent = (ActivateAbilityEvent)_event;
			return Owner.Owner == activateEvent.Player &&
				Owner == activateEvent.Hero && Ability == activateEvent.Ability
				&& CanActivate;
		}
	}
}
