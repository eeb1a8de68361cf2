/*
 * Flies one poison arrow from StartPoint to EndPoint, then shows a timed damage effect at
 * DamagePoint. After the base call, Execute moves all three points 10 units toward negative z.
 * FlyStart makes the arrow a child of this object and then moves and turns this object, so Fly
 * only has to move this transform. FlyEnd runs a coroutine that spawns the damage, waits
 * flyEndDelay, stops the arrow's auto-destroy particles, destroys the arrow and deactivates. A
 * cancel jumps straight to EndPoint and ends the flight the same way.
 */
using System.Collections;
using UnityEngine;

namespace Battle.Visual
{
	public class AbilityActiveVolleyOfPoisonArrowsVisual : AbilityActiveP2PVisual
	{		
		[SerializeField]float shotDelay = .1f;			
		[SerializeField]GameObject arrowPrefab;			
		[SerializeField]GameObject damagePrefab;				
		[SerializeField]float damageLifeTime = 1;			
		[SerializeField]float flyEndDelay = .2f;
		
		GameObject arrow;
		GameObject damage;

		public float ShotDelay
		{
			get { return shotDelay; }
		}

		public Vector3 DamagePoint { get; set; }

		public override void Execute (bool isEnemy)	
		{
			base.Execute(isEnemy);	

			//修正Z坐标
			Vector3 pos = StartPoint;
			pos.z -= 10f;
			StartPoint = pos;

			pos = EndPoint;
			pos.z -= 10f;
			EndPoint = pos;

			pos = DamagePoint;
			pos.z -= 10f;
			DamagePoint = pos;
		}	
		
		protected override void Prepare ()
		{
			base.Prepare();	
		}
		
		void CreateDamage ()
		{
			damage = (GameObject)Object.Instantiate(damagePrefab);
			damage.transform.SetParent (transform.parent, false);
			damage.transform.position = DamagePoint;
			// The damage object is removed after damageLifeTime seconds (1 by default), whatever
			// this visual does meanwhile.
			Object.Destroy (damage, damageLifeTime);
		}	
		
		protected override void FlyStart ()	
		{
			base.FlyStart();	
			
			// The arrow is parented with worldPositionStays false at a zero local offset under this
			// object, which is itself moved to StartPoint below.
			arrow = (GameObject)Object.Instantiate(arrowPrefab, Vector3.zero, Quaternion.identity);
			arrow.transform.SetParent(transform, false);
			
			transform.position = StartPoint;	
			// The direction is EndPoint minus StartPoint, with a -90 degree offset converted to
			// radians.
			transform.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -90f*Mathf.Deg2Rad);
			
			// Takes the first ParticleSystem among the arrow's children, inactive ones included.
			// The arrow prefab must contain one, or the index throws.
			ParticleSystem particle = arrow.GetComponentsInChildren<ParticleSystem>(true)[0];
			particle.gameObject.SetActive(true);
			particle.Play(true);
			
			Coroutiner.StartCoroutine(RemoveParticles(particle));	
		}	
		
		IEnumerator RemoveParticles (ParticleSystem ps)	
		{
			yield return new WaitForEndOfFrame();
			ps.Clear (true);
		}	
		
		protected override void Fly (Vector3 position)	
		{
			base.Fly(position);
			
			transform.position = position;
		}	
		
		protected override void FlyEnd ()
		{	
			Coroutiner.StartCoroutine (FlyEndPostActions ());
		}	

		IEnumerator FlyEndPostActions ()
		{
			CreateDamage();
			yield return new WaitForSeconds (flyEndDelay);

			// Each auto-destroy particle child stops emitting and stops looping, then goes to
			// PlaceObjectInSelf before the arrow is destroyed below.
			ParticleSystemAutoDestroy[] dontDestroy = arrow.GetComponentsInChildren<ParticleSystemAutoDestroy>();
			foreach (var i in dontDestroy)
			{
				ParticleSystem ps = i.GetComponent<ParticleSystem>();
				if(ps != null)
				{
					ps.Stop();
					ps.loop = false;
				}
				
				PlaceObjectInSelf(i, true);
			}

			Object.Destroy(arrow);
			arrow = null;

			OnDeactivate();
		}
		
		protected override void OnEffectCancel ()
		{
			base.OnEffectCancel();
			
			Fly(EndPoint);
			FlyEnd();
		}
	}
}
