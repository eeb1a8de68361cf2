/*
 * Spawns ability effect visuals from named prefabs for HeroesSquadUI, aims them at the squad
 * opposite the caster, and reports their timing back to the caller. Each task names its prefabs
 * through VisualPrefabsNames and builds effects in Execute. It then hooks a deactivate handler
 * that unhooks itself and destroys the effect's game object, and returns an ExecuteResult holding
 * the damage-animation delay and the total duration. The Voodoo task builds one effect for the
 * whole target squad. The other tasks build one effect per target icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Elsarex.Framework;
using UnityEngine.UI;

namespace Game.Battle.Visual
{
	public partial class HeroesSquadUI : MonoCached, IPointerClickHandler
	{
		private class ShowTaskVoodoo : ShowTaskAbility
		{
			const string PREFAB_NAME = "AbilityEffectVoodoo";

			protected override List<string> VisualPrefabsNames { 
				get { return new List<string> { PREFAB_NAME }; }
			}

			/// <summary>
			/// Builds a single effect that is given the caster's icon and every icon of the target
			/// squad. Its own timings are returned directly.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var effect = CreateAbilityVisualByPrefabName<AbilityActiveVoodooVisual>(PREFAB_NAME);
				effect.OnDeactivateEvent += OnDeactivateEvent;
				effect.CasterHero = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
				// When IsSelfEnemy is true the caster is on the enemy side, so the player's icons
				// are the targets, and the reverse when it is false.
				effect.AffectedHeroes = IsSelfEnemy ? PlayerSquad.icons : EnemySquad.icons;
				effect.Execute(IsSelfEnemy);
				return new ExecuteResult(effect.DelayBeforePlayDamageAnimation, effect.TotalAnimationDuration);
			}

			/// <summary>
			/// Unhooks before destroying so the task holds no handler on a destroyed visual. A null
			/// argument is ignored.
			/// </summary>
			private void OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null) {
					ability.OnDeactivateEvent -= OnDeactivateEvent;
					GameObject.Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskWeakness :ShowTaskAbility
		{
			const string PREFAB_NAME = "AbilityEffectWeakness";

			protected override List<string> VisualPrefabsNames { 
				get { return new List<string> { PREFAB_NAME }; }
			}

			/// <summary>
			/// Creates one effect per icon of the target squad, each travelling from the caster's
			/// position to that icon. The returned timings come from the last effect created, so
			/// with an empty squad no effect is made and the result is (0, 0).
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var squad = IsSelfEnemy ? PlayerSquad : EnemySquad;

				float delayBeforePlayDamageAnimation = 0;
				float totalAnimationDuration = 0;
				for(int i=0; i < squad.icons.Count; i ++)
				{
					var effect = CreateAbilityVisualByPrefabName<AbilityActiveWeakness>(PREFAB_NAME);
					// Only the effect for the first icon is flagged as the main one, so with three
					// targets there are three effects but one main effect.
					if(i==0) effect.IsMainEffect = true;

					delayBeforePlayDamageAnimation = effect.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = effect.TotalAnimationDuration;

					effect.OnDeactivateEvent += OnDeactivateEvent;
					effect.StartPoint = PositionOfSelfHero();
					effect.EndPoint = squad.icons[i].transform.position;
					effect.Execute(IsSelfEnemy);
				}
				return new ExecuteResult(delayBeforePlayDamageAnimation, totalAnimationDuration);
			}

			private void OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateEvent;
					GameObject.Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskWeaknessReskin02 : ShowTaskAbility
		{
			/// <summary>
			/// Subclasses override only this name. VisualPrefabsNames and Execute read it
			/// virtually, so each reskin reuses this flow with its own prefab.
			/// </summary>
			protected virtual string Prefab { get { return "AbilityEffectWeaknessReskin02"; } }

			protected override List<string> VisualPrefabsNames { 
				get { return new List<string> { Prefab }; }
			}

			protected override ExecuteResult Execute()
			{
				var squad = IsSelfEnemy ? PlayerSquad : EnemySquad;

				float delayBeforePlayDamageAnimation = 0;
				float totalAnimationDuration = 0;
				for(int i=0; i < squad.icons.Count; i ++)
				{
					var effect = CreateAbilityVisualByPrefabName<AbilityActiveWeaknessReskin02>(Prefab);
					if(i==0) effect.IsMainEffect = true;

					delayBeforePlayDamageAnimation = effect.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = effect.TotalAnimationDuration;

					effect.OnDeactivateEvent += OnDeactivateEvent;
					effect.StartPoint = PositionOfSelfHero();
					effect.EndPoint = squad.icons[i].transform.position;
					effect.Execute(IsSelfEnemy);
				}
				return new ExecuteResult(delayBeforePlayDamageAnimation, totalAnimationDuration);
			}

			private void OnDeactivateEvent(AbilityVisual ability)
			{
				if (ability != null)
				{
					ability.OnDeactivateEvent -= OnDeactivateEvent;
					GameObject.Destroy(ability.gameObject);
				}
			}
		}

		private class ShowTaskWeaknessReskin01 : ShowTaskWeaknessReskin02
		{
			protected override string Prefab { get { return "AbilityEffectWeaknessReskin01"; } }
		}

		private class ShowTaskWeaknessReskin03Kont : ShowTaskWeaknessReskin02
		{
			protected override string Prefab { get { return "AbilityEffectWeaknessReskin03Kont"; } }
		}

		private class ShowTaskZuluSpearShot : ShowTaskAbility
		{
			public virtual string Prefab { get { return "AbilityEffectZuluSpearShot"; } }

			protected override List<string> VisualPrefabsNames { 
				get { return new List<string> { Prefab }; }
			}

			/// <summary>
			/// Every shot of one cast gets the same two weapon lists, the total aim count and its
			/// own index, which lets the shots share weapon objects. Here the timings are read
			/// after Execute, and again the last shot's values are returned.
			/// </summary>
			protected override ExecuteResult Execute()
			{
				var squad = IsSelfEnemy ? PlayerSquad : EnemySquad;

				float delayBeforePlayDamageAnimation = 0;
				float totalAnimationDuration = 0;

				var weaponPrefabList = new List<Transform>();
				var weaponList = new List<Transform>();

				for(int i = 0; i < squad.icons.Count; i ++)
				{
					var effect = CreateAbilityVisualByPrefabName<AbilityActiveZuluSpearShot>(Prefab);

					effect.AimsCount = squad.icons.Count;

					effect.weaponPrefabList = weaponPrefabList;
					effect.weaponList = weaponList;

					var endPoint = squad.icons[i].Position;

					if(i == 0) effect.IsMainEffect = true;
					effect.IsPlayerAttack = !IsSelfEnemy;
					effect.OnDeactivateEvent += shot_OnDeactivateEvent;
					effect.ShotIndex = i;
					effect.StartPoint = PositionOfSelfHero();
					effect.EndPoint = endPoint;
					// Each shot adds its own callback, so every shot that fires plays sound index
					// 1.
					effect.OnShoot+=()=>{TryPlaySoundAtIndex(1);};
					effect.Execute(IsSelfEnemy);

					delayBeforePlayDamageAnimation = effect.DelayBeforePlayDamageAnimation;
					totalAnimationDuration = effect.TotalAnimationDuration;
				}

				return new ExecuteResult(delayBeforePlayDamageAnimation, totalAnimationDuration);
			}

			void shot_OnDeactivateEvent (AbilityVisual ability)
			{
				ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
				GameObject.Destroy(ability.gameObject);
			}
		}

		/// <summary>
		/// Pairs an icon visual type for the negative and the positive side with an integer last
		/// value for each.
		/// </summary>
		private sealed class ModifierInfo
		{
			public HeroesIconsManager.IconEffectVisualType negativeType;
			public HeroesIconsManager.IconEffectVisualType positiveType;
			public int lastPositive;
			public int lastNegative;
		}

		private enum NewState
		{
			Show,
			Hide,
			Increase,
			Decrease,
		}
	}
}
