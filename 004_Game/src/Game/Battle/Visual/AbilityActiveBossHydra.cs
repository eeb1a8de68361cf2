/*
 * Shows a staggered set of icons over every hero in HeroIcons and then removes them. OnShow
 * schedules one icon per hero at its offset position, timed by iconOrder, plus a teardown of all
 * containers after animationLength.
 */
namespace Game.Battle.Visual
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class AbilityActiveBossHydra : AbilityActiveIdleVisual
    {
        [Header("Prefabs")]
        [SerializeField]
        private Transform iconPrefab;
        [Header("Delays")]
        [SerializeField]
        private float iconInterval;
        [Header("Offsets")]
        [SerializeField]
        private float castHeroXOffset;
        [SerializeField]
        private float castHeroYOffset;
        [SerializeField]
        private float animationLength = 5;
        [System.NonSerialized]
        public Vector3 Target;
        /// <summary>
        /// Must be set before OnShow; an empty list schedules only the teardown.
        /// </summary>
        [System.NonSerialized]
        public List<HeroIcon> HeroIcons;
        [SerializeField]
        private int[] iconOrder = {1, 2, 3, 4 };

        public bool IsMainEffect { get; set; }
        public int ShotIndex { get; set; }
        public bool IsPlayerAttack { get; set; }

        protected override void OnShow()
        {
            for (int i = 0; i < HeroIcons.Count; i++)
            {
                var HeroPoint = HeroIcons[i].Position;
                var heroPoint = HeroPoint;
                heroPoint.x += castHeroXOffset;
                heroPoint.y += castHeroYOffset;
                heroPoint.z += depthOffset;
                // A new local is created on each iteration, so each delayed lambda keeps its own
                // position.
                HeroPoint = heroPoint;
                ShotIndex = i;
                StartCoroutine(StartWithDelay(iconInterval * (iconOrder[ShotIndex] - 1), () =>
                {
                    var instance = Instantiate(iconPrefab, HeroPoint, Quaternion.identity);

                    BuildContainerBaseWithoutInit(HeroPoint, instance);
                }));
            }
            StartCoroutine(StartWithDelay(animationLength, Deactivate));
        }

        private IEnumerator StartWithDelay(float delay, System.Action deactivate)
        {
            yield return new WaitForSeconds(delay);
            deactivate();
        }

        private void Deactivate()
        {
            DestroyContainers();
            OnDeactivate();
        }
    }
}
