/*
 * Plays the on-screen animations for a set of battle abilities, each as a nested show-task class
 * of HeroesSquadUI. Each task's Execute picks the opposing squad (PlayerSquad when the caster is
 * an enemy, EnemySquad otherwise), creates ability visuals from named prefabs, sets where they
 * start and land, and starts them. It returns an ExecuteResult holding the damage-animation delay
 * and total duration of the visual created last, or zeros if a loop makes none. Several tasks
 * first play an effect on the caster's icon, then launch one shot per target from coroutines on
 * PlayerSquad, each started after the effect's Delay plus its index times ShotDelay. Reskin
 * subclasses only swap prefab names.
 */
using Game.Common;
using Game.Settings;
using Elsarex.Framework;
using Match3.Common;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Battle.Visual
{
	public partial class HeroesSquadUI : MonoCached, IPointerClickHandler
	{
		private partial class ShowTaskOldGod : ShowTaskAbility
		{
			/// <summary>
			/// Virtual so that a subclass such as ShowTaskLightSpirit can reuse the whole Execute
			/// flow with another prefab.
			/// </summary>
			public virtual string Prefab
			{
				get { return "AbilityEffectOldGod"; }
			}

			/// <summary>
			/// Creates one shot per icon in the opposing squad, all flying from the caster. Only
			/// the shot at index 0 is flagged as the main effect. For example, three icons give
			/// shots with ShotIndex 0, 1 and 2, and only the first has IsMainEffect set.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				// The target is always the other side: an enemy caster hits PlayerSquad, a player
				// caster hits EnemySquad.
				var visualCenter = IsSelfEnemy ? PlayerSquad : EnemySquad;
				var delay = 0f;
				var attackTime = 0f;
				for (var i = 0; i < visualCenter.icons.Count; ++i)
				{
					var shot = CreateAbilityVisualByPrefabName<AbilityActiveOldGod>(Prefab);
					var targetPosition = visualCenter.icons[i].Position;
					if (i == 0)
					{
						shot.IsMainEffect = true;
					}

					// True when the caster is on the player's side, the opposite of IsSelfEnemy.
					shot.IsPlayerAttack = !IsSelfEnemy;

					// When the shot deactivates, the handler destroys its GameObject.
					shot.OnDeactivateEvent += shot_OnDeactivateEvent;
					shot.ShotIndex = i;
					shot.StartPoint = PositionOfSelfHero();
					shot.EndPoint = targetPosition;
					shot.Execute(IsSelfEnemy);
					// Overwritten on every pass, so the returned timing is that of the last shot.
					// With an empty squad the loop never runs and the result is (0, 0).
					delay = shot.DelayBeforePlayDamageAnimation;
					attackTime = shot.TotalAnimationDuration;
				}

				return new ExecuteResult(delay, attackTime);
			}

			/// <summary>
			/// Unsubscribes before destroying, so the handler is not left attached to the visual
			/// being destroyed.
			/// </summary>
			private void shot_OnDeactivateEvent(AbilityVisual ability)
			{
				ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
				Destroy(ability.gameObject);
			}
		}

		/// <summary>
		/// Same per-target flow as ShowTaskOldGod, only with the prefab name returned by the
		/// overridden Prefab.
		/// </summary>
		private class ShowTaskLightSpirit : ShowTaskOldGod
		{
			public override string Prefab
			{
				get { return "AbilityEffectLightSpirit"; }
			}
		}

		private class ShowTaskPigCudgels : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectPigCudgels";

			/// <summary>
			/// Names of the prefabs this task creates visuals from. Each get returns a new list.
			/// </summary>
			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { PREFAB_NAME }; }
			}

			/// <summary>
			/// Same one-shot-per-target pattern as the other per-target tasks, with an extra sound
			/// hook on each shot.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var visualCenter = IsSelfEnemy ? PlayerSquad : EnemySquad;
				var delay = 0f;
				var attackTime = 0f;
				for (var i = 0; i < visualCenter.icons.Count; ++i)
				{
					var shot = CreateAbilityVisualByPrefabName<AbilityActivePigCudgelsVisual>(PREFAB_NAME);
					var targetPosition = visualCenter.icons[i].Position;
					if (i == 0)
					{
						shot.IsMainEffect = true;
					}

					shot.OnDeactivateEvent += shot_OnDeactivateEvent;
					shot.ShotIndex = i;
					shot.StartPoint = PositionOfSelfHero();
					shot.EndPoint = targetPosition;
					// Tries sound index 1 when each shot finishes its flight, so a squad of N
					// targets can trigger it up to N times.
					shot.OnFlyEnd += () =>
					{
						TryPlaySoundAtIndex(1);
					};
					shot.Execute(IsSelfEnemy);
					delay = shot.DelayBeforePlayDamageAnimation;
					attackTime = shot.TotalAnimationDuration;
				}

				return new ExecuteResult(delay, attackTime);
			}

			private void shot_OnDeactivateEvent(AbilityVisual ability)
			{
				// A null sender is ignored, so nothing is unsubscribed or destroyed for it.
				if (ability != null)
				{
					ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
					Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskPlagueCloud : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectPlagueCloud";

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { PREFAB_NAME }; }
			}


			/// <summary>
			/// Fires a single visual from the caster toward the centre of the opposing squad. The
			/// whole list of opposing icons is passed on as the affected heroes.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var shot = CreateAbilityVisualByPrefabName<AbilityActivePlagueCloudVisual>(PREFAB_NAME);
				var visualCenter = IsSelfEnemy ? PlayerSquad : EnemySquad;
				shot.OnDeactivateEvent += OnDeactivateEvent;
				shot.StartPoint = PositionOfSelfHero();
				shot.EndPoint = CenterOfEnemySquad();
				// Uses the same side choice as the target squad: PlayerSquad's icons when the
				// caster is an enemy.
				shot.AffectedHeroes = IsSelfEnemy ? PlayerSquad.icons : EnemySquad.icons;
				shot.Execute(IsSelfEnemy);
				return new ExecuteResult(shot.DelayBeforePlayDamageAnimation, shot.TotalAnimationDuration);
			}

			private void OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateEvent;
					Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskVolleyOfPoisonArrows : ShowTaskAbility
		{
			/// <summary>
			/// Both prefab names are virtual so the reskin subclass can swap them while keeping the
			/// timing logic.
			/// </summary>
			virtual protected string IconEffectPrefabName
			{
				get { return "AbilityEffectVolleyOfPoisonArrowsEffect"; }
			}

			virtual protected string ArrowPrefabName
			{
				get { return "AbilityEffectVolleyOfPoisonArrows"; }
			}

			protected override List<string> VisualPrefabsNames
			{
				get
				{
					return new List<string>()
					{
						IconEffectPrefabName,
						ArrowPrefabName
					};
				}
			}

			/// <summary>
			/// Plays the caster-icon effect at once, then creates every arrow right away but
			/// configures and fires each one later in a coroutine. Example: effect Delay 0.5 and
			/// ShotDelay 0.2 with three targets start arrows at 0.5, 0.7 and 0.9 seconds.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var visualCenter = IsSelfEnemy ? PlayerSquad : EnemySquad;
				var casterIconEffect = CreateAbilityVisualByPrefabName<AbilityActiveVolleyOfPoisonArrowsEffectVisual>(IconEffectPrefabName);
				// The caster icon is looked up across both players from the ability's owning hero.
				casterIconEffect.CasterIcon = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
				var delayBeforeShots = casterIconEffect.Delay;
				casterIconEffect.Position = AbilityVisual.PositionOfHeroIcon(casterIconEffect.CasterIcon);
				// Parented to the caster icon so it moves with it. The local scale is reset to one
				// after reparenting.
				casterIconEffect.selfTransform.SetParent(casterIconEffect.CasterIcon.selfTransform);
				casterIconEffect.ScaleLocal = Vector3.one;
				casterIconEffect.Execute(IsSelfEnemy);

				var delayBeforeShot = 0f;
				var attackTime = 0f;
				// Arrows go under the canvas that contains the caster icon. SetParent with false
				// keeps their local, not world, placement.
				var squadCanvas = UIHelper.FindParent<Canvas>(casterIconEffect.CasterIcon.gameObject);
				// Loops up to HeroesCount but reads icons by index, so icons must hold at least
				// HeroesCount entries.
				for (int i = 0, l = visualCenter.HeroesCount; i < l; ++i)
				{
					var shot = CreateAbilityVisualByPrefabName<AbilityActiveVolleyOfPoisonArrowsVisual>(ArrowPrefabName);
					shot.selfTransform.SetParent(squadCanvas.transform, false);
					delayBeforeShot = shot.DelayBeforePlayDamageAnimation;
					attackTime = shot.TotalAnimationDuration;
					// The target position is captured when the arrow is created, not when it
					// fires.
					var target = visualCenter.icons[i].transform.position;
					shot.OnFlyStart += () =>
					{
						TryPlaySoundAtIndex(1);
					};

					// The wait time grows with the index, so arrows leave one after another in
					// squad order.
					PlayerSquad.StartCoroutine(ShotWithDelay(shot, delayBeforeShots + i * shot.ShotDelay, target));
				}

				return new ExecuteResult(delayBeforeShot, attackTime);
			}

			/// <summary>
			/// Waits the given time, then sets up and fires one arrow. Its deactivate handler is
			/// attached only at that point.
			/// </summary>
			private IEnumerator ShotWithDelay(AbilityActiveVolleyOfPoisonArrowsVisual shot, float delay, Vector3 target)
			{
				yield return new WaitForSeconds(delay);

				shot.OnDeactivateEvent += OnDeactivateShot;
				shot.StartPoint = PositionOfSelfHero();
				// The arrow stops 1.5 units short of the target along the direction in the XY
				// plane. The offset has no z part. Example: start (0,0,0) and target (3,4,0) give
				// direction (0.6,0.8) and offset (0.9,1.2), so EndPoint is (2.1,2.8,0) while
				// DamagePoint stays (3,4,0). A z difference shrinks the XY length below 1.5,
				// because normalising happens before the cast.
				var targetOffset = ((Vector2)(target - shot.StartPoint).normalized) * 1.5f;
				shot.EndPoint = target - (Vector3)targetOffset;
				shot.DamagePoint = target;
				shot.Execute(IsSelfEnemy);
			}

			private void OnDeactivateShot(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateShot;
					Destroy(ability.gameObject);
				}
			}
		}

		/// <summary>
		/// Same volley with reskinned caster-effect and arrow prefabs.
		/// </summary>
		private class ShowTaskVolleyOfPoisonArrowsReskin : ShowTaskVolleyOfPoisonArrows
		{
			override protected string IconEffectPrefabName
			{
				get { return "AbilityEffectVolleyOfPoisonArrowsEffectReskin"; }
			}

			override protected string ArrowPrefabName
			{
				get { return "AbilityEffectVolleyOfPoisonArrowsReskin"; }
			}
		}

		private class ShowTaskPowerfulBite : ShowTaskAbility
		{
			private const string PREFAB_NAME_EFFECT = "AbilityEffectPowerfulBiteEffect";
			private const string PREFAB_NAME = "AbilityEffectPowerfulBite";

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { PREFAB_NAME_EFFECT, PREFAB_NAME }; }
			}

			/// <summary>
			/// Plays an effect at the caster, then fires staggered shots with a fly direction of -1
			/// or 1. The direction flips after every shotsPerFlyDirection shots.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var visualCenter = IsSelfEnemy ? PlayerSquad : EnemySquad;
				var enemyCaster = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
				var casterPosition = AbilityVisual.PositionOfHeroIcon(enemyCaster);
				var PowerfulBiteEffectPrefab = CreateAbilityVisualByPrefabName<AbilityActivePowerfulBiteEffectVisual>(PREFAB_NAME_EFFECT, casterPosition);
				PowerfulBiteEffectPrefab.CasterIcon = enemyCaster;
				var delayBeforeShots = PowerfulBiteEffectPrefab.Delay;
				PowerfulBiteEffectPrefab.Execute(IsSelfEnemy);

				var delayBeforeShot = 0f;
				var attackTime = 0f;
				var squadCanvas = UIHelper.FindParent<Canvas>(PowerfulBiteEffectPrefab.CasterIcon.gameObject);
				// Pairs of shots share a direction only when the opposing squad has exactly
				// MaxSquadSize heroes. Otherwise the direction alternates on every shot.
				int shotsPerFlyDirection = visualCenter.HeroesCount == SquadSettings.Instance.MaxSquadSize ? 2 : 1;
				int heroIndexInSquad = HeroesSquadUI.GetHeroIndexInSquad(enemyCaster.SelfHero);
				// True when the caster's slot index is neither 0 nor MaxSquadSize - 1 or above.
				// Example: with MaxSquadSize 5, indices 1 to 3 count as inner.
				bool isInnerHero = heroIndexInSquad != 0 && heroIndexInSquad < SquadSettings.Instance.MaxSquadSize - 1;

				for (int i = 0, l = visualCenter.HeroesCount; i < l; ++i)
				{

					var shot = CreateAbilityVisualByPrefabName<AbilityActivePowerfulBiteVisual>(PREFAB_NAME);
					shot.selfTransform.SetParent(squadCanvas.transform, false);
					delayBeforeShot = shot.DelayBeforePlayDamageAnimation;
					attackTime = shot.TotalAnimationDuration;
					var target = visualCenter.icons[i].transform.position;

					// The current direction is passed by value, so a later flip does not affect a
					// shot already queued. Whether the squad is full is judged from HeroesCount.
					PlayerSquad.StartCoroutine(ShotWithDelay(shot, delayBeforeShots + i * shot.ShotDelay, target, l == SquadSettings.Instance.MaxSquadSize, i, currShellFlyDir, isInnerHero));

					// Example, full squad of 4 starting at -1: the shots get -1, -1, 1, 1. Not
					// full with 3 heroes: they get -1, 1, -1.
					if ((i + 1) % shotsPerFlyDirection == 0)
						currShellFlyDir *= -1;
				}

				return new ExecuteResult(delayBeforeShot, attackTime);
			}

			/// <summary>
			/// Waits the stagger delay, then gives the shot its end points, squad-shape flags and
			/// fly direction before firing it.
			/// </summary>
			private IEnumerator ShotWithDelay(AbilityActivePowerfulBiteVisual shot, float delay, Vector3 target, bool isEnemySlotsFull, int enemySlotIndex, float flyDir, bool isInnerHero)
			{
				yield return new WaitForSeconds(delay);

				shot.OnDeactivateEvent += OnDeactivateShot;
				shot.StartPoint = PositionOfSelfHero();
				shot.EndPoint = target;
				shot.IsFullEnemySquad = isEnemySlotsFull;
				shot.IsHeroSlotInner = isInnerHero;
				shot.ShellDir = flyDir;
				shot.Execute(IsSelfEnemy);
			}
			/// <summary>
			/// An instance field rather than a local, so the direction left after one Execute
			/// carries over to the next call on the same task. With 3 non-full targets it ends at
			/// 1.
			/// </summary>
			private int currShellFlyDir = -1;

			private void OnDeactivateShot(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateShot;
					Destroy(ability.gameObject);
				}
			}
		}

		private sealed class ShowTaskRage : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectRage";
			private const string PREFAB_NAME_EFFECT = "AbilityEffectRageEffect";
			/// <summary>
			/// Cached by Execute and read by OnDeactivateShot to find the canvas, so shots must not
			/// deactivate before Execute has set it.
			/// </summary>
			private HeroIcon icon;
			protected override List<string> VisualPrefabsNames
			{
				get
				{
					return new List<string>()
					{
						PREFAB_NAME,
						PREFAB_NAME_EFFECT
					};
				}
			}

			/// <summary>
			/// Same staggered pattern as the volley task. Here the caster effect is placed by local
			/// position under the caster icon.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var visualCenter = IsSelfEnemy ? PlayerSquad : EnemySquad;
				var casterIconEffect = CreateAbilityVisualByPrefabName<AbilityActiveRageEffectVisual>(PREFAB_NAME_EFFECT);
				casterIconEffect.CasterIcon = icon = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
				var delayBeforeShots = casterIconEffect.Delay;
				casterIconEffect.selfTransform.SetParent(casterIconEffect.CasterIcon.selfTransform);
				// A local position of zero centres the effect on the caster icon after
				// reparenting.
				casterIconEffect.PositionLocal = Vector3.zero;
				casterIconEffect.ScaleLocal = Vector3.one;
				casterIconEffect.Execute(IsSelfEnemy);

				var delayBeforeShot = 0f;
				var attackTime = 0f;
				var squadCanvas = UIHelper.FindParent<Canvas>(casterIconEffect.CasterIcon.gameObject);
				for (int i = 0, l = visualCenter.HeroesCount; i < l; ++i)
				{
					var shot = CreateAbilityVisualByPrefabName<AbilityActiveRageVisual>(PREFAB_NAME);
					shot.selfTransform.SetParent(squadCanvas.transform, false);
					delayBeforeShot = shot.DelayBeforePlayDamageAnimation;
					attackTime = shot.TotalAnimationDuration;
					var target = visualCenter.icons[i].transform.position;

					PlayerSquad.StartCoroutine(ShotWithDelay(shot, delayBeforeShots + i * shot.ShotDelay, target));
				}

				return new ExecuteResult(delayBeforeShot, attackTime);
			}

			private IEnumerator ShotWithDelay(AbilityActiveRageVisual shot, float delay, Vector3 target)
			{
				yield return new WaitForSeconds(delay);

				shot.OnDeactivateEvent += OnDeactivateShot;
				shot.StartPoint = PositionOfSelfHero();
				shot.EndPoint = target;
				shot.Execute(IsSelfEnemy);
			}

			/// <summary>
			/// Hands the shot's transform and the caster's canvas to
			/// DestroyAfterDelay.DetachParticles, then destroys the shot. The canvas is found
			/// through the cached icon.
			/// </summary>
			private void OnDeactivateShot(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateShot;
					var squadCanvas = UIHelper.FindParent<Canvas>(icon.gameObject);
					DestroyAfterDelay.DetachParticles(ability.selfTransform, squadCanvas.transform);
					Destroy(ability.gameObject);
				}
			}
		}

		/// <summary>
		/// Creates one visual with the caster's icon and the opposing icons. No start or end point
		/// is set here.
		/// </summary>
		private sealed class ShowTaskRipper : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectRipper";

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { PREFAB_NAME }; }
			}

			protected override ExecuteResult Execute()
			{
				var shot = CreateAbilityVisualByPrefabName<AbilityActiveRipperVisual>(PREFAB_NAME);
				shot.OnDeactivateEvent += OnDeactivateEvent;
				shot.CasterHero = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
				// The negated check picks the same side as elsewhere: EnemySquad's icons for a
				// player caster.
				shot.AffectedHeroes = !IsSelfEnemy ? EnemySquad.icons : PlayerSquad.icons;
				shot.Execute(IsSelfEnemy);
				return new ExecuteResult(shot.DelayBeforePlayDamageAnimation, shot.TotalAnimationDuration);
			}

			private void OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateEvent;
					Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskRiseRates : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectRiseRates";

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { PREFAB_NAME }; }
			}

			/// <summary>
			/// Bit flags combining every rune colour found among the ability's effects in
			/// Initialize.
			/// </summary>
			HeroClass RunesColors { get; set; }
			/// <summary>
			/// Runs the base initialisation, then ORs together the RunesColor of each
			/// ModifyAddManaForRunesEffect. With no such effect the result is HeroClass.None. Two
			/// effects with colours A and B give A | B.
			/// </summary>
			public override void Initialize()
			{
				base.Initialize();
				var runesColors = HeroClass.None;
				foreach (var effect in abilityMechanics.Effects)
				{
					var effectRunesColorMana = effect as ModifyAddManaForRunesEffect;
					if (effectRunesColorMana != null)
					{
						runesColors |= effectRunesColorMana.RunesColor;
					}
				}
				RunesColors = runesColors;
			}

			/// <summary>
			/// Creates one visual at the caster's position and passes it the colours gathered in
			/// Initialize, so Initialize must run before Execute.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var shot = CreateAbilityVisualByPrefabName<AbilityActiveRiseRatesVisual>(PREFAB_NAME);
				shot.RunesColors = RunesColors;
				shot.Point = PositionOfSelfHero();
				shot.OnDeactivateEvent += riseRates_OnDeactivateEvent;
				shot.Execute(IsSelfEnemy);
				return new ExecuteResult(shot.DelayBeforePlayDamageAnimation, shot.TotalAnimationDuration);
			}

			private void riseRates_OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= riseRates_OnDeactivateEvent;
					Destroy(ability.gameObject);
				}
			}
		}

		/// <summary>
		/// Per-target flow like ShowTaskOldGod, with one shot per opposing icon and only index 0 as
		/// the main effect. Unlike it, this task lists its prefab in VisualPrefabsNames.
		/// </summary>
		private class ShowTaskSalamander : ShowTaskAbility
		{
			public virtual string Prefab
			{
				get { return "AbilityEffectSalamander"; }
			}

			protected override List<string> VisualPrefabsNames
			{
				get
				{
					return new List<string>()
					{
						Prefab
					};
				}
			}

			protected override ExecuteResult Execute()
			{
				var visualCenter = IsSelfEnemy ? PlayerSquad : EnemySquad;
				var delay = 0f;
				var attackTime = 0f;
				for (var i = 0; i < visualCenter.icons.Count; ++i)
				{
					var shot = CreateAbilityVisualByPrefabName<AbilityActiveSalamander>(Prefab);
					var targetPosition = visualCenter.icons[i].Position;
					if (i == 0)
					{
						shot.IsMainEffect = true;
					}

					shot.IsPlayerAttack = !IsSelfEnemy;

					shot.OnDeactivateEvent += shot_OnDeactivateEvent;
					shot.ShotIndex = i;
					shot.StartPoint = PositionOfSelfHero();
					shot.EndPoint = targetPosition;
					shot.Execute(IsSelfEnemy);
					delay = shot.DelayBeforePlayDamageAnimation;
					attackTime = shot.TotalAnimationDuration;
				}

				return new ExecuteResult(delay, attackTime);
			}

			/// <summary>
			/// Has no null check, so the sender passed in must not be null.
			/// </summary>
			private void shot_OnDeactivateEvent(AbilityVisual ability)
			{
				ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
				Destroy(ability.gameObject);
			}
		}

		private class ShowTaskSeraphim : ShowTaskAbility
		{
			virtual protected string Prefab
			{
				get { return "AbilityEffectSeraphim"; }
			}

			protected override List<string> VisualPrefabsNames
			{
				get { return new List<string>() { Prefab }; }
			}

			/// <summary>
			/// Creates one visual with the caster's icon, aimed at the centre of the opposing
			/// squad.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var shot = CreateAbilityVisualByPrefabName<AbilityActiveSeraphim>(Prefab);
				shot.OnDeactivateEvent += OnDeactivateEvent;
				shot.CasterHero = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
				shot.EndPoint = CenterOfEnemySquad();
				shot.Execute(IsSelfEnemy);
				return new ExecuteResult(shot.DelayBeforePlayDamageAnimation, shot.TotalAnimationDuration);
			}

			private void OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateEvent;
					Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskSnakeAttack : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectSnakeAttackVisual";
			private const string PREFAB_NAME_EFFECT = "AbilityEffectSnakeAttackEffectVisual";

			protected override List<string> VisualPrefabsNames
			{
				get
				{
					return new List<string>() { PREFAB_NAME, PREFAB_NAME_EFFECT };
				}
			}

			/// <summary>
			/// Staggered caster-effect-then-shots pattern. Here the effect's Delay is read after
			/// the effect has been executed, and the effect also gets the player-attack flag.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var visualCenter = IsSelfEnemy ? PlayerSquad : EnemySquad;

				var casterIconEffect = CreateAbilityVisualByPrefabName<AbilityActiveSnakeAttackEffectVisual>(PREFAB_NAME_EFFECT);
				casterIconEffect.CasterIcon = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
				casterIconEffect.IsPlayerAttack = !IsSelfEnemy;
				casterIconEffect.Position = AbilityVisual.PositionOfHeroIcon(casterIconEffect.CasterIcon);
				casterIconEffect.selfTransform.SetParent(casterIconEffect.CasterIcon.selfTransform);
				casterIconEffect.ScaleLocal = Vector3.one;
				casterIconEffect.Execute(IsSelfEnemy);
				var delayBeforeShots = casterIconEffect.Delay;

				var delayBeforeShot = 0f;
				var attackTime = 0f;
				var squadCanvas = UIHelper.FindParent<Canvas>(casterIconEffect.CasterIcon.gameObject);
				for (int i = 0, l = visualCenter.HeroesCount; i < l; ++i)
				{
					var shot = CreateAbilityVisualByPrefabName<AbilityActiveSnakeAttackVisual>(PREFAB_NAME);
					shot.selfTransform.SetParent(squadCanvas.transform, false);
					delayBeforeShot = shot.DelayBeforePlayDamageAnimation;
					attackTime = shot.TotalAnimationDuration;
					var target = visualCenter.icons[i].transform.position;

					// Each shot's start time is the effect delay plus its index times ShotDelay,
					// running on PlayerSquad.
					PlayerSquad.StartCoroutine(ShotWithDelay(shot, delayBeforeShots + i * shot.ShotDelay, target));
				}

				return new ExecuteResult(delayBeforeShot, attackTime);
			}

			private IEnumerator ShotWithDelay(AbilityActiveSnakeAttackVisual shot, float delay, Vector3 target)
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
					Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskSpearShot : ShowTaskAbility
		{
			virtual public string Prefab
			{
				get { return "AbilityEffectSpearShot"; }
			}

			protected override List<string> VisualPrefabsNames
			{
				get
				{
					return new List<string>()
					{
						Prefab
					};
				}
			}

			/// <summary>
			/// One shot per opposing icon from the caster, with index 0 as the main effect. The
			/// last shot's timing is returned.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var visualCenter = IsSelfEnemy ? PlayerSquad : EnemySquad;
				var delay = 0f;
				var attackTime = 0f;
				for (var i = 0; i < visualCenter.icons.Count; ++i)
				{
					var shot = CreateAbilityVisualByPrefabName<AbilityActiveSpearShotVisual>(Prefab);
					var targetPosition = visualCenter.icons[i].Position;
					if (i == 0)
					{
						shot.IsMainEffect = true;
					}

					shot.OnDeactivateEvent += shot_OnDeactivateEvent;
					shot.ShotIndex = i;
					shot.StartPoint = PositionOfSelfHero();
					shot.EndPoint = targetPosition;
					shot.Execute(IsSelfEnemy);
					delay = shot.DelayBeforePlayDamageAnimation;
					attackTime = shot.TotalAnimationDuration;
				}

				return new ExecuteResult(delay, attackTime);
			}

			private void shot_OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
					Destroy(ability.gameObject);
				}
			}
		}

		/// <summary>
		/// Each of the following subclasses keeps the spear-shot flow and only returns its own
		/// prefab name.
		/// </summary>
		private class ShowTaskSpearShotReskin : ShowTaskSpearShot
		{
			public override string Prefab
			{
				get { return "AbilityEffectSpearShotReskin"; }
			}
		}

		private class ShowTaskSpearShotReskin7 : ShowTaskSpearShot
		{
			public override string Prefab
			{
				get { return "AbilityEffectSpearShotReskin7"; }
			}
		}

		private class ShowTaskSpearShotReskin8 : ShowTaskSpearShot
		{
			public override string Prefab
			{
				get { return "AbilityEffectSpearShotReskin8"; }
			}
		}

		private class ShowTaskSpearShotReskin04 : ShowTaskSpearShot
		{
			public override string Prefab
			{
				get { return "AbilityEffectSpearShotReskin04"; }
			}
		}

		private class ShowTaskSpearShotReskin08Dag : ShowTaskSpearShot
		{
			public override string Prefab
			{
				get { return "AbilityEffectSpearShotReskin08Dag"; }
			}
		}

	}
}
