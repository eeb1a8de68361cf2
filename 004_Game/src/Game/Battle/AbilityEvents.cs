/*
 * Turns battle activity into typed events and delivers them to the abilities of both squads.
 * Initialize collects every ability that has Mechanics, along with that Mechanics, into one
 * subscriber list. It then hooks the static Actions events and the session's turn events, applies
 * item, hero-set and online-event effects, and broadcasts the battle start. Each hook builds an
 * Event subclass and passes it to Send, which decides the delivery order. Halt undoes all of this;
 * calling Initialize again without Halt would hook every handler twice and add every list entry
 * twice.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Common;
using Game.Settings;
using Local;
using Match3.Common;

namespace Game.Battle
{
	public sealed class AbilityEvents
	{
		private List<ISubscriber> subscribers = new List<ISubscriber>(10);

		/// <summary>
		/// Both squads are collected before SubscribeOnGameEvents sends the battle start, so every
		/// ability receives it. Player and Enemy are not null-checked here.
		/// </summary>
		public void Initialize()
		{
			SubscribePlayer(Session.Instance.Player);
			SubscribePlayer(Session.Instance.Enemy);
			SubscribeOnGameEvents();
		}

		/// <summary>
		/// Only the per-player turn-end handlers are null-checked before unhooking; the static and
		/// session handlers are always removed.
		/// </summary>
		public void Halt()
		{
			subscribers.Clear();

			Actions.OnDamage -= Actions_OnDamage;
			if (Session.Instance.Player != null)
				Session.Instance.Player.OnTurnEnd -= Player_OnTurnEnd;
			if (Session.Instance.Enemy != null)
				Session.Instance.Enemy.OnTurnEnd -= Enemy_OnTurnEnd;

			Actions.OnActionRune -= Actions_OnActionRune;
			Actions.OnDestroy -= Actions_OnDestroy;
			Session.Instance.OnTurnStart -= Game_Instance_OnTurnStart;
			Actions.OnManaDeprive -= Actions_OnManaChange;
			Actions.OnManaGetting -= Actions_OnManaChange;
			Actions.OnManaSpend -= Actions_OnManaChange;
		}

		/// <summary>
		/// One match sends two events: CombinationCollectedEvent first, then RunesDestroyedEvent.
		/// For example, a five-rune match gives amount 5 in both.
		/// </summary>
		public void OnCombination(Match3.Mechanics.Combination combination, int mana, List<Hero> manaReceiver)
		{
			Send(new CombinationCollectedEvent(
				combination.Class,
				Session.Instance.ActivePlayer,
				mana,
				combination.Length,
				Session.Instance.GetEnemyOf(Session.Instance.ActivePlayer).Squad,
				combination.Handmade,
				manaReceiver));

			Send(new RunesDestroyedEvent(
				Session.Instance.ActivePlayer,
				combination.Class,
				combination.Length));
		}

		public void OnActiveAbility(Hero hero, bool isActiveAbility, Hero target = null)
		{
			Send(new ActivateAbilityEvent(
				hero.Owner,
				hero,
				hero.AbilityActive,
				isActiveAbility,
				target));
		}

		public void SwitchTurn(Player player)
		{
			Send(new SwitchTurnEvent(player));
		}

		/// <summary>
		/// An ability is subscribed only when its Mechanics is set, and both the ability and its
		/// Mechanics are added. A hero with two such passives and an active ability adds six
		/// entries. Null heroes and null abilities are skipped.
		/// </summary>
		private void SubscribePlayer(Player player)
		{
			foreach (var hero in player.Squad)
			{
				if (hero != null)
				{
					foreach (var ability in hero.AbilityPassive)
					{
						if (ability != null && ability.Mechanics != null)
						{
							subscribers.Add(ability);
							subscribers.Add(ability.Mechanics);
						}
					}

					if (hero.AbilityActive != null && hero.AbilityActive.Mechanics != null)
					{
						subscribers.Add(hero.AbilityActive);
						subscribers.Add(hero.AbilityActive.Mechanics);
					}
				}
			}
		}

		private void SubscribeOnGameEvents()
		{
			Actions.OnDamage += Actions_OnDamage;
			Session.Instance.Player.OnTurnEnd += Player_OnTurnEnd;
			Session.Instance.Enemy.OnTurnEnd += Enemy_OnTurnEnd;

			Actions.OnActionRune += Actions_OnActionRune;
			Actions.OnDestroy += Actions_OnDestroy;
			Session.Instance.OnTurnStart += Game_Instance_OnTurnStart;
			Actions.OnManaDeprive += Actions_OnManaChange;
			Actions.OnManaGetting += Actions_OnManaChange;
			Actions.OnManaSpend += Actions_OnManaChange;

			ExecuteItemsEffects();
			Send(new FightBegunEvent(global::Game.Settings.AbilityMechanics.EventType.BATTLE_START));
		}

		private void Game_Instance_OnTurnStart(Session.PlayerType playerType)
		{
			switch (playerType)
			{
				case Session.PlayerType.Local:
					Player_OnTurnStart();
					break;
				default:
					Enemy_OnTurnStart();
					break;
			}
		}

		/// <summary>
		/// A battle-start event goes to every subscriber in list order. Any other event is
		/// delivered in two passes: first to mechanics whose Ability.IsDamage is true, then to all
		/// the rest. For example, [A1, M1(damage), A2, M2] is served M1, then A1, A2, M2. Count is
		/// read once per pass.
		/// </summary>
		private void Send(Event @event)
		{
			if (@event.EventType == global::Game.Settings.AbilityMechanics.EventType.BATTLE_START)
			{
				for (int i = 0, count = subscribers.Count; i < count; i++)
				{
					subscribers[i].OnEvent(@event);
				}
			}
			else
			{
				for (int i = 0, count = subscribers.Count; i < count; i++)
				{
					var subscriber = subscribers[i];
					if (subscriber is AbilityMechanics)
					{
						if (((AbilityMechanics)subscriber).Ability.IsDamage)
						{
							subscribers[i].OnEvent(@event);
						}
					}
				}
				for (int i = 0, count = subscribers.Count; i < count; i++)
				{
					var subscriber = subscribers[i];
					if (subscriber is AbilityMechanics == false || !((AbilityMechanics)subscriber).Ability.IsDamage)
					{
						subscribers[i].OnEvent(@event);
					}
				}
			}
		}

		/// <summary>
		/// Shared by the deprive, gain and spend hooks. The kind, initiator and amount are dropped
		/// and only the hero is sent.
		/// </summary>
		private void Actions_OnManaChange(Actions.ManaEvent @event, Actions.ManaEventInitiator initiator, Hero hero, int mana)
		{
		    Send(new ManaChangedEvent(hero));
		}

		private void Actions_OnActionRune(Match3.Events.Rune runeAction)
		{
			// Only a created rune in a bonus or super cell is reported. Other actions, empty cells
			// and ordinary cells send nothing.
			if (runeAction.ActionType == global::Match3.Events.Rune.Type.CreateInstance && runeAction.Cell != null && runeAction.Cell.Rune != null)
			{
				if (runeAction.Cell.IsBonus || runeAction.Cell.IsSuper)
				{
					Send(new RuneCreatedEvent(runeAction.Cell.Rune));
				}
			}
		}

		private void Enemy_OnTurnStart()
		{
			Send(new StartTurnEvent(Session.Instance.Enemy));
		}

		private void Player_OnTurnStart()
		{
			Send(new StartTurnEvent(Session.Instance.Player));
		}

		/// <summary>
		/// Walks every HeroClass value, None included, and sends one event per class that has
		/// destroyed runes, in enum order. For example, three runes of one class and two of another
		/// give two events, with amounts 3 and 2.
		/// </summary>
		private void Actions_OnDestroy(Match3.Events.Destroy destroy)
		{
			foreach (HeroClass color in global::System.Enum.GetValues(typeof(HeroClass)))
			{
				int colorCount = 0;
				foreach (var rune in destroy.Runes)
				{
					if (rune.Class == color)
						++colorCount;
				}

				if (colorCount > 0)
					Send(new RunesDestroyedEvent(Session.Instance.ActivePlayer, color, colorCount));
			}
		}

		private void Enemy_OnTurnEnd()
		{
			Send(new FinishTurnEvent(Session.Instance.Enemy));
		}

		private void Player_OnTurnEnd()
		{
			Send(new FinishTurnEvent(Session.Instance.Player));
		}

		/// <summary>
		/// Base damage maps to COMBINATION, additional and ability damage both map to ABILITY,
		/// weapon maps to WEAPON, and anything else maps to ANY. Color comes from the first listed
		/// hero, or is None when that list is empty.
		/// </summary>
		private void Actions_OnDamage(HealthManager.DamageInfo damageInfo)
		{
			var playerAggressor = Session.Instance.GetPlayer(damageInfo.InitiatorPlayer);
			var playerVictim = Session.Instance.GetPlayer(damageInfo.TargetPlayer);
			global::Game.Settings.OnDamageMechanics.DamageCause dealType;

			switch (damageInfo.Action)
			{
				case HealthManager.DamageType.BaseDamage:
					dealType = global::Game.Settings.OnDamageMechanics.DamageCause.COMBINATION;
					break;
				case HealthManager.DamageType.AdditionalDamage:
				case HealthManager.DamageType.AbilityDamage:
					dealType = global::Game.Settings.OnDamageMechanics.DamageCause.ABILITY;
					break;
				case HealthManager.DamageType.Weapon:
					dealType = global::Game.Settings.OnDamageMechanics.DamageCause.WEAPON;
					break;
				default:
					dealType = global::Game.Settings.OnDamageMechanics.DamageCause.ANY;
					break;
			}

			Send(new DamageDealtEvent(
				playerAggressor,
				playerVictim,
				damageInfo.Value,
				playerAggressor.Squad,
				playerVictim.Squad,
				dealType,
				damageInfo.Heroes.Count > 0 ? damageInfo.Heroes[0].Class : Match3.Common.HeroClass.None));
		}

		/// <summary>
		/// Item effects for both sides come first, then hero-set effects. The vulnerability applies
		/// only to the local player, and only in a GameOnlineEvent session that has EventInfo.
		/// </summary>
		private void ExecuteItemsEffects()
		{
			ExecuteItemsEffects(Session.Instance.Player);
			ExecuteItemsEffects(Session.Instance.Enemy);

			ApplySetOfHeroesEffects(Session.Instance.Player);
			ApplySetOfHeroesEffects(Session.Instance.Enemy);

			GameOnlineEvent gameOnlineEvent = Session.Instance as GameOnlineEvent;
			if (gameOnlineEvent != null && gameOnlineEvent.EventInfo != null && Session.Instance.Player != null)
			{
				ApplyEventEnemyVulnerableEffect(gameOnlineEvent.EventInfo, Session.Instance.Player);
			}
		}

		private void ExecuteItemsEffects(Player player)
		{
			foreach (var hero in player.Squad)
			{
				if (hero != null)
					ExecuteItemsEffects(hero);
			}
		}

		private void ExecuteItemsEffects(Hero hero)
		{
			foreach (var itemEffects in hero.ItemsEffects)
			{
				foreach (var effect in itemEffects.Value)
					effect.Apply(new ItemEquippedArgs(itemEffects.Key), true);
			}
		}

		/// <summary>
		/// The squad needs at least one entry, because First throws on an empty sequence. A set
		/// counts only when its progress count equals its hero count (3 of 3 passes, 2 of 3 is
		/// skipped). A percent max-health effect is built per non-null squad member; any other
		/// effect is built once for the first hero. The first hero then records the last effect
		/// built.
		/// </summary>
		private void ApplySetOfHeroesEffects(Player player)
		{
			Hero hero = player.Squad.First();

			foreach (global::Local.PlayerProgress.SetOfHeroes setOfHeroes in player.Info.SetsOfHeroes)
			{
				var setProgresses = player.Info.GetHeroesSetProgress(setOfHeroes.settings);

				if (setProgresses.Count != setOfHeroes.Heroes.Count) continue;

				var setProgress = setProgresses.First();
				Effect effect = null;

				var addMaxHealthPercent = setOfHeroes.settings.Effect as global::Game.Settings.AddMaxHpEffect;
				if (addMaxHealthPercent != null && addMaxHealthPercent.IsPercent)
				{
					for (int i = 0; i < player.Squad.Count(); i++)
					{
						var squadHero = player.Squad.ElementAt(i);
						if (squadHero == null) continue;
						effect = EffectFactory.GetEffect(setOfHeroes.settings.Effect, squadHero, setProgress, player, null);
						effect.Apply(null, true);
					}
				}
				else
				{
					effect = EffectFactory.GetEffect(setOfHeroes.settings.Effect, hero, setProgress, player, null);
					effect.Apply(null, true);
				}

				hero.AddSquadEffect(effect);
			}
		}

		/// <summary>
		/// Adds VulnerablePercent to both damage modifiers of each listed-class hero; for example,
		/// 15 raises each by 15. Calling this again adds the percent again.
		/// </summary>
		private void ApplyEventEnemyVulnerableEffect(EventSettings eventInfo, Player player)
		{
			if (eventInfo != null)
			{
				foreach (var hero in player.Squad)
				{
					if (hero != null && EventsExtensions.Contains(eventInfo.VulnerableClasses, hero.Class))
					{
						hero.ModifierDamagePersent.Positive += eventInfo.VulnerablePercent;
						hero.ModifierAbilityDamagePersent.Positive += eventInfo.VulnerablePercent;
						hero.IsVulnerableForBigBoss = true;
					}
				}
			}
		}

		/// <summary>
		/// Ability and AbilityMechanics objects are stored as implementations of this interface.
		/// </summary>
		public interface ISubscriber
		{
			void OnEvent(Event @event);
		}
	}
}
