/*
 * Flies an arrow object that overshoots the target and spawns an optional hit effect at
 * DamagePoint. Execute pushes EndPoint past its original spot by spearPeakOffset along the flight
 * direction, and shifts all three points 10 units along negative z. Only the arrow's first
 * particle system is played. After landing, a coroutine waits flyEndDelay, keeps auto-destroying
 * particles, destroys the arrow and reports deactivation.
 */
using UnityEngine;
using System.Collections;

namespace Game.Battle.Visual
{
	public class AbilityActiveVolleyOfPoisonArrowsVisual : AbilityActiveP2PVisual
	{
		[SerializeField] private GameObject arrowPrefab;
		[SerializeField] private GameObject damagePrefab;
		[SerializeField] private float spearPeakOffset;
		private GameObject arrow;
		private GameObject damage;
		
		[SerializeField] private float shotDelay = 0.1f;
		public float ShotDelay { get { return shotDelay; }}
		
		public Vector3 DamagePoint { get; set; }
		
		[SerializeField] private float damageLifeTime = 1f;

		[SerializeField] private float flyEndDelay = 0.2f;

		public override void Execute(bool isEnemy)
		{
			base.Execute(isEnemy);
			var v = (Vector2)EndPoint;
			// Example: start (0,0,0), end (3,4,0) and spearPeakOffset 1 give the direction
			// (0.6,0.8), so the new end is (3.6,4.8).
			var vs = (Vector2)((EndPoint - StartPoint).normalized * spearPeakOffset);
			v += vs;
			var e = StartPoint;
			e.z -= 10;
			StartPoint = e;
			e = new Vector3(v.x, v.y, EndPoint.z);
			e.z -= 10;
			EndPoint = e;

			e = DamagePoint;
			e.z -= 10;
			DamagePoint = e;
		}

		protected override void Prepare ()
		{
			base.Prepare ();
		}

		private void CreateDamage ()
		{
			// No hit effect is created when damagePrefab is unassigned.
			if (damagePrefab != null) {
				damage = Instantiate (damagePrefab);
				damage.transform.SetParent(transform.parent, false);
				damage.transform.position = DamagePoint;
				Destroy (damage, damageLifeTime);
			}
		}

		protected override void FlyStart ()
		{
			base.FlyStart();
			arrow = Instantiate (arrowPrefab, Vector3.zero, Quaternion.identity);
			arrow.transform.SetParent(transform, false);
			transform.position = StartPoint;
			transform.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -1.5707965f);
			var particles = arrow.GetComponentsInChildren<ParticleSystem>(true);
			// Requires the arrow prefab to contain at least one ParticleSystem, active or not.
			var grab = particles[0];
			grab.gameObject.SetActive(true);
			grab.Play(true);
			Coroutiner.StartCoroutine(RemoveParticles(grab));
			
		}

		private System.Collections.IEnumerator RemoveParticles(ParticleSystem ps)
		{
			// Clears the played system once, at the end of the current frame.
			yield return new WaitForEndOfFrame();
			ps.Clear(true);
		}

		protected override void Fly (Vector3 position)
		{
			base.Fly(position);
			transform.position = position;
		}
		
		protected override void FlyEnd ()
		{
			Coroutiner.StartCoroutine(FlyEndPostActions ());
		}

		private System.Collections.IEnumerator FlyEndPostActions ()
		{
			CreateDamage ();
			yield return new WaitForSeconds (flyEndDelay);
			var dontDestroy = arrow.GetComponentsInChildren<ParticleSystemAutoDestroy>();
			foreach (var item in dontDestroy) {
				var ps = item.GetComponent<ParticleSystem>();
				if(ps != null){
					ps.Stop();
					ps.loop = false;
				}
				PlaceObjectInSelf(item);
			}
			Destroy (arrow);
			arrow = null;
			OnDeactivate ();
		}

		protected override void OnEffectCancel()
		{
			base.OnEffectCancel();
			Fly(EndPoint);
			FlyEnd();
		}
	}
}
