/*
 * Flies a shell container from a caster point to a target, leaves a damage sword at the target,
 * and tears everything down animationLength seconds after landing. Prepare adds the depth offset
 * to both ends and creates the child coroutine host that runs the teardown. It builds the caster
 * figure for the main effect only.
 */
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveFearReskin : AbilityActiveP2PVisual
	{
		[SerializeField]
		private Transform shellPrefab;

		[SerializeField]
		private Transform castHeroPrefab;

		[SerializeField]
		private Transform damageSwordPrefab;

		[SerializeField]
		private float animationLength = 5f;

		AbilityActiveVisual.CoroutineHost coroutiner;
		private Transform shell;
		private Transform castHero;
		private Transform damageSword;

		public bool IsMainEffect { get; set; }

		protected override void Prepare()
		{
			base.Prepare();

			var startPoint = StartPoint;
			startPoint.z += depthOffset;
			StartPoint = startPoint;

			var endPoint = EndPoint;
			endPoint.z += depthOffset;
			EndPoint = endPoint;

			var coroutinerGO = new GameObject("coroutiner");
			coroutiner = coroutinerGO.AddComponent<AbilityActiveVisual.CoroutineHost>();
			PlaceObjectInSelf(coroutinerGO, true);

			if (IsMainEffect)
			{
				castHero = BuildContainer(StartPoint, castHeroPrefab);
			}
		}

		protected override void FlyStart()
		{
			base.FlyStart();
			shell = BuildContainer(StartPoint, shellPrefab);
		}

		protected override void Fly(Vector3 position)
		{
			base.Fly(position);
			// Relies on the shell built in FlyStart.
			shell.position = position;
		}

		protected override void FlyEnd()
		{
			base.FlyEnd();
			CreateDamage();
			// The teardown timer starts at landing, so the total lifetime is flight time plus
			// animationLength.
			coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));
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

		private void CreateDamage()
		{
			if (damageSwordPrefab != null)
			{
				damageSword = BuildContainer(EndPoint, damageSwordPrefab);
				// Shifted one unit lower in z than the end point.
				damageSword.position += new Vector3(0, 0, -1);
			}
		}

		protected override void OnEffectCancel()
		{
			base.OnEffectCancel();
			Fly(EndPoint);
			FlyEnd();
		}
	}
}
