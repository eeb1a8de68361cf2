/*
 * Nested tasks of HeroesSquadUI that each play one battle ability's visual effect. Each task
 * reports the prefab names it needs through VisualPrefabsNames. Its Execute creates visuals from
 * those prefabs, points them from the caster to their targets, starts them, and returns an
 * ExecuteResult holding the delay before the damage animation and the total animation duration.
 * When IsSelfEnemy is true, hostile effects aim at PlayerSquad icons and supportive effects cover
 * EnemySquad icons; when false, the sides swap. Most visuals get an OnDeactivateEvent handler that
 * unsubscribes itself and destroys the visual's GameObject. The two mana-showing tasks record mana
 * gains from the caster's side only from Initialize until the end of that frame, and Execute reads
 * that record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Elsarex.Framework;
using UI;

namespace Game.Battle.Visual
{
	public partial class HeroesSquadUI : MonoCached, IPointerClickHandler
	{
		private partial class ShowTaskFear : ShowTaskAbility
		{
			/// <summary>
			/// Deactivation handler for the fear effect: it detaches itself before destroying the
			/// object, so the visual no longer refers back to this task.
			/// </summary>
			private void OnDeactivateShot(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateShot;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskFearReskin : HeroesSquadUI.ShowTaskAbility
		{
			protected virtual string Prefab
			{
				get { return "AbilityEffectFearReskin"; }
			}

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { Prefab }; }
			}

			/// <summary>
			/// Spawns one fear visual per target icon, and only the first is flagged as the main
			/// effect. The timings are read before each visual's Execute, so the result carries the
			/// last visual's values. With no target icons the loop does not run and the result is
			/// (0, 0).
			/// </summary>
			protected override ExecuteResult Execute()
			{
				// Hostile target side: PlayerSquad when the caster is an enemy, otherwise
				// EnemySquad.
				HeroesSquadUI targetSquad = (IsSelfEnemy ? PlayerSquad : HeroesSquadUI.EnemySquad);
				float delayBeforePlayDamageAnimation = 0f;
				float totalAnimationDuration = 0f;
				for (int i = 0; i < targetSquad.icons.Count; i++)
				{
					AbilityActiveFearReskin visual = CreateAbilityVisualByPrefabName<AbilityActiveFearReskin>(Prefab);
					if (i == 0)
					{
						visual.IsMainEffect = true;
					}
					delayBeforePlayDamageAnimation = visual.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = visual.TotalAnimationDuration;
					visual.OnDeactivateEvent += OnDeactivateEvent;
					visual.StartPoint = PositionOfSelfHero();
					visual.EndPoint = targetSquad.icons[i].transform.position;
					visual.Execute(IsSelfEnemy);
				}
				return new ExecuteResult(delayBeforePlayDamageAnimation, totalAnimationDuration);
			}

			/// <summary>
			/// Removes this handler from the visual and destroys its GameObject; a null visual is
			/// ignored.
			/// </summary>
			private void OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateEvent;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskFireball : ShowTaskAbility
		{
			protected virtual string Prefab { get { return "AbilityEffectFireball"; } }

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { Prefab }; }
			}

			/// <summary>
			/// A single fireball flies from the caster's position to the value of
			/// CenterOfEnemySquad(), and its own timings become the result.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				AbilityActiveFireballVisual fireball = CreateAbilityVisualByPrefabName<AbilityActiveFireballVisual>(Prefab);
				fireball.OnDeactivateEvent += fireball_OnDeactivateEvent;
				fireball.StartPoint = PositionOfSelfHero();
				fireball.EndPoint = CenterOfEnemySquad();
				fireball.Execute(IsSelfEnemy);
				return new ExecuteResult(fireball.DelayBeforePlayDamageAnimation, fireball.TotalAnimationDuration);
			}

			/// <summary>
			/// Virtual and protected so that derived fireball tasks can subscribe the same cleanup
			/// for their visuals.
			/// </summary>
			protected virtual void fireball_OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= fireball_OnDeactivateEvent;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskFireballReskin7 : ShowTaskFireball
		{
			protected override string Prefab { get { return "AbilityEffectFireballReskin7"; } }
			/// <summary>
			/// Same flow as the base fireball, but it uses the Reskin7 visual type and also sets
			/// IsPlayerAttack, which is the inverse of IsSelfEnemy.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				AbilityActiveFireballVisualReskin7 fireball = CreateAbilityVisualByPrefabName<AbilityActiveFireballVisualReskin7>(Prefab);
				fireball.IsPlayerAttack = !IsSelfEnemy;
				fireball.OnDeactivateEvent += fireball_OnDeactivateEvent;
				fireball.StartPoint = PositionOfSelfHero();
				fireball.EndPoint = CenterOfEnemySquad();
				fireball.Execute(IsSelfEnemy);
				return new ExecuteResult(fireball.DelayBeforePlayDamageAnimation, fireball.TotalAnimationDuration);
			}
		}

		private class ShowTaskFreezing : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectFreezing";

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { PREFAB_NAME }; }
			}

			/// <summary>
			/// One freezing shot per target icon, each given its index and the icon's Position as
			/// its end point. Timings are read after Execute and overwritten on every pass, so the
			/// last shot's values are returned. Example: with three icons, shots 0, 1 and 2 are
			/// created and shot 0 is the main effect.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				HeroesSquadUI targetSquad = (IsSelfEnemy ? PlayerSquad : HeroesSquadUI.EnemySquad);
				float delayBeforePlayDamageAnimation = 0f, totalAnimationDuration = 0f;
				for (int i = 0; i < targetSquad.icons.Count; i++)
				{
					AbilityActiveFreezingVisual shot = CreateAbilityVisualByPrefabName<AbilityActiveFreezingVisual>(PREFAB_NAME);
					Vector3 position = targetSquad.icons[i].Position;
					if (i == 0)
					{
						shot.IsMainEffect = true;
					}
					shot.OnDeactivateEvent += shot_OnDeactivateEvent;
					shot.ShotIndex = i;
					shot.StartPoint = PositionOfSelfHero();
					shot.EndPoint = position;
					shot.Execute(IsSelfEnemy);
					delayBeforePlayDamageAnimation = shot.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = shot.TotalAnimationDuration;
				}
				return new ExecuteResult(delayBeforePlayDamageAnimation, totalAnimationDuration);
			}

			private void shot_OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}
		}

		/// <summary>
		/// Plays one visual over the caster's own side. The base class supplies the visual type and
		/// handler, and a derived task changes only the prefab name.
		/// </summary>
		private class ShowTaskFrenzy : ShowTaskAbility
		{
			protected virtual string PrefabName
			{
				get { return "AbilityEffectFrenzy"; }
			}

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { PrefabName }; }
			}

			protected override ExecuteResult Execute()
			{
				AbilityActiveFrenzyVisual frenzyVisual = CreateAbilityVisualByPrefabName<AbilityActiveFrenzyVisual>(PrefabName);
				frenzyVisual.OnDeactivateEvent += frenzy_OnDeactivateEvent;
				// The caster's icon is looked up across both squads, using the hero that owns the
				// ability.
				frenzyVisual.CasterHero = HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
				// Friendly side here: EnemySquad icons when the caster is an enemy, otherwise
				// PlayerSquad icons.
				frenzyVisual.AffectedHeroes = IsSelfEnemy ? EnemySquad.icons : PlayerSquad.icons;
				frenzyVisual.Execute(IsSelfEnemy);
				return new ExecuteResult(frenzyVisual.DelayBeforePlayDamageAnimation, frenzyVisual.TotalAnimationDuration);
			}

			private void frenzy_OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= frenzy_OnDeactivateEvent;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}
		}

		/// <summary>
		/// Reuses the frenzy flow unchanged; only the prefab name differs.
		/// </summary>
		private class ShowTaskChiefSmuggler : ShowTaskFrenzy
		{
			protected override string PrefabName
			{
				get { return "AbilityEffectChiefSmuggler"; }
			}
		}

		private class ShowTaskFury : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectFury";

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { PREFAB_NAME }; }
			}

			/// <summary>
			/// A single visual placed at the caster's position; no target squad is involved.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var furyVisual = CreateAbilityVisualByPrefabName<AbilityActiveFuryVisual>(PREFAB_NAME);
				furyVisual.Point = PositionOfSelfHero();
				furyVisual.OnDeactivateEvent += fury_OnDeactivateEvent;
				furyVisual.Execute(this.IsSelfEnemy);
				return new ExecuteResult(furyVisual.DelayBeforePlayDamageAnimation, furyVisual.TotalAnimationDuration);

			}
			private void fury_OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= fury_OnDeactivateEvent;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskHolyStrike : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectHolyStrikeVisual";

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { PREFAB_NAME }; }
			}

			/// <summary>
			/// Timings are read from the visual before it starts. Unlike the projectile tasks, only
			/// a start point is set; no end point is given.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				float delayBeforePlayDamageAnimation = 0f, totalAnimationDuration = 0f;
				GameObject heroIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner).gameObject;
				Canvas canvas = UIHelper.FindParent<Canvas>(heroIcon);
				AbilityActiveHolyStrikeVisual shot = CreateAbilityVisualByPrefabName<AbilityActiveHolyStrikeVisual>(PREFAB_NAME);
				shot.IsPlayerAttack = !this.IsSelfEnemy;
				delayBeforePlayDamageAnimation = shot.DelayBeforePlayDamageAnimation;
				totalAnimationDuration = shot.TotalAnimationDuration;
				this.StartShot(shot);
				return new ExecuteResult(delayBeforePlayDamageAnimation, totalAnimationDuration);

			}

			/// <summary>
			/// Subscribes the cleanup handler before Execute so the visual's deactivation is caught
			/// from the start.
			/// </summary>
			private void StartShot(AbilityActiveHolyStrikeVisual shot)
			{
				shot.OnDeactivateEvent += OnDeactivateShot;
				shot.StartPoint = PositionOfSelfHero();
				shot.Execute(IsSelfEnemy);
			}

			private void OnDeactivateShot(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateShot;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskHourOfGlory : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectHourOfGlory";
			/// <summary>
			/// Mana gained per hero on the caster's side, filled by Actions_OnManaGetting during
			/// the short subscription window.
			/// </summary>
			private Dictionary<Hero, int> mana = new Dictionary<Hero, int>();

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { PREFAB_NAME }; }
			}

			/// <summary>
			/// The order matters: subscribe first, then start a coroutine that unsubscribes at the
			/// end of the current frame. Mana events raised in that frame are recorded for Execute.
			/// </summary>
			public override void Initialize()
			{
				base.Initialize();
				Actions.OnManaGetting += Actions_OnManaGetting; ;
				Coroutiner.StartCoroutine(this.UnsubscribeFromMana());
			}

			/// <summary>
			/// The target list is a copy of the caster's own squad icons, so the removals below
			/// leave the squad list untouched. The caster is removed, and so is every hero with no
			/// recorded mana. The remaining icons and the Mana list line up by index. Example:
			/// icons [caster, B, C] with recorded mana {B: 5} give AffectedHeroes [B] and Mana [5].
			/// </summary>
			protected override ExecuteResult Execute()
			{
				AbilityActiveHourOfGloryVisual visual = CreateAbilityVisualByPrefabName<AbilityActiveHourOfGloryVisual>(PREFAB_NAME);
				visual.OnDeactivateEvent += OnDeactivateEvent;
				visual.CasterHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
				List<HeroIcon> affectedHeroes = new List<HeroIcon>(this.IsSelfEnemy ? EnemySquad.icons : PlayerSquad.icons);
				affectedHeroes.Remove(visual.CasterHero);
				// Hero icons that gained no mana in the window are left out, so the dictionary
				// lookup below always finds its key.
				affectedHeroes.RemoveAll((HeroIcon icon) => { return !this.mana.ContainsKey(icon.SelfHero); });
				visual.AffectedHeroes = affectedHeroes;
				List<int> mana = new List<int>();
				for (int i = 0, length = affectedHeroes.Count; i < length; i++)
				{
					mana.Add(this.mana[affectedHeroes[i].SelfHero]);
				}
				visual.Mana = mana;
				visual.Execute(this.IsSelfEnemy);
				return new ExecuteResult(visual.DelayBeforePlayDamageAnimation, visual.TotalAnimationDuration);
			}

			private void OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateEvent;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}

			/// <summary>
			/// Only active-ability and passive-ability mana counts, and only for heroes with the
			/// same Owner as the caster. Repeated gains add up: gains of 3 and 4 for one hero store
			/// 7.
			/// </summary>
			private void Actions_OnManaGetting(Actions.ManaEvent @event, Actions.ManaEventInitiator initiator, Hero hero, int mana)
			{
				switch (initiator)
				{
					case Actions.ManaEventInitiator.ActiveAbility:
					case Actions.ManaEventInitiator.PassiveAbility:
						break;
					default:
						return;
				}
				if (hero != null && hero.Owner == this.abilityMechanics.Ability.HeroOwner.Owner)
				{
					if (this.mana.ContainsKey(hero))
					{
						this.mana[hero] += mana;
					}
					else
					{
						this.mana.Add(hero, mana);
					}
				}
			}

			/// <summary>
			/// Waits for the end of the frame, then detaches the mana listener, so the record
			/// covers only the frame in which Initialize ran.
			/// </summary>
			private IEnumerator UnsubscribeFromMana()
			{
				yield return new WaitForEndOfFrame();
				Actions.OnManaGetting -= Actions_OnManaGetting;
			}
		}

		private class ShowTaskIceDaemon : ShowTaskAbility
		{
			public virtual string Prefab
			{
				get { return "AbilityEffectIceDaemon"; }
			}

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { Prefab }; }
			}

			/// <summary>
			/// Virtual factory, so a derived task can create the visual differently while Execute
			/// stays the same.
			/// </summary>
			protected virtual AbilityActiveIceDaemon GetAbilityVisual()
			{
				return CreateAbilityVisualByPrefabName<AbilityActiveIceDaemon>(Prefab);
			}

			/// <summary>
			/// One shot per target icon, with its index and end point set; none is flagged as the
			/// main effect. Each pass overwrites the timings, so the last shot's values are
			/// returned, or (0, 0) when there are no icons.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				HeroesSquadUI targetSquad = (IsSelfEnemy ? PlayerSquad : HeroesSquadUI.EnemySquad);
				float delayBeforePlayDamageAnimation = 0f, totalAnimationDuration = 0f;
				for (int i = 0; i < targetSquad.icons.Count; i++)
				{
					AbilityActiveIceDaemon shot = GetAbilityVisual();
					Vector3 position = targetSquad.icons[i].Position;
					shot.OnDeactivateEvent += shot_OnDeactivateEvent;
					shot.ShotIndex = i;
					shot.StartPoint = PositionOfSelfHero();
					shot.EndPoint = position;
					shot.Execute(IsSelfEnemy);
					delayBeforePlayDamageAnimation = shot.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = shot.TotalAnimationDuration;
				}
				return new ExecuteResult(delayBeforePlayDamageAnimation, totalAnimationDuration);
			}

			/// <summary>
			/// This handler does not check for null before unsubscribing and destroying the
			/// visual's GameObject.
			/// </summary>
			protected virtual void shot_OnDeactivateEvent(AbilityVisual ability)
			{
				ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
				UnityEngine.Object.Destroy(ability.gameObject);
			}
		}

		private class ShowTaskIceShield : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectIceShield";

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { PREFAB_NAME }; }
			}

			/// <summary>
			/// One visual covering the caster's own squad, with the caster's icon passed
			/// separately.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var iceShieldVisual = CreateAbilityVisualByPrefabName<AbilityActiveIceShieldVisual>(PREFAB_NAME);
				iceShieldVisual.OnDeactivateEvent += iceShield_OnDeactivateEvent;
				iceShieldVisual.CasterHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
				iceShieldVisual.AffectedHeroes = IsSelfEnemy ? EnemySquad.icons : PlayerSquad.icons;
				iceShieldVisual.Execute(IsSelfEnemy);
				return new ExecuteResult(iceShieldVisual.DelayBeforePlayDamageAnimation, iceShieldVisual.TotalAnimationDuration);
			}

			private void iceShield_OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= iceShield_OnDeactivateEvent;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskInspiration : ShowTaskAbility
		{
			/// <summary>
			/// Per-hero mana accumulated while subscribed, keyed by Hero and summed across events.
			/// </summary>
			private Dictionary<Hero, int> mana = new Dictionary<Hero, int>();

			protected virtual string Prefab
			{
				get { return "AbilityEffectInspiration"; }
			}

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { Prefab }; }
			}

			/// <summary>
			/// Subscribes to mana events and schedules the unsubscription for the end of the frame.
			/// Only gains reported in between reach this.mana.
			/// </summary>
			public override void Initialize()
			{
				base.Initialize();
				Actions.OnManaGetting += Actions_OnManaGetting;
				Coroutiner.StartCoroutine(this.UnsubscribeFromMana());
			}

			/// <summary>
			/// AllSquadHeroes is copied before any removal, so it still holds the whole friendly
			/// squad. AffectedHeroes then loses the caster and every hero with no recorded mana. If
			/// the caster's icon is not found, Point stays unset and nothing is removed for the
			/// caster. Mana is built in the same order as AffectedHeroes, so index i of both lists
			/// refers to one hero.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				AbilityActiveInspiration visual = CreateAbilityVisualByPrefabName<AbilityActiveInspiration>(Prefab);
				visual.OnDeactivateEvent += OnDeactivateEvent;
				visual.AffectedHeroes = new List<HeroIcon>(IsSelfEnemy ? EnemySquad.icons : PlayerSquad.icons);
				visual.AllSquadHeroes = new List<HeroIcon>(visual.AffectedHeroes);
				HeroIcon heroIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
				if (heroIcon != null)
				{
					visual.Point = AbilityVisual.PositionOfHeroIcon(heroIcon);
					visual.AffectedHeroes.Remove(heroIcon);
				}
				visual.AffectedHeroes.RemoveAll((HeroIcon icon) => { return !this.mana.ContainsKey(icon.SelfHero); });
				List<int> mana = new List<int>();
				for (int i = 0, length = visual.AffectedHeroes.Count; i < length; i++)
				{
					mana.Add(this.mana[visual.AffectedHeroes[i].SelfHero]);
				}
				visual.Mana = mana;
				visual.Execute(this.IsSelfEnemy);
				return new ExecuteResult(visual.DelayBeforePlayDamageAnimation, visual.TotalAnimationDuration);
			}

			private void OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateEvent;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}

			/// <summary>
			/// Ignores all initiators except the two ability kinds, and any hero from the other
			/// owner. The first gain for a hero adds an entry; later gains add to that entry.
			/// </summary>
			private void Actions_OnManaGetting(Actions.ManaEvent @event, Actions.ManaEventInitiator initiator, Hero hero, int mana)
			{
				switch (initiator)
				{
					case Actions.ManaEventInitiator.ActiveAbility:
					case Actions.ManaEventInitiator.PassiveAbility:
						break;
					default:
						return;
				}
				if (hero != null && hero.Owner == this.abilityMechanics.Ability.HeroOwner.Owner)
				{
					if (this.mana.ContainsKey(hero))
					{
						this.mana[hero] += mana;
					}
					else
					{
						this.mana.Add(hero, mana);
					}
				}
			}

			private IEnumerator UnsubscribeFromMana()
			{
				yield return new WaitForEndOfFrame();
				Actions.OnManaGetting -= Actions_OnManaGetting;
			}
		}

		/// <summary>
		/// Only the prefab name changes; the mana recording and Execute come from
		/// ShowTaskInspiration.
		/// </summary>
		private class ShowTaskInspirationReskin : ShowTaskInspiration
		{
			protected override string Prefab
			{
				get { return "AbilityEffectInspirationReskin"; }
			}
		}

		private class ShowTaskKingDaemon : ShowTaskAbility
		{
			protected virtual string Prefab
			{
				get { return "AbilityEffectKingDaemon"; }
			}

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { Prefab }; }
			}

			/// <summary>
			/// A single visual given only the caster's icon; no targets or points are set here.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var visual = CreateAbilityVisualByPrefabName<AbilityActiveKingDaemon>(Prefab);
				visual.OnDeactivateEvent += OnDeactivateEvent;
				visual.CasterHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
				visual.Execute(IsSelfEnemy);
				return new ExecuteResult(visual.DelayBeforePlayDamageAnimation, visual.TotalAnimationDuration);
			}

			private void OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateEvent;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}
		}

		/// <summary>
		/// Reuses the King Daemon flow with a different prefab.
		/// </summary>
		private class ShowTaskGoblinMech : ShowTaskKingDaemon
		{
			protected override string Prefab
			{
				get { return "AbilityEffectGoblinMech"; }
			}
		}

		private class ShowTaskLegolas : ShowTaskAbility
		{
			public virtual string Prefab
			{
				get { return "AbilityEffectLegolas"; }
			}

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { Prefab }; }
			}

			protected virtual AbilityActiveLegolas GetAbilityVisual()
			{
				return CreateAbilityVisualByPrefabName<AbilityActiveLegolas>(Prefab);
			}

			/// <summary>
			/// Every shot of one cast receives the same two Transform lists and the total target
			/// count, so the shots can share state through them. Only shot 0 is the main effect.
			/// Each shot registers a fly-start callback that tries sound index 1, so the attempt
			/// can happen once per shot. The last shot's timings are returned.
			/// </summary>
			protected override ExecuteResult Execute()
			{

				HeroesSquadUI targetSquad = (IsSelfEnemy ? PlayerSquad : HeroesSquadUI.EnemySquad);
				float delayBeforePlayDamageAnimation = 0f, totalAnimationDuration = 0f;
				// Created once per cast, outside the loop, so every shot references these same
				// instances.
				List<Transform> iconPrefabList = new List<Transform>();
				List<Transform> iconList = new List<Transform>();
				for (int i = 0; i < targetSquad.icons.Count; i++)
				{
					AbilityActiveLegolas shot = GetAbilityVisual();
					shot.AimsCount = targetSquad.icons.Count;
					shot.iconPrefabList = iconPrefabList;
					shot.iconList = iconList;
					Vector3 position = targetSquad.icons[i].Position;
					if (i == 0)
					{
						shot.IsMainEffect = true;
					}
					shot.IsPlayerAttack = !IsSelfEnemy;
					shot.OnDeactivateEvent += shot_OnDeactivateEvent;
					shot.ShotIndex = i;
					shot.StartPoint = PositionOfSelfHero();
					shot.EndPoint = position;
					shot.OnFlyStart += () => { TryPlaySoundAtIndex(1); };
					shot.Execute(IsSelfEnemy);
					delayBeforePlayDamageAnimation = shot.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = shot.TotalAnimationDuration;
				}
				return new ExecuteResult(delayBeforePlayDamageAnimation, totalAnimationDuration);
			}

			protected virtual void shot_OnDeactivateEvent(AbilityVisual ability)
			{
				ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
				UnityEngine.Object.Destroy(ability.gameObject);
			}
		}

		private class ShowTaskMultishot : ShowTaskAbility
		{
			private const string PREFAB_NAME_EFFECT = "AbilityEffectMultiShotEffectVisual";
			private const string PREFAB_NAME = "AbilityEffectMultiShotVisual";

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { PREFAB_NAME_EFFECT, PREFAB_NAME }; }
			}

			/// <summary>
			/// First a caster-side effect starts, attached to the caster's icon. Then one shot per
			/// hero in the target squad is scheduled. Shot i starts after effect.Delay + i *
			/// ShotDelay; for example, with a delay of 0.5 and ShotDelay of 0.2, the shots start at
			/// 0.5, 0.7 and 0.9. The returned timings are the shot's own values, without that start
			/// delay added.
			/// </summary>
			protected override ExecuteResult Execute()
			{		
				HeroesSquadUI targetSquad = (IsSelfEnemy ? PlayerSquad : HeroesSquadUI.EnemySquad);

				AbilityActiveMultiShotEffectVisual effect = CreateAbilityVisualByPrefabName<AbilityActiveMultiShotEffectVisual>(PREFAB_NAME_EFFECT);
				effect.CasterIcon = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
				effect.Position = AbilityVisual.PositionOfHeroIcon(effect.CasterIcon);
				// The effect is parented to the caster icon, and its local scale is set to one
				// after parenting so the effect follows the icon.
				effect.selfTransform.SetParent(effect.CasterIcon.selfTransform);
				effect.ScaleLocal = Vector3.one;
				effect.Execute(IsSelfEnemy);

				float effectDelay = effect.Delay;
				float delayBeforePlayDamageAnimation = 0f, totalAnimationDuration = 0f;
				Canvas canvas = UIHelper.FindParent<Canvas>(effect.CasterIcon.gameObject);
				// The loop counts HeroesCount but indexes icons, so HeroesCount must not exceed
				// icons.Count.
				for (int i = 0; i < targetSquad.HeroesCount; i++)
				{
					AbilityActiveMultiShotVisual shot = CreateAbilityVisualByPrefabName<AbilityActiveMultiShotVisual>(PREFAB_NAME);
					// Passing false keeps the shot's local transform values when it moves under
					// the canvas, rather than preserving its world position.
					shot.selfTransform.SetParent(canvas.transform, false);
					delayBeforePlayDamageAnimation = shot.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = shot.TotalAnimationDuration;
					Vector3 position = targetSquad.icons[i].transform.position;
					// The coroutine runs on PlayerSquad whichever side casts. The target position
					// is captured now, but the start point is read only when the delay ends.
					PlayerSquad.StartCoroutine(ShotWithDelay(shot, effectDelay + i * shot.ShotDelay, position));
				}
				return new ExecuteResult(delayBeforePlayDamageAnimation, totalAnimationDuration);
			}

			/// <summary>
			/// The handler, the points and Execute are all applied only after the wait, so a shot
			/// does nothing visible until its staggered time.
			/// </summary>
			private IEnumerator ShotWithDelay(AbilityActiveMultiShotVisual shot, float delay, Vector3 target)
			{
				yield return new WaitForSeconds(delay);
				shot.OnDeactivateEvent += OnDeactivateShot;
				shot.StartPoint = PositionOfSelfHero();
				shot.EndPoint = target;
				shot.Execute(IsSelfEnemy);
			}

			private void OnDeactivateShot(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateShot;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}
		}

		private partial class ShowTaskOldGod : ShowTaskAbility
		{
			/// <summary>
			/// Needs only the single prefab named by Prefab, wrapped in a one-item list.
			/// </summary>
			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { Prefab }; }
			}
		}
	}
}
