/*
 * Tracks the status effects on one side's squad and shows each kind as an icon in a group, plus
 * small buff icons that fly to the hero portraits. Event handlers for stun blocking, modifier
 * changes and added or removed effects all go through UpdateEffectIcon. It records a pending state
 * per icon type in updateForIcons and starts UpdateIconsCoroutine unless an ability animation has
 * set lockUpdate; the coroutine then applies one pending change every 0.2 seconds. At each turn
 * start the turn counters are refreshed through GetTurns. The nested abstract ShowTaskAbility is a
 * base for ability display tasks, with helpers for loading prefabs from Resources, finding hero
 * icons and squads, and playing sounds.
 */
using UnityEngine;
namespace Game.Battle.Visual
{
	using Common;
	using Elsarex.Framework;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using Match3.Common;
	using Match3.Mechanics;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UI;

	public partial class HeroesSquadUI : MonoCached, IPointerClickHandler
	{
		/// <summary>
		/// Static, so one map is shared by every HeroesSquadUI instance; it starts as null.
		/// </summary>
		private static Dictionary<string, Type> effectType2ShowTaskTypeMap = null;
		/// <summary>
		/// Static list shared by all instances; it is the kind of collection CacheVisualPrefabs
		/// appends loaded AbilityVisual prefabs to, each at most once.
		/// </summary>
		private static LinkedList<AbilityVisual> cachedVisuals = new LinkedList<AbilityVisual>();

		/// <summary>
		/// A block turns the Stun icon on. An unblock asks to hide it, but UpdateEffectIcon turns
		/// that Hide into Decrease while any stun-type effect still remains.
		/// </summary>
		private void HeroesSquadUI_OnBlockChange(bool block)
		{
			UpdateEffectIcon(HeroesIconsManager.IconEffectVisualType.Stun, block ? NewState.Show : NewState.Hide);
		}

        private void Actions_OnCombination(Combination obj)
        {
            // Read by PlayerBar_OnDamageOnStartTurn, so bleeding and poison icons pulse only for
            // damage taken before the first combination of a turn.
            moveCompleted = true;
        }

        /// <summary>
        /// Tears down the icon state: destroys every icon object, drops pending updates and tracked
        /// modifiers, stops coroutines running on this component and stops listening for
        /// combinations.
        /// </summary>
        private void DestroyIcons()
		{
			foreach (KeyValuePair<HeroesIconsManager.IconEffectVisualType, EffectIcon> icon in effectsIcons)
			{
				// Null entries are skipped so Destroy is only called on existing icons; the
				// dictionary is cleared afterwards anyway.
				if (icon.Value != null)
				{
					Destroy(icon.Value.gameObject);
				}
			}
			effectsIcons.Clear();
			updateForIcons.Clear();
			allModifiers.Clear();
            StopAllCoroutines();
			Actions.OnCombination -= Actions_OnCombination;
        }

        /// <summary>
        /// Subscribed at turn start to this side's life bar. Defence icons pulse on every hit,
        /// while bleeding and poison pulse only while moveCompleted is still false for the turn.
        /// </summary>
        private void PlayerBar_OnDamageOnStartTurn(LifeBar obj)
        {
			ActivateBuff(HeroesIconsManager.IconEffectVisualType.DefencePositive);
			ActivateBuff(HeroesIconsManager.IconEffectVisualType.DefenceNegative);
			if (!moveCompleted)
			{
				ActivateBuff(HeroesIconsManager.IconEffectVisualType.Bleeding);
				ActivateBuff(HeroesIconsManager.IconEffectVisualType.Poison);
			}
        }

        private void Instance_OnTurnStart(Session.PlayerType playerType)
		{
			// Cleared here and set again by Actions_OnCombination, which splits each turn into
			// before and after the first combination.
			moveCompleted = false;
			foreach (KeyValuePair<HeroesIconsManager.IconEffectVisualType, EffectIcon> icon in effectsIcons)
			{
				switch (icon.Value.IconType)
				{
					case HeroesIconsManager.IconEffectVisualType.Bleeding:
					case HeroesIconsManager.IconEffectVisualType.Poison:
						// The comparison is true when the turn that starts belongs to this squad's
						// own side. Example: for the enemy squad (isLocalPlayer false) at an enemy
						// turn start, false == false gives true, so its poison counter is
						// refreshed.
						if ((playerType == Session.PlayerType.Local) == isLocalPlayer)
						{
							icon.Value.SetTurn(GetTurns(icon.Key));
						}
						break;
					case HeroesIconsManager.IconEffectVisualType.ManaPositive:
					case HeroesIconsManager.IconEffectVisualType.DamagePositive:
					case HeroesIconsManager.IconEffectVisualType.DefencePositive:
						// Positive buffs count down on the opponent's turn start instead, so the
						// test is inverted.
						if ((playerType == Session.PlayerType.Local) != isLocalPlayer)
						{
							icon.Value.SetTurn(GetTurns(icon.Key));
						}
						break;
					case HeroesIconsManager.IconEffectVisualType.ManaNegative:
					case HeroesIconsManager.IconEffectVisualType.DamageNegative:
					case HeroesIconsManager.IconEffectVisualType.DefenceNegative:
					case HeroesIconsManager.IconEffectVisualType.Stun:
						if ((playerType == Session.PlayerType.Local) == isLocalPlayer)
						{
							icon.Value.SetTurn(GetTurns(icon.Key));
						}
						break;
					default:
						// Types not listed above refresh on every turn start, whichever side it
						// belongs to.
						icon.Value.SetTurn(GetTurns(icon.Key));
						break;
				}
			}
            if (isLocalPlayer)
            {
				// Removing first and then adding keeps exactly one subscription, however many
				// turns start; removing a handler that is not attached has no effect.
				LifeBar.PlayerBar.OnDamage -= PlayerBar_OnDamageOnStartTurn;
				LifeBar.PlayerBar.OnDamage += PlayerBar_OnDamageOnStartTurn;
            }
            else
            {
				LifeBar.EnemyBar.OnDamage -= PlayerBar_OnDamageOnStartTurn;
				LifeBar.EnemyBar.OnDamage += PlayerBar_OnDamageOnStartTurn;
            }
		}

		private void Player_OnActiveAbility(Hero caster, Hero target, Ability ability)
		{
			// lockUpdate stops UpdateEffectIcon from starting an icon run during the ability
			// animation, and abilitiesUsed makes AddBuffIcons send a buff icon to every hero.
			lockUpdate = true;
			abilitiesUsed = true;
			// Releases the lock half a second before the animation ends; for example, an
			// AnimationDuration of 2.0 gives a 1.5 second wait.
			StartCoroutine(WaitForAbility(ability.AnimationDuration - 0.5f));
		}

		/// <summary>
		/// Compares the modifier's current positive and negative counts with the values stored last
		/// time. Example: lastPositive 1 and Positive 2 gives Increase, 2 to 1 gives Decrease, and
		/// any drop below 1 gives Hide. The modifier must already be a key in allModifiers, or the
		/// indexer throws.
		/// </summary>
		private void Modifier_OnChange(Modifier modifier)
		{
			ModifierInfo info = allModifiers[modifier];
			if (info.lastPositive != modifier.Positive)
			{
				if (modifier.Positive < 1)
				{
					UpdateEffectIcon(info.positiveType, NewState.Hide);
				}
				else
				{
					UpdateEffectIcon(info.positiveType, (info.lastPositive < modifier.Positive) ? NewState.Increase : NewState.Decrease);
				}
			}
			if (info.lastNegative != modifier.Negative)
			{
				if (modifier.Negative < 1)
				{
					UpdateEffectIcon(info.negativeType, NewState.Hide);
				}
				else
				{
					UpdateEffectIcon(info.negativeType, (info.lastNegative < modifier.Negative) ? NewState.Increase : NewState.Decrease);
				}
			}
			// Stored only after both comparisons, so the next change is measured against these
			// counts.
			info.lastNegative = modifier.Negative;
			info.lastPositive = modifier.Positive;
		}

		private void Player_EffectAdd(ICancellable effect)
		{
			// Effects that GetEffectType cannot map come back as Empty, which UpdateEffectIcon
			// ignores.
			UpdateEffectIcon(GetEffectType(effect), NewState.Show);
		}

		private void Player_EffectRemove(ICancellable effect)
		{
			UpdateEffectIcon(GetEffectType(effect), NewState.Hide);
		}

		/// <summary>
		/// Replays Modifier_OnChange for every tracked modifier; only counts that changed since
		/// they were last stored produce icon updates.
		/// </summary>
		private void CheckEffects()
		{
			foreach (KeyValuePair<Modifier, ModifierInfo> modifier in allModifiers)
			{
				Modifier_OnChange(modifier.Key);
			}
		}

		/// <summary>
		/// Queues a state for one icon type. A Hide request is first checked against item effects,
		/// squad effects and player-wide cancellables, and becomes Decrease if any of them still
		/// maps to the type. Repeated calls for the same type before the coroutine handles it
		/// overwrite the earlier state, so the last one wins.
		/// </summary>
		private void UpdateEffectIcon(HeroesIconsManager.IconEffectVisualType type, NewState state)
		{
			// Empty and Count never get an icon, so requests for them are dropped.
			if (type != HeroesIconsManager.IconEffectVisualType.Empty && type != HeroesIconsManager.IconEffectVisualType.Count)
			{
				if (state == NewState.Hide)
				{
					Player player = SingletonBehaviour<Session>.Instance.GetPlayer(isLocalPlayer ? Session.PlayerType.Local : Session.PlayerType.Enemy);
					foreach (Hero hero in player.Squad)
					{
						foreach (KeyValuePair<Local.ItemProgress, Effect[]> itemsEffect in hero.ItemsEffects)
						{
							foreach (Effect effect in itemsEffect.Value)
							{
								if (IsEqualsIconEffectVisualType(effect.GetEffectType(), type))
								{
									// IsEqualsIconEffectVisualType matches a Bleeding effect
									// against both the Bleeding and the Poison icon. So a bleeding
									// effect also has to resolve through GetEffectType to exactly
									// the requested icon, and ones that resolve to anything else
									// are skipped.
									if (effect.GetEffectType() == EffectType.Bleeding && type != GetEffectType(effect))
									{
										continue;
									}
									state = NewState.Decrease;
									break;
								}
							}
							// Once one item effect keeps the icon, the other items of this hero
							// are not searched.
							if (state != NewState.Hide)
							{
								break;
							}
						}
						// Squad effects are only searched when no item effect of this hero kept
						// the icon.
						if (state == NewState.Hide)
						{
							foreach (Effect squadEffect in hero.SquadEffects)
							{
								if (IsEqualsIconEffectVisualType(squadEffect.GetEffectType(), type))
								{
									if (squadEffect.GetEffectType() == EffectType.Bleeding && type != GetEffectType(squadEffect))
									{
										continue;
									}
									state = NewState.Decrease;
									break;
								}
							}
						}
					}
					// Player-wide cancellables are checked last, and only when no hero effect
					// matched.
					if (state == NewState.Hide)
					{
						foreach (ICancellable cancellable in player.AllCancelable)
						{
							if (IsEqualsIconEffectVisualType(cancellable.GetEffectType(), type))
							{
								if (cancellable.GetEffectType() == EffectType.Bleeding && type != GetEffectType(cancellable))
								{
									continue;
								}
								state = NewState.Decrease;
								break;
							}
						}
					}
				}
				if (!updateForIcons.ContainsKey(type))
				{
					updateForIcons.Add(type, state);
				}
				else
				{
					updateForIcons[type] = state;
				}
				// Only one update run exists at a time. Later requests just add to updateForIcons,
				// which the running coroutine picks up, and while lockUpdate is set WaitForAbility
				// starts the run instead.
				if (updateIconsCoroutine == null && !lockUpdate)
				{
					// Unity cannot start a coroutine on an inactive GameObject, so Coroutiner runs
					// it in that case.
					if (!gameObject.activeInHierarchy)
					{
						Coroutiner.StartCoroutine(updateIconsCoroutine = UpdateIconsCoroutine());
					}
					else
					{
						StartCoroutine(updateIconsCoroutine = UpdateIconsCoroutine());
					}
				}
			}
		}

		/// <summary>
		/// Pulses an icon that already exists; types with no icon, or a null entry, are ignored.
		/// </summary>
		private void ActivateBuff(HeroesIconsManager.IconEffectVisualType type)
		{
			if (effectsIcons.ContainsKey(type) && effectsIcons[type] != null)
			{
				effectsIcons[type].SetActivate();
            }
		}

		/// <summary>
		/// A BleedingInjuryMechanics is Poison when the image name of its first effect is
		/// "PoisonBleeding" and Bleeding otherwise, so Effects must hold at least one entry. A
		/// StunMechanics is Stun, and anything else is Empty.
		/// </summary>
		private HeroesIconsManager.IconEffectVisualType GetEffectType(ICancellable effect)
		{
			if (effect is BleedingInjuryMechanics)
			{
				switch ((effect as BleedingInjuryMechanics).Effects[0].BaseEffect.ImageFileName)
				{
					case "PoisonBleeding":
						return HeroesIconsManager.IconEffectVisualType.Poison;
					default:
						return HeroesIconsManager.IconEffectVisualType.Bleeding;
				}
			}
			if (effect is StunMechanics)
			{
				return HeroesIconsManager.IconEffectVisualType.Stun;
			}
			return HeroesIconsManager.IconEffectVisualType.Empty;
		}

		/// <summary>
		/// Applies the same image-name rule to a settings effect; GetTurns uses it to tell poison
		/// from bleeding.
		/// </summary>
		private HeroesIconsManager.IconEffectVisualType GetBleedingEffectType(Game.Settings.Effect effect)
		{
			switch (effect.ImageFileName)
			{
				case "PoisonBleeding":
					return HeroesIconsManager.IconEffectVisualType.Poison;
				default:
					return HeroesIconsManager.IconEffectVisualType.Bleeding;
			}
		}

		/// <summary>
		/// Spawns flying BuffIcons on the root canvas for a newly shown icon type. It expects
		/// effectsIcons[type] to be set already, which UpdateIconsCoroutine does just before
		/// calling it. Only the first spawned BuffIcon gets the effect icon's Animator; every later
		/// one gets null.
		/// </summary>
		private void AddBuffIcons(HeroesIconsManager.IconEffectVisualType type)
		{
			Player player = SingletonBehaviour<Session>.Instance.GetPlayer(isLocalPlayer ? Session.PlayerType.Local : Session.PlayerType.Enemy);
			EffectIcon effectIcon = effectsIcons[type];
			bool animatorGiven = false;
			foreach (ICancellable cancellable in player.AllCancelable)
			{
				if (IsEqualsIconEffectVisualType(cancellable.GetEffectType(), type))
				{
					// Buff icons for player-wide effects start from the canvas of the first icon
					// in icons, so that array must not be empty when such an effect matches.
					Transform canvasTransform = UIHelper.FindRootCanvas(icons[0]).transform;
					BuffIcon buffIcon = Instantiate(buffIconPrefab);
					buffIcon.transform.SetParent(canvasTransform, false);
					buffIcon.Set(type, animatorGiven ? null : effectIcon.Animator, effectIcon.transform, true);
					animatorGiven = true;
				}
			}
			// After an ability has been used, every hero with an icon gets a buff icon whether or
			// not it carries the effect, and the per-effect check below is skipped.
			if (abilitiesUsed)
			{
				foreach (Hero hero in player.Squad)
				{
					HeroIcon heroIcon = HeroIconByBattleHero(hero);
					if (heroIcon != null)
					{
						Transform canvasTransform = UIHelper.FindRootCanvas(heroIcon).transform;
						BuffIcon buffIcon = Instantiate(buffIconPrefab);
						buffIcon.transform.SetParent(canvasTransform, false);
						buffIcon.transform.position = heroIcon.transform.position;
						buffIcon.Set(type, animatorGiven ? null : effectIcon.Animator, effectIcon.transform, false);
						animatorGiven = true;
					}
				}
				return;
			}
			foreach (Hero hero in player.Squad)
			{
				bool heroHasEffect = false;
				foreach (KeyValuePair<Local.ItemProgress, Effect[]> itemsEffect in hero.ItemsEffects)
				{
					foreach (Effect effect in itemsEffect.Value)
					{
						if (IsEqualsIconEffectVisualType(effect.GetEffectType(), type))
						{
							heroHasEffect = true;
							break;
						}
					}
					if (heroHasEffect)
					{
						break;
					}
				}
				if (!heroHasEffect)
				{
					foreach (Effect squadEffect in hero.SquadEffects)
					{
						if (IsEqualsIconEffectVisualType(squadEffect.GetEffectType(), type))
						{
							heroHasEffect = true;
							break;
						}
					}
				}
				// A class weakness counts as having the effect even without a matching effect. For
				// example, with type WizardVulnerable a hero whose classes include Wizard
				// qualifies, and with DamagePositive any hero with IsVulnerableForBigBoss
				// qualifies.
				if (!heroHasEffect && ((type == HeroesIconsManager.IconEffectVisualType.BerserkVulnerable && hero.Class.Contains(HeroClass.Berserk)) || (type == HeroesIconsManager.IconEffectVisualType.RangerVulnerable && hero.Class.Contains(HeroClass.Ranger)) || (type == HeroesIconsManager.IconEffectVisualType.ThiefVulnerable && hero.Class.Contains(HeroClass.Thief)) || (type == HeroesIconsManager.IconEffectVisualType.WizardVulnerable && hero.Class.Contains(HeroClass.Wizard)) || (type == HeroesIconsManager.IconEffectVisualType.WarriorVulnerable && hero.Class.Contains(HeroClass.Warrior)) || (type == HeroesIconsManager.IconEffectVisualType.DamagePositive && hero.IsVulnerableForBigBoss)))
				{
					heroHasEffect = true;
				}

                if (heroHasEffect)
                {
					HeroIcon heroIcon = HeroIconByBattleHero(hero);
					// Heroes without a portrait in this squad get no buff icon.
					if (heroIcon != null)
                    {
						Transform canvasTransform = UIHelper.FindRootCanvas(heroIcon).transform;
						BuffIcon buffIcon = Instantiate(buffIconPrefab);
						buffIcon.transform.SetParent(canvasTransform, false);
						buffIcon.transform.position = heroIcon.transform.position;
						buffIcon.Set(type, animatorGiven ? null : effectIcon.Animator, effectIcon.transform, false);
						animatorGiven = true;
					}
				}
			}
		}

		/// <summary>
		/// Maps the effect type to an icon type and compares it with the requested one. Bleeding
		/// maps to Poison when Poison is requested and to Bleeding otherwise, so it matches both
		/// icons. Unlisted effect types map to Empty. Example: (Bleeding, Stun) gives Bleeding,
		/// which is not Stun, so the result is false.
		/// </summary>
		private bool IsEqualsIconEffectVisualType(EffectType effectType, HeroesIconsManager.IconEffectVisualType comparedVisualType)
		{
			HeroesIconsManager.IconEffectVisualType iconEffectVisualType = HeroesIconsManager.IconEffectVisualType.Empty;
			switch (effectType)
			{
				case EffectType.Bleeding:
					iconEffectVisualType = ((comparedVisualType != HeroesIconsManager.IconEffectVisualType.Poison) ? HeroesIconsManager.IconEffectVisualType.Bleeding : HeroesIconsManager.IconEffectVisualType.Poison);
					break;
				case EffectType.BlockAbilities:
					iconEffectVisualType = HeroesIconsManager.IconEffectVisualType.Stun;
					break;
				case EffectType.AttackNegative:
					iconEffectVisualType = HeroesIconsManager.IconEffectVisualType.DamageNegative;
					break;
				case EffectType.AttackPositive:
					iconEffectVisualType = HeroesIconsManager.IconEffectVisualType.DamagePositive;
					break;
				case EffectType.DefenceNegative:
					iconEffectVisualType = HeroesIconsManager.IconEffectVisualType.DefenceNegative;
					break;
				case EffectType.DefencePositive:
					iconEffectVisualType = HeroesIconsManager.IconEffectVisualType.DefencePositive;
					break;
				case EffectType.ManaNegative:
					iconEffectVisualType = HeroesIconsManager.IconEffectVisualType.ManaNegative;
					break;
				case EffectType.ManaPositive:
					iconEffectVisualType = HeroesIconsManager.IconEffectVisualType.ManaPositive;
					break;
			}
			return iconEffectVisualType == comparedVisualType;
		}

		/// <summary>
		/// Counts the cancellables with the matching effect type, first on the player and then on
		/// each hero. For bleeding and poison only BleedingInjuryMechanics instances count, and the
		/// two are not told apart, so both icons get the same count. Unsupported types give 0.
		/// </summary>
		private int GetCount(HeroesIconsManager.IconEffectVisualType type)
		{
			Player player = SingletonBehaviour<Session>.Instance.GetPlayer(isLocalPlayer ? Session.PlayerType.Local : Session.PlayerType.Enemy);
			EffectType effectType;
			switch (type)
			{
				case HeroesIconsManager.IconEffectVisualType.Bleeding:
				case HeroesIconsManager.IconEffectVisualType.Poison:
					effectType = EffectType.Bleeding;
					break;
				case HeroesIconsManager.IconEffectVisualType.DamageNegative:
					effectType = EffectType.AttackNegative;
					break;
				case HeroesIconsManager.IconEffectVisualType.DamagePositive:
					effectType = EffectType.AttackPositive;
					break;
				case HeroesIconsManager.IconEffectVisualType.DefenceNegative:
					effectType = EffectType.DefenceNegative;
					break;
				case HeroesIconsManager.IconEffectVisualType.DefencePositive:
					effectType = EffectType.DefencePositive;
					break;
				case HeroesIconsManager.IconEffectVisualType.ManaNegative:
					effectType = EffectType.ManaNegative;
					break;
				case HeroesIconsManager.IconEffectVisualType.ManaPositive:
					effectType = EffectType.ManaPositive;
					break;
				case HeroesIconsManager.IconEffectVisualType.Stun:
					effectType = EffectType.BlockAbilities;
					break;
				default:
					return 0;
			}
			int count = 0;
			foreach (ICancellable cancellable in player.AllCancelable)
			{
				if (cancellable.GetEffectType() == effectType)
				{
					switch (type)
					{
						case HeroesIconsManager.IconEffectVisualType.Bleeding:
						case HeroesIconsManager.IconEffectVisualType.Poison:
							if (cancellable is BleedingInjuryMechanics)
							{
								count++;
							}
							break;
						default:
							count++;
							break;
					}
				}
			}
			foreach (Hero hero in player.Squad)
			{
				foreach (ICancellable cancellable in hero.AllCancelable)
				{
					if (cancellable.GetEffectType() == effectType)
					{
						switch (type)
						{
							case HeroesIconsManager.IconEffectVisualType.Bleeding:
							case HeroesIconsManager.IconEffectVisualType.Poison:
								if (cancellable is BleedingInjuryMechanics)
								{
									count++;
								}
								break;
							default:
								count++;
								break;
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Returns the largest remaining turn count among the matching cancellables on the player
		/// and on each hero, or 0 when none match. Example: a bleeding with 2 turns and a poison
		/// with 3 give 2 for the Bleeding icon and 3 for the Poison icon.
		/// </summary>
		private int GetTurns(HeroesIconsManager.IconEffectVisualType type)
		{
			Player player = SingletonBehaviour<Session>.Instance.GetPlayer(isLocalPlayer ? Session.PlayerType.Local : Session.PlayerType.Enemy);
			// Stun reads BlockTurns from the first hero's active ability and returns early, so the
			// squad must hold at least one hero.
			if (type == HeroesIconsManager.IconEffectVisualType.Stun)
			{
				Debug.LogWarningF("Stun turns = {0}", player.Squad[0].AbilityActive.Mechanics.BlockTurns);
				return player.Squad[0].AbilityActive.Mechanics.BlockTurns;
			}
			EffectType effectType;
			switch (type)
			{
				case HeroesIconsManager.IconEffectVisualType.Bleeding:
				case HeroesIconsManager.IconEffectVisualType.Poison:
					effectType = EffectType.Bleeding;
					break;
				case HeroesIconsManager.IconEffectVisualType.DamageNegative:
					effectType = EffectType.AttackNegative;
					break;
				case HeroesIconsManager.IconEffectVisualType.DamagePositive:
					effectType = EffectType.AttackPositive;
					break;
				case HeroesIconsManager.IconEffectVisualType.DefenceNegative:
					effectType = EffectType.DefenceNegative;
					break;
				case HeroesIconsManager.IconEffectVisualType.DefencePositive:
					effectType = EffectType.DefencePositive;
					break;
				case HeroesIconsManager.IconEffectVisualType.ManaNegative:
					effectType = EffectType.ManaNegative;
					break;
				case HeroesIconsManager.IconEffectVisualType.ManaPositive:
					effectType = EffectType.ManaPositive;
					break;
				case HeroesIconsManager.IconEffectVisualType.Stun:
					effectType = EffectType.BlockAbilities;
					break;
				default:
					Debug.LogWarningF("EffectsIcons.GetTurns({0}) - type not supported", type);
					return 0;
			}
			int turns = 0;
			foreach (ICancellable cancellable in player.AllCancelable)
			{
				if (cancellable.GetEffectType() == effectType)
				{
					switch (type)
					{
						case HeroesIconsManager.IconEffectVisualType.Bleeding:
							{
								BleedingInjuryMechanics bleeding;
								// Only a bleeding whose ability's first effect resolves to the
								// Bleeding icon counts, so poison turns are kept out of the
								// bleeding counter.
								if ((bleeding = (cancellable as BleedingInjuryMechanics)) != null && GetBleedingEffectType(bleeding.Ability.Effects.First()) == HeroesIconsManager.IconEffectVisualType.Bleeding)
								{
									turns = Mathf.Max(turns, bleeding.Turns);
								}
								// continue skips the general GetTurnsCount below, so a
								// non-matching bleeding entry adds nothing.
								continue;
							}
						case HeroesIconsManager.IconEffectVisualType.Poison:
							{
								BleedingInjuryMechanics bleeding;
								if ((bleeding = (cancellable as BleedingInjuryMechanics)) != null && GetBleedingEffectType(bleeding.Ability.Effects.First()) == HeroesIconsManager.IconEffectVisualType.Poison)
								{
									turns = Mathf.Max(turns, bleeding.Turns);
								}
								continue;
							}
					}
					// Every other effect type uses the generic turn count of the cancellable.
					turns = Mathf.Max(turns, cancellable.GetTurnsCount());
				}
			}
			// Hero-level cancellables follow the same rules as the player-level loop above.
			foreach (Hero hero in player.Squad)
			{
				foreach (ICancellable cancellable in hero.AllCancelable)
				{
					if (cancellable.GetEffectType() == effectType)
					{
						switch (type)
						{
							case HeroesIconsManager.IconEffectVisualType.Bleeding:
								{
									BleedingInjuryMechanics bleeding;
									if ((bleeding = (cancellable as BleedingInjuryMechanics)) != null && GetBleedingEffectType(bleeding.Ability.Effects.First()) == HeroesIconsManager.IconEffectVisualType.Bleeding)
									{
										turns = Mathf.Max(turns, bleeding.Turns);
									}
									continue;
								}
							case HeroesIconsManager.IconEffectVisualType.Poison:
								{
									BleedingInjuryMechanics bleeding;
									if ((bleeding = (cancellable as BleedingInjuryMechanics)) != null && GetBleedingEffectType(bleeding.Ability.Effects.First()) == HeroesIconsManager.IconEffectVisualType.Poison)
									{
										turns = Mathf.Max(turns, bleeding.Turns);
									}
									continue;
								}
						}
						turns = Mathf.Max(turns, cancellable.GetTurnsCount());
					}
				}
			}
			return turns;
		}

		/// <summary>
		/// Applies the pending icon changes one at a time. The first yield waits a frame so that
		/// requests made in the same frame collapse into one state per type. The keys are copied to
		/// a list because entries are removed during the loop, and handlers can add new ones during
		/// the 0.2 second pauses.
		/// </summary>
		private IEnumerator UpdateIconsCoroutine()
		{
			yield return null;
			List<HeroesIconsManager.IconEffectVisualType> buffer = new List<HeroesIconsManager.IconEffectVisualType>(updateForIcons.Keys);
			foreach (HeroesIconsManager.IconEffectVisualType iconKey in buffer)
			{
				NewState iconValue = NewState.Decrease;
				if(!updateForIcons.TryGetValue(iconKey, out iconValue))
                {
					continue;
                }
				// Removed before it is applied, so a new request for the same type during a pause
				// is queued again rather than lost.
				updateForIcons.Remove(iconKey);
				try
				{
					switch (iconValue)
					{
						case NewState.Show:
						case NewState.Increase:
							// A new icon is made when none exists, and Bleeding always gets a
							// fresh icon on Show; any old icon of that type is hidden first. An
							// icon that already exists only gets SetBonus(10).
							if (!effectsIcons.ContainsKey(iconKey) || (iconValue == NewState.Show && iconKey == HeroesIconsManager.IconEffectVisualType.Bleeding))
							{
								EffectIcon effectIcon = Instantiate(effectIconPrefab);
								if (effectsIcons.ContainsKey(iconKey) && effectsIcons[iconKey] != null)
								{
									effectsIcons[iconKey].Hide();
								}
								effectsIcons[iconKey] = effectIcon;
								effectIcon.Set(iconKey);
								effectIcon.transform.SetParent(effectsIconsGroup.transform, false);
								if (isLocalPlayer)
								{
									// Icons of the local player go first in the group; icons of
									// the enemy are added at the end.
									effectIcon.transform.SetSiblingIndex(0);
								}
								AddBuffIcons(iconKey);
							}
							else
							{
								effectsIcons[iconKey].SetBonus(10);
							}
							break;
						case NewState.Hide:
							if (effectsIcons.ContainsKey(iconKey))
							{
								effectsIcons[iconKey].Hide();
								effectsIcons.Remove(iconKey);
							}
							break;
						case NewState.Decrease:
							if (effectsIcons.ContainsKey(iconKey))
							{
								effectsIcons[iconKey].SetBonus(-10);
							}
							break;
					}
				}
				catch(Exception ex)
				{
					Debug.LogWarningF("UpdateIconsCoroutine in switch exception: {0}", ex);
				}
				yield return new WaitForSeconds(0.2f);
			}
			// Requests that arrived during the pauses are handled by a nested run.
			// updateIconsCoroutine still points at this run meanwhile, so no second run is
			// started.
			if (updateForIcons.Count > 0)
			{
				yield return UpdateIconsCoroutine();
				yield break;
			}
			// Cleared only when the queue is empty, so the next UpdateEffectIcon or WaitForAbility
			// call can start a new run.
			updateIconsCoroutine = null;
		}

		/// <summary>
		/// Runs after an ability animation. It clears lockUpdate and starts the run for any updates
		/// queued during the lock if no run is active.
		/// </summary>
		private IEnumerator WaitForAbility(float time)
		{
			yield return new WaitForSeconds(time);
			lockUpdate = false;
			if (updateForIcons.Count > 0 && updateIconsCoroutine == null)
			{
				StartCoroutine(updateIconsCoroutine = UpdateIconsCoroutine());
			}
		}

		private static RenderTexture atlasHeroesIconsRT = null;
		private static Texture2D atlasHeroesIcons = null;
		private static int atlasHeroesIconsCounter = 0;
		private static int atlasHeroesSquadsCounter = 0;

		/// <summary>
		/// Класс-заготовка для конкретной задачи отображения абилки.
		/// </summary>
		private abstract partial class ShowTaskAbility
		{
			/// <summary>
			/// Visual prefabs are loaded from the Resources path "abilitiesVisuals/&lt;prefab
			/// name&gt;".
			/// </summary>
			private const string PATH_TO_ABILITIES_VISUALS = "abilitiesVisuals";

            /// <summary>
            /// Сюда должны задаваться поля класса с параметрами из оригинальной логики.
            /// </summary>
            public AbilityMechanics abilityMechanics;
			public HealthManager.DamageInfo damageInfo;
			public int   damageSoundType;
			public string[] sounds;
			protected AbilityVisual ability;

			/// <summary>
			/// Запустить выполнение действия задачи. Т.к. задача в любом случае достаточно уникальная,
			/// метод сделан абстрактным, чтобы компилятор проверял его наличие у потомков.
			/// </summary>
			/// <returns>Значения, используемые в случае запуска в рамках корутины.</returns>
			protected abstract ExecuteResult Execute();

			/// <summary>
			/// Возвращает список префабов ресурсов, которые используются при воспроизведении абилки.
			/// </summary>
			protected abstract List<string> VisualPrefabsNames { get; }

			/// <summary>
			/// Both timing properties are set only in Update, from the result of Execute.
			/// </summary>
			public float DelayBeforeDamageAnimationShow { get; private set; }

			/// <summary>
			/// Suggested animation duration. Must be set with .First execution
			/// </summary>
			public float TotalAnimationDuration { get; private set; }

			/// <summary>
			/// Метод, выполняющийся перед стартом задачи, опциональный.
			/// </summary>
			public virtual void Initialize()
			{

			}

			/// <summary>
			/// Запуск задачи с помощью количества вызовов метода Update, пока не вернёт false.
			/// </summary>
			/// <returns></returns>
			public virtual bool Update()
			{
				// The base version runs Execute once per call, copies its two timing values and
				// always returns true.
				ExecuteResult executeResult = Execute();
				this.DelayBeforeDamageAnimationShow = executeResult.DelayBeforeDamageAnimationShow;
				this.TotalAnimationDuration = executeResult.TotalAnimationDuration;
				return true;
			}

			/// <summary>
			/// Отображение полёта иконки энергии к персонажу, в случае с использованием через Update
			/// необходимо юзать только для последнего героя, у которого будет отображаться анимация полёта.
			/// </summary>
			/// <param name="hero">Герой, к которому должна лететь иконка.</param>
			public virtual void EnergyIconFlyToHero(Hero hero)
			{

			}

			/// <summary>
			/// Вызывается при прибытии иконки энергии для героя
			/// </summary>
			/// <param name="hero"></param>
			public virtual void EnergyIconArrivedToHero(Hero hero)
			{

			}

			/// <summary>
			/// Используется для запуска стандартного для всех абилок звука - тот, что играется, например,
			/// в момент использования энергии абилкой.
			/// </summary>
			public virtual void PlayStandardAbilitySoundAtStart()
			{
				// Index 0 of sounds is the common start sound; nothing plays when it is missing or
				// empty.
				this.TryPlaySoundAtIndex(0);
			}

			/// <summary>
			/// Метод, отвечающий за кеширование префабов. Добавляет кешируемый префаб в конец указанной коллекции
			/// кешированных префабов, если он там отсутствует и указан параметр needSave.
			/// </summary>
			/// <param name="prefabsCollection">Коллекция кешируемых префабов</param>
			/// <param name="needSave">Указывает, необходимо ли добавление префаба в коллекцию.</param>
			public void CacheVisualPrefabs(LinkedList<AbilityVisual> prefabsCollection, bool needSave)
			{
				// The loading runs on Coroutiner, so this returns before any prefab is loaded.
				Coroutiner.StartCoroutine(this.CacheVisualPrefabsAsync(prefabsCollection, needSave));
			}

			/// <summary>
			/// Поочерёдная загрузка префабов и добавление их в коллекцию кешированных префабов.
			/// </summary>
			/// <param name="prefabsCollection"></param>
			/// <param name="needSave"></param>
			/// <returns></returns>
			protected IEnumerator CacheVisualPrefabsAsync(LinkedList<AbilityVisual> prefabsCollection, bool needSave)
			{
				// Loads the names one after another, waiting for each callback before the next
				// request. A null or empty list does nothing. A loaded prefab is added to the end
				// of the collection only when it is not there yet and needSave is true; the
				// success log appears even when needSave is false.
				List<string> prefabs = this.VisualPrefabsNames;
				if (prefabs != null && prefabs.Count >= 1)
				{
					foreach (string path in prefabs)
					{
						// каждая итерация кеширует один отдельный префаб
						bool isPrefabReceived = false;
						
						// запрос префаба по пути
						LoadAbilityPrefabFromResources<AbilityVisual>(path, prefab => {
							// игнорировать префаб, если он пустой:
							if (prefab != null)
							{
								// если указанной коллекции не окажется заявленного кешируемого префаба, то добавить
								if (prefabsCollection.Contains(prefab) == false)
								{
									Debug.LogWarningF("Success cached ability visual named {0}", path);

									if (needSave)
									{
										Debug.LogWarning("Saved to cache.");
										prefabsCollection.AddLast(prefab);
									}
								}
							}
							else
							{
								Debug.LogErrorF("Cannot cache ability visual named {0}", path);
							}

							// Set on every outcome, including a null prefab, so the wait loop
							// below always ends.
							isPrefabReceived = true; // закрытие для выхода из yield

						});
						
						// дождаться, пока префаб будет получен, пропуская все итерации, как только это случится
						while(isPrefabReceived == false)
						{
							yield return null;
						}
					}
				}
			}

			/// <summary>
			/// Загрузка префаба из каталога визуалов абилок в Resources с возвращением объекта указанного типа.
			/// </summary>
			/// <typeparam name="T">Тип объекта, который является наследуемым от UnityEngine.Object.</typeparam>
			/// <param name="prefabName">Название файла эффекта.</param>
			/// <param name="asyncCallback">Если передано null, то вернет ресурс немедленно. Иначе результат
			/// будет передан в указанный колбэк.</param>
			/// <returns>Загруженный префаб указанного типа, в случае, если asyncCallback == null. В ином
			/// случае всегда вернёт null.</returns>
			protected static T LoadAbilityPrefabFromResources<T>(string prefabName, Action<T> asyncCallback = null) where T: UnityEngine.Object
			{
				// Example: prefabName "X" becomes the path "abilitiesVisuals/X".
				string prefabPath = string.Format("{0}/{1}", PATH_TO_ABILITIES_VISUALS, prefabName);

				// возвращает объект немедленно
				if (asyncCallback == null)
				{
					// The synchronous load returns null when nothing of type T is found at the
					// path.
					return Resources.Load<T>(prefabPath);
				}
				else
				{
					Coroutiner.StartCoroutine(LoadAbilityPrefabFromResourcesAsync<T>(prefabPath, asyncCallback));
					// The asynchronous branch always returns null; the asset arrives later through
					// the callback.
					return null;
				}
			}

			private static IEnumerator LoadAbilityPrefabFromResourcesAsync<T>(string prefabPath, Action<T> asyncCallback) where T: UnityEngine.Object
			{
				ResourceRequest request = Resources.LoadAsync<T>(prefabPath);
				while(request.isDone == false)
				{
					yield return null;
				}

				// The callback gets null when the asset is missing or is not of type T.
				asyncCallback (request.asset as T);
			}

			/// <summary>
			/// Метод, создающий экземпляр префаба по указанному имени объекта и типу.
			/// </summary>
			/// <typeparam name="T">Тип, наследующий от Object.</typeparam>
			/// <param name="prefabName">Название файла префаба.</param>
			/// <returns>Загруженный объект или null.</returns>
			protected static T CreateAbilityVisualByPrefabName<T>(string prefabName) where T: UnityEngine.Object
			{
				// When the prefab cannot be loaded, nothing is instantiated and null is returned.
				T loadedPrefab = LoadAbilityPrefabFromResources<T>(prefabName);
				T instance = null;
				if (loadedPrefab != null)
				{
					instance = UnityEngine.Object.Instantiate(loadedPrefab);
				}
				return instance;
			}

			/// <summary>
			/// Метод, создающий экземпляр префаба по указанному имени объекта и типу в указанной позиции.
			/// </summary>
			/// <typeparam name="T">Тип, наследующий от Object.</typeparam>
			/// <param name="prefabName">Название файла префаба.</param>
			/// <returns>Загруженный объект или null.</returns>
			protected static T CreateAbilityVisualByPrefabName<T>(string prefabName, Vector3 position) where T: UnityEngine.Object
			{
				T loadedPrefab = LoadAbilityPrefabFromResources<T>(prefabName);
				T instance = null;
				if (loadedPrefab != null)
				{
					// Instantiated at the given position with no rotation.
					instance = UnityEngine.Object.Instantiate(loadedPrefab, position, Quaternion.identity);
				}
				return instance;
			}

			/// <summary>
			/// Принадлежит ли абилка вражескому игроку.
			/// </summary>
			protected bool IsSelfEnemy
			{
				get
				{
					return abilityMechanics.Ability.PlayerOwner is PlayerEnemy;
				}
			}

			/// <summary>
			/// Иконка героя, воспроизводящего абилку.
			/// </summary>
			protected HeroIcon SelfHeroIcon
			{
				get
				{
					Hero abilityHero = this.abilityMechanics.Ability.HeroOwner;
					// Searches the player's squad first and then the enemy's; the result is null
					// when neither shows the hero.
					return HeroesSquadUI.PlayerSquad.HeroIconByBattleHero(abilityHero)
						?? HeroesSquadUI.EnemySquad.HeroIconByBattleHero(abilityHero);
				}
			}

			protected Vector3 PositionOfSelfHero()
			{
				return this.PositionOfHero(abilityMechanics.Ability.HeroOwner);
			}

			protected Vector3 PositionOfHero(Hero hero)
			{
				// A null hero gives the origin instead of a lookup.
				if (hero == null)
				{
					return Vector3.zero;
				}

				// The icon can be null here when no squad shows the hero; it is passed on to
				// PositionOfHeroIcon as it is.
				HeroIcon iconByBattleHero = HeroesSquadUI.PlayerSquad.HeroIconByBattleHero(hero)
					?? HeroesSquadUI.EnemySquad.HeroIconByBattleHero(hero);

				return AbilityVisual.PositionOfHeroIcon(iconByBattleHero);
			}

			/// <summary>
			/// Подигрывает звук, который может быть указан в параметрах задачи. Если параметров нет или они
			/// не соответствуют индексу, то звук не воспроизводится.
			/// </summary>
			/// <param name="index"></param>
			/// <returns></returns>
			protected bool TryPlaySoundAtIndex(int index)
			{
				if (this.IsSoundsValid(index))
				{
					Sounds.PlaySound(this.sounds[index]);
					return true;
				}
				return false;
			}
			
			/// <summary>
			/// Отряд, принадлежащий владельцу абилки.
			/// </summary>
			protected HeroesSquadUI AbilitySquad
			{
				get
				{
					// Returns null when the mechanics, the ability or its owning hero is missing.
					// Otherwise it returns the squad whose HeroIconByBattleHero finds the owner,
					// checking the player's squad first.
					if (this.abilityMechanics == null || this.abilityMechanics.Ability == null
						|| this.abilityMechanics.Ability.HeroOwner == null)
					{
						return null;
					}
					else
					{
						Hero abilityHero = this.abilityMechanics.Ability.HeroOwner;
						return HeroesSquadUI.PlayerSquad.HeroIconByBattleHero(abilityHero) != null
							? HeroesSquadUI.PlayerSquad
							: (HeroesSquadUI.EnemySquad.HeroIconByBattleHero(abilityHero) != null
								? HeroesSquadUI.EnemySquad
								: null);
					}
				}
			}

			/// <summary>
			/// Отряд, не принадлежащий владельцу абилки.
			/// </summary>
			protected HeroesSquadUI AbilityEnemySquad
			{
				get
				{
					// Any result other than PlayerSquad, including null, gives PlayerSquad. For
					// example, an owner shown by neither squad makes AbilitySquad null, so this
					// returns PlayerSquad.
					return this.AbilitySquad == HeroesSquadUI.PlayerSquad
						? HeroesSquadUI.EnemySquad
						: HeroesSquadUI.PlayerSquad;
				}
			}

			/// <summary>
			/// Наличие указанного звука в массиве. Опасная процедура - требует корректного указания значения
			/// индекса.
			/// </summary>
			protected bool IsSoundsValid(int index)
			{
				// A negative index passes the length check and then fails on the array access, so
				// callers must pass an index of 0 or more.
				return this.sounds != null && this.sounds.Length > index && !string.IsNullOrEmpty(this.sounds[index]);
			}

			protected Vector3 CenterOfEnemySquad()
			{
				// Returns the position of the squad opposite the ability's owner, decided by
				// IsSelfEnemy.
				if (this.IsSelfEnemy)
				{
					return HeroesSquadUI.PlayerSquad.transform.position;
				}
				else
				{
					return HeroesSquadUI.EnemySquad.transform.position;
				}
			}
		}
	}
}
