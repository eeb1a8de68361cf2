/*
 * Acts as a static relay: SubscribeToCoreEvents hooks a board field's rune, avalanche,
 * combination, conversion and destruction events to the Send overloads, which forward each event
 * to listeners on the matching public event. Damage, heal and mana changes reach listeners through
 * the same Send overloads, called directly. Some overloads first record the event in
 * Local.FormulaApi, so listeners can already read it there. All handler lists are static and stay
 * until removed, so UnsubscribeFromCoreEvents must be called with the same field to detach it.
 */
using System;

namespace Game.Battle
{
	public static class Actions
	{
		public abstract class Action
		{
			protected Action() {}
		}

		/// <summary>
		/// Each event keeps its handlers in a private delegate field, so only the Send overloads in
		/// this class can invoke it.
		/// </summary>
		private static Action<Match3.Events.Rune> onActionRune;

		public static event Action<Match3.Events.Rune> OnActionRune
		{
			add { onActionRune += value; }
			remove { onActionRune -= value; }
		}
		
		private static Action<Match3.Mechanics.Combination> onCombination;
		
		public static event Action<Match3.Mechanics.Combination> OnCombination
		{
			add { onCombination += value; }
			remove { onCombination -= value; }
		}

		private static Action<Match3.Events.Conversion> onConversion;

		public static event Action<Match3.Events.Conversion> OnConversion
		{
			add { onConversion += value; }
			remove { onConversion -= value; }
		}

		private static Action<Match3.Events.Destroy> onDestroy;

		public static event Action<Match3.Events.Destroy> OnDestroy
		{
			add { onDestroy += value; }
			remove { onDestroy -= value; }
		}

		private static Action<Match3.Events.Avalanche> onEvent;

		public static event Action<Match3.Events.Avalanche> OnEvent
		{
			add { onEvent += value; }
			remove { onEvent -= value; }
		}

		private static Action<HealthManager.DamageInfo> onDamage;

		public static event Action<HealthManager.DamageInfo> OnDamage
		{
			add { onDamage += value; }
			remove { onDamage -= value; }
		}

		private static Action<HealthManager.HealInfo> onHeal;

		public static event Action<HealthManager.HealInfo> OnHeal
		{
			add { onHeal += value; }
			remove { onHeal -= value; }
		}

		public enum ManaEvent
		{
			Getting,
			Deprive,
			Spend
		}

		public enum ManaEventInitiator
		{
			Unknown				= 0,
			ComboMatch3			= 1,
			ComboBonusLine		= 2,
			ComboBonusBomb		= 3,
			ComboSuper			= 4,
			DestroyRunes		= 5,
			PassiveAbility		= 6,
			ActiveAbility		= 7,
			ActivateActiveAbility = 8,
		}

		private static Action<ManaEvent, ManaEventInitiator, Hero, int> onManaGetting;

		public static event Action<ManaEvent, ManaEventInitiator, Hero, int> OnManaGetting
		{
			add { onManaGetting += value; }
			remove { onManaGetting -= value; }
		}

		private static Action<ManaEvent, ManaEventInitiator, Hero, int> onManaDeprive;

		public static event Action<ManaEvent, ManaEventInitiator, Hero, int> OnManaDeprive
		{
			add { onManaDeprive += value; }
			remove { onManaDeprive -= value; }
		}

		private static Action<ManaEvent, ManaEventInitiator, Hero, int> onManaSpend;

		public static event Action<ManaEvent, ManaEventInitiator, Hero, int> OnManaSpend
		{
			add { onManaSpend += value; }
			remove { onManaSpend -= value; }
		}

		/// <summary>
		/// Adds the Send overloads as handlers without checking for an earlier subscription, so
		/// calling this twice for one field delivers each event twice; a null field is ignored.
		/// </summary>
		public static void SubscribeToCoreEvents(Match3.Field.Field field)
		{
			if (field == null)
				return;

			field.Events.Rune		+= Send;
			field.Events.Avalanche	+= Send;
			field.Events.Combination+= Send;
			field.Events.Converted	+= Send;
			field.Events.Destroyed	+= Send;
		}

		/// <summary>
		/// Removes one copy of each handler, matching one earlier SubscribeToCoreEvents call for
		/// the same field.
		/// </summary>
		public static void UnsubscribeFromCoreEvents(Match3.Field.Field field)
		{
			if (field == null)
				return;

			field.Events.Rune		-= Send;
			field.Events.Avalanche	-= Send;
			field.Events.Combination-= Send;
			field.Events.Converted	-= Send;
			field.Events.Destroyed	-= Send;
		}

		public static void Send(Match3.Events.Rune action)
		{
			if (action != null && onActionRune != null)
				onActionRune(action);
		}

		public static void Send(Match3.Mechanics.Combination action)
		{
			if (action != null) {
				// Stored before notifying, so listeners reading FormulaApi.LastCombo get this
				// combination.
				Local.FormulaApi.LastCombo = action;
				if (onCombination != null)
					onCombination(action);
			}
		}

		public static void Send(Match3.Events.Conversion action)
		{
			if (action != null && onConversion != null)
				onConversion(action);
		}

		public static void Send(Match3.Events.Destroy action)
		{
			if (action != null) {
				// Recorded before listeners run, so formula code can read this destruction's runes
				// during the callback.
				Local.FormulaApi.SetDestroyedRunes(action.Runes);
				if (onDestroy != null)
					onDestroy(action);
			}
		}

		public static void Send(Match3.Events.Avalanche @event)
		{
			// Unlike most overloads there is no null check here, so a null avalanche reaches
			// listeners as it is.
			if (onEvent != null)
				onEvent(@event);
		}

		public static void Send(HealthManager.DamageInfo damage)
		{
			if (damage != null) {
				// Set before notifying, so a listener sees this damage as FormulaApi.LastDamage.
				Local.FormulaApi.LastDamage = damage;
				if (onDamage != null)
					onDamage(damage);
			}
		}

		public static void Send(HealthManager.HealInfo heal)
		{
			if (onHeal != null)
				onHeal(heal);
		}

		/// <summary>
		/// Routes by manaEvent to one of three events; a null hero or a zero delta sends nothing,
		/// and the delta's sign is passed on unchanged, e.g. Spend with delta 5 reaches only
		/// OnManaSpend handlers.
		/// </summary>
		public static void Send(ManaEvent manaEvent, ManaEventInitiator initiator, Hero hero, int delta)
		{
			if (hero == null || delta == 0)
				return;

			switch (manaEvent) {
			case ManaEvent.Getting:	if (onManaGetting != null) onManaGetting(manaEvent, initiator, hero, delta);	break;
			case ManaEvent.Deprive:	if (onManaDeprive != null) onManaDeprive(manaEvent, initiator, hero, delta);	break;
			case ManaEvent.Spend:	if (onManaSpend != null) onManaSpend(manaEvent, initiator, hero, delta);	break;
			// Values outside the three enum members are dropped without notice.
			default: return;
			}
		}

		/// <summary>
		/// Holds a hero and its active ability, set once in the constructor; ActionAbilityPassive
		/// below has the same shape for passive abilities.
		/// </summary>
		public sealed class ActionAbilityActive : Action
		{
			private Hero hero;
			private Ability ability;

			public ActionAbilityActive (Hero hero, Ability ability)
			{
				this.hero = hero;
				this.ability = ability;
			}

			public Hero Hero { get { return hero; } }
			public Ability Ability { get { return ability; } }
		}

		public sealed class ActionAbilityPassive : Action
		{
			private Hero hero;
			private Ability ability;

			public ActionAbilityPassive (Hero hero, Ability ability)
			{
				this.hero = hero;
				this.ability = ability;
			}

			public Hero Hero { get { return hero; } }
			public Ability Ability { get { return ability; } }
		}
	}
}
