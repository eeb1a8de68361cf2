/*
 * Nested tasks of HeroesSquadUI that each play the battle visuals for one active ability and
 * report its timing. Each task lists the prefabs it creates in VisualPrefabsNames. Its Execute
 * builds visuals with CreateAbilityVisualByPrefabName, aims them from the caster's icon at targets
 * taken from squad icon positions, starts them, and returns an ExecuteResult holding a damage
 * delay and a total duration read from the visuals. Several tasks stagger or delay their shots
 * with coroutines hosted on PlayerSquad. Shot visuals subscribe a handler to OnDeactivateEvent
 * that unsubscribes and destroys the shot's game object. Reskin subclasses change only prefab
 * names and inherit the rest.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Local;
using Elsarex.Framework;
using UI;

using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;



namespace Game.Battle.Visual
{
    public partial class HeroesSquadUI : MonoCached, IPointerClickHandler
    {
        
        partial class ShowTaskDaggersFan : ShowTaskAbility
        {
            /// <summary>
            /// Virtual so reskin subclasses can swap the projectile prefab while keeping the same
            /// Execute flow.
            /// </summary>
            protected virtual string ArrowPrefabName { get { return "AbilityEffectDaggersFan"; } }
            
            /// <summary>
            /// Names both prefabs Execute creates: the one-off effect on the caster's icon and the
            /// arrow repeated once per target.
            /// </summary>
            protected override List<string> VisualPrefabsNames {
                get { return new List<string> { IconEffectPrefabName, ArrowPrefabName }; }
            }
            
            /// <summary>
            /// Plays one icon effect on the caster, then one arrow per enemy hero, each fired from
            /// a coroutine after a staggered delay.
            /// </summary>
            protected override ExecuteResult Execute()
            {
                // IsSelfEnemy means the caster is on the enemy side, so the targets are the
                // player's squad; otherwise they are the enemy squad.
                HeroesSquadUI enemySquad = IsSelfEnemy ? PlayerSquad : EnemySquad;

                var effIcon = CreateAbilityVisualByPrefabName<AbilityActiveDaggersFanEffectVisual>(IconEffectPrefabName);
                var ownerIcon = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
                // The icon effect's own Delay is the base wait before the first arrow leaves.
                var visualOffset = effIcon.Delay;
                effIcon.Position = AbilityVisual.PositionOfHeroIcon(ownerIcon);
                // SetParent keeps the world transform by default, so the local scale is set to one
                // afterwards to make the effect take the icon's scale and follow it.
                effIcon.selfTransform.SetParent(ownerIcon.selfTransform);
                effIcon.ScaleLocal = Vector3.one;
                effIcon.Execute(IsSelfEnemy);
                // Overwritten on every loop pass, so the result carries the last arrow's figures;
                // with zero enemy heroes both stay 0.
                var damageOffset = .0f;
                var totalDuration = .0f;
                
                // Arrows are placed under the Canvas above the caster's icon, with
                // worldPositionStays false, so they use that canvas's local space rather than the
                // icon's.
                var sqrt = UIHelper.FindParent<Canvas>(ownerIcon.gameObject);
                // Bounded by HeroesCount but indexes icons, so icons must hold at least
                // HeroesCount entries.
                for (int i = 0, n = enemySquad.HeroesCount; i < n; ++i)
                {
                    var ability = CreateAbilityVisualByPrefabName<AbilityActiveDaggersFanVisual>(ArrowPrefabName);
                    ability.selfTransform.SetParent(sqrt.transform, false);
                    damageOffset = ability.DelayBeforePlayDamageAnimation;
                    totalDuration = ability.TotalAnimationDuration;
                    var position = enemySquad.icons[i].transform.position;
                    
                    // Delay grows by ShotDelay per target: with Delay 0.5 and ShotDelay 0.1, three
                    // arrows leave at 0.5, 0.6 and 0.7 seconds. The coroutine is hosted on
                    // PlayerSquad, so it stops if that object is disabled or destroyed.
                    PlayerSquad.StartCoroutine(ShotWithDelay(ability, visualOffset + i * ability.ShotDelay, position));
                }
                    
                // The returned figures are the arrow's own values; neither the icon delay nor the
                // per-arrow stagger is added to them.
                return new ExecuteResult(damageOffset, totalDuration);
            }
            
            /// <summary>
            /// Waits, then wires the cleanup handler and aims the shot. The start point is read
            /// after the wait, so it uses the caster's position at firing time, while the target
            /// was captured when Execute ran.
            /// </summary>
            private IEnumerator ShotWithDelay(AbilityActiveDaggersFanVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                
                shot.OnDeactivateEvent += OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();
                shot.EndPoint = target;
                shot.Execute(IsSelfEnemy);
            }
            
            /// <summary>
            /// Removes itself before destroying, so the destroyed visual keeps no reference back to
            /// this task.
            /// </summary>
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
        /// Uses different prefabs for the icon effect and the arrow; timing and targeting come from
        /// ShowTaskDaggersFan.
        /// </summary>
        class ShowTaskDaggersFanReskin : ShowTaskDaggersFan
        {
            protected override string IconEffectPrefabName { get { return "AbilityEffectDaggersFanEffectReskin"; } }
            protected override string ArrowPrefabName { get { return "AbilityEffectDaggersFanReskin"; } }
        }
        
        /// <summary>
        /// Same as the other reskin, with its own pair of prefabs.
        /// </summary>
        class ShowTaskDaggersFanReskin8 : ShowTaskDaggersFan
        {
            protected override string IconEffectPrefabName { get { return "AbilityEffectDaggersFanEffectReskin8"; } }
            protected override string ArrowPrefabName { get { return "AbilityEffectDaggersFanReskin8"; } }
        }
        
        /// <summary>
        /// Uses a different flow from ShowTaskDaggersFan: one prefab, no caster icon effect, no
        /// coroutine, and every shot is started at once with its index.
        /// </summary>
        class ShowTaskDaggersFanReskin3 : ShowTaskAbility 
        {
            /// <summary>
            /// Virtual so the subclasses below can swap the single prefab.
            /// </summary>
            public virtual string Prefab { get { return "AbilityEffectDaggersFanReskin3"; } }

            protected override List<string> VisualPrefabsNames {
                get { return new List<string> { Prefab }; }
            }
            
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI enemySquad = IsSelfEnemy ? PlayerSquad : EnemySquad;

                float damageOffset = .0f;
                float totalDuration = .0f;
                
                // Bounded by icons.Count, so it targets every entry in the opposing squad's icon
                // list.
                for (int i = 0; i < enemySquad.icons.Count; ++i)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveDaggersFanReskin3>(Prefab);
                    var positionTarget = enemySquad.icons[i].Position;
                    // Only the first shot is flagged IsMainEffect; the rest keep the prefab's
                    // default.
                    if (i == 0)
                        shot.IsMainEffect = true;
                    shot.OnDeactivateEvent += shot_OnDeactivateEvent;
                    // ShotIndex tells each visual its position in the volley; any spacing in time
                    // is left to the visual.
                    shot.ShotIndex = i;
                    shot.StartPoint = PositionOfSelfHero();
                    shot.EndPoint = positionTarget;
                    shot.Execute(IsSelfEnemy);
                    // Last shot's values win, as in the other looping tasks; with no icons the
                    // result is 0 and 0.
                    damageOffset = shot.DelayBeforePlayDamageAnimation;
                    totalDuration = shot.TotalAnimationDuration;
                }

                return new ExecuteResult(damageOffset, totalDuration);
            }
            
            /// <summary>
            /// Unsubscribes and destroys the shot's object once it deactivates.
            /// </summary>
            void shot_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }
        
        /// <summary>
        /// Each of these three reskins only replaces Prefab and inherits the
        /// ShowTaskDaggersFanReskin3 volley.
        /// </summary>
        class ShowTaskDaggersFanReskin04Dag : ShowTaskDaggersFanReskin3 
        {
            public override string Prefab { get { return "AbilityEffectDaggersFanReskin04Dag"; } }
        }
        
        class ShowTaskDaggersFanReskin03Kont : ShowTaskDaggersFanReskin3 
        {
            public override string Prefab { get { return "AbilityEffectDaggersFanReskin03Kont"; } }
        }
        
        class ShowTaskDaggersFanReskin10 : ShowTaskDaggersFanReskin3 
        {
            public override string Prefab { get { return "AbilityEffectDaggersFanReskin10"; } }
        }
        
        /// <summary>
        /// Shows a caster effect on its icon, then one damnation visual on each enemy hero, all
        /// after the same delay.
        /// </summary>
        class ShowTaskDamnation : ShowTaskAbility
        {
            private const string PREFAB_NAME 		= "AbilityEffectDamnationVisual";
            private const string PREFAB_NAME_EFFECT	= "AbilityEffectDamnationEffectVisual";

            protected override List<string> VisualPrefabsNames {
                get { return new List<string> { PREFAB_NAME, PREFAB_NAME_EFFECT }; }
            }

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI enemySquad = IsSelfEnemy ? PlayerSquad : EnemySquad;
                
                var effect = CreateAbilityVisualByPrefabName<AbilityActiveDamnationEffectVisual>(PREFAB_NAME_EFFECT);
                effect.CasterIcon = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
                // Tells the effect which side is attacking: true when the caster is on the
                // player's side.
                effect.IsPlayerAttack = !IsSelfEnemy;
                // Placed at the caster's icon position, but unlike the fan tasks it is not
                // reparented to the icon.
                effect.Position = AbilityVisual.PositionOfHeroIcon(effect.CasterIcon);  
                effect.Execute(IsSelfEnemy);
                
                // Every damnation visual waits exactly this long; there is no per-target stagger.
                float visualDelay 	 = effect.Delay;
                
                float damageOffset = 0f;
                float total = 0f;
                
                // Target visuals go under the Canvas above the caster's icon, keeping canvas-local
                // coordinates.
                Canvas sqrt = UIHelper.FindParent<Canvas>(effect.CasterIcon.gameObject);
                for (int i = 0, nn = enemySquad.HeroesCount; i < nn; i++)
                {
                    var ability = CreateAbilityVisualByPrefabName<AbilityActiveDamnationVisual>(PREFAB_NAME);
                    ability.selfTransform.SetParent(sqrt.transform, false);
                    damageOffset = ability.DelayBeforePlayDamageAnimation;
                    total = ability.TotalAnimationDuration;
                    var position = enemySquad.icons[i].transform.position;

                    // All coroutines get the same delay, so every target is hit at the same
                    // moment.
                    PlayerSquad.StartCoroutine(ShotWithDelay(ability, visualDelay , position));
                }
                
                return new ExecuteResult(damageOffset, total);
            }

            /// <summary>
            /// Damnation needs only a damage point, so no start or end point is set here.
            /// </summary>
            private IEnumerator ShotWithDelay( AbilityActiveDamnationVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                
                shot.OnDeactivateEvent += OnDeactivateShot;
                shot.DamagePoint = target;
                shot.Execute(IsSelfEnemy);
            }
            
            /// <summary>
            /// Same cleanup as the other tasks: unsubscribe, then destroy the game object.
            /// </summary>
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
        /// Creates one visual and gives it the caster's icon and a squad, leaving placement and
        /// targeting to the visual.
        /// </summary>
        class ShowTaskDarkDaemon : ShowTaskAbility
        {
            /// <summary>
            /// Virtual so the summon-style subclasses below reuse this flow with their own prefab.
            /// </summary>
            protected virtual string Prefab { get { return "AbilityEffectDarkDaemon"; } }

            protected override List<string> VisualPrefabsNames {
                get { return new List<string> { Prefab }; }
            }

            protected override ExecuteResult Execute()
            {
                var visual = CreateAbilityVisualByPrefabName<AbilityActiveDarkDaemon>(Prefab);
                visual.OnDeactivateEvent += OnDeactivateEvent;
                visual.CasterHero = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
                // Note the inverted test: this picks the caster's own squad, not the opposing one
                // used by the other tasks.
                visual.Squad = !IsSelfEnemy ? PlayerSquad : EnemySquad;
                
                visual.Execute(IsSelfEnemy);
                // Timing comes straight from the single visual.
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
        /// This subclass and the four after it only replace Prefab.
        /// </summary>
        class ShowTaskBoneGolem : ShowTaskDarkDaemon
        {
            protected override string Prefab { get { return "AbilityEffectBoneGolem"; } }
        }
        
        class ShowTaskPredatoryPlant : ShowTaskDarkDaemon
        {
            protected override string Prefab { get { return "AbilityEffectPredatoryPlant"; } }
        }
        
        class ShowTaskPredatoryPlantTentacle : ShowTaskDarkDaemon
        {
            protected override string Prefab { get { return "AbilityEffectPredatoryPlantTentacle"; } }
        }

        class ShowTaskBossGoat : ShowTaskDarkDaemon
        {
            protected override string Prefab { get { return "AbilityEffectBossGoat"; } }
        }
        
        class ShowTaskBossSnake : ShowTaskDarkDaemon
        {
            protected override string Prefab { get { return "AbilityEffectBossSnake"; } }
        }
        
        /// <summary>
        /// Fires one shot at each occupied slot of the opposing player's squad, working from
        /// session data rather than from the icon list.
        /// </summary>
        class ShowTaskDaughterEarth : ShowTaskAbility
        {
            public virtual string Prefab { get { return "AbilityEffectDaughterEarth"; } }
            
            protected override List<string> VisualPrefabsNames {
                get { return new List<string> { Prefab }; }
            }

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI enemySquad = IsSelfEnemy ? PlayerSquad : EnemySquad; 

                float damageOffset = .0f;
                float totalDuration = .0f;

            
            	    // The opposing player is read from the Session singleton: if the caster is an
            	    // enemy, the target is Session's Player, otherwise its Enemy.
            	    Player enemyPlayer = IsSelfEnemy ? SingletonBehaviour<Session>.Instance.Player : SingletonBehaviour<Session>.Instance.Enemy;
            		// Slots can be null; the array index is used as the slot number for both
            		// ShotIndex and iconsAll.
            		Local.HeroProgress[] squadHeroesData = enemyPlayer.Info.Squad.Heroes;

            		// Makes the first occupied slot the main effect, even when slot 0 is empty:
            		// for slots [null, A, B], A's shot is the main one.
            		bool is_first = true;

            		for( int i = 0; i < squadHeroesData.Length; ++ i )
            		{
            			if( squadHeroesData[i] != null )
            			{
            		        var shot = CreateAbilityVisualByPrefabName<AbilityActiveDaughterEarth>(Prefab);

                            // iconsAll is indexed by slot, so it must cover every slot in the
                            // squad data array.
                            Vector3 HeroIconPosition = enemySquad.iconsAll[i].gameObject.transform.position;
                            
                            shot.IsMainEffect = is_first;
            
            				if( is_first )
            					is_first = false;
            
            				shot.IsPlayerAttack = !IsSelfEnemy;
                            shot.OnDeactivateEvent += shot_OnDeactivateEvent;
                            // The slot index, not a running count, so indices skip empty slots:
                            // shots for [null, A, B] get 1 and 2.
                            shot.ShotIndex = i;
                            shot.StartPoint = PositionOfSelfHero();
            				// The hero index is derived from the start point and the caster's own
            				// squad.
            				shot.HeroIndex = CaclulateHeroIndex( shot.StartPoint, (!IsSelfEnemy) ? PlayerSquad : EnemySquad );
                            shot.EndPoint = HeroIconPosition;
                            shot.Execute(IsSelfEnemy);
                            damageOffset = shot.DelayBeforePlayDamageAnimation;
                            totalDuration = shot.TotalAnimationDuration;
            			}
                    }
            
            		return new ExecuteResult(damageOffset, totalDuration);
            	}


            /// <summary>
            /// Unsubscribes and destroys the shot's object; there is no null guard in this handler.
            /// </summary>
            void shot_OnDeactivateEvent(AbilityVisual ability)
            {
                ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
                Destroy(ability.gameObject);
            }
        }
        
        /// <summary>
        /// Sends a single visual from the caster's position to the centre of the opposing squad.
        /// </summary>
        class ShowTaskDeathDischarge : ShowTaskAbility
        {
            private const string PREFAB_NAME = "AbilityEffectDeathDischarge";

            protected override List<string> VisualPrefabsNames {
                get { return new List<string> { PREFAB_NAME }; }
            }

            protected override ExecuteResult Execute()
            {
                var ability = CreateAbilityVisualByPrefabName<AbilityActiveDeathDischargeVisual>(PREFAB_NAME);
                ability.OnDeactivateEvent += OnDeactivateEvent;
                ability.StartPoint = PositionOfSelfHero();
                ability.EndPoint = CenterOfEnemySquad();
                ability.Execute(IsSelfEnemy);
                return new ExecuteResult(ability.DelayBeforePlayDamageAnimation, ability.TotalAnimationDuration );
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
        /// Reuses the ShowTaskAxe base and its ShotWithDelay, but throws one axe at a point between
        /// two enemy icons instead of one per hero.
        /// </summary>
        class ShowTaskDivaAxe : ShowTaskAxe
        {
            private const string PREFAB_NAME_EFFECT = "AbilityEffectDivaAxeEffectVisual";
            private const string PREFAB_NAME = "AbilityEffectDivaAxeVisual";
            
            protected override List<string> VisualPrefabsNames {
                get { return new List<string> { PREFAB_NAME_EFFECT, PREFAB_NAME }; }
            }
            
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI enemySquad = IsSelfEnemy ? PlayerSquad : EnemySquad;
                
                var effect = CreateAbilityVisualByPrefabName<AbilityActiveDivaAxeEffectVisual>(PREFAB_NAME_EFFECT);
                effect.CasterIcon = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
                // The caster effect's Delay is passed on as the wait before the axe is thrown.
                var visualOffset = effect.Delay;
                effect.Position = AbilityVisual.PositionOfHeroIcon(effect.CasterIcon);
                // Parented to the caster's icon with local scale reset to one, as in the daggers
                // fan.
                effect.selfTransform.SetParent(effect.CasterIcon.selfTransform);
                effect.ScaleLocal = Vector3.one;
                effect.Execute(IsSelfEnemy);
                
                float damageOffset = 0f;
                float total = 0f;
                Canvas sqrt = UIHelper.FindParent<Canvas>(effect.CasterIcon.gameObject);
                var ability = CreateAbilityVisualByPrefabName<AbilityActiveDivaAxeVisual>(PREFAB_NAME);
                ability.selfTransform.SetParent(sqrt.transform, false);
                ability.IsPlayerAttack = !IsSelfEnemy;
                damageOffset = ability.DelayBeforePlayDamageAnimation;
                total = ability.TotalAnimationDuration;
                // Midpoint of icon slots 0 and 3, so iconsAll needs at least four entries; icons
                // at (0,0) and (100,40) give (50,20).
                var position = (enemySquad.iconsAll[0].transform.position + enemySquad.iconsAll[3].transform.position) / 2f;

                // Hosted on PlayerSquad, like the other delayed shots.
                PlayerSquad.StartCoroutine(ShotWithDelay(ability, visualOffset, position));
                
                return new ExecuteResult(damageOffset, total);
            }
        }
        
        /// <summary>
        /// Like the daggers fan, but each projectile stops short of its target while the damage
        /// lands on the target itself.
        /// </summary>
        class ShowTaskDragon : ShowTaskAbility
        {
            private const string PREFAB_NAME_EFFECT = "AbilityEffectDragonEffect";
            private const string PREFAB_NAME = "AbilityEffectDragonArrow";

            protected override List<string> VisualPrefabsNames {
                get { return new List<string> { PREFAB_NAME_EFFECT, PREFAB_NAME }; }
            }

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI enemySquad = IsSelfEnemy ? PlayerSquad : EnemySquad;
                
                var effect = CreateAbilityVisualByPrefabName<AbilityActiveDragonEffectVisual>(PREFAB_NAME_EFFECT);
                effect.CasterIcon = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
                var visualOffset = effect.Delay;
                effect.Position = AbilityVisual.PositionOfHeroIcon(effect.CasterIcon);
                // Parented to the caster's icon; unlike the fan and fear tasks, its local scale is
                // not reset afterwards.
                effect.selfTransform.SetParent(effect.CasterIcon.selfTransform);
                effect.Execute(IsSelfEnemy);
                
                float damageOffset = 0f;
                float total = 0f;
                Canvas sqrt = UIHelper.FindParent<Canvas>(effect.CasterIcon.gameObject);
                for (int i = 0, n = enemySquad.HeroesCount; i < n; ++i)
                {
                    var ability = CreateAbilityVisualByPrefabName<AbilityActiveDragonVisual>(PREFAB_NAME);
                    ability.selfTransform.SetParent(sqrt.transform, false);
                    damageOffset = ability.DelayBeforePlayDamageAnimation;
                    total = ability.TotalAnimationDuration;
                    var position = enemySquad.icons[i].transform.position;

                    // Staggered by ShotDelay per target, on top of the effect's delay.
                    PlayerSquad.StartCoroutine(ShotWithDelay(ability, visualOffset + i * ability.ShotDelay, position));
                }
                
                return new ExecuteResult(damageOffset, total);
            }
            
            /// <summary>
            /// Aims the shot at firing time: it starts from the caster's current position and ends
            /// 15 units before the target.
            /// </summary>
            private IEnumerator ShotWithDelay(AbilityActiveDragonVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                
                shot.OnDeactivateEvent += OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();
                // The start-to-target direction is normalised, scaled to 15, and cast to Vector2,
                // so the pull-back has no z part. From (0,0) to (30,40) the direction is (0.6,0.8)
                // and the offset is (9,12).
                Vector2 targetOffset = (Vector2)(target - shot.StartPoint).normalized * 15f;
                // Continuing the example, the projectile ends at (21,28), short of the icon.
                shot.EndPoint = target - (Vector3)targetOffset;
                // The damage point stays on the target, so the hit effect shows on the icon and
                // not where the projectile stops.
                shot.DamagePoint = target;
                shot.Execute(IsSelfEnemy);
            }

            void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    Destroy(ability.gameObject);
                }
                
            }

        }
        
			/// <summary>
			/// Fires from the first enemy-squad icon at every player-squad icon, with one shot per
			/// icon started at once.
			/// </summary>
			class ShowTaskDragonBoss : ShowTaskAbility
			{
				public virtual string Prefab { get { return "AbilityEffectDragonBoss"; } }
				
				protected override List<string> VisualPrefabsNames {
					get { return new List<string> { Prefab }; }
				}
				
				protected override ExecuteResult Execute()
				{
					// Fixed to true, so firstSquad is always PlayerSquad and secondSquad is always
					// EnemySquad, whatever IsSelfEnemy says.
					var useCurrentSquad = true;

					HeroesSquadUI firstSquad  = useCurrentSquad ? PlayerSquad : EnemySquad;
					HeroesSquadUI secondSquad = !useCurrentSquad ? PlayerSquad : EnemySquad;
					
					float damageOffset = .0f;
					float totalDuration = .0f;
					
					for (int i = 0; i < firstSquad.icons.Count; ++i)
					{
						var shot = CreateAbilityVisualByPrefabName<AbilityActiveDragonBoss>(Prefab);
						var positionTarget = firstSquad.icons[i].Position;
						if (i == 0)
							shot.IsMainEffect = true;
						shot.OnDeactivateEvent += shot_OnDeactivateEvent;
						shot.ShotIndex = i;
						// Every shot starts from EnemySquad's first icon, so that list must not be
						// empty.
						shot.StartPoint = secondSquad.icons[0].Position;
						shot.EndPoint = positionTarget;
						shot.Execute(IsSelfEnemy);
						// Last shot's timing is returned; with no player icons both values stay 0.
						damageOffset = shot.DelayBeforePlayDamageAnimation;
						totalDuration = shot.TotalAnimationDuration;
					}
					
					return new ExecuteResult(damageOffset, totalDuration);
				}
				
				/// <summary>
				/// Unsubscribes and destroys the shot's object.
				/// </summary>
				void shot_OnDeactivateEvent(AbilityVisual ability)
				{
					ability.OnDeactivateEvent -= shot_OnDeactivateEvent;
					Destroy(ability.gameObject);
				}
			}



        
        /// <summary>
        /// Keeps the ShowTaskLegolas flow and swaps only the prefab and the visual type it creates.
        /// </summary>
        class ShowTaskDwarfGunner : ShowTaskLegolas
        {
            public override string Prefab { get { return "AbilityEffectDwarfGunner"; } }

            /// <summary>
            /// Returned as AbilityActiveLegolas, so the created type must derive from it for the
            /// base flow to drive it.
            /// </summary>
            protected override AbilityActiveLegolas GetAbilityVisual() {
                return CreateAbilityVisualByPrefabName<AbilityActiveDwarfGunnerVisual>(Prefab);
            }
        }
        
        /// <summary>
        /// Sends a single hammer visual from the caster to the centre of the opposing squad.
        /// </summary>
        class ShowTaskDwarfHammer : ShowTaskAbility
        {
            private const string PREFAB_NAME = "AbilityEffectDwarfHammer";


            protected override List<string> VisualPrefabsNames {
                get { return new List<string> { PREFAB_NAME }; }
            }
            

            protected override ExecuteResult Execute()
            {
                var ability = CreateAbilityVisualByPrefabName<AbilityActiveDwarfHammerVisual>(PREFAB_NAME);
                ability.OnDeactivateEvent += OnDeactivateEvent;
                ability.StartPoint = PositionOfSelfHero();
                ability.EndPoint = CenterOfEnemySquad();
                ability.Execute(IsSelfEnemy);
                return new ExecuteResult(ability.DelayBeforePlayDamageAnimation, ability.TotalAnimationDuration );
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
        /// Keeps the ShowTaskIceDaemon flow, with its own prefab and a visual created as a subtype
        /// of AbilityActiveIceDaemon.
        /// </summary>
        class ShowTaskDwarfIronLady : ShowTaskIceDaemon
        {
            public override string Prefab { get { return "AbilityEffectDwarfIronLady"; } }

            protected override AbilityActiveIceDaemon GetAbilityVisual() {
                return CreateAbilityVisualByPrefabName<AbilityActiveDwarfIronLady>(Prefab);
            }
        }
        
        /// <summary>
        /// Plays a single visual at the caster's position, with no target.
        /// </summary>
        class ShowTaskEnergyRush : ShowTaskAbility
        {
            private const string PREFAB_NAME = "AbilityEffectEnergyRush";

            protected override List<string> VisualPrefabsNames {
                get { return new List<string> { PREFAB_NAME }; }
            }

            protected override ExecuteResult Execute()
            {
                var ability = CreateAbilityVisualByPrefabName<AbilityActiveEnergyRushVisual>(PREFAB_NAME);
                ability.OnDeactivateEvent += rush_OnDeactivateEvent;
                // Only one point is needed, because the visual stays on the caster.
                ability.Point = PositionOfSelfHero();
                ability.Execute(IsSelfEnemy);
                return new ExecuteResult(ability.DelayBeforePlayDamageAnimation, ability.TotalAnimationDuration );
            }
            
            private void rush_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= rush_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }
        
        partial class ShowTaskFear : ShowTaskAbility
        {
            private const string PREFAB_NAME_EFFECT = "AbilityEffectFearEffect";
            private const string PREFAB_NAME = "AbilityEffectFear";
            protected override List<string> VisualPrefabsNames {
                get { return new List<string> { PREFAB_NAME_EFFECT, PREFAB_NAME }; }
            }
            /// <summary>
            /// Same pattern as the daggers fan: a caster icon effect, then one shot per enemy hero,
            /// each delayed by the effect's Delay plus i times ShotDelay.
            /// </summary>
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI enemySquad = IsSelfEnemy ? PlayerSquad : EnemySquad;
                
                var effect = CreateAbilityVisualByPrefabName<AbilityActiveFearEffectVisual>(PREFAB_NAME_EFFECT);
                effect.CasterIcon = HeroIconByBattleHeroOfAllPlayers(abilityMechanics.Ability.HeroOwner);
                var visualOffset = effect.Delay;
                effect.Position = AbilityVisual.PositionOfHeroIcon(effect.CasterIcon);
                effect.selfTransform.SetParent(effect.CasterIcon.selfTransform);
                effect.ScaleLocal = Vector3.one;
                effect.Execute(IsSelfEnemy);
                
                float damageOffset = 0f;
                float total = 0f;
                Canvas sqrt = UIHelper.FindParent<Canvas>(effect.CasterIcon.gameObject);
                for (int i = 0, n = enemySquad.HeroesCount; i < n; ++i)
                {
                    var ability = CreateAbilityVisualByPrefabName<AbilityActiveFearVisual>(PREFAB_NAME);
                    ability.selfTransform.SetParent(sqrt.transform, false);
                    // Last shot's figures are returned; the stagger and the effect delay are not
                    // added.
                    damageOffset = ability.DelayBeforePlayDamageAnimation;
                    total = ability.TotalAnimationDuration;
                    // Targets come from icons by hero count, so icons must have at least
                    // HeroesCount entries.
                    var position = enemySquad.icons[i].transform.position;
                    
                    PlayerSquad.StartCoroutine(ShotWithDelay(ability, visualOffset + i * ability.ShotDelay, position));
                }
                
                return new ExecuteResult(damageOffset, total);
            }
            /// <summary>
            /// After the wait, starts the shot from the caster's current position toward the target
            /// captured in Execute.
            /// </summary>
            private IEnumerator ShotWithDelay( AbilityActiveFearVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                shot.OnDeactivateEvent += OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();
                shot.EndPoint = target;
                shot.Execute(IsSelfEnemy);
            }
        }
    }
}
