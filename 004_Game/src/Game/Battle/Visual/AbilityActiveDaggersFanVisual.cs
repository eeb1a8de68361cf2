/*
 * Flies a single dagger from a caster point to a target and leaves a timed damage effect where it
 * lands. Execute sets the damage spot and shifts both ends. FlyStart spawns and aims the dagger,
 * Fly moves it, and FlyEnd spawns the damage and starts a delayed removal on Coroutiner that ends
 * in OnDeactivate. Cancelling jumps the dagger to the end and runs the same landing.
 */
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveDaggersFanVisual : AbilityActiveP2PVisual
	{
		[SerializeField]
		private GameObject daggerPrefab;

		[SerializeField]
		private GameObject damagePrefab;

		[Header("Offsets")]
		[SerializeField]
		private float spearPeakOffset;

		[SerializeField]
		private float shotDelay = 0.1f;

		[SerializeField]
		private float damageLifeTime = 1f;

		[SerializeField]
		private float daggerLifeTimeAfterFly = 1f;

		[SerializeField]
		private float bladeLength = 90f;

		private GameObject dagger;
		private GameObject damage;
		private Transform daggerTransform;
		private Vector3 damagePosition = Vector3.zero;

		public float ShotDelay => shotDelay;

		public override void Execute(bool isEnemy)
		{
			base.Execute(isEnemy);
			// The damage spot comes from the end point before the peak offset below moves
			// EndPoint, and sits 10 units lower in z.
			damagePosition = EndPoint;
			damagePosition.z -= 10f;
			var start = StartPoint;
			start.z += depthOffset;
			StartPoint = start;
			var end = EndPoint;
			end.z += depthOffset;
			// Only x and y count, so the end is pushed past the target along the flight direction
			// by spearPeakOffset. For example, a flight straight along +x with an offset of 20
			// moves the end 20 units further along x.
			var offset = ((Vector2)(EndPoint - StartPoint)).normalized * spearPeakOffset;
			end.x += offset.x;
			end.y += offset.y;
			EndPoint = end;
		}

		protected override void Prepare()
		{
			base.Prepare();
		}

		private void CreateDamage()
		{
			damage = Object.Instantiate(damagePrefab);
			damage.transform.SetParent(transform.parent, false);
			damage.transform.position = damagePosition;
			Object.Destroy(damage, damageLifeTime);
		}

		protected override void FlyStart()
		{
			base.FlyStart();
			dagger = Object.Instantiate(daggerPrefab, StartPoint, Quaternion.identity);
			dagger.transform.SetParent(transform, false);
			daggerTransform = dagger.transform;
			daggerTransform.position = StartPoint;
			daggerTransform.rotation = Quaternion2DHelper.RotationWithDirection((EndPoint - StartPoint), -90f * Mathf.Deg2Rad);
			// The blade-length vector along the dagger's local y axis, in world space, is taken
			// off the end point, so the dagger's pivot stops that far short of it.
			var offsetToHeadPoint = daggerTransform.TransformVector(new Vector3(0, bladeLength, 0));
			EndPoint -= offsetToHeadPoint;
		}

		protected override void Fly(Vector3 position)
		{
			base.Fly(position);
			daggerTransform.position = position;
		}

		protected override void FlyEnd()
		{
			Coroutiner.StartCoroutine(RemoveDagger(daggerLifeTimeAfterFly));
			CreateDamage();
		}

		protected override void OnEffectCancel()
		{
			base.OnEffectCancel();
			Fly(EndPoint);
			FlyEnd();
		}

		private IEnumerator RemoveDagger(float delay)
		{
			// Moved from this visual to this visual's parent, keeping its world position, before
			// the wait starts.
			daggerTransform.SetParent(daggerTransform.parent.parent, true);
			yield return new WaitForSeconds(delay);
			Object.Destroy(dagger);
			dagger = null;
			daggerTransform = null;
			// Deactivation comes only after the dagger has stayed for daggerLifeTimeAfterFly
			// seconds.
			OnDeactivate();
		}
	}
}
