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
		private static Dictionary<string, Type> varEffectType2ShowTaskTypeMap = null;
		private static LinkedList<AbilityVisual> cachedVisuals = new LinkedList<AbilityVisual>();

		private void HeroesSquadUI_OnBlockChange(bool block)
		{
			UpdateEffectIcon(HeroesIconsManager.IconEffectVisualType.Stun, block ? NewState.Show : NewState.Hide);
		}

        private void Actions_OnCombination(Combination obj)
        {
            moveCompleted = true;
        }

        private void DestroyIcons()
		{
			foreach (KeyValuePair<HeroesIconsManager.IconEffectVisualType, EffectIcon> icon in effectsIcons)
			{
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

        private void Instance_OnTurnStart(Session.PlayerType obj)
		{
			moveCompleted = false;
			foreach (KeyValuePair<HeroesIconsManager.IconEffectVisualType, EffectIcon> icon in effectsIcons)
			{
				switch (icon.Value.IconType)
				{
					case HeroesIconsManager.IconEffectVisualType.Bleeding:
					case HeroesIconsManager.IconEffectVisualType.Poison:
						if ((obj == Session.PlayerType.Local) == isLocalPlayer)
						{
							icon.Value.SetTurn(GetTurns(icon.Key));
						}
						break;
					case HeroesIconsManager.IconEffectVisualType.ManaPositive:
					case HeroesIconsManager.IconEffectVisualType.DamagePositive:
					case HeroesIconsManager.IconEffectVisualType.DefencePositive:
						if ((obj == Session.PlayerType.Local) != isLocalPlayer)
						{
							icon.Value.SetTurn(GetTurns(icon.Key));
						}
						break;
					case HeroesIconsManager.IconEffectVisualType.ManaNegative:
					case HeroesIconsManager.IconEffectVisualType.DamageNegative:
					case HeroesIconsManager.IconEffectVisualType.DefenceNegative:
					case HeroesIconsManager.IconEffectVisualType.Stun:
						if ((obj == Session.PlayerType.Local) == isLocalPlayer)
						{
							icon.Value.SetTurn(GetTurns(icon.Key));
						}
						break;
					default:
						icon.Value.SetTurn(GetTurns(icon.Key));
						break;
				}
			}
            if (isLocalPlayer)
            {
				LifeBar.PlayerBar.OnDamage -= PlayerBar_OnDamageOnStartTurn;
				LifeBar.PlayerBar.OnDamage += PlayerBar_OnDamageOnStartTurn;
            }
            else
            {
				LifeBar.EnemyBar.OnDamage -= PlayerBar_OnDamageOnStartTurn;
				LifeBar.EnemyBar.OnDamage += PlayerBar_OnDamageOnStartTurn;
            }
		}

		private void Player_OnActiveAbility(Hero arg1, Hero arg2, Ability arg3)
		{
			lockUpdate = true;
			abilitiesUsed = true;
			StartCoroutine(WaitForAbility(arg3.AnimationDuration - 0.5f));
		}

		private void Modifier_OnChange(Modifier obj)
		{
			ModifierInfo value = allModifiers[obj];
			if (value.lastPositive != obj.Positive)
			{
				if (obj.Positive < 1)
				{
					UpdateEffectIcon(value.positiveType, NewState.Hide);
				}
				else
				{
					UpdateEffectIcon(value.positiveType, (value.lastPositive < obj.Positive) ? NewState.Increase : NewState.Decrease);
				}
			}
			if (value.lastNegative != obj.Negative)
			{
				if (obj.Negative < 1)
				{
					UpdateEffectIcon(value.negativeType, NewState.Hide);
				}
				else
				{
					UpdateEffectIcon(value.negativeType, (value.lastNegative < obj.Negative) ? NewState.Increase : NewState.Decrease);
				}
			}
			value.lastNegative = obj.Negative;
			value.lastPositive = obj.Positive;
		}

		private void Player_EffectAdd(ICancellable effect)
		{
			UpdateEffectIcon(GetEffectType(effect), NewState.Show);
		}

		private void Player_EffectRemove(ICancellable effect)
		{
			UpdateEffectIcon(GetEffectType(effect), NewState.Hide);
		}

		private void CheckEffects()
		{
			foreach (KeyValuePair<Modifier, ModifierInfo> modifier in allModifiers)
			{
				Modifier_OnChange(modifier.Key);
			}
		}

		private void UpdateEffectIcon(HeroesIconsManager.IconEffectVisualType type, NewState state)
		{
			if (type != 0 && type != HeroesIconsManager.IconEffectVisualType.Count)
			{
				if (state == NewState.Hide)
				{
					Player player = SingletonBehaviour<Session>.Instance.GetPlayer(isLocalPlayer ? Session.PlayerType.Local : Session.PlayerType.Enemy);
					foreach (Hero item in (IEnumerable<Hero>)player.Squad)
					{
						foreach (KeyValuePair<Local.ItemProgress, Effect[]> itemsEffect in item.ItemsEffects)
						{
							Effect[] value = itemsEffect.Value;
							foreach (Effect effect in value)
							{
								if (IsEqualsIconEffectVisualType(effect.GetEffectType(), type))
								{
									if (effect.GetEffectType() == EffectType.Bleeding && type != GetEffectType(effect))
									{
										continue;
									}
									state = NewState.Decrease;
									break;
								}
							}
							if (state != NewState.Hide)
							{
								break;
							}
						}
						if (state == NewState.Hide)
						{
							foreach (Effect squadEffect in item.SquadEffects)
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
					if (state == NewState.Hide)
					{
						foreach (ICancellable allCancelable in player.AllCancelable)
						{
							if (IsEqualsIconEffectVisualType(allCancelable.GetEffectType(), type))
							{
								if (allCancelable.GetEffectType() == EffectType.Bleeding && type != GetEffectType(allCancelable))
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
				if (updateIconsCoroutine == null && !lockUpdate)
				{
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

		private void ActivateBuff(HeroesIconsManager.IconEffectVisualType type)
		{
			if (effectsIcons.ContainsKey(type) && effectsIcons[type] != null)
			{
				effectsIcons[type].SetActivate();
            }
		}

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

		private void AddBuffIcons(HeroesIconsManager.IconEffectVisualType type)
		{
			Player player = SingletonBehaviour<Session>.Instance.GetPlayer(isLocalPlayer ? Session.PlayerType.Local : Session.PlayerType.Enemy);
			EffectIcon effectIcon = effectsIcons[type];
			bool flag = false;
			foreach (ICancellable allCancelable in player.AllCancelable)
			{
				if (IsEqualsIconEffectVisualType(allCancelable.GetEffectType(), type))
				{
					Transform transform = UIHelper.FindRootCanvas(icons[0]).transform;
					BuffIcon buffIcon = Instantiate(buffIconPrefab);
					buffIcon.transform.SetParent(transform, false);
					buffIcon.Set(type, flag ? null : effectIcon.Animator, effectIcon.transform, true);
					flag = true;
				}
			}
			if (abilitiesUsed)
			{
				foreach (Hero item in (IEnumerable<Hero>)player.Squad)
				{
					HeroIcon heroIcon = HeroIconByBattleHero(item);
					if (heroIcon != null)
					{
						Transform transform2 = UIHelper.FindRootCanvas(heroIcon).transform;
						BuffIcon buffIcon2 = Instantiate(buffIconPrefab);
						buffIcon2.transform.SetParent(transform2, false);
						buffIcon2.transform.position = heroIcon.transform.position;
						buffIcon2.Set(type, flag ? null : effectIcon.Animator, effectIcon.transform, false);
						flag = true;
					}
				}
				return;
			}
			foreach (Hero item2 in (IEnumerable<Hero>)player.Squad)
			{
				bool flag2 = false;
				foreach (KeyValuePair<Local.ItemProgress, Effect[]> itemsEffect in item2.ItemsEffects)
				{
					Effect[] value = itemsEffect.Value;
					foreach (Effect effect in value)
					{
						if (IsEqualsIconEffectVisualType(effect.GetEffectType(), type))
						{
							flag2 = true;
							break;
						}
					}
					if (flag2)
					{
						break;
					}
				}
				if (!flag2)
				{
					foreach (Effect squadEffect in item2.SquadEffects)
					{
						if (IsEqualsIconEffectVisualType(squadEffect.GetEffectType(), type))
						{
							flag2 = true;
							break;
						}
					}
				}
				if (!flag2 && ((type == HeroesIconsManager.IconEffectVisualType.BerserkVulnerable && item2.Class.Contains(HeroClass.Berserk)) || (type == HeroesIconsManager.IconEffectVisualType.RangerVulnerable && item2.Class.Contains(HeroClass.Ranger)) || (type == HeroesIconsManager.IconEffectVisualType.ThiefVulnerable && item2.Class.Contains(HeroClass.Thief)) || (type == HeroesIconsManager.IconEffectVisualType.WizardVulnerable && item2.Class.Contains(HeroClass.Wizard)) || (type == HeroesIconsManager.IconEffectVisualType.WarriorVulnerable && item2.Class.Contains(HeroClass.Warrior)) || (type == HeroesIconsManager.IconEffectVisualType.DamagePositive && item2.IsVulnerableForBigBoss)))
				{
					flag2 = true;
				}

                if (flag2)
                {
					HeroIcon heroIcon2 = HeroIconByBattleHero(item2);
					if (heroIcon2 != null)
                    {
						Transform transform3 = UIHelper.FindRootCanvas(heroIcon2).transform;
						BuffIcon buffIcon3 = Instantiate(buffIconPrefab);
						buffIcon3.transform.SetParent(transform3, false);
						buffIcon3.transform.position = heroIcon2.transform.position;
						buffIcon3.Set(type, flag ? null : effectIcon.Animator, effectIcon.transform, false);
						flag = true;
					}
				}
			}
		}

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
			int num = 0;
			foreach (ICancellable allCancelable in player.AllCancelable)
			{
				if (allCancelable.GetEffectType() == effectType)
				{
					switch (type)
					{
						case HeroesIconsManager.IconEffectVisualType.Bleeding:
						case HeroesIconsManager.IconEffectVisualType.Poison:
							if (allCancelable is BleedingInjuryMechanics)
							{
								num++;
							}
							break;
						default:
							num++;
							break;
					}
				}
			}
			foreach (Hero item in (IEnumerable<Hero>)player.Squad)
			{
				foreach (ICancellable allCancelable2 in item.AllCancelable)
				{
					if (allCancelable2.GetEffectType() == effectType)
					{
						switch (type)
						{
							case HeroesIconsManager.IconEffectVisualType.Bleeding:
							case HeroesIconsManager.IconEffectVisualType.Poison:
								if (allCancelable2 is BleedingInjuryMechanics)
								{
									num++;
								}
								break;
							default:
								num++;
								break;
						}
					}
				}
			}
			return num;
		}

		private int GetTurns(HeroesIconsManager.IconEffectVisualType type)
		{
			Player player = SingletonBehaviour<Session>.Instance.GetPlayer(isLocalPlayer ? Session.PlayerType.Local : Session.PlayerType.Enemy);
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
			int num = 0;
			foreach (ICancellable allCancelable in player.AllCancelable)
			{
				if (allCancelable.GetEffectType() == effectType)
				{
					switch (type)
					{
						case HeroesIconsManager.IconEffectVisualType.Bleeding:
							{
								BleedingInjuryMechanics bleedingInjuryMechanics3;
								if ((bleedingInjuryMechanics3 = (allCancelable as BleedingInjuryMechanics)) != null && GetBleedingEffectType(bleedingInjuryMechanics3.Ability.Effects.First()) == HeroesIconsManager.IconEffectVisualType.Bleeding)
								{
									num = Mathf.Max(num, (allCancelable as BleedingInjuryMechanics).Turns);
								}
								continue;
							}
						case HeroesIconsManager.IconEffectVisualType.Poison:
							{
								BleedingInjuryMechanics bleedingInjuryMechanics2;
								if ((bleedingInjuryMechanics2 = (allCancelable as BleedingInjuryMechanics)) != null && GetBleedingEffectType(bleedingInjuryMechanics2.Ability.Effects.First()) == HeroesIconsManager.IconEffectVisualType.Poison)
								{
									num = Mathf.Max(num, (allCancelable as BleedingInjuryMechanics).Turns);
								}
								continue;
							}
					}
					num = Mathf.Max(num, allCancelable.GetTurnsCount());
				}
			}
			foreach (Hero item in (IEnumerable<Hero>)player.Squad)
			{
				foreach (ICancellable allCancelable2 in item.AllCancelable)
				{
					if (allCancelable2.GetEffectType() == effectType)
					{
						switch (type)
						{
							case HeroesIconsManager.IconEffectVisualType.Bleeding:
								{
									BleedingInjuryMechanics bleedingInjuryMechanics3;
									if ((bleedingInjuryMechanics3 = (allCancelable2 as BleedingInjuryMechanics)) != null && GetBleedingEffectType(bleedingInjuryMechanics3.Ability.Effects.First()) == HeroesIconsManager.IconEffectVisualType.Bleeding)
									{
										num = Mathf.Max(num, (allCancelable2 as BleedingInjuryMechanics).Turns);
									}
									continue;
								}
							case HeroesIconsManager.IconEffectVisualType.Poison:
								{
									BleedingInjuryMechanics bleedingInjuryMechanics2;
									if ((bleedingInjuryMechanics2 = (allCancelable2 as BleedingInjuryMechanics)) != null && GetBleedingEffectType(bleedingInjuryMechanics2.Ability.Effects.First()) == HeroesIconsManager.IconEffectVisualType.Poison)
									{
										num = Mathf.Max(num, (allCancelable2 as BleedingInjuryMechanics).Turns);
									}
									continue;
								}
						}
						num = Mathf.Max(num, allCancelable2.GetTurnsCount());
					}
				}
			}
			return num;
		}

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
				updateForIcons.Remove(iconKey);
				try
				{
					switch (iconValue)
					{
						case NewState.Show:
						case NewState.Increase:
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
			if (updateForIcons.Count > 0)
			{
				yield return UpdateIconsCoroutine();
				yield break;
			}
			updateIconsCoroutine = null;
		}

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
				string prefabPath = string.Format("{0}/{1}", PATH_TO_ABILITIES_VISUALS, prefabName);

				// возвращает объект немедленно
				if (asyncCallback == null)
				{
					return Resources.Load<T>(prefabPath);
				}
				else
				{
					Coroutiner.StartCoroutine(LoadAbilityPrefabFromResourcesAsync<T>(prefabPath, asyncCallback));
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
				if (hero == null)
				{
					return Vector3.zero;
				}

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
				return this.sounds != null && this.sounds.Length > index && !string.IsNullOrEmpty(this.sounds[index]);
			}

			protected Vector3 CenterOfEnemySquad()
			{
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
