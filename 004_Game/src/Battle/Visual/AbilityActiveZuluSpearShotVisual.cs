/*
 * Flies one spear of a possibly multi-spear shot. Prepare offsets StartPoint by the caster offsets
 * and depthOffset, and pushes EndPoint past the target along the flight line by spearPeakOffset.
 * The unextended target, at the shifted depth, is kept in originalEndPoint. Prepare also makes a
 * coroutine helper, builds the caster container only for the main effect, plays the grabbed
 * animations and schedules teardown after animationLength. Wait holds each spear back by a delay
 * that grows with ShotIndex and then builds it. Fly moves the spear, and FlyEnd spawns the damage
 * at the original target.
 */
using System.Collections;
using UnityEngine;

namespace Battle.Visual
{
	public class AbilityActiveZuluSpearShotVisual : AbilityActiveP2PVisual
	{
		[Header("Prefabs")]
		[SerializeField] Transform spearPrefab;			
		[SerializeField] Transform castHeroPrefab;			
		[SerializeField] Transform damageEffectPrefab;


		[Header("Offsets")]
		[SerializeField] float castHeroXOffset;
		[SerializeField] float castHeroYOffset;
		[SerializeField] float spearFlyInterval = .15f;
		[SerializeField] float spearPeakOffset;


		[Header("Delays")]
		[SerializeField] float spearCreateDelay = 1.5f;
		[SerializeField] float animationLength = 5f;
		
		MonoBehaviour coroutiner;
		Transform spear;
		Transform castHero;
		Transform damageEffect;
		AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber ();
		Vector3 originalEndPoint = Vector3.zero;
		float startDelay;
		int castHeroSibling;

		private class CoroutineRunner : MonoBehaviour
		{
		}
		
		public bool IsMainEffect { get; set; }
		public int ShotIndex { get; set; }
		public bool IsPlayerAttack { get; set; }
		
		protected override void Prepare ()
		{
			base.Prepare ();

			//修正Z坐标
			Vector3 pos = StartPoint;
			pos.x += !IsPlayerAttack ? castHeroXOffset:castHeroXOffset;
			pos.y += !IsPlayerAttack ? castHeroYOffset:castHeroYOffset;
			pos.z += depthOffset;
			StartPoint = pos;
			
			Vector2 endPoint = EndPoint;
			// For example, start (0,0), end (3,4) and spearPeakOffset 1 give the direction
			// (0.6,0.8) and an extended end of (3.6,4.8). Only x and y change.
			Vector2 spearPeak = (EndPoint - StartPoint).normalized * spearPeakOffset;
			endPoint += spearPeak;
			pos = EndPoint;
			originalEndPoint.x = pos.x; originalEndPoint.y = pos.y;
			pos.x = endPoint.x;
			pos.y = endPoint.y;
			pos.z += depthOffset;
			EndPoint = pos;
			originalEndPoint.z = pos.z;

			GameObject go = new GameObject ("coroutiner");
			coroutiner = go.AddComponent<CoroutineRunner> ();
			PlaceObjectInSelf(go, true);
			
			if(IsMainEffect)
			{
				castHero = BuildContainer (StartPoint, castHeroPrefab);
				castHero.GetComponentsInChildren<Canvas> ()[0].overrideSorting = true;
				grabber.GrabAnimationsFromObject (castHero.gameObject, true, 0f);
			}

			// The sibling index is recorded only once, while it is still 0, and only when a caster
			// container was built.
			if(castHero != null && castHeroSibling == 0)
			{
				castHeroSibling = castHero.GetSiblingIndex();
			}

			grabber.PlayGrabbedAnimations (coroutiner, 1f, -1f, 0f);

			coroutiner.StartCoroutine (DeactivateWithDelay (animationLength));

			// For example, with the defaults, ShotIndex 2 waits 1.5 + 0.15 × 2 = 1.8 seconds.
			startDelay = spearCreateDelay + spearFlyInterval * ShotIndex;
		}

		/// <summary>
		/// Returns true while the countdown is still positive. On the call where it reaches zero or
		/// below, it builds and aims the spear, which Fly needs to exist. The spear prefab must
		/// contain a Canvas, or the index throws.
		/// </summary>
		protected override bool Wait ()
		{
			startDelay -= Time.deltaTime;
			bool result = startDelay > 0f;
			if(!result)
			{
				spear = BuildContainer (StartPoint, spearPrefab);
				spear.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -90f*Mathf.Deg2Rad);
				spear.GetComponentsInChildren<Canvas> ()[0].overrideSorting = true;
			}

			return result;
		}
		
		protected override void FlyStart ()
		{
			base.FlyStart ();
		}
		
		protected override void Fly (Vector3 position)
		{
			base.Fly (position);

			// Subtracts depthOffset from the z of the given position before placing the spear.
			spear.position = position - Vector3.forward * depthOffset;
		}
		
		protected override void FlyEnd ()
		{
			base.FlyEnd ();

			damageEffect = BuildContainer (originalEndPoint, damageEffectPrefab);
		}
		
		IEnumerator DeactivateWithDelay (float delay)
		{
			while (delay > 0f) 
			{
				delay -= Time.deltaTime;
				yield return null;
			}
			
			DestroyContainers ();
			OnDeactivate ();
			Object.Destroy (coroutiner.gameObject);
		}
		
		protected override void OnEffectCancel ()
		{
			base.OnEffectCancel();
			
			Fly(EndPoint);
			FlyEnd();
		}
	}
}
