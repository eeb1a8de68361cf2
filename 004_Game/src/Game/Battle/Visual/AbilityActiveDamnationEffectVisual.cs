/*
 * Places the caster's icon effect and a separate center effect in the UI on Execute, then
 * schedules each for destruction after its own lifetime.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveDamnationEffectVisual : AbilityActiveVisual
	{
		[SerializeField]
		private GameObject centerEffect;

		[SerializeField]
		private float delay = 1f;

		[SerializeField]
		private float iconEffectLifeTime = 1f;

		[SerializeField]
		private Vector3 bottomCenterEffectPoint = Vector3.zero;

		[SerializeField]
		private Vector3 topCenterEffectPoint = Vector3.zero;

		[SerializeField]
		private float centerEffectLifeTime = 2f;

		public float Delay => delay;
		public HeroIcon CasterIcon { get; set; }
		public bool IsPlayerAttack { get; set; }
		
		public override void Execute(bool isEnemy)
		{
			base.Execute(isEnemy);
			PlaceObjectInSelfUI(gameObject, true);
			PlaceObjectInSelfUI(centerEffect, true);

			// Enemy-side casts use the bottom anchor. Player attacks use the top anchor and turn
			// the center effect 180 degrees about z (Rad2Deg times PI).
			if (!IsPlayerAttack)
			{
				centerEffect.GetComponent<RectTransform>().anchoredPosition3D = bottomCenterEffectPoint;
			}
			else
			{
				centerEffect.GetComponent<RectTransform>().anchoredPosition3D = topCenterEffectPoint;
				centerEffect.GetComponent<RectTransform>().eulerAngles = Vector3.forward * Mathf.Rad2Deg * Mathf.PI;
			}

			// The icon object goes after iconEffectLifeTime, apart from the center effect's own
			// timer.
			Object.Destroy(gameObject, iconEffectLifeTime);
			Object.Destroy(centerEffect, centerEffectLifeTime);
		}
	}
}
