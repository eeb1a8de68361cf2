/*
 * Shows a voodoo effect. The caster icon and a pin appear at Point, which moves to the caster's
 * icon position when CasterHero is set. A damage effect appears at each non-null affected hero,
 * and every container is pushed by depthOffset in z. One grabber plays all their animations
 * together; after animationTime seconds (4 by default), the containers are destroyed and the
 * visual deactivates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Visual
{
	public class AbilityActiveVoodooVisual : AbilityActiveIdleVisual
	{	
		public HeroIcon CasterHero { get; set; }
		public List<HeroIcon> AffectedHeroes { get; set; }

		[SerializeField] protected Transform iconPrefab;
		[SerializeField] protected Transform voodooPinPrefab;
		[SerializeField] protected Transform voodooDamagePrefab;

		[SerializeField] protected float animationsTimeOffset = -.2f;
		[SerializeField] protected float animationTime = 4f;

		AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber ();

		protected override void OnShow ()
		{
			base.OnShow ();

			if(CasterHero != null)
			{
				Point = AbilityVisual.PositionOfHeroIcon (CasterHero);
			}

			Vector3 p = Point;
			p.z += depthOffset;
			grabber.GrabAnimationsFromObject (BuildContainer (p, iconPrefab).gameObject, true, 0f);
			grabber.GrabAnimationsFromObject (BuildContainer (p, voodooPinPrefab).gameObject, true, 0f);

			// A null AffectedHeroes list shows only the caster's part.
			if(AffectedHeroes != null)
			{
				foreach (var i in AffectedHeroes)
				{
					if(i != null)
					{
						p = i.Position;
						p.z += depthOffset;
						grabber.GrabAnimationsFromObject (BuildContainer (p, voodooDamagePrefab).gameObject, true, 0f);
					}
				}
			}

			grabber.PlayGrabbedAnimations (this, 1f, animationsTimeOffset, 0f);
			StartCoroutine (InvokeActionAfterDelay (animationTime, delegate {
				DestroyContainers();
				OnDeactivate();
			}));
		}
	}
}
