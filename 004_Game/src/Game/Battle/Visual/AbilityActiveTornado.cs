/*
 * Sends a tornado shell from the caster toward the target along the inherited point-to-point
 * flight. Prepare sets the offset start, an end point pushed along the flight direction by
 * shellPeakOffset, and a separate damage point. It then starts a deactivation timer on a child
 * coroutine host. Wait holds each shot back by its staggered delay before building the shell, Fly
 * moves the shell, and FlyEnd or a cancel builds the damage effect.
 */
namespace Game.Battle.Visual
{
    using System.Collections;
    using HAPClient;
    using UnityEngine;

    public class AbilityActiveTornado : AbilityActiveP2PVisual
    {
        [Header("Prefabs")]
        [SerializeField]
        Transform castHeroPrefab;
        
        [SerializeField]
        Transform shellPrefab;
        
        [SerializeField]
        Transform damageEffectPrefab;

        [Header("Offsets")]
        [SerializeField]
        float castHeroXOffset=0;

        [SerializeField]
        float castHeroYOffset;

        [SerializeField]
        float shellPeakOffset=2.0f-2;

        [SerializeField]
        float damageXOffset=0;

        [SerializeField]
        float damageYOffset;

        CoroutineHost coroutiner;
        Transform     shell, castHero, damageEffect;

        float startDelay;
        int   castHeroSibling;
        [SerializeField]
        float shellFlyInterval = 0.15f;
        [SerializeField]
        float animationLength = 5.0f;
        [Header("Delays")]
        [SerializeField]
        float shellCreateDelay = 1.5f;

        AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
        Vector3 damageEndPoint = Vector3.zero;
        
        public bool IsMainEffect { get; set; }
        public int  ShotIndex    { get; set; }

        public bool IsPlayerAttack { get; set; }

        protected override void Prepare()
        {
            base.Prepare();

            Vector3 point;
            point = StartPoint;
            point.x += (IsPlayerAttack ? castHeroXOffset : castHeroXOffset);
            point.y += (IsPlayerAttack ? castHeroYOffset : castHeroYOffset);
            point.z += depthOffset;
            StartPoint = point;

            // The end is extended along the normalized start-to-end direction in x and y only.
            // With direction (1,0) and shellPeakOffset 0.5, the end moves 0.5 further along x.
            Vector2 goal1 = EndPoint,
                    goal2 = (Vector2) ((EndPoint - StartPoint).normalized * shellPeakOffset);

            goal1 += goal2;

            // The damage point is read from the end before it is overwritten. The damage effect
            // therefore lands at the unshifted end plus its own offsets, sharing only the depth.
            point = EndPoint;
            damageEndPoint.x = point.x + damageXOffset;
            damageEndPoint.y = point.y + damageYOffset;
            point.x = goal1.x;
            point.y = goal1.y;
            point.z += depthOffset;
            EndPoint = point;
            damageEndPoint.z = point.z;

            // Deactivation runs on this child host, and the host is destroyed at the end of that
            // coroutine.
            var coroutinerHost = new GameObject("coroutiner");
            coroutiner = coroutinerHost.AddComponent<CoroutineHost>();
            PlaceObjectInSelf(coroutinerHost, true);

            // Only the main effect builds the caster effect and grabs its animations for playback.
            if (IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab);
                grabber.GrabAnimationsFromObject(castHero.gameObject);
            }

            if (castHero != null && castHeroSibling == 0)
            {
                castHeroSibling = castHero.GetSiblingIndex();
            }

            grabber.PlayGrabbedAnimations(coroutiner);

            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));
            // Shots are staggered: with the defaults, shot 2 waits 1.5 + 0.15 * 2 = 1.8 seconds.
            startDelay = (shellCreateDelay + shellFlyInterval * ShotIndex);
        }

        /// <summary>
        /// Returns true while the stagger delay is still running. On a call where it has run out,
        /// the shell is built at the start and rotated to face the end.
        /// </summary>
        protected override bool Wait()
        {
            startDelay -= Time.deltaTime;
            var result = startDelay > 0;
            if (!result)
            {
                shell = BuildContainer(StartPoint, shellPrefab);
                shell.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -1.5707965f);
            }

            return result;
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
            if (shell != null)
                shell.position = position;
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();
            damageEffect = BuildContainer(damageEndPoint, damageEffectPrefab, true);
        }

        IEnumerator DeactivateWithDelay(float delay)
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
        /// Cancelling snaps the shell to the end and builds the damage effect at once.
        /// </summary>
        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }
    }
}
