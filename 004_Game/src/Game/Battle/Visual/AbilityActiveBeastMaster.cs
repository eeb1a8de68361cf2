/*
 * Shows an area ability made of several instances told apart by Index. Only the instance with
 * IsMainEffect set spawns the caster glow and a centre effect, while every instance schedules its
 * own damage effect at EndPoint. The damage appears after delayBeforeDamage plus this instance's
 * entry in damageDelays. After animationTotalTime all containers are destroyed and deactivation is
 * raised; both timers are coroutines on this component and use scaled time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveBeastMaster : AbilityActiveIdleVisual
    {
        #region Prefabs for ability

        [Header("Prefabs")]
        [SerializeField]
        protected Transform iconGlowPrefab;

        [SerializeField]
        protected Transform centrPrefab;

        [SerializeField]
        protected Transform damagePrefab;
        #endregion

        #region Delay after use skill and process before damage animation
        [Header("Delays")]
        [SerializeField]
        private float delayBeforeDamage;

        /// <summary>
        /// Delay bitween damage calls based effect list count.
        /// </summary>
        [SerializeField]
        protected float[] damageDelays;
        #endregion

        #region Offset values
        [Header("Offsets")]
        [SerializeField]
        private float centrYOffset;
        #endregion

        [Header("Misc")]
        [SerializeField]
        private bool rotateIconTowards;

        [SerializeField]
        private float initialZRotation;

        #region Animation time values
        /// <summary>
        /// Delay after skill use and process after complite animation time.
        /// </summary>
        [SerializeField]
        protected float animationTotalTime = 4.0f;
        #endregion

        [System.NonSerialized]
        public Vector3 EndPoint;

        [System.NonSerialized]
        public bool IsMainEffect ;

        [System.NonSerialized]
        public int Index;

        public HeroIcon CasterHero { get; set; }

        public List<HeroIcon> AffectedHeroes { get; set; }
        protected override void OnShow()
        {
            base.OnShow();
            if (IsMainEffect)
            {
                if (CasterHero != null)
                {
                    // Without a caster, Point keeps its earlier value.
                    Point = AbilityVisual.PositionOfHeroIcon(CasterHero);
                }

                Vector3 start = Point;
                start.z += depthOffset;
                
                // When enabled, the glow is turned toward the world origin.
                Quaternion rotation = rotateIconTowards ? GetRotationToPosition(start, Vector3.zero) : Quaternion.identity;
                BuildContainerBase(start, iconGlowPrefab, rotation);
                // The centre effect has a fixed position: x and z are zero and only y is
                // configurable.
                Vector3 centr = new Vector3(0.0f, centrYOffset, 0.0f);
                BuildContainer(centr, centrPrefab);                                     
            }

            // Index picks this instance's extra delay, e.g. delayBeforeDamage 0.5 and
            // damageDelays[2] = 0.3 give damage at 0.8 s; an Index outside damageDelays throws
            // here.
            StartCoroutine(InvokeWithDelay(delayBeforeDamage + damageDelays[Index], CreateDamage));
            StartCoroutine(DeactivateWithDelay(animationTotalTime));
        }

        private Quaternion GetRotationToPosition(Vector3 pos, Vector3 EndPoint)
        {
            Vector3 newPos = EndPoint - pos;

            // The direction's z is replaced by pos.z itself, not by the z difference.
            newPos = new Vector3(newPos.x, newPos.y, pos.z);

            // Only the resulting z angle is kept, and initialZRotation is added to it.
            Vector3 rotation = Quaternion.LookRotation(newPos, -Vector3.forward).eulerAngles;

            rotation.x = 0;
            rotation.y = 0;
            rotation.z += initialZRotation;

            return Quaternion.Euler(rotation);
        }

        private void CreateDamage()
        {
            Quaternion rotation = Quaternion.Euler(0, 180, 180);
            BuildContainerBase(EndPoint, damagePrefab, rotation);

        }

        private IEnumerator InvokeWithDelay(float delay, System.Action invokable)
        {
            yield return new WaitForSeconds(delay);
            invokable();
        }

        private IEnumerator DeactivateWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);

            DestroyContainers();
            OnDeactivate();
        }
    }
}
