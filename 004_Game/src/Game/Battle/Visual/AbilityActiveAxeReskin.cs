/*
 * Throws a projectile from caster to target. Prepare derives its own offset start and end points,
 * spawns the caster effect for the first shot only, and staggers the launch of each shot. When the
 * delay runs out, Wait creates the projectile aimed at the end point; Fly moves it, and FlyEnd
 * spawns the damage effect at that end point.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveAxeReskin : AbilityActiveP2PVisual
    {
        #region Prefabs

        [Header("Prefabs")]
        [SerializeField]
        Transform castHeroPrefab;

        [SerializeField]
        Transform shellPrefab;

        [SerializeField]
        Transform damageEffectPrefab;
        #endregion

        #region Delays

        [Header("Delays")]
        [SerializeField]
        private float shellCreateDelay = 1.5f;

        [SerializeField]
        private float shellFlyInterval = 0.15f;
        #endregion

        #region Offsets

        [Header("Offsets")]
        [SerializeField]
        private float castHeroXOffset;

        [SerializeField]
        private float castHeroYOffset;

        [SerializeField]
        private float shellPeakOffset;

        [SerializeField]
        private float damageXOffset;

        [SerializeField]
        private float damageYOffset;
        #endregion

        private Transform shell;

        private float startDelay;

        public int ShotIndex { get; set; }

        public bool IsPlayerAttack { get; set; }


        /// <summary>
        /// Offset copies of StartPoint and EndPoint; this class leaves the inherited points
        /// unchanged.
        /// </summary>
        private Vector3 Start;
        private Vector3 End;

        protected override void Prepare()
        {
            base.Prepare();

            Start.x = StartPoint.x + castHeroXOffset;
            Start.y = StartPoint.y + castHeroYOffset;
            Start.z = StartPoint.z + depthOffset;

            End.x = EndPoint.x + damageXOffset;
            End.y = EndPoint.y + damageYOffset;
            End.z = EndPoint.z + depthOffset;

            // End is pushed further along the direction from Start to the unshifted target by
            // shellPeakOffset.
            End += (EndPoint - Start).normalized * shellPeakOffset;

            // Only the first shot (index 0) spawns the caster effect.
            if (ShotIndex == 0)
            {
                BuildContainerBase(Start, castHeroPrefab, castHeroPrefab.localRotation);
            }

            // Shots launch one after another; e.g. 1.5 + 0.15 × 3 = 1.95 s for ShotIndex 3.
            startDelay = shellCreateDelay + shellFlyInterval * ShotIndex;                               
        }


        protected override bool Wait()
        {
            startDelay -= Time.deltaTime;
            bool wait = startDelay > 0.0f;

            if (!wait)
            {
                // The shell is created when the countdown runs out and is turned to face End, with
                // an extra -90 degrees passed in radians.
                shell = BuildContainer(Start, shellPrefab);                
                shell.rotation = Quaternion2DHelper.RotationWithDirection(End - Start, -90 * Mathf.Deg2Rad);
            }

            return wait;
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
            // No shell exists before the countdown ends, so until then only the base flight step
            // runs.
            if (shell != null)
                shell.position = position;
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();
            BuildContainer(End, damageEffectPrefab);                                             
        }

        private System.Collections.IEnumerator DeactivateWithDelay(float delay)
        {
            while (delay > 0.0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            DestroyContainers();
            OnDeactivate();
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            // Cancel moves the shell straight to End and spawns the damage effect.
            Fly(End);
            FlyEnd();
        }
    }
}
