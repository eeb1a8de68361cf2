/*
 * Plays a spear strike from a caster hero toward a target. Each instance offsets the inherited
 * flight points, only the main instance shows the caster hero effect, and ShotIndex staggers when
 * its spear leaves. When flight starts, a damage effect is placed near the target. Animations and
 * the timed teardown run on a coroutine host made in Prepare, so they continue independently of
 * the fly coroutine and end after animationLength.
 */
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveOldGod : AbilityActiveP2PVisual
    {
        [Header("Prefabs")]
        [SerializeField]
        private Transform castHeroPrefab;
        
        [SerializeField]
        private Transform castHeroPrefabEnemy;
        
        [SerializeField]
        private Transform damageEffectPrefab;
        
        [Header("Delays")]
        [SerializeField]
        private float damageDelay;

        [SerializeField]
        private float damageDelayEnemyAttack;
        
        [Header("Offsets")]
        [SerializeField]
        private float castHeroXOffset;

        [SerializeField]
        private float castHeroYOffset;

        [SerializeField]
        private float castHeroYEnemyShift;

        [SerializeField]
        private float spearPeakOffset;

        [SerializeField]
        private float damageXOffset;

        [SerializeField]
        private float damageYOffset;

        [SerializeField]
        private float spearFlyInterval = 0.15f;

        [SerializeField]
        private float animationLength = 5f;

        [Header("Misc")]
        [SerializeField]
        private bool castHeroNonUi;
        
        [SerializeField]
        private bool invertIconOnEnemy;

        private CoroutineHost coroutiner;

        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

        private Transform shell;
        private Transform castHero;

        private Transform damageEffect;
        private float startDelay;
        private int castHeroSibling = 0;

        private Vector3 damageEndPoint = Vector3.zero;

        public bool IsMainEffect { get; set; }

        public int ShotIndex { get; set; }

        public bool IsPlayerAttack { get; set; }

        protected override void Prepare()
        {
            base.Prepare();
            Vector3 temp;

            temp = StartPoint;
            temp.x += castHeroXOffset;
            // When IsPlayerAttack is false, the start also moves by castHeroYEnemyShift in y.
            temp.y += IsPlayerAttack ? castHeroYOffset : castHeroYOffset + castHeroYEnemyShift;
            temp.z += depthOffset;
            StartPoint = temp;

            // The end is pushed past the target along the flight direction by spearPeakOffset. A
            // shifted start (0, 0), target (0, 4) and offset 1 give an end of (0, 5).
            Vector2 tempEP = EndPoint;
            Vector2 peakOffset = ((EndPoint - StartPoint).normalized * spearPeakOffset);
            tempEP += peakOffset;

            temp = EndPoint;

            // Damage is placed at the unshifted target plus its offsets, at the shifted end's
            // depth.
            damageEndPoint.x = temp.x + damageXOffset;
            damageEndPoint.y = temp.y + damageYOffset;

            
            temp.x = tempEP.x;
            temp.y = tempEP.y;
            temp.z += depthOffset;
            EndPoint = temp;


            damageEndPoint.z = temp.z;

            var coroutinerObj = new GameObject("coroutiner");
            coroutiner = coroutinerObj.AddComponent<CoroutineHost>();

            PlaceObjectInSelf(coroutinerObj, true);

            if (IsMainEffect)
            {
                // The enemy prefab is used only when isEnemy is set and that prefab is assigned.
                Transform prefabCastHero = isEnemy && castHeroPrefabEnemy != null ? castHeroPrefabEnemy : castHeroPrefab;
                
                castHero = BuildContainer(StartPoint, prefabCastHero, castHeroNonUi);

                // A 180° turn about z flips the caster hero on enemy casts when invertIconOnEnemy
                // is on.
                if (invertIconOnEnemy && isEnemy)
                {
                    var eulerAngles = new Vector3(0, 0, 180);
                    castHero.rotation = Quaternion.Euler(eulerAngles);
                }

                grabber.GrabAnimationsFromObject(castHero.gameObject, true);
            }

                
            if (castHero != null && castHeroSibling == 0)
            {
                castHeroSibling = castHero.GetSiblingIndex();
            }

            // Non-main instances have grabbed nothing from this instance's grabber.
            grabber.PlayGrabbedAnimations(coroutiner, 1, -1);

            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));

            // The start wait is the side's damage delay plus one spearFlyInterval per shot index.
            // For example, damageDelay 0.3 and ShotIndex 3 give 0.75 s before delayBeforeFly
            // begins.
            var tempDelay = isEnemy ? damageDelayEnemyAttack : damageDelay;
            startDelay = tempDelay + spearFlyInterval * ShotIndex;
        }

        protected override bool Wait()
        {
            startDelay -= Time.deltaTime;

            bool needWait = startDelay > 0;

            return needWait;
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            damageEffect = BuildContainerBase(damageEndPoint, damageEffectPrefab, damageEffectPrefab.rotation, false);
        }

        /// <summary>
        /// Removes the built containers and deactivates, then destroys the host object that runs
        /// this coroutine.
        /// </summary>
        private IEnumerator DeactivateWithDelay(float delay)
        {
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            DestroyContainers();
            OnDeactivate();
            
            Destroy(coroutiner.gameObject);
        }

        /// <summary>
        /// Cancelling deactivates through the base, then calls Fly with EndPoint and FlyEnd, so
        /// fly-end listeners still fire.
        /// </summary>
        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }
    }
}
