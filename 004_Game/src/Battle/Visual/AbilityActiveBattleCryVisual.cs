/*
 * Shows a battle-cry burst. OnShow clears leftovers, places one cry effect at the caster, and for
 * each non-null affected hero places one sparkle plus a left and a right sword at that hero, all
 * moved by depthOffset in z. Update counts time while the component is enabled. Once
 * animationTotalTime passes, it destroys everything, disables itself and deactivates. A cancel
 * destroys the objects at once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Visual
{
    public class AbilityActiveBattleCryVisual : AbilityActiveIdleVisual
    {
        [SerializeField]
        protected ParticleSystem cryEffectPrefab;
        [SerializeField]
        protected ParticleSystem sparclesEffectPrefab;
        [SerializeField]
        protected Transform swordLeftPrefab;
        [SerializeField]
        protected Transform swordRightPrefab;

        public HeroIcon CasterHero{ get; set; }
        public List<HeroIcon> AffectedHeroes{ get; set; }

        protected ParticleSystem cryEffect;
        protected List<ParticleSystem> sparclesEffect = new List<ParticleSystem>(5);
        /// <summary>
        /// Each affected hero gets two swords, so this capacity is twice the sparkle list's.
        /// </summary>
        protected List<Transform> swords = new List<Transform>(10);

        protected float currentAnimationTotalTime;
        [SerializeField]
        protected float animationTotalTime = 3.0f;

        protected override void OnShow()
        {
            // Clearing first stops objects from an earlier show from piling up when OnShow runs
            // again.
            DestroyObjects();
            base.OnShow();
            // Turns Update back on, since it is switched off at the end of each run.
            enabled = true;

            Vector3 container = Vector3.zero;


            cryEffect = Instantiate(cryEffectPrefab);

            // Without a caster, the cry uses whatever Point already holds.
            if(CasterHero!=null)
            {
                Point = CasterHero.Position;
            }

            container = Point;
            container.z += depthOffset;
            cryEffect.transform.position = container;
            PlaceObjectInSelf(cryEffect, true);


            // A null list, or null entries in it, simply yield no sparkles or swords.
            if(AffectedHeroes!=null)
            {
                foreach(HeroIcon targetHero in AffectedHeroes)
                {
                    if(targetHero!=null)
                    {
                        ParticleSystem sparcle = Instantiate(sparclesEffectPrefab);
                        Transform swordL = Instantiate(swordLeftPrefab);
                        Transform swordR = Instantiate(swordRightPrefab);
                        PlaceObjectInSelf(sparcle, true);
                        PlaceObjectInSelf(swordL, true);
                        PlaceObjectInSelf(swordR, true);

                        container = targetHero.Position;
                        container.z += depthOffset;
                        sparcle.transform.position = container;
                        swordL.position = container;
                        swordR.position = container;
                        sparclesEffect.Add(sparcle);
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
            currentAnimationTotalTime+=Time.deltaTime;
            // With the default 3 seconds at 60 frames a second, this fires on about frame 181.
            // Because the component is then disabled, it does not fire again.
            if(currentAnimationTotalTime > animationTotalTime)
            {
                DestroyObjects();
                enabled = false;
                this.OnDeactivate();
            }
        }

        private void DestroyObjects()
        {
            if(cryEffect!=null)
            {
                Destroy(cryEffect.gameObject);
                cryEffect = null;
            }

            foreach(ParticleSystem sparcle in sparclesEffect)
            {
                Destroy(sparcle.gameObject);
            }
            sparclesEffect.Clear();

            foreach(Transform sword in swords)
            {
                Destroy(sword.gameObject);
            }
            swords.Clear();

            // Resetting here means every new show or cancel starts the timer from zero.
            currentAnimationTotalTime = 0.0f;
        }
    }
}
