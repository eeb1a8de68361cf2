/*
 * Plays a boss volley over a list of hero icons without any flight. For each icon, OnShow
 * schedules an icon container at the offset hero position after iconInterval * index. It also
 * schedules a damage container after damageDelay plus the same stagger. A separate timer tears
 * everything down after animationLength. Damage for index 0 lands at Target's x, later indices use
 * their own hero's x, and every hit uses Target's height and depth.
 */
namespace Game.Battle.Visual
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class AbilityActiveBossCannon : AbilityActiveIdleVisual
    {
        [Header("Prefabs")]
        [SerializeField]
        private Transform iconPrefab;
        [SerializeField]
        private Transform damageEffectPrefab;
        [Header("Delays")]
        [SerializeField]
        private float iconInterval;
        [SerializeField]
        private float damageDelay;
        [Header("Offsets")]
        [SerializeField]
        private float castHeroXOffset;
        [SerializeField]
        private float castHeroYOffset;
        [SerializeField]
        private float damageXOffset;
        [SerializeField]
        private float damageYOffset;
        [SerializeField]
        private float animationLength = 5;
        [System.NonSerialized]
        public Vector3 Target;
        /// <summary>
        /// Must be set before OnShow, which iterates over it; an empty list schedules only the
        /// teardown.
        /// </summary>
        [System.NonSerialized]
        public List<HeroIcon> HeroIcons;
        [Header("Misc")]
        [SerializeField]
        private string DamageTrigger = string.Empty;
        private Vector3 damageEndPoint = Vector3.zero;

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
                // Each iteration declares its own HeroPoint, so each delayed lambda captures that
                // icon's shifted position and not the last one.
                HeroPoint = heroPoint;
                ShotIndex = i;
                // For example, with iconInterval 0.2 the icons appear at 0, 0.2 and 0.4 s.
                StartCoroutine(StartWithDelay(iconInterval * ShotIndex, () =>
                {
                    var instance = Instantiate(iconPrefab, HeroPoint, Quaternion.identity);

                    BuildContainerBaseWithoutInit(HeroPoint, instance);
                    if (DamageTrigger.Length > 0)
                    {
                        var animator = instance.GetComponent<Animator>();

                        if (animator != null)
                        {
                            animator.SetTrigger(DamageTrigger);
                        }
                    }
                }));
                // The index is passed by value as an argument, so each delayed BuildDamage call
                // gets its own hero; each hit lands damageDelay after its icon.
                StartCoroutine(StartWithDelayAndIndex(damageDelay + iconInterval * ShotIndex, BuildDamage, i));
            }
            StartCoroutine(StartWithDelay(animationLength, Deactivate));
        }

        private void BuildDamage(int i)
        {
            // damageEndPoint is a shared field that is overwritten on each call; as a Vector3 it
            // is passed by value, so earlier containers keep their own positions.
            damageEndPoint.x = i == 0 ? Target.x : HeroIcons[i].Position.x;
            damageEndPoint.x += damageXOffset;
            damageEndPoint.y = Target.y + damageYOffset;
            damageEndPoint.z = Target.z + depthOffset;
            BuildContainer(damageEndPoint, damageEffectPrefab);
        }

        private IEnumerator StartWithDelayAndIndex(float delay, System.Action<int> deactivate, int index)
        {
            yield return new WaitForSeconds(delay);
            deactivate(index);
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
