/*
 * Shows a battle-cry effect. OnShow clears anything left from an earlier showing, spawns a cry
 * effect at the caster and, for each non-null affected hero, a sparkle effect and two swords at
 * that hero. Update counts elapsed time; once it passes animationTotalTime, it destroys all
 * spawned objects, disables itself and raises deactivation, while a cancel destroys them at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveBattleCryVisual : AbilityActiveIdleVisual
    {
        #region Prefabs for ability
        [SerializeField]
        protected ParticleSystem cryEffectPrefab;

        [SerializeField]
        protected ParticleSystem sparclesEffectPrefab;

        [SerializeField]
        protected Transform swordLeftPrefab;

        [SerializeField]
        protected Transform swordRightPrefab;
        #endregion


        protected ParticleSystem cryEffect;
        protected List<ParticleSystem> sparclesEffect = new List<ParticleSystem>(5);
        /// <summary>
        /// Two swords are added per hero, so this list holds twice as many entries as
        /// sparclesEffect.
        /// </summary>
        protected List<Transform> swords = new List<Transform>(10);

        protected float currentAnimationTotalTime = 0;
        [SerializeField]
        protected float animationTotalTime = 3.0f;

        public HeroIcon CasterHero { get; set; }

        public List<HeroIcon> AffectedHeroes { get; set; }

        protected override void OnShow()
        {
            // Clearing first also resets the timer, so a repeated showing gets its full duration
            // again.
            DestroyObjects();

            base.OnShow();
            // Turns Update back on after the timeout branch has switched it off.
            enabled = true;
            
            Vector3 pointPrefab = Vector3.zero;
            cryEffect = Instantiate(cryEffectPrefab);

            // Without a caster, the effect uses whatever Point was already set.
            if (CasterHero != null)
            {
                Point = CasterHero.Position;
            }

            pointPrefab = Point;
            pointPrefab.z += depthOffset;
            cryEffect.transform.position = pointPrefab;
            PlaceObjectInSelf(cryEffect);

            if (AffectedHeroes != null)
            {
                foreach (HeroIcon hero in AffectedHeroes)
                {
                    if (hero != null)
                    {
                        ParticleSystem spark = Instantiate(sparclesEffectPrefab);
                        Transform swordL = Instantiate(swordLeftPrefab);
                        Transform swordR = Instantiate(swordRightPrefab);

                        PlaceObjectInSelf(spark);
                        PlaceObjectInSelf(swordL);
                        PlaceObjectInSelf(swordR);
                        
                        pointPrefab = hero.Position;
                        pointPrefab.z += depthOffset;
                        spark.transform.position = pointPrefab;
                        swordL.position = pointPrefab;
                        swordR.position = pointPrefab;

                        sparclesEffect.Add(spark);
                        swords.Add(swordL);
                        swords.Add(swordR);
                    }
                }
            }
        }

        protected override void OnCancel()
        {
            base.OnCancel();
            DestroyObjects();
        }

        protected virtual void Update()
        {
            currentAnimationTotalTime += Time.deltaTime;

            if (currentAnimationTotalTime > animationTotalTime)
            {
                DestroyObjects();
                // Disabling stops Update, so deactivation is raised only once per showing.
                enabled = false;
                OnDeactivate();
            }
        }

        private void DestroyObjects()
        {
            if (cryEffect != null)
            {
                Destroy(cryEffect.gameObject);
                cryEffect = null;
            }

            foreach (var spark in sparclesEffect)
            {
                Destroy(spark.gameObject);
            }
            sparclesEffect.Clear();

            foreach (var sword in swords)
            {
                Destroy(sword.gameObject);
            }
            swords.Clear();

            // Shared timer reset for the timeout, cancel and OnShow paths.
            currentAnimationTotalTime = 0;
        }
    }
}
