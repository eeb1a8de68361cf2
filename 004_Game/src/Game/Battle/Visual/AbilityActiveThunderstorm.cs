/*
 * Shows one thunderstorm hit between StartPoint and EndPoint, which must be assigned before OnShow
 * runs. Only the shot with ShotIndex zero builds the caster effect. Every shot builds a damage
 * effect at the offset end point after the inherited delay. After animationLength seconds the
 * containers are destroyed and the visual deactivates.
 */
using System;
using System.Collections;
using HAPClient;
using JetBrains.Annotations;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveThunderstorm : AbilityActiveIdleVisual
    {
        [Header("Prefabs")]
        [SerializeField]
        Transform castHeroPrefab;
        
        [SerializeField]
        Transform damageEffectPrefab;

        [Header("Delays")]
        [Header("Offsets")]
        [SerializeField]
        float castHeroXOffset=0;

        [SerializeField]
        float castHeroYOffset;
        
        [SerializeField]
        float damageXOffset=0;

        [SerializeField]
        float damageYOffset;

        [NonSerialized]
        public Vector3 StartPoint;
        [NonSerialized]
        public Vector3 EndPoint;

        [SerializeField]
        float animationLength = 5.0f;

        public int ShotIndex { get; set; }

        protected override void OnShow()
        {
            base.OnShow();
            
            if (ShotIndex == 0)
            {
                var point1 = new Vector3(StartPoint.x + castHeroXOffset, StartPoint.y + castHeroYOffset, StartPoint.z + depthOffset);
                var caster = BuildContainer(point1, castHeroPrefab);
            }
            
           
                StartCoroutine(ClientUtils.ActWithDelay(delayBeforePlayDamageAnimation, () =>
                {
                    var point2 = new Vector3(EndPoint.x + damageXOffset, EndPoint.y + damageYOffset, EndPoint.z + depthOffset);
                    // The damage effect keeps the prefab's own rotation.
                    var damageEffect = BuildContainerBase(point2, damageEffectPrefab, damageEffectPrefab.rotation);
                }));

            StartCoroutine(DeactivateWithDelay(animationLength));
        }

        /// <summary>
        /// Counts down by frame time instead of using WaitForSeconds; a delay of zero or less
        /// finishes without waiting a frame.
        /// </summary>
        IEnumerator DeactivateWithDelay(float delay)
        {
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            DestroyContainers();
            OnDeactivate();
        }
    }
}
