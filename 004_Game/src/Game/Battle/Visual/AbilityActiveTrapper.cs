/*
 * Plays a trap strike: a glow over the caster's icon, one damage effect near DamagePoint, and a
 * sword that appears and slides horizontally to x zero. Each piece is built inactive and switched
 * on by a delayed coroutine. After animationTotalTime the containers are destroyed and the visual
 * deactivates.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveTrapper : AbilityActiveIdleVisual
    {
        [SerializeField][Header("Prefabs")] 
        protected Transform iconGlowPrefab;
        [SerializeField]
        protected Transform swordPrefab;
        [SerializeField]
        protected Transform damagePrefab;
        
        [SerializeField]
        private float delayBeforeDamage;
        
        [SerializeField][Header("Offsets")] 
        private float damageOffset;
        
        [SerializeField][Header("Delays")] 
        private float iconGlowDelay = 0.2f;
        [SerializeField]
        private float swordDelay = 0.2f;
        [SerializeField][Header("Misc")] 
        private float swordOriginalX = -1.3f;
        [SerializeField]
        private float swordTweenDelay = 0.2f;
        [SerializeField]
        private float swordTweenTime = 0.2f;
        [SerializeField]
        private float delaysOffset = -0.2f;
        
        [SerializeField]
        protected float animationTotalTime = 4.0f;
        
        public HeroIcon CasterHero { get; set; }
        public List<HeroIcon> AffectedHeroes { get; set; }
        public Vector3 DamagePoint { get; set; }
        protected override void OnShow()
        {
            base.OnShow();
            if (CasterHero != null) Point = PositionOfHeroIcon(CasterHero);

            var point1 = Point;
            point1.z += depthOffset;

            var glow1 = BuildContainer(point1, iconGlowPrefab);
            SheduleObjectAnimation(glow1, iconGlowDelay);

            Vector3 point2 = DamagePoint;
            // The damage effect is shifted up by damageOffset for an enemy and down otherwise.
            // With damageOffset 0.5, an enemy's effect sits 0.5 above DamagePoint.
            point2 += isEnemy ? damageOffset*Vector3.up : -damageOffset*Vector3.up;
            var damage=BuildContainer(point2, damagePrefab);
            SheduleObjectAnimation(damage, delayBeforeDamage);


            var swordOriginX = swordOriginalX;

            // With Point.x 2 and the default swordOriginalX of -1.3 the sword starts at x 3.3. The
            // tween begins after swordDelay plus swordTweenDelay and ends at x 0.
            var point3 = new Vector3(Point.x - swordOriginX, 0, point1.z + 2f); 
            var sword1 = BuildContainer(point3, swordPrefab);
            sword1.position = point3;
            if (isEnemy)
            {
                // Flipping the y scale mirrors the sword vertically on the enemy side.
                sword1.localScale = new Vector3(1, -1, 1);
            }
            SheduleObjectAnimation(sword1, swordDelay);
            StartCoroutine(TweenSwordPosition(sword1, swordTweenDelay + swordDelay, 0, swordTweenTime));

            StartCoroutine(DeactivateWithDelay(animationTotalTime));
        }
        
         /// <summary>
         /// Moves only x, linearly from where the sword stands after the wait to originalX. It then
         /// sets x exactly so the last frame cannot fall short.
         /// </summary>
         private IEnumerator TweenSwordPosition(Transform sword, float delay, float originalX, float tweenTime)
		{
			yield return new WaitForSeconds(delay);

			var time = 0f;
			var startX = sword.position.x;
			while (time <= tweenTime)
			{
				var t = Mathf.Min(time / tweenTime, 1f);
				var pos = sword.position;
				pos.x = startX + (originalX - startX) * t;
				sword.position = pos;

				time += Time.deltaTime;

				yield return null;
			}

			var endPos = sword.position;
			endPos.x = originalX;
			sword.position = endPos;
		}

		/// <summary>
		/// Deactivates the object now and reactivates it after delay minus delaysOffset; the
		/// default -0.2 adds 0.2 seconds.
		/// </summary>
		private void SheduleObjectAnimation(Transform obj, float delay, bool nonUI = false)
		{
			obj.gameObject.SetActive(false);
			
			StartCoroutine(InvokeWithDelay(delay - delaysOffset, () => obj.gameObject.SetActive(true)));
		}

		private IEnumerator InvokeWithDelay(float delay, System.Action invokable)
		{
			yield return new WaitForSeconds(delay);
			
			invokable?.Invoke();
		}

		/// <summary>
		/// WaitForSeconds counts scaled game time, so the total runs longer or shorter with
		/// Time.timeScale.
		/// </summary>
		private IEnumerator DeactivateWithDelay(float delay)
		{
			yield return new WaitForSeconds(delay);

			DestroyContainers();

			base.OnDeactivate();
		}
        
    }
}
