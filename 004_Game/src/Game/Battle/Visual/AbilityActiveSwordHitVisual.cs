/*
 * Plays a sword-strike effect: a glow over the caster's icon, a sword that appears and slides
 * horizontally to x zero, and a damage structure for each affected hero. Each damage structure has
 * rays and three lines that switch on after their own delays. Every piece is created inactive and
 * switched on by a delayed coroutine. After animationTotalTime, all containers and damage
 * structures are destroyed before the visual deactivates.
 */
namespace Game.Battle.Visual
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using HAPClient;

	public class AbilityActiveSwordHitVisual : AbilityActiveIdleVisual
	{
		[SerializeField]
		protected Transform iconGlowPrefab;
		[SerializeField]
		protected Transform swordPrefab;
		[SerializeField]
		protected Transform damageLinePrefab;
		[SerializeField]
		protected Transform damageRaysPrefab;
		[SerializeField]
		protected Transform damageStructurePrefab;
		
		[SerializeField]
		private float[] damageLineDelays;
		[SerializeField]
		private float damageRaysDelay;
		[SerializeField]
		private float delayBeforeDamage;
		[SerializeField]
		private float raysOffset;
		
		[SerializeField]
		private float iconGlowDelay = 0.2f;
		[SerializeField]
		private float swordDelay = 0.2f;
		[SerializeField]
		private float swordOriginalX = -1.3f;
		[SerializeField]
		private float swordTweenDelay = 0.2f;
		[SerializeField]
		private float swordTweenTime = 0.2f;
		[SerializeField]
		private float delaysOffset = -0.2f;

		[SerializeField]
		protected float animationTotalTime = 4.0f;

		private List<Transform> damageStructures = new List<Transform>();

		public HeroIcon CasterHero { get; set; }
		public List<HeroIcon> AffectedHeroes { get; set; }

		protected override void OnShow()
		{
			base.OnShow();
			// Without a caster the inherited Point is used as it stands.
			if (CasterHero != null) Point = PositionOfHeroIcon(CasterHero);

			var point1 = Point;
			point1.z += depthOffset;

			var glow1 = BuildContainer(point1, iconGlowPrefab);
			SheduleObjectAnimation(glow1, iconGlowDelay);

			var swordOriginX = swordOriginalX;

			// The sword starts offset from the caster by the negative of swordOriginalX. With
			// Point.x 2 and the default -1.3 it starts at x 3.3, and the tween moves it to 0.
			var point2 = new Vector3(Point.x - swordOriginX, 0, point1.z + 2f); 
			var sword1 = BuildContainer(point2, swordPrefab);
			sword1.position = point2;
			if (isEnemy)
			{
				sword1.localScale = new Vector3(1, -1, 1);
			}
			SheduleObjectAnimation(sword1, swordDelay);
			StartCoroutine(TweenSwordPosition(sword1, swordTweenDelay + swordDelay, 0, swordTweenTime));

			if (AffectedHeroes != null)
			{
				foreach (var heroIcon in AffectedHeroes)
				{
					if (heroIcon != null)
					{
						point1 = heroIcon.Position;
						point1.y += raysOffset;
						point1.z += depthOffset;

						var structure1 = Instantiate(damageStructurePrefab);
						PlaceObjectInSelf(structure1);
						structure1.position = point1;
						
						var rays = structure1.Find("rays");
						if (damageRaysPrefab != null)
						{
							var ray1 = Instantiate(damageRaysPrefab);
							ray1.SetParent(rays, false);
							SheduleObjectAnimation(ray1, damageRaysDelay);
						}

						// Expects children named line_0 to line_2 and at least three entries in
						// damageLineDelays. Each line appears after its own delay plus
						// delayBeforeDamage.
						for (var index = 0; index < 3; index++)
						{
							var line = structure1.Find($"line_{index}");
							var line1 = Instantiate(damageLinePrefab);
							line1.SetParent(line, false);
							SheduleObjectAnimation(line1, damageLineDelays[index] + delayBeforeDamage);
						}

						// Kept so DeactivateWithDelay can destroy each structure alongside
						// DestroyContainers.
						damageStructures.Add(structure1);
					}
				}
			}

			StartCoroutine(DeactivateWithDelay(animationTotalTime));
		}

		/// <summary>
		/// After the delay, moves only x linearly from its current value to originalX over
		/// tweenTime. It then assigns originalX exactly so frame timing cannot leave it short.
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

		private void SheduleObjectAnimation(Transform obj, float delay, bool nonUI = false)
		{
			obj.gameObject.SetActive(false);
			
			// Subtracting a negative delaysOffset lengthens the wait: the default -0.2 turns a 0.2
			// second delay into 0.4.
			StartCoroutine(InvokeWithDelay(delay - delaysOffset, () => obj.gameObject.SetActive(true)));
		}

		private IEnumerator InvokeWithDelay(float delay, System.Action invokable)
		{
			yield return new WaitForSeconds(delay);
			
			invokable?.Invoke();
		}

		private IEnumerator DeactivateWithDelay(float delay)
		{
			yield return new WaitForSeconds(delay);

			DestroyContainers();
			foreach (var structure in damageStructures)
			{
				Destroy(structure.gameObject);
			}
			damageStructures.Clear();

			base.OnDeactivate();
		}
    }
}
