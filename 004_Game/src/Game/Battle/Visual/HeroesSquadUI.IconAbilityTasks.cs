/*
 * Defines the battle-screen visuals for abilities as small task classes nested in HeroesSquadUI.
 * Each task lists its prefab names through VisualPrefabsNames, and its Execute builds one or more
 * AbilityVisual objects from those names. It then sets the caster, the points and the affected
 * icons, starts each visual with IsSelfEnemy, and returns an ExecuteResult built from the visual's
 * DelayBeforePlayDamageAnimation and TotalAnimationDuration. Every visual subscribes a handler to
 * OnDeactivateEvent that unsubscribes and destroys the visual's GameObject. Most classes here are
 * reskins that only override a prefab name and reuse their base class's Execute.
 */
using System.Collections.Generic;
using Elsarex.Framework;
using UnityEngine;

namespace Game.Battle.Visual
{
    public partial class HeroesSquadUI
    {
        #region Reskins

        /// <summary>
        /// Reskin of ShowTaskSpearShot that only swaps the prefab name; all behaviour comes from
        /// the base task.
        /// </summary>
        private class ShowTaskSpearShotReskin07S : ShowTaskSpearShot
        {
            public override string Prefab => "AbilityEffectSpearShotReskin07S";
        }

        private class ShowTaskSpearShotReskin06Kont : ShowTaskSpearShot
        {
            public override string Prefab => "AbilityEffectSpearShotReskin06Kont";
        }

        #endregion

        #region Others

        /// <summary>
        /// Plays the stone skin effect over the caster's own side rather than the opposing squad.
        /// </summary>
        private class ShowTaskStoneSkin : ShowTaskAbility
        {
            private const string PREFAB_NAME = "AbilityEffectStoneSkin";

            protected override List<string> VisualPrefabsNames => new List<string> {PREFAB_NAME};

            protected override ExecuteResult Execute()
            {
                AbilityActiveStoneSkinVisual visual = CreateAbilityVisualByPrefabName<AbilityActiveStoneSkinVisual>(PREFAB_NAME);
                visual.OnDeactivateEvent += OnDeactivateEvent;

                // Hero, whose ability was used
                visual.CasterHero = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);

                // The side is chosen by the caster: an enemy caster affects EnemySquad icons and a
                // player caster affects PlayerSquad icons, so the effect lands on the caster's
                // allies.
                visual.AffectedHeroes = IsSelfEnemy ? EnemySquad.icons : PlayerSquad.icons;
                visual.Execute(IsSelfEnemy);

                return new ExecuteResult(visual.DelayBeforePlayDamageAnimation, visual.TotalAnimationDuration);
            }

            /// <summary>
            /// Unsubscribes before destroying, so the destroyed visual no longer holds a delegate
            /// to this task; a null argument is ignored.
            /// </summary>
            private void OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Plays one visual centred on the caster that affects heroes from both squads.
        /// </summary>
        private class ShowTaskStraightFight : ShowTaskAbility
        {
            private const string PREFAB_NAME = "AbilityEffectStraightFight";

            protected override List<string> VisualPrefabsNames => new List<string> {PREFAB_NAME};

            protected override ExecuteResult Execute()
            {
                AbilityActiveStraightFightVisual visual = CreateAbilityVisualByPrefabName<AbilityActiveStraightFightVisual>(PREFAB_NAME);
                visual.OnDeactivateEvent += OnDeactivateEvent;

                // The effect is anchored at the caster's own position, not at a target.
                visual.Point = PositionOfSelfHero();

                // Hero, whose ability was used
                visual.InitiatorHero = SelfHeroIcon;

                // The list is filled with player icons first and enemy icons second; the capacity
                // of 8 only presizes it and does not limit how many icons are added.
                visual.AffectedHeroes = new List<HeroIcon>(8);
                visual.AffectedHeroes.AddRange(PlayerSquad.icons);
                visual.AffectedHeroes.AddRange(EnemySquad.icons);
                visual.Execute(IsSelfEnemy);

                return new ExecuteResult(visual.DelayBeforePlayDamageAnimation, visual.TotalAnimationDuration);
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

        /// <summary>
        /// Stun visual aimed at the squad opposite the caster; sealed, so no reskin can derive from
        /// it.
        /// </summary>
        private sealed class ShowTaskStun : ShowTaskAbility
        {
            private const string PREFAB_NAME = "AbilityEffectStun";

            protected override List<string> VisualPrefabsNames => new List<string> {PREFAB_NAME};

            protected override ExecuteResult Execute()
            {
                AbilityActiveStunVisual visual = CreateAbilityVisualByPrefabName<AbilityActiveStunVisual>(PREFAB_NAME);
                visual.OnDeactivateEvent += OnDeactivateEvent;

                // Hero, whose ability was used
                visual.CasterHero = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);

                // Opposite of stone skin: a player caster (IsSelfEnemy false) affects EnemySquad
                // icons, and an enemy caster affects PlayerSquad icons.
                visual.AffectedHeroes = !IsSelfEnemy ? EnemySquad.icons : PlayerSquad.icons;
                visual.Execute(IsSelfEnemy);

                return new ExecuteResult(visual.DelayBeforePlayDamageAnimation, visual.TotalAnimationDuration);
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

        /// <summary>
        /// Base sword hit task; subclasses change only Prefab, and the same Prefab value feeds both
        /// VisualPrefabsNames and the instantiation in Execute, so the two always match.
        /// </summary>
        private class ShowTaskSwordHit : ShowTaskAbility
        {
            protected virtual string Prefab => "AbilityEffectSwordHit";

            protected override List<string> VisualPrefabsNames => new List<string> {Prefab};

            protected override ExecuteResult Execute()
            {
                AbilityActiveSwordHitVisual visual = CreateAbilityVisualByPrefabName<AbilityActiveSwordHitVisual>(Prefab);

                visual.OnDeactivateEvent += OnDeactivateEvent;

                // Hero, whose ability was used
                visual.CasterHero = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);

                visual.AffectedHeroes = !IsSelfEnemy ? EnemySquad.icons : PlayerSquad.icons;
                visual.Execute(IsSelfEnemy);
                return new ExecuteResult(visual.DelayBeforePlayDamageAnimation, visual.TotalAnimationDuration);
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

        /// <summary>
        /// Sword hit reskin that only changes the prefab name; Execute is inherited.
        /// </summary>
        private class ShowTaskSwordHitReskin : ShowTaskSwordHit
        {
            protected override string Prefab => "AbilityEffectSwordHitReskin";
        }

        private class ShowTaskSwordHitReskin8 : ShowTaskSwordHit
        {
            protected override string Prefab => "AbilityEffectSwordHitReskin8";
        }

        private class ShowTaskSwordHitReskinBandit : ShowTaskSwordHit
        {
            protected override string Prefab => "AbilityEffectSwordHitReskinBandit";
        }

        private class ShowTaskSwordHitReskin04 : ShowTaskSwordHit
        {
            protected override string Prefab => "AbilityEffectSwordHitReskin04";
        }

        /// <summary>
        /// Monster variant of the sword hit that uses the AbilityActiveSwordHitMonsterVisual type
        /// and targets the squad opposite the caster.
        /// </summary>
        private class ShowTaskSwordHitMonster : ShowTaskAbility
        {
            protected virtual string PrefabName => "AbilityEffectSwordHitMonster";
            protected override List<string> VisualPrefabsNames => new List<string> {PrefabName};

            protected override ExecuteResult Execute()
            {
                AbilityActiveSwordHitMonsterVisual visual = CreateAbilityVisualByPrefabName<AbilityActiveSwordHitMonsterVisual>(PrefabName);
                visual.OnDeactivateEvent += OnDeactivateEvent;

                // Hero, whose ability was used
                visual.CasterHero = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);

                visual.AffectedHeroes = !IsSelfEnemy ? EnemySquad.icons : PlayerSquad.icons;
                visual.Execute(IsSelfEnemy);
                return new ExecuteResult(visual.DelayBeforePlayDamageAnimation, visual.TotalAnimationDuration);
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

        /// <summary>
        /// Reuses the monster sword hit flow and visual type with its own prefab name.
        /// </summary>
        private class ShowTaskCaptainPirate : ShowTaskSwordHitMonster
        {
            protected override string PrefabName => "AbilityEffectCaptainPirate";
        }

        /// <summary>
        /// Base for a second sword hit family built on AbilityActiveSwordHitReskin09; each subclass
        /// below passes its prefab name to the same generic type argument.
        /// </summary>
        private class ShowTaskSwordHitReskin09 : ShowTaskAbility
        {
            protected virtual string Prefab => "AbilityEffectSwordHitReskin09";
            protected override List<string> VisualPrefabsNames => new List<string> {Prefab};

            protected override ExecuteResult Execute()
            {
                AbilityActiveSwordHitReskin09 visual = CreateAbilityVisualByPrefabName<AbilityActiveSwordHitReskin09>(Prefab);

                visual.OnDeactivateEvent += OnDeactivateEvent;

                // Hero, whose ability was used
                visual.CasterHero = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);

                visual.AffectedHeroes = !IsSelfEnemy ? EnemySquad.icons : PlayerSquad.icons;
                visual.Execute(IsSelfEnemy);
                return new ExecuteResult(visual.DelayBeforePlayDamageAnimation, visual.TotalAnimationDuration);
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

        /// <summary>
        /// Each of these subclasses overrides only Prefab, so it shares ShowTaskSwordHitReskin09's
        /// targeting and cleanup.
        /// </summary>
        private class ShowTaskSwordHitReskin06 : ShowTaskSwordHitReskin09
        {
            protected override string Prefab => "AbilityEffectSwordHitReskin06";
        }

        private class ShowTaskSwordHitReskin10Dag : ShowTaskSwordHitReskin09
        {
            protected override string Prefab => "AbilityEffectSwordHitReskin10Dag";
        }

        private class ShowTaskSwordHitReskinDaemon : ShowTaskSwordHitReskin09
        {
            protected override string Prefab => "AbilityEffectSwordHitReskinDaemon";
        }

        private class ShowTaskSwordHitReskin07S : ShowTaskSwordHitReskin09
        {
            protected override string Prefab => "AbilityEffectSwordHitReskin07S";
        }

        private class ShowTaskAssasin : ShowTaskSwordHitReskin09
        {
            protected override string Prefab => "AbilityEffectAssasin";
        }

        private class ShowTaskSwordHitWarriorWoman : ShowTaskSwordHitReskin09
        {
            protected override string Prefab => "AbilityEffectSwordHitWarriorWoman";
        }

        private class ShowTaskSwordHitSavage : ShowTaskSwordHitReskin09
        {
            protected override string Prefab => "AbilityEffectSwordHitSavage";
        }

        private class ShowTaskSwordChastener : ShowTaskSwordHitReskin09
        {
            protected override string Prefab => "AbilityEffectSwordChastener";
        }

        /// <summary>
        /// Fires one projectile per icon in the target squad, each from the caster's position to
        /// that icon.
        /// </summary>
        private class ShowTaskThunderstorm : ShowTaskAbility
        {
            public virtual string Prefab => "AbilityEffectThunderstorm";
            protected override List<string> VisualPrefabsNames => new List<string> {Prefab};

            protected override ExecuteResult Execute()
            {
                // The target squad is the one opposite the caster: PlayerSquad when the caster is
                // an enemy.
                HeroesSquadUI targetSquad = IsSelfEnemy ? PlayerSquad : EnemySquad;
                float delayBeforePlayDamageAnimation = 0;
                float totalAnimationDuration = 0;
                // With an empty target squad no shot is created and the task returns a delay and
                // duration of zero.
                for (int i = 0; i < targetSquad.icons.Count; i++)
                {
                    AbilityActiveThunderstorm shot = CreateAbilityVisualByPrefabName<AbilityActiveThunderstorm>(Prefab);

                    Vector3 targetPosition = targetSquad.icons[i].Position;


                    shot.OnDeactivateEvent += shot_OnDeactivateEvent;

                    // ShotIndex gives each projectile its position in the volley, 0 for the first
                    // target.
                    shot.ShotIndex = i;
                    shot.StartPoint = PositionOfSelfHero();
                    shot.EndPoint = targetPosition;
                    shot.Execute(IsSelfEnemy);
                    // Both timings are overwritten on every pass, so the returned result carries
                    // the values of the last shot created.
                    delayBeforePlayDamageAnimation = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;
                }

                return new ExecuteResult(delayBeforePlayDamageAnimation, totalAnimationDuration);
            }

            /// <summary>
            /// Unlike the single-visual tasks, this handler has no null check and acts on the
            /// argument directly.
            /// </summary>
            private void shot_OnDeactivateEvent(AbilityVisual ability)
            {
                ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
                Destroy(ability.gameObject);
            }
        }

        /// <summary>
        /// Thunderstorm flow with a bear prefab: one projectile per target icon.
        /// </summary>
        private class ShowTaskBear : ShowTaskThunderstorm
        {
            public override string Prefab => "AbilityEffectBear";
        }

        private class ShowTaskTiger : ShowTaskThunderstorm
        {
            public override string Prefab => "AbilityEffectTiger";
        }

        /// <summary>
        /// Same per-target loop as the thunderstorm, adding a main-effect flag and the attack
        /// direction to each shot.
        /// </summary>
        private class ShowTaskTornado : ShowTaskAbility
        {
            public virtual string Prefab => "AbilityEffectTornado";
            protected override List<string> VisualPrefabsNames => new List<string> {Prefab};

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI targetSquad = IsSelfEnemy ? PlayerSquad : EnemySquad;
                float delayBeforePlayDamageAnimation = 0;
                float totalAnimationDuration = 0;
                for (int i = 0; i < targetSquad.icons.Count; i++)
                {
                    AbilityActiveTornado shot = CreateAbilityVisualByPrefabName<AbilityActiveTornado>(Prefab);

                    Vector3 targetPosition = targetSquad.icons[i].Position;

                    // Only the first shot, index 0, is flagged as the main effect; the rest keep
                    // the visual's default value.
                    if (i == 0)
                    {
                        shot.IsMainEffect = true;
                    }

                    // True when the player's side is attacking, that is when the caster is not an
                    // enemy.
                    shot.IsPlayerAttack = !IsSelfEnemy;

                    shot.OnDeactivateEvent += shot_OnDeactivateEvent;

                    shot.ShotIndex = i;
                    shot.StartPoint = PositionOfSelfHero();
                    shot.EndPoint = targetPosition;
                    shot.Execute(IsSelfEnemy);
                    delayBeforePlayDamageAnimation = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;
                }

                return new ExecuteResult(delayBeforePlayDamageAnimation, totalAnimationDuration);
            }

            private void shot_OnDeactivateEvent(AbilityVisual ability)
            {
                ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
                Destroy(ability.gameObject);
            }
        }

        /// <summary>
        /// Trapper effect aimed at the centre of the opposing squad.
        /// </summary>
        private class ShowTaskTrapper : ShowTaskAbility
        {
            protected virtual string Prefab => "AbilityEffectTrapper";

            protected override List<string> VisualPrefabsNames => new List<string> {Prefab};

            protected override ExecuteResult Execute()
            {
                AbilityActiveTrapper visual = CreateAbilityVisualByPrefabName<AbilityActiveTrapper>(Prefab);
                HeroesSquadUI targetSquad = IsSelfEnemy ? PlayerSquad : EnemySquad;
                visual.DamagePoint = Vector3.zero;
                // Sums the world positions of every icon in iconsAll, which the loop reads
                // separately from the icons list used for AffectedHeroes.
                for (int i = 0, count = targetSquad.iconsAll.Count; i < count; i++)
                {
                    visual.DamagePoint += targetSquad.iconsAll[i].transform.position;
                }

                // Averaging gives the centre point; for icons at x 0, 2 and 4 the sum 6 divided by
                // 3 gives x 2. iconsAll must hold at least one icon for this to be a real point.
                visual.DamagePoint /= targetSquad.iconsAll.Count;

                visual.OnDeactivateEvent += OnDeactivateEvent;

                // Hero, whose ability was used
                visual.CasterHero = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);

                visual.AffectedHeroes = !IsSelfEnemy ? EnemySquad.icons : PlayerSquad.icons;
                visual.Execute(IsSelfEnemy);
                return new ExecuteResult(visual.DelayBeforePlayDamageAnimation, visual.TotalAnimationDuration);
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

        /// <summary>
        /// Drain effect whose path runs from the target side's life bar edge to the caster side's
        /// life bar edge, with one shot per target icon.
        /// </summary>
        private class ShowTaskVampire : ShowTaskAbility
        {
            protected virtual string Prefab => "AbilityEffectVampire";

            protected override List<string> VisualPrefabsNames => new List<string> {Prefab};

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI targetSquad = IsSelfEnemy ? PlayerSquad : EnemySquad;
                float delayBeforePlayDamageAnimation = 0;

                // The start point uses the edge of the target side's active life bar, with its
                // height taken from the first icon of that same squad, so both squads need at
                // least one icon.
                Vector3 startEffectPoint = !IsSelfEnemy ? LifeBar.EnemyBar.activeLifeBar.EdgePosition : LifeBar.PlayerBar.activeLifeBar.EdgePosition;
                startEffectPoint.y = !IsSelfEnemy ? EnemySquad.icons[0].Position.y : PlayerSquad.icons[0].Position.y;

                // The end point mirrors the start on the caster's side: the caster's life bar edge
                // at the height of the caster squad's first icon.
                Vector3 endEffectPoint = IsSelfEnemy ? LifeBar.EnemyBar.activeLifeBar.EdgePosition : LifeBar.PlayerBar.activeLifeBar.EdgePosition;
                endEffectPoint.y = IsSelfEnemy ? EnemySquad.icons[0].Position.y : PlayerSquad.icons[0].Position.y;

                // The sign of each offset flips with the caster's side so the path extends outward
                // at both ends.
                float overflowX = -1.0f;
                float overflowY = 2.0f;
                float appliedOverflowX = IsSelfEnemy ? overflowX : -overflowX;
                float appliedOverflowY = !IsSelfEnemy ? overflowY : -overflowY;

                // The bar x is divided by 100 and then shifted by the offsets. For a player caster
                // appliedOverflowX is 1 and appliedOverflowY is 2, so an enemy bar edge at x 300
                // gives a start x of 3 - 1 = 2 and a y 2 below the enemy's first icon, while the
                // end moves 1 right and 2 up.
                startEffectPoint = new Vector3(startEffectPoint.x / 100f - appliedOverflowX, startEffectPoint.y - appliedOverflowY, startEffectPoint.z);
                endEffectPoint = new Vector3(endEffectPoint.x / 100f + appliedOverflowX, endEffectPoint.y + appliedOverflowY, endEffectPoint.z);

                float totalAnimationDuration = 0;
                for (int i = 0; i < targetSquad.icons.Count; i++)
                {
                    AbilityActiveVampire shot = CreateAbilityVisualByPrefabName<AbilityActiveVampire>(Prefab);

                    Vector3 targetPosition = targetSquad.icons[i].Position;

                    if (i == 0)
                    {
                        shot.IsMainEffect = true;
                    }

                    shot.IsPlayerAttack = !IsSelfEnemy;

                    shot.OnDeactivateEvent += shot_OnDeactivateEvent;

                    shot.ShotIndex = i;
                    // HeroPoint is the caster and Target is this shot's icon, while StartPoint and
                    // EndPoint are the shared life bar path computed above.
                    shot.HeroPoint = PositionOfSelfHero();
                    shot.Target = targetPosition;
                    shot.StartPoint = startEffectPoint;
                    shot.EndPoint = endEffectPoint;
                    shot.Execute(IsSelfEnemy);
                    // These flags are assigned after Execute. StartFromLeft is true when the enemy
                    // bar's progress is above 0.5 for a player caster, or when the player bar's
                    // progress is below 0.5 for an enemy caster; EndToRight applies the mirrored
                    // test to the caster's own bar.
                    shot.StartFromLeft = !IsSelfEnemy ? LifeBar.EnemyBar.activeLifeBar.Progress > 0.5f : LifeBar.PlayerBar.activeLifeBar.Progress < 0.5f;
                    shot.EndToRight = IsSelfEnemy ? LifeBar.EnemyBar.activeLifeBar.Progress < 0.5f : LifeBar.PlayerBar.activeLifeBar.Progress > 0.5f;
                    delayBeforePlayDamageAnimation = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;
                }

                return new ExecuteResult(delayBeforePlayDamageAnimation, totalAnimationDuration);
            }

            private void shot_OnDeactivateEvent(AbilityVisual ability)
            {
                ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
                Destroy(ability.gameObject);
            }
        }

        /// <summary>
        /// Vampire flow with a boss lion prefab.
        /// </summary>
        private class ShowTaskBossLion : ShowTaskVampire
        {
            protected override string Prefab => "AbilityEffectBossLion";
        }

        /// <summary>
        /// Volley effect in two parts: one effect on the caster's icon, then one arrow per target
        /// hero, each fired after a staggered delay.
        /// </summary>
        private class ShowTaskVolleyOfArrows : ShowTaskAbility
        {
            protected virtual string IconEffectPrefabName => "AbilityEffectVolleyOfArrowsEffect";
            protected virtual string ArrowPrefabName => "AbilityEffectVolleyOfArrows";
            protected virtual float OffsetMultiplier => 1.5f;

            protected override List<string> VisualPrefabsNames => new List<string>
            {
                IconEffectPrefabName,
                ArrowPrefabName
            };

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI targetSquad = IsSelfEnemy ? PlayerSquad : EnemySquad;
                AbilityActiveVolleyOfArrowsEffectVisual icon = CreateAbilityVisualByPrefabName<AbilityActiveVolleyOfArrowsEffectVisual>(IconEffectPrefabName);
                // Hero, whose ability was used
                icon.CasterIcon = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
                // The icon effect's Delay sets when the first arrow fires.
                float delay = icon.Delay;
                icon.Position = AbilityVisual.PositionOfHeroIcon(icon.CasterIcon);
                // The effect is parented to the caster icon and its local scale is then reset to
                // one.
                icon.selfTransform.SetParent(icon.CasterIcon.selfTransform);
                icon.ScaleLocal = Vector3.one;
                icon.Execute(IsSelfEnemy);

                float delayBeforePlayDamageAnimation = 0;
                float totalAnimationDuration = 0;

                // Arrows are placed under the Canvas that contains the caster icon; SetParent with
                // false keeps their local values rather than their world placement.
                Canvas rootCanvas = UI.UIHelper.FindParent<Canvas>(icon.CasterIcon.gameObject);

                // The loop bound is HeroesCount while targets are read from icons, so icons must
                // have at least HeroesCount entries.
                for (int i = 0, count = targetSquad.HeroesCount; i < count; i++)
                {
                    AbilityActiveVolleyOfArrowsVisual shot = CreateAbilityVisualByPrefabName<AbilityActiveVolleyOfArrowsVisual>(ArrowPrefabName);
                    shot.selfTransform.SetParent(rootCanvas.transform, false);

                    // The returned timings come from the last arrow's prefab values and do not
                    // include the staggered firing delays.
                    delayBeforePlayDamageAnimation = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;

                    Vector3 targetPosition = targetSquad.icons[i].transform.position;

                    // Arrow i waits delay + i * ShotDelay seconds; with a Delay of 0.5 and a
                    // ShotDelay of 0.1 the third arrow fires at 0.7. The coroutine runs on
                    // PlayerSquad whichever side is casting.
                    PlayerSquad.StartCoroutine(ShotWithDelay(shot, delay + i * shot.ShotDelay, targetPosition));
                }

                return new ExecuteResult(delayBeforePlayDamageAnimation, totalAnimationDuration);
            }

            /// <summary>
            /// Waits, then configures and starts one arrow. Its start point is read when the arrow
            /// fires, not when it is scheduled.
            /// </summary>
            private System.Collections.IEnumerator ShotWithDelay(AbilityActiveVolleyOfArrowsVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                shot.OnDeactivateEvent += OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();
                // The end point stops short of the target along the 2D direction from the start.
                // From a start of (0,0) to a target of (3,4) with a multiplier of 1.5, the offset
                // is (0.9,1.2), so the arrow ends at (2.1,2.8) and keeps the target's z, while
                // DamagePoint stays on the target itself.
                Vector2 targetOffset = (Vector2)(target - shot.StartPoint).normalized * OffsetMultiplier;
                shot.EndPoint = target - (Vector3) targetOffset;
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
        /// Volley reskin with its own effect and arrow prefabs and a shorter stop distance of 1
        /// unit.
        /// </summary>
        private class ShowTaskVolleyOfArrowsReskin : ShowTaskVolleyOfArrows
        {
            protected override string IconEffectPrefabName => "AbilityEffectVolleyOfArrowsEffectReskin";
            protected override string ArrowPrefabName => "AbilityEffectVolleyOfArrowsReskin";
            protected override float OffsetMultiplier => 1f;
        }

        private class ShowTaskVolleyOfArrowsReskin7 : ShowTaskVolleyOfArrows
        {
            protected override string IconEffectPrefabName => "AbilityEffectVolleyOfArrowsEffectReskin7";
            protected override string ArrowPrefabName => "AbilityEffectVolleyOfArrowsReskin7";
            protected override float OffsetMultiplier => 1f;
        }

        private class ShowTaskVolleyOfArrowsRemastered : ShowTaskVolleyOfArrows
        {
            protected override string IconEffectPrefabName => "AbilityEffectVolleyOfArrowsEffectRemastered";
            protected override string ArrowPrefabName => "AbilityEffectVolleyOfArrowsRemastered";
            protected override float OffsetMultiplier => 1f;
        }

        /// <summary>
        /// Bandit volley built on ShowTaskLegolas rather than ShowTaskVolleyOfArrows, so it uses a
        /// single prefab instead of the two-part effect.
        /// </summary>
        private class ShowTaskVolleyOfArrowsBanditReskin : ShowTaskLegolas
        {
            public override string Prefab => "AbilityEffectVolleyOfArrowsBanditReskin";
            protected override List<string> VisualPrefabsNames => new List<string> {Prefab};

            /// <summary>
            /// Overrides the visual factory so the Legolas flow gets the bandit visual type, which
            /// is returned as an AbilityActiveLegolas.
            /// </summary>
            protected override AbilityActiveLegolas GetAbilityVisual()
            {
                return CreateAbilityVisualByPrefabName<AbilityActiveVolleyOfArrowsBanditReskin>(Prefab);
            }
        }

        /// <summary>
        /// Bandit volley flow and visual type with another prefab; the reskins below differ only by
        /// prefab name.
        /// </summary>
        private class ShowTaskVolleyOfArrowsBanditReskin04 : ShowTaskVolleyOfArrowsBanditReskin
        {
            public override string Prefab => "AbilityEffectVolleyOfArrowsBanditReskin04";
        }

        private class ShowTaskVolleyOfArrowsReskin04S : ShowTaskVolleyOfArrowsBanditReskin
        {
            public override string Prefab => "AbilityEffectVolleyOfArrowsReskin04S";
        }

        private class ShowTaskVolleyOfArrowsReskin05Kont : ShowTaskVolleyOfArrowsBanditReskin
        {
            public override string Prefab => "AbilityEffectVolleyOfArrowsReskin05Kont";
        }


        private class ShowTaskVolleyOfArrowsReskin10 : ShowTaskVolleyOfArrowsBanditReskin
        {
            public override string Prefab => "AbilityEffectVolleyOfArrowsReskin10";
        }

        #endregion
    }
}
