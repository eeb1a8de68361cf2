/*
 * Lets the squad UI show hero abilities. Each task subclass lists the prefab names it needs in
 * VisualPrefabsNames. Its Execute spawns visuals from those prefabs, aims them at hero icons of a
 * squad picked by IsSelfEnemy, starts them and returns an ExecuteResult whose timings are read
 * from the spawned visuals. Every spawned visual gets a deactivate handler that unsubscribes
 * itself and destroys the visual's GameObject. ShowTaskAbilityParametrized keeps its task in a
 * Wait state until the owning player activates or unselects the hero. The Axe and CleanSong tasks
 * fire their shots later through coroutines run on PlayerSquad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Battle.Visual
{
	public partial class HeroesSquadUI : Elsarex.Framework.MonoCached,
		UnityEngine.EventSystems.IPointerClickHandler
	{
		private abstract partial class ShowTaskAbility
		{
			/// <summary>
			/// Timing pair that Execute returns: how long to wait before the damage animation
			/// plays, and how long the whole ability animation lasts. Both values are set only in
			/// the constructor, because the setters are private.
			/// </summary>
			public class ExecuteResult
			{
				public ExecuteResult(float delayBeforeDamage, float totalAnimationDuration)
				{
					DelayBeforeDamageAnimationShow = delayBeforeDamage;
					TotalAnimationDuration = totalAnimationDuration;
				}

				public float DelayBeforeDamageAnimationShow { get; private set; }
				public float TotalAnimationDuration { get; private set; }
			}
  		}

		/// <summary>
		/// Task that needs player input before it can run. After Initialize it listens to the
		/// owning player's target-select and hero-unselect events, and it leaves Wait exactly once,
		/// either through OnActivate or through an unselect of its own hero.
		/// </summary>
		private abstract class ShowTaskAbilityParametrized : ShowTaskAbility
		{
			/// <summary>
			/// Starts at Wait. It moves to Activate or Abort and is never set back to Wait here, so
			/// each instance resolves only once.
			/// </summary>
			protected State state = State.Wait;

			/// <summary>
			/// Last hero the owning player selected, overwritten on every selection event. It stays
			/// null if no target was chosen before activation.
			/// </summary>
			protected Hero target = null;

			protected ShowTaskAbilityParametrized()
				: base()
			{}

			/// <summary>
			/// Lists no prefab names at this level; prefab loading is left to concrete subclasses.
			/// </summary>
			protected override List<string> VisualPrefabsNames {
				get {
					return null;
				}
			}

			/// <summary>
			/// Subscribes after base setup, so abilityMechanics must already be set. Calling this
			/// twice would add each handler twice, while Deinitialize removes only one of each.
			/// </summary>
			public override void Initialize()
			{
				base.Initialize();
				abilityMechanics.Ability.PlayerOwner.OnSelectTarget += PlayerOwner_OnSelectTarget;
				abilityMechanics.Ability.PlayerOwner.OnHeroUnselect += PlayerOwner_OnHeroUnselect;
			}

			/// <summary>
			/// While waiting, it reports false and skips the base update, so nothing plays until
			/// OnActivate or an unselect changes the state.
			/// </summary>
			public override bool Update()
			{
				if (state == State.Wait)
				{
					return false;
				}

				return base.Update();
			}

			/// <summary>
			/// Ignored unless the task is still waiting and the caller passes the same
			/// AbilityMechanics instance this task was built for. Activations from other abilities
			/// therefore do not trigger it.
			/// </summary>
			public void OnActivate(AbilityMechanics ability, HealthManager.DamageInfo damageInfo)
			{
				if (state != State.Wait || abilityMechanics != ability || abilityMechanics.Ability.HeroOwner != ability.Ability.HeroOwner)
				{
					return;
				}

				// Stores the damage info and switches state before unsubscribing and calling the
				// hook. OnAbilityActivate therefore sees State.Activate, and a later unselect
				// event fails the Wait check instead of aborting.
				this.damageInfo = damageInfo;
				state = State.Activate;
				Deinitialize();
				OnAbilityActivate();
			}

			/// <summary>
			/// Only remembers the target; it changes neither state nor subscriptions.
			/// </summary>
			private void PlayerOwner_OnSelectTarget(Hero target)
			{
				this.target = target;
			}

			/// <summary>
			/// Aborts only while waiting and only when the unselected hero is this ability's owner.
			/// Unselecting any other hero is ignored.
			/// </summary>
			private void PlayerOwner_OnHeroUnselect(Hero hero)
			{
				if (state != State.Wait || hero != abilityMechanics.Ability.HeroOwner)
				{
					return;
				}

				// Clears any damage info before aborting, so an aborted task carries none into
				// OnAbilityAbort.
				damageInfo = null;
				state = State.Abort;
				Deinitialize();
				OnAbilityAbort();
			}

			/// <summary>
			/// Removes both player-event handlers. It is reached from the activate and abort paths,
			/// and both first require State.Wait, so it runs at most once through them.
			/// </summary>
			private void Deinitialize()
			{
				abilityMechanics.Ability.PlayerOwner.OnSelectTarget -= PlayerOwner_OnSelectTarget;
				abilityMechanics.Ability.PlayerOwner.OnHeroUnselect -= PlayerOwner_OnHeroUnselect;
			}

			protected abstract void OnAbilityActivate();
			protected abstract void OnAbilityAbort();

			/// <summary>
			/// Wait must stay 0, because the field initialiser and both guards treat it as the
			/// starting, unresolved state.
			/// </summary>
			protected enum State
			{
				Wait = 0,
				Activate,
				Abort
			}			
		}

		/// <summary>
		/// Spawns one projectile per icon in the opposing squad, from the caster's position to that
		/// icon. Subclasses change only Prefab, so they reuse this Execute with a different effect.
		/// </summary>
		private class ShowTaskArhont : ShowTaskAbility
		{
			public ShowTaskArhont() : base()
			{ }

			/// <summary>
			/// Virtual, so VisualPrefabsNames and Execute both pick up a subclass's override and
			/// stay in step.
			/// </summary>
			public virtual string Prefab {
				get {
					return "AbilityEffectArhont";
				}				
			}

			protected override List<string> VisualPrefabsNames {
				get {
					return new List<string>() { Prefab };
				}
			}

			protected override ShowTaskAbility.ExecuteResult Execute()
			{
				// When IsSelfEnemy is true the caster is on the enemy side, so the targets are
				// PlayerSquad's icons; otherwise they are EnemySquad's.
				var enemys = IsSelfEnemy ? PlayerSquad : EnemySquad;
				float delayBeforeShow = 0;
				float totalAnimationDuration = 0;
				// With an empty icon list no shot is created and the result is (0, 0).
				for(int i = 0; i < enemys.icons.Count; ++i)
				{
					AbilityActiveArhont shot = CreateAbilityVisualByPrefabName<AbilityActiveArhont>(Prefab);

					Vector3 target = enemys.icons[i].Position;
					// Only the shot aimed at the first icon is flagged as the main effect.
					if (i == 0)
					{
						shot.IsMainEffect = true;
					}
					shot.IsPlayerAttack = !IsSelfEnemy;
					shot.OnDeactivateEvent += shot_OnDeactivateEvent;
					shot.ShotIndex = i;
					shot.StartPoint = PositionOfSelfHero();
					shot.EndPoint = target;
					shot.Execute(IsSelfEnemy);

					// Overwritten on every pass, so the returned timings are those of the last
					// shot created. For example, with three targets they come from the shot at
					// index 2.
					delayBeforeShow = shot.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = shot.TotalAnimationDuration;
				}

				return new ShowTaskAbility.ExecuteResult(delayBeforeShow, totalAnimationDuration);
			}

			/// <summary>
			/// Unsubscribes first, then destroys the shot's GameObject, so each shot cleans itself
			/// up once it deactivates.
			/// </summary>
			private void shot_OnDeactivateEvent(AbilityVisual ability)
			{
				ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
				UnityEngine.Object.Destroy(ability.gameObject);
			}
		}

		/// <summary>
		/// Same projectile fan as ShowTaskArhont, only with a different prefab name.
		/// </summary>
		private class ShowTaskMag : ShowTaskArhont
		{
			public ShowTaskMag()
				: base()
			{ }

			public override string Prefab
			{
				get
				{
					return "AbilityEffectMag";
				}
			}
		}

		/// <summary>
		/// Reuses the ShowTaskArhont fan with its own prefab name.
		/// </summary>
		private class ShowTaskGoblinMag : ShowTaskArhont
		{
			public ShowTaskGoblinMag()
				: base()
			{ }

			public override string Prefab
			{
				get
				{
					return "AbilityEffectGoblinMag";
				}
			}
		}

		/// <summary>
		/// Reuses the ShowTaskArhont fan with its own prefab name.
		/// </summary>
		private class ShowTaskAnimalTamer : ShowTaskArhont
		{
			public ShowTaskAnimalTamer()
				: base()
			{ }

			public override string Prefab
			{
				get
				{
					return "AbilityEffectAnimalTamer";
				}
			}
		}

		/// <summary>
		/// Reuses the ShowTaskArhont fan with its own prefab name.
		/// </summary>
		private class ShowTaskDwarfNovice : ShowTaskArhont
		{
			public ShowTaskDwarfNovice()
				: base()
			{ }

			public override string Prefab
			{
				get
				{
					return "AbilityEffectDwarfNovice";
				}
			}
		}

		/// <summary>
		/// Plays a caster effect attached to the caster's icon, then throws one shot per opposing
		/// hero, staggered in time by coroutines. Both prefab names are listed, so both kinds of
		/// visual can be created.
		/// </summary>
		private class ShowTaskAxe : ShowTaskAbility
		{
			private const string PREFAB_NAME_EFFECT = "AbilityEffectAxeEffectVisual";
			private const string PREFAB_NAME = "AbilityEffectAxeVisual";

			public ShowTaskAxe()
				: base()
			{ }

			protected override List<string> VisualPrefabsNames
			{
				get
				{
					return new List<string>() { PREFAB_NAME_EFFECT, PREFAB_NAME };
				}
			}

			protected override ShowTaskAbility.ExecuteResult Execute()
			{
				HeroesSquadUI enemies = this.IsSelfEnemy ? PlayerSquad : EnemySquad;

				// The caster effect is created first, because its Delay is the base wait for every
				// later shot.
				AbilityActiveAxeEffectVisual shotEffect = CreateAbilityVisualByPrefabName<AbilityActiveAxeEffectVisual>(PREFAB_NAME_EFFECT);
				shotEffect.CasterIcon = HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
				var dealy = shotEffect.Delay;
				shotEffect.Position = AbilityVisual.PositionOfHeroIcon(shotEffect.CasterIcon);
				// Parenting to the caster icon makes the effect follow that icon. Setting
				// ScaleLocal to one afterwards keeps the icon's scale from being applied to it
				// twice.
				shotEffect.selfTransform.SetParent(shotEffect.CasterIcon.selfTransform);
				shotEffect.ScaleLocal = Vector3.one;
				shotEffect.Execute(this.IsSelfEnemy);

				float delayBeforeShow = 0;
				float totalShowTime = 0;

				// Shots are placed under the caster icon's parent Canvas, not under the icon, so
				// they can travel across the screen.
				Canvas canvas = UI.UIHelper.FindParent<Canvas>(shotEffect.CasterIcon.gameObject);
				// The loop is bounded by HeroesCount but reads icons[i], so icons must hold at
				// least HeroesCount entries.
				for(int i = 0, cnt = enemies.HeroesCount; i < cnt; ++i)
				{
					AbilityActiveAxeVisual shot = CreateAbilityVisualByPrefabName<AbilityActiveAxeVisual>(PREFAB_NAME);
					// Passing false keeps local values instead of world position; StartPoint is
					// set only later, in the coroutine.
					shot.selfTransform.SetParent(canvas.transform, false);
					shot.IsPlayerAttack = !this.IsSelfEnemy;
					delayBeforeShow = shot.DelayBeforePlayDamageAnimation;
					totalShowTime = shot.TotalAnimationDuration;

					Vector3 target = enemies.icons[i].transform.position;
					// Shot i waits Delay + i * ShotDelay. For example, with Delay 0.5 and
					// ShotDelay 0.2, the third shot (i = 2) starts after 0.9 s. The coroutine runs
					// on PlayerSquad, so its life follows that component.
					PlayerSquad.StartCoroutine(ShotWithDelay(shot, dealy + i * shot.ShotDelay, target));
				}

				return new ShowTaskAbility.ExecuteResult(delayBeforeShow, totalShowTime);
			}

			/// <summary>
			/// Hooks the deactivate handler and sets StartPoint only after the wait. StartPoint
			/// therefore uses the caster's position at the moment of firing, not at scheduling.
			/// </summary>
			protected IEnumerator ShotWithDelay(AbilityActiveAxeVisual shot, float delay, Vector3 target)
			{
				yield return new WaitForSeconds(delay);

				shot.OnDeactivateEvent += OnDeactivateShot;
				shot.StartPoint = PositionOfSelfHero();
				shot.EndPoint = target;
				shot.Execute(this.IsSelfEnemy);
			}

			/// <summary>
			/// A null ability is skipped. Otherwise the handler is removed before the GameObject is
			/// destroyed.
			/// </summary>
			protected void OnDeactivateShot(AbilityVisual ability)
			{
				if (ability != null) {
					ability.OnDeactivateEvent -= OnDeactivateShot;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}
		}

		/// <summary>
		/// Same per-icon projectile pattern as ShowTaskArhont, as a separate class with its own
		/// visual type. It does not set an IsMainEffect flag.
		/// </summary>
		private class ShowTaskAxeReskin : ShowTaskAbility
		{
			public ShowTaskAxeReskin()
				: base()
			{ }

			public virtual string Prefab
			{
				get
				{
					return "AbilityEffectAxeReskin";
				}
			}

			protected override List<string> VisualPrefabsNames
			{
				get
				{
					return new List<string>() { Prefab };
				}
			}

			protected override ShowTaskAbility.ExecuteResult Execute()
			{
				var enemies = IsSelfEnemy ? PlayerSquad : EnemySquad;
				float delayBeforeShow = 0;
				float totalAnimationDuration = 0;
				// The returned timings come from the last shot; with no icons they stay (0, 0).
				for(int i = 0; i < enemies.icons.Count; ++i)
				{
					AbilityActiveAxeReskin shot = CreateAbilityVisualByPrefabName<AbilityActiveAxeReskin>(Prefab);

					Vector3 target = enemies.icons[i].Position;
					shot.IsPlayerAttack = !IsSelfEnemy;
					shot.OnDeactivateEvent += shot_OnDeactivateEvent;
					shot.ShotIndex = i;
					shot.StartPoint = PositionOfSelfHero();
					shot.EndPoint = target;
					shot.Execute(IsSelfEnemy);

					delayBeforeShow = shot.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = shot.TotalAnimationDuration;
				}

				return new ShowTaskAbility.ExecuteResult(delayBeforeShow, totalAnimationDuration);
			}

			private void shot_OnDeactivateEvent(AbilityVisual ability)
			{
				ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
				UnityEngine.Object.Destroy(ability.gameObject);
			}
		}

		/// <summary>
		/// A single visual that takes the caster's icon and a list of affected icons, rather than
		/// one visual per target.
		/// </summary>
		private class ShowTaskBattleCry : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectBattleCry";

			public ShowTaskBattleCry()
				: base()
			{ }

			protected override List<string> VisualPrefabsNames
			{
				get
				{
					return new List<string>() { PREFAB_NAME };
				}
			}

			protected override ShowTaskAbility.ExecuteResult Execute()
			{
				AbilityActiveBattleCryVisual battleCry = CreateAbilityVisualByPrefabName<AbilityActiveBattleCryVisual>(PREFAB_NAME);
				battleCry.OnDeactivateEvent += battleCry_OnDeactivateEvent;
				battleCry.CasterHero = HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
				// The affected icons belong to the caster's own side: EnemySquad when IsSelfEnemy
				// is true, otherwise PlayerSquad.
				battleCry.AffectedHeroes = this.IsSelfEnemy ? EnemySquad.icons : PlayerSquad.icons;
				battleCry.Execute(this.IsSelfEnemy);

				return new ShowTaskAbility.ExecuteResult(
					battleCry.DelayBeforePlayDamageAnimation,
					battleCry.TotalAnimationDuration
				);
			}

			private void battleCry_OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= battleCry_OnDeactivateEvent;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}
		}

		/// <summary>
		/// Creates one effect per opposing icon. Each effect gets its own Index and EndPoint, and
		/// each also gets the full affected-icon list and the caster icon.
		/// </summary>
		private class ShowTaskBeastMaster : ShowTaskAbility
		{
			public ShowTaskBeastMaster()
				: base()
			{ }

			protected virtual string Prefab
			{
				get
				{
					return "AbilityEffectBeastMaster";
				}
			}
			protected override List<string> VisualPrefabsNames
			{
				get
				{
					return new List<string>() { Prefab };
				}
			}

			protected override ShowTaskAbility.ExecuteResult Execute()
			{
				var enemies = this.IsSelfEnemy ? PlayerSquad : EnemySquad;
				float delayBeforeShow = 0;
				float totalAnimationDuration = 0;

				for(int i = 0; i < enemies.icons.Count; ++i)
				{
					AbilityActiveBeastMaster effect = CreateAbilityVisualByPrefabName<AbilityActiveBeastMaster>(Prefab);
					if (i == 0)
					{
						effect.IsMainEffect = true;
					}
					effect.Index = i;
					delayBeforeShow = effect.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = effect.TotalAnimationDuration;
					effect.CasterHero = HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
					// This picks the same squad as enemies: PlayerSquad when IsSelfEnemy is true,
					// EnemySquad otherwise.
					effect.AffectedHeroes = !this.IsSelfEnemy ? EnemySquad.icons : PlayerSquad.icons;
					effect.OnDeactivateEvent += OnDeactivateEvent;
					effect.EndPoint = enemies.icons[i].transform.position;
					effect.Execute(this.IsSelfEnemy);
				}

				return new ShowTaskAbility.ExecuteResult(delayBeforeShow, totalAnimationDuration);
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
		/// Per-icon projectile fan like ShowTaskArhont, with the first shot as the main effect. It
		/// does not set IsPlayerAttack.
		/// </summary>
		private class ShowTaskBlackLabel : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectBlackLabel";

			public ShowTaskBlackLabel()
				: base()
			{ }

			protected override List<string> VisualPrefabsNames
			{
				get
				{
					return new List<string>() { PREFAB_NAME };
				}
			}

			protected override ShowTaskAbility.ExecuteResult Execute()
			{
				HeroesSquadUI enemies = this.IsSelfEnemy ? PlayerSquad : EnemySquad;
				float delayBeforeShow = 0;
				float totalAnimationDuration = 0;

				for(int i = 0; i < enemies.icons.Count; ++i)
				{
					AbilityActiveBlackLabelVisual shot = CreateAbilityVisualByPrefabName<AbilityActiveBlackLabelVisual>(PREFAB_NAME);

					Vector3 target = enemies.icons[i].Position;
					if (i == 0)
					{
						shot.IsMainEffect = true;
					}
					shot.OnDeactivateEvent += shot_OnDeactivateEvent;
					shot.ShotIndex = i;
					shot.StartPoint = PositionOfSelfHero();
					shot.EndPoint = target;
					shot.Execute(this.IsSelfEnemy);

					delayBeforeShow = shot.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = shot.TotalAnimationDuration;
				}

				return new ShowTaskAbility.ExecuteResult(delayBeforeShow, totalAnimationDuration);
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
		/// One bleeding visual per opposing icon, running from the caster to that icon's transform
		/// position. The first one is the main effect.
		/// </summary>
		private class ShowTaskBleeding : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectBleeding";

			public ShowTaskBleeding()
				: base()
			{}

			protected override List<string> VisualPrefabsNames
			{
				get
				{
					return new List<string>() { PREFAB_NAME };
				}
			}

			protected override ShowTaskAbility.ExecuteResult Execute()
			{
				var enemies = this.IsSelfEnemy ? PlayerSquad : EnemySquad;
				float delayBeforeShow = 0;
				float totalAnimationDuration = 0;

				for(int i = 0; i < enemies.icons.Count; ++i)
				{
					AbilityActiveBleedingVisual bleeding = CreateAbilityVisualByPrefabName<AbilityActiveBleedingVisual>(PREFAB_NAME);
					if (i == 0)
					{
						bleeding.IsMainEffect = true;
					}
					// Timings are read before Execute and overwritten on each pass, so the result
					// reflects the last visual created.
					delayBeforeShow = bleeding.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = bleeding.TotalAnimationDuration;
					bleeding.OnDeactivateEvent += bleeding_OnDeactivateEvent;
					bleeding.StartPoint = PositionOfSelfHero();
					bleeding.EndPoint = enemies.icons[i].transform.position;
					bleeding.Execute(this.IsSelfEnemy);
				}

				return new ShowTaskAbility.ExecuteResult(delayBeforeShow, totalAnimationDuration);
			}

			private void bleeding_OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= bleeding_OnDeactivateEvent;
					UnityEngine.Object.Destroy(ability.gameObject);
				}
			}
		}

		/// <summary>
		/// Its side is fixed, not taken from IsSelfEnemy: the caster side is EnemySquad and the
		/// opposing side is PlayerSquad. It creates one shot per non-null hero slot in the local
		/// player's squad data.
		/// </summary>
		private class ShowTaskBoss : ShowTaskAbility
		{
			public ShowTaskBoss() : base()
			{ }
			
			public virtual string Prefab
			{
				get
				{
					return "AbilityEffectBoss";
				}
			}
			
			protected override List<string> VisualPrefabsNames {
				get {
					return new List<string>() { Prefab };
				}
			}
			
			protected override ShowTaskAbility.ExecuteResult Execute()
			{
				// With this local fixed at true, selfSquad is always EnemySquad and enemySquadUI
				// is always PlayerSquad.
				bool isSelfEnemy = true;
				HeroesSquadUI selfSquad = !isSelfEnemy ? PlayerSquad : EnemySquad;
				HeroesSquadUI enemySquadUI = isSelfEnemy ? PlayerSquad : EnemySquad;
				float delayBeforeShow = 0;
				float totalAnimationDuration = 0;
				int enemiesCount = enemySquadUI.icons.Count;

				PlayerControls playerControls = Session.Instance.Player;
				// The number of shots comes from the session player's squad slots, not from the
				// icons on screen. Null slots are skipped.
				Local.HeroProgress[] heroProggressList = playerControls.Info.Squad.Heroes;
				
				for(int i = 0; i < heroProggressList.Length; ++i)
				{
					if (heroProggressList[i] == null)
					{
						continue;
					}
					
					AbilityActiveBoss shot = CreateAbilityVisualByPrefabName<AbilityActiveBoss>(Prefab);
					// ShotIndex is the slot index, gaps included. For example, with slots [A,
					// null, B], the shots get indices 0 and 2, and a main effect exists only if
					// slot 0 is filled.
					shot.IsMainEffect = i == 0 ? true : false;
					shot.IsPlayerAttack = !isSelfEnemy;
					shot.OnDeactivateEvent += shot_OnDeactivateEvent;
					shot.ShotIndex = i;
					shot.EnemiesCount = enemiesCount;
					// Start and end are both the first icon of the caster's squad, so that squad
					// must have at least one icon.
					shot.StartPoint = selfSquad.icons[0].Position;
					shot.EndPoint = selfSquad.icons[0].Position;
					shot.Execute(isSelfEnemy);
					
					delayBeforeShow = shot.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = shot.TotalAnimationDuration;
				}
				
				return new ShowTaskAbility.ExecuteResult(delayBeforeShow, totalAnimationDuration);
			}
			
			private void shot_OnDeactivateEvent(AbilityVisual ability)
			{
				ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
				UnityEngine.Object.Destroy(ability.gameObject);
			}
		}

		/// <summary>
		/// One shot aimed at the first icon of the target squad. It also receives the caster side's
		/// icon list as HeroIcons.
		/// </summary>
		private class ShowTaskBossCannon : ShowTaskAbility
		{
			public ShowTaskBossCannon() : base()
			{ }
			
			public virtual string Prefab
			{
				get
				{
					return "AbilityEffectBossCannon";
				}
			}
			
			protected override List<string> VisualPrefabsNames {
				get {
					return new List<string>() { Prefab };
				}
			}
			
			protected override ShowTaskAbility.ExecuteResult Execute()
			{
				HeroesSquadUI targetSquad = IsSelfEnemy ? PlayerSquad : EnemySquad;
				HeroesSquadUI enemySquadUI = !IsSelfEnemy ? PlayerSquad : EnemySquad;
				float delayBeforeShow = 0;
				float totalAnimationDuration = 0;
				
				AbilityActiveBossCannon shot = CreateAbilityVisualByPrefabName<AbilityActiveBossCannon>(Prefab);
				
				shot.IsMainEffect = true;
				shot.IsPlayerAttack = !IsSelfEnemy;
				shot.OnDeactivateEvent += shot_OnDeactivateEvent;
				// Indexing [0] requires the target squad to have at least one icon.
				shot.Target = targetSquad.icons[0].Position;
				shot.HeroIcons = enemySquadUI.icons;
				shot.Execute(IsSelfEnemy);
				
				delayBeforeShow = shot.DelayBeforePlayDamageAnimation;
				totalAnimationDuration = shot.TotalAnimationDuration;
				
				return new ShowTaskAbility.ExecuteResult(delayBeforeShow, totalAnimationDuration);
			}
			
			private void shot_OnDeactivateEvent(AbilityVisual abil)
			{
				abil.OnDeactivateEvent -= shot_OnDeactivateEvent;
				UnityEngine.Object.Destroy(abil.gameObject);
			}
		}

		/// <summary>
		/// Per-icon projectile fan like ShowTaskArhont, but the squad is picked the other way round
		/// from the other fans.
		/// </summary>
		private class ShowTaskBossCaptain : ShowTaskAbility
		{
			public ShowTaskBossCaptain() : base()
			{ }
			
			public virtual string Prefab
			{
				get
				{
					return "AbilityEffectBossCaptain";
				}
			}
			
			protected override List<string> VisualPrefabsNames {
				get {
					return new List<string>() { Prefab };
				}
			}
			
			protected override ShowTaskAbility.ExecuteResult Execute()
			{
				// When IsSelfEnemy is false this iterates PlayerSquad, and when it is true it
				// iterates EnemySquad.
				HeroesSquadUI enemies = !IsSelfEnemy ? PlayerSquad : EnemySquad;
				float delayBeforeShow = 0;
				float totalAnimationDuration = 0;
				
				for(int i = 0; i < enemies.icons.Count; ++i)
				{
					AbilityActiveBossCaptain shot = CreateAbilityVisualByPrefabName<AbilityActiveBossCaptain>(Prefab);
					
					Vector3 target = enemies.icons[i].Position;
					if (i == 0)
					{
						shot.IsMainEffect = true;
					}
					shot.IsPlayerAttack = !IsSelfEnemy;
					shot.OnDeactivateEvent += shot_OnDeactivateEvent;
					shot.ShotIndex = i;
					shot.StartPoint = PositionOfSelfHero();
					shot.EndPoint = target;
					shot.Execute(IsSelfEnemy);
					
					delayBeforeShow = shot.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = shot.TotalAnimationDuration;
				}
				
				return new ShowTaskAbility.ExecuteResult(delayBeforeShow, totalAnimationDuration);
			}
			
			private void shot_OnDeactivateEvent(AbilityVisual ability)
			{
				ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
				UnityEngine.Object.Destroy(ability.gameObject);
			}
		}

		/// <summary>
		/// Same single-shot layout as ShowTaskBossCannon, using the Hydra visual and prefab. The
		/// first target icon must exist.
		/// </summary>
		private class ShowTaskBossHydra : ShowTaskAbility
		{
			public ShowTaskBossHydra() : base()
			{ }
			
			public virtual string Prefab
			{
				get
				{
					return "AbilityEffectBossHydra";
				}
			}
			
			protected override List<string> VisualPrefabsNames {
				get {
					return new List<string>() { Prefab };
				}
			}
			
			protected override ShowTaskAbility.ExecuteResult Execute()
			{
				HeroesSquadUI targetSquad = IsSelfEnemy ? PlayerSquad : EnemySquad;
				HeroesSquadUI enemySquadUI = !IsSelfEnemy ? PlayerSquad : EnemySquad;
				float delayBeforeShow = 0;
				float totalAnimationDuration = 0;
				
				AbilityActiveBossHydra shot = CreateAbilityVisualByPrefabName<AbilityActiveBossHydra>(Prefab);
				
				shot.IsMainEffect = true;
				shot.IsPlayerAttack = !IsSelfEnemy;
				shot.OnDeactivateEvent += shot_OnDeactivateEvent;
				shot.Target = targetSquad.icons[0].Position;
				shot.HeroIcons = enemySquadUI.icons;
				shot.Execute(IsSelfEnemy);
				
				delayBeforeShow = shot.DelayBeforePlayDamageAnimation;
				totalAnimationDuration = shot.TotalAnimationDuration;

				return new ShowTaskAbility.ExecuteResult(delayBeforeShow, totalAnimationDuration);
			}
			
			private void shot_OnDeactivateEvent(AbilityVisual abil)
			{
				abil.OnDeactivateEvent -= shot_OnDeactivateEvent;
				UnityEngine.Object.Destroy(abil.gameObject);
			}
		}
		
		/// <summary>
		/// One burn visual per opposing icon, from the caster to the icon's transform position.
		/// Prefab is virtual so subclasses can swap the effect.
		/// </summary>
		private class ShowTaskBurn : ShowTaskAbility
		{
			public ShowTaskBurn()
				: base()
			{
			}

			protected virtual string Prefab
			{
				get
				{
					return "AbilityEffectBurn";
				}
			}

			protected override List<string> VisualPrefabsNames
			{
				get
				{
					return new List<string>() { Prefab };
				}
			}

			protected override ShowTaskAbility.ExecuteResult Execute()
			{
				var enemies = this.IsSelfEnemy ? PlayerSquad : EnemySquad;
				float delayBeforeShow = 0;
				float totalAnimationDuration = 0;

				for(int i = 0; i < enemies.icons.Count; ++i)
				{
					AbilityActiveBurn bleeding = CreateAbilityVisualByPrefabName<AbilityActiveBurn>(Prefab);
					if (i == 0)
					{
						bleeding.IsMainEffect = true;
					}
					delayBeforeShow = bleeding.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = bleeding.TotalAnimationDuration;
					bleeding.OnDeactivateEvent += OnDeactivateEvent;
					bleeding.StartPoint = PositionOfSelfHero();
					bleeding.EndPoint = enemies.icons[i].transform.position;
					bleeding.Execute(this.IsSelfEnemy);
				}

				return new ShowTaskAbility.ExecuteResult(delayBeforeShow, totalAnimationDuration);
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
		/// Reuses ShowTaskBurn's Execute with its own prefab name.
		/// </summary>
		private class ShowTaskDaemonSatyr : ShowTaskBurn
		{
			public ShowTaskDaemonSatyr() : base()
			{ }

			protected override string Prefab
			{
				get
				{
					return "AbilityEffectDaemonSatyr";
				}
			}
		}

		/// <summary>
		/// Plays an effect at the caster's icon, then, after that effect's Delay, starts one shot
		/// per hero in the caster's own squad.
		/// </summary>
		private class ShowTaskCleanSong : ShowTaskAbility
		{
			private const string PREFAB_NAME = "AbilityEffectCleanSongVisual";
			private const string PREFAB_NAME_EFFECT = "AbilityEffectCleanSongEffectVisual";

			public ShowTaskCleanSong()
				: base()
			{ }

			protected override List<string> VisualPrefabsNames
			{
				get
				{
					return new List<string>() { PREFAB_NAME, PREFAB_NAME_EFFECT };
				}
			}

			protected override ShowTaskAbility.ExecuteResult Execute()
			{
				// Unlike the damage tasks, this picks the caster's own side: EnemySquad when
				// IsSelfEnemy is true, otherwise PlayerSquad.
				HeroesSquadUI enemies = this.IsSelfEnemy ? EnemySquad : PlayerSquad;

				AbilityActiveCleanSongEffectVisual shotSongEffect = CreateAbilityVisualByPrefabName<AbilityActiveCleanSongEffectVisual>(PREFAB_NAME_EFFECT);
				shotSongEffect.CasterIcon = HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
				shotSongEffect.Position = AbilityVisual.PositionOfHeroIcon(shotSongEffect.CasterIcon);
				// OnTop follows IsSelfEnemy, so it is true only when the caster is on the enemy
				// side.
				shotSongEffect.OnTop = this.IsSelfEnemy;
				shotSongEffect.Execute(this.IsSelfEnemy);

				float delay = shotSongEffect.Delay;
				float delayBeforeShow = 0;
				float totalShowTime = 0;

				Canvas canvas = UI.UIHelper.FindParent<Canvas>(shotSongEffect.CasterIcon.gameObject);
				for(int i = 0, cnt = enemies.HeroesCount; i < cnt; ++i)
				{
					AbilityActiveCleanSongVisual shot = CreateAbilityVisualByPrefabName<AbilityActiveCleanSongVisual>(PREFAB_NAME);
					shot.selfTransform.SetParent(canvas.transform, false);
					delayBeforeShow = shot.DelayBeforePlayDamageAnimation;
					totalShowTime = shot.TotalAnimationDuration;

					Vector3 target = enemies.icons[i].transform.position;
					// Every shot waits the same Delay, unlike the Axe task's staggered timing.
					PlayerSquad.StartCoroutine(ShotWithDelay(shot, delay, target));
				}

				return new ShowTaskAbility.ExecuteResult(delayBeforeShow, totalShowTime);
			}

			/// <summary>
			/// The handler is hooked and DamagePoint set only after the wait, just before Execute.
			/// </summary>
			private IEnumerator ShotWithDelay(AbilityActiveCleanSongVisual shot, float delay, Vector3 target)
			{
				yield return new WaitForSeconds(delay);

				shot.OnDeactivateEvent += OnDeactivateShot;
				shot.DamagePoint = target;
				shot.Execute(this.IsSelfEnemy);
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

		private partial class ShowTaskDaggersFan : ShowTaskAbility
		{
			public ShowTaskDaggersFan()
				: base()
			{ }

			/// <summary>
			/// Virtual, so subclasses can supply a different icon-effect prefab name.
			/// </summary>
			protected virtual string IconEffectPrefabName {
				get {
					return "AbilityEffectDaggersFanEffect";
				}
			}
		}
  	}
}
