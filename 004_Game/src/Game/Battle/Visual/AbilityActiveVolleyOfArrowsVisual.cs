/*
 * Flies an arrow object from StartPoint to EndPoint and spawns a hit effect at DamagePoint when it
 * lands. Execute moves all three points 10 units along negative z. FlyStart builds the arrow as a
 * child and places and aims this object, and Fly then moves the whole object. FlyEnd runs a
 * coroutine that spawns the hit and waits flyEndDelay. It then keeps the arrow's auto-destroying
 * particles, destroys the arrow and reports deactivation.
 */
using UnityEngine;
using System.Collections;

namespace Game.Battle.Visual
{
	public class AbilityActiveVolleyOfArrowsVisual : AbilityActiveP2PVisual
	{
		[SerializeField] private GameObject arrowPrefab;
		[SerializeField] private GameObject damagePrefab;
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
			var s = StartPoint;
			s.z -= 10;
			StartPoint = s;
			s = EndPoint;
			s.z -= 10;
			EndPoint = s;
			s = DamagePoint;
			s.z -= 10;
			DamagePoint = s;
		}

		protected override void Prepare ()
		{
			base.Prepare ();
		}

		private void CreateDamage () // run in coroutine
		{
			// Spawned far away and kept inactive until it is parented under this object's parent
			// and moved to DamagePoint.
			damage = Instantiate (damagePrefab, new Vector3(100500f, 0f), Quaternion.identity);
			damage.gameObject.SetActive(false);
			damage.transform.SetParent(transform.parent, false);
			damage.transform.position = DamagePoint;
			damage.gameObject.SetActive(true);
			var particles = damage.GetComponentsInChildren<ParticleSystem>(true);

			// Each particle system is cleared, played and cleared again now. RemoveParticles
			// clears it again at the end of the frame and one frame later.
			foreach (var item in particles) {
				item.Clear(true);
				item.gameObject.SetActive(true);
				item.Play(true);
				item.Clear(true);
				Coroutiner.StartCoroutine(RemoveParticles(item));
			}
			Destroy (damage, damageLifeTime);
		}
		
		protected override void FlyStart ()
		{
			base.FlyStart();
			arrow = Instantiate (arrowPrefab, Vector3.zero, Quaternion.identity);
			arrow.gameObject.SetActive(false);
			arrow.transform.SetParent(transform, false);
			transform.position = StartPoint;
			arrow.gameObject.SetActive(true);
			// Points this object along the flight direction, with a fixed angle offset.
			transform.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -1.5707965f);
			var particles = arrow.GetComponentsInChildren<ParticleSystem>(true);
			foreach (var item in particles) {
				item.gameObject.SetActive(true);
				item.Play(true);
				item.Clear(true);
				Coroutiner.StartCoroutine(RemoveParticles(item));
			}
		}

		private System.Collections.IEnumerator RemoveParticles(ParticleSystem ps)
		{
			yield return new WaitForEndOfFrame();
			if (ps != null) {
				ps.Clear(true);
			}
			yield return null;
			if (ps != null) {
				ps.Clear(true);
			}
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
			// After the delay, stops each auto-destroying particle system and ends its looping. It
			// then hands each one to PlaceObjectInSelf before the arrow is destroyed.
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
