/*
 * When shown, builds the caster's icon and a voodoo pin at the caster, plus a damage effect on
 * every non-null affected hero, each offset by depthOffset. Their animations are collected and
 * played together. After animationTime, all containers are destroyed and deactivation is reported.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Game.Battle.Visual
{
	public class AbilityActiveVoodooVisual : AbilityActiveIdleVisual
	{
		[SerializeField] protected Transform iconPrefab;
		[SerializeField] protected Transform voodooPinPrefab;
		[SerializeField] protected Transform voodooDamagePrefab;

		public HeroIcon CasterHero { get; set; }
		public List<HeroIcon> AffectedHeroes { get; set; }
		
		[SerializeField] protected float animationsTimeOffset = -0.2f;
		[SerializeField] protected float animationTime = 4f;

		private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
		
		protected override void OnShow()
		{
			base.OnShow();
			if (CasterHero != null) {
				// Without a caster, the Point set beforehand is used.
				Point = PositionOfHeroIcon(CasterHero);				
			}
			var p = Point;
			p.z += depthOffset;
			
			grabber.GrabAnimationsFromObject(BuildContainer(p, iconPrefab).gameObject);
			grabber.GrabAnimationsFromObject(BuildContainer(p, voodooPinPrefab).gameObject);
			// A null list simply yields no damage effects.
			if(AffectedHeroes != null)
			{
				foreach(var heroIcon in AffectedHeroes)
				{
					if(heroIcon != null)
					{
						p = heroIcon.Position;
						p.z += depthOffset;
						grabber.GrabAnimationsFromObject(BuildContainer(p, voodooDamagePrefab).gameObject);
					}
				}
			}
			
			grabber.PlayGrabbedAnimations(this, 1f, animationsTimeOffset);
			
			StartCoroutine(InvokeActionAfterDelay(animationTime, () =>
			{
				DestroyContainers();
                OnDeactivate();
			}));
		}
	}
}
