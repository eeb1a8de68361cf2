/*
 * On Execute, places its object via PlaceObjectInSelfUI and destroys it after lifeTime seconds.
 * Delay and CasterIcon are not used within this class.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveVolleyOfArrowsEffectVisual : AbilityActiveVisual
	{
		[SerializeField] private float delay = 1f;
		public float Delay { get { return delay; } }

		[SerializeField] private float lifeTime = 1f;

		public HeroIcon CasterIcon { get; set; }
		
		public override void Execute(bool isEnemy)
		{
			base.Execute (isEnemy);
			PlaceObjectInSelfUI(gameObject);
			Destroy (gameObject, lifeTime);
		}
	}
}
