/*
 * Plays a barrel thrown from a start point to an end point. Prepare spawns an impact burst at the
 * end point right away, a glow at the start and a hidden barrel that FlyStart reveals and Fly
 * moves. FlyEnd marks each affected hero with a skull and particles, then removes all containers
 * after endTime.
 */
namespace Game.Battle.Visual {
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class AbilityActivePlagueCloudVisual : AbilityActiveP2PVisual {
        [SerializeField]
        private Transform barrelPrefab;
        [SerializeField]
        private Transform skullPrefab;
        [SerializeField]
        private Transform skullParticlesPrefab;
        [SerializeField]
        private Transform boomPrefab;
        [SerializeField]
        private Transform iconGlowPrefab;
        [SerializeField]
        private float endTime = 5f;
        [SerializeField]
        private float damageLifeTime = 1f;
        public List<HeroIcon> AffectedHeroes { get; set; }
        
        private Transform barrel;
        private Transform boom;

        protected override void Prepare() {
            base.Prepare();
            Vector3 startPoint = this.StartPoint;
            startPoint.z += this.depthOffset;
            this.StartPoint = startPoint;
            Vector3 endPoint = this.EndPoint;
            endPoint.z += this.depthOffset;
            this.EndPoint = endPoint;
            // The burst is created here, before any flight, and reads EndPoint after the depth
            // shift above.
            this.CreateDamage();
            this.BuildContainer(this.StartPoint, this.iconGlowPrefab, false);
            this.barrel = this.BuildContainer(this.StartPoint, this.barrelPrefab, false);
            // Hidden until FlyStart so it does not sit visible at the start point early.
            this.barrel.gameObject.SetActive(false);
        }

        protected override void FlyStart() {
            base.FlyStart();
            this.barrel.gameObject.SetActive(true);

        }

        protected override void Fly(Vector3 position) {
            base.Fly(position);
            this.barrel.position = position;
        }

        protected override void FlyEnd() {
            base.FlyEnd();
            // AffectedHeroes has to be assigned before the flight ends; an empty list just skips
            // the skulls.
            foreach (var icon in this.AffectedHeroes) {
                this.BuildContainer(icon.Position, this.skullPrefab, false);
                this.BuildContainer(icon.Position, this.skullParticlesPrefab, false);
            }
            this.StartCoroutine(this.DelayDestroy());
        }
        
        private IEnumerator DelayDestroy() {
            var delay = this.endTime;
            // Counts down by frame time, so the destroy happens on the first frame after endTime
            // has passed.
            while (delay > 0) {
                delay -= Time.deltaTime;
                yield return null;
            }
            this.DestroyContainers();
        }

        protected override void OnEffectCancel() {
            base.OnEffectCancel();
            this.Fly(this.EndPoint);
            this.FlyEnd();
        }


        private void CreateDamage() {
            var damageBoom = Object.Instantiate(this.boomPrefab);
            // Not built through BuildContainer; the timed Destroy below removes it after
            // damageLifeTime.
            damageBoom.SetParent(transform.parent, false);
            damageBoom.position = this.EndPoint;
            Destroy(damageBoom.gameObject, this.damageLifeTime);
        }
    }
}
