/*
 * Shows a travelling projectile between two points. Prepare depth-shifts both endpoints, builds
 * the icon and the optional start effect at the start, and starts one timer of effectTotalTime
 * seconds. FlyStart builds the flying object that Fly moves, and FlyEnd builds the damage object
 * at the end. Only that timer tears things down, through DestroyContainers and OnDeactivate.
 */
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveStartFlyDamageVisual : AbilityActiveP2PVisual
    {

        [SerializeField]
        protected Transform iconPrefab;
        [SerializeField]
        protected Transform startEffectPrefab;
        [SerializeField]
        protected Transform flyPrefab;
        [SerializeField]
        protected Transform damagePrefab;

        [SerializeField]
        protected float effectTotalTime = 4f;

        protected Transform fly;

        protected override void Prepare()
        {
            base.Prepare();
            Vector3 start = StartPoint;
            start.z += depthOffset;
            StartPoint = start;
            Vector3 end = EndPoint;
            end.z += depthOffset;
            EndPoint = end;
            Transform icon = BuildContainer(StartPoint, iconPrefab, false);
            if (startEffectPrefab != null)
            {
                Transform startEffect = BuildContainer(StartPoint, startEffectPrefab, false);
            }

            StartCoroutine(DeactivateWithDelay(effectTotalTime));
        }

        protected override void FlyStart()
        {
            base.FlyStart();
            fly = BuildContainer(StartPoint, flyPrefab, false);
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
            // fly is assigned only in FlyStart, so this relies on FlyStart having run first,
            // including when OnEffectCancel calls it.
            fly.position = position;
        }

        /// <summary>
        /// base.FlyEnd is not called here. The damage object stays until the Prepare timer destroys
        /// the containers.
        /// </summary>
        protected override void FlyEnd()
        {
            Transform damage = BuildContainer(EndPoint, damagePrefab, false);
        }

        private IEnumerator DeactivateWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DestroyContainers();
            
            OnDeactivate();
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }

    }
}
