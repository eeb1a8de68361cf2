/*
 * Staggers spear shots from a caster toward a target. Prepare offsets the path, builds the caster
 * figure and grabs its animations for the main effect, plays the grabbed animations, and starts a
 * fixed lifetime timer. Wait then holds each shot back. When the delay runs out, it builds the
 * spear and picks a mirrored shoot animation from a hero-by-shot table. A child coroutine host
 * runs both the animations and the timer, and it is destroyed with the containers at the end.
 */
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveDaughterEarth : AbilityActiveP2PVisual
    {
        [Header("Prefabs")]
        [SerializeField]
        private Transform castHeroPrefab;
        [SerializeField]
        private Transform spearPrefab;

        [Header("Offsets")]
        [SerializeField]
        private float castHeroXOffset;
        [SerializeField]
        private float castHeroYOffset;
        [SerializeField]
        private float spearPeakOffset;

        [SerializeField]
        private float spearFlyInterval = 0.15f;
        [SerializeField]
        private float animationLength = 5f;

        [Header("Delays")]
        [SerializeField]
        private float spearCreateDelay = 1.5f;

        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

        
        AbilityActiveVisual.CoroutineHost coroutiner;
        private Transform shell;
        private Transform castHero;
        private Transform damageEffect;


        float startDelay;
		int castHeroSibling;
		Vector3 originalEndPoint = Vector3.zero;

		/// <summary>
		/// Indexed as [HeroIndex, ShotIndex], both from 0 to 3. A negative entry mirrors the spear
		/// on x, and its absolute value names the Shoot trigger.
		/// </summary>
		readonly int[,] ShootMatrix = new int[,] {
			{ -1, -2, -3, -4 },
			{  2,  1, -2, -3 },
			{  3,  2,  1, -2 },
			{  4,  3,  2,  1 }
		};

		public bool IsMainEffect { get; set; }
		public int ShotIndex { get; set; }
		public bool IsPlayerAttack { get; set; }
		public int HeroIndex { get; set; }

		protected override void Prepare()
        {
            base.Prepare();
            var startPoint = StartPoint;
            startPoint.x += IsPlayerAttack ? castHeroXOffset : castHeroXOffset ;
            startPoint.y += IsPlayerAttack ? castHeroYOffset : castHeroYOffset;
            startPoint.z += depthOffset;
            StartPoint = startPoint;

            var offset = (Vector2)EndPoint;
            // The end is pushed past the target along the flight direction by spearPeakOffset,
            // while originalEndPoint keeps the target's x and y with the shifted depth.
            var arrowOffset = (Vector2)((EndPoint - StartPoint).normalized * spearPeakOffset);
            offset += arrowOffset;
            var endPoint = EndPoint;
            originalEndPoint.x = endPoint.x;
            originalEndPoint.y = endPoint.y;
            endPoint.x = offset.x;
            endPoint.y = offset.y;
            endPoint.z += depthOffset;
            EndPoint = endPoint;
            originalEndPoint.z = endPoint.z;

            var coroutinerGO = new GameObject("coroutiner");
			coroutiner = coroutinerGO.AddComponent<AbilityActiveVisual.CoroutineHost>();
			PlaceObjectInSelf(coroutinerGO, true);
			// Only the main effect builds the caster figure and grabs its animators.
			if (IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab);

				grabber.GrabAnimationsFromObject(castHero.gameObject);
			}
            // castHeroSibling is recorded once, while it is still zero.
            if (castHero != null && castHeroSibling == 0)
            {
                castHeroSibling = castHero.GetSiblingIndex();
            }

			grabber.PlayGrabbedAnimations(coroutiner);
			// Lifetime is counted on the host from Prepare, not from the shot.
			coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));

			// Example: with the defaults, ShotIndex 2 waits 1.5 + 0.15 × 2 = 1.8 seconds.
			startDelay = spearCreateDelay + spearFlyInterval * ShotIndex;
        }

        protected override bool Wait()
        {
			// Counts down by frame time. The call that takes it to zero or below builds the spear
			// and returns false.
			startDelay -= Time.deltaTime;
			bool wait = startDelay > 0;
			if (!wait)
            {
				shell = BuildContainer(StartPoint, spearPrefab);
				// Example: HeroIndex 1 and ShotIndex 2 read -2, so the spear is mirrored on x and
				// gets the trigger Shoot 2.
				var animationID = ShootMatrix[HeroIndex, ShotIndex];
				if (animationID < 0)
                {
					Vector3 scale = shell.localScale;
					scale.x *= -1;
					shell.localScale = scale;
					animationID = -animationID;
				}
				// Enemy casts are also mirrored on y.
				if (!IsPlayerAttack)
				{
					Vector3 scale = shell.localScale;
					scale.y *= -1;
					shell.localScale = scale;
				}

				// Only the first Animator found under the spear gets the trigger.
				var shellAnimation = shell.GetComponentsInChildren<Animator>()[0];
				if (shellAnimation != null)
				{
					shellAnimation.SetTrigger("Shoot " + animationID);
				}
			}
			return wait;			
        }

        private IEnumerator DeactivateWithDelay(float delay)
        {
            while (delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
            DestroyContainers();
            OnDeactivate();
            Object.Destroy(coroutiner.gameObject);
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }
    }
}
