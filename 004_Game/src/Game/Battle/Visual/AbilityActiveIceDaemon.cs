/*
 * Shows one shot of an ice shell from StartPoint toward EndPoint, both set by the caller. OnShow
 * spawns the cast hero only for shot 0 and schedules three steps on this component. The shell
 * appears after shellCreateDelay and the damage effect at EndPoint after
 * delayBeforePlayDamageAnimation. After animationLength the containers are destroyed and
 * OnDeactivate is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HAPClient;

namespace Game.Battle.Visual
{
    public class AbilityActiveIceDaemon : AbilityActiveIdleVisual
    {
        [Header("Prefabs")]
        [SerializeField] Transform castHeroPrefab;
        [SerializeField] Transform shellPrefab;
        [SerializeField] Transform damageEffectPrefab;

        [Header("Delays")]
        [SerializeField] float shellCreateDelay;
        [SerializeField] float castHeroXOffset = 0f;
        [SerializeField] float castHeroYOffset = 0f;
        [SerializeField] float damageXOffset = 0f;
        [SerializeField] float damageYOffset = 0f;

        /// <summary>
        /// Plain positions set by the caller before showing; they are not saved with the object.
        /// </summary>
        [NonSerialized]
        public Vector3 StartPoint, EndPoint;

        [SerializeField] private float animationLength = 5f;

        [Header("Offsets")]
        [SerializeField] private float shellSideCorrection = 1f;

        public int ShotIndex { get; set; }

        protected override void OnShow() 
        {
            base.OnShow();

            // The shell is also built here, so it shares the cast hero's offsets.
            Vector3 startPos = new Vector3(StartPoint.x + castHeroXOffset, StartPoint.y + castHeroYOffset, StartPoint.z + depthOffset);

            if (ShotIndex == 0)
                BuildContainer(startPos, castHeroPrefab, true);

            StartCoroutine(ClientUtils.ActWithDelay(shellCreateDelay,
                                                       delegate
                                                       {
                                                           // shell
                                                           Transform shellContainer = BuildContainer(startPos, shellPrefab);
                                                           shellContainer.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI * 0.5f);
                                                           float angle = shellContainer.rotation.eulerAngles.z;
                                                           // Stretches the shell along its local y by 1/cos of
                                                           // its z angle. At 60 degrees cos is 0.5 and the
                                                           // scale is 2; the value grows without bound as the
                                                           // angle nears 90 degrees.
                                                           shellSideCorrection = 1 / Mathf.Cos(angle * Mathf.PI / 180);

                                                           // The z scale is 0, which flattens the shell; an
                                                           // enemy shot flips it along y.
                                                           Vector3 scaleV = new Vector3(1f, shellSideCorrection, 0f);
                                                           if(isEnemy)
                                                              scaleV.y = -scaleV.y;

                                                           shellContainer.localScale = scaleV;
                                                       }));

            StartCoroutine(ClientUtils.ActWithDelay(delayBeforePlayDamageAnimation,
                                                       delegate
                                                       {
                                                           Vector3 damagePosition = new Vector3(EndPoint.x + damageXOffset, EndPoint.y + damageYOffset, EndPoint.z + depthOffset);
                                                           // The damage effect keeps the prefab's own rotation
                                                           // and does not depend on ShotIndex.
                                                           BuildContainerBase(damagePosition, damageEffectPrefab,
                                                                              damageEffectPrefab.rotation);
                                                       }));

            StartCoroutine(DeactivateWithDelay(animationLength));
        }

        IEnumerator DeactivateWithDelay(float delay)
        {
            while (delay > 0)
            {
                // Counts down scaled frame time; a delay of zero or less cleans up on the first
                // step.
                delay -= Time.deltaTime;
                yield return null;
            }


            DestroyContainers();

            // keep before OnDeactivate
            OnDeactivate();
        }
    }
}
