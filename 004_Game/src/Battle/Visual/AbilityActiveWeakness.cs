/*
 * Plays the weakness effect. Prepare shifts both points by depthOffset, creates a helper
 * GameObject to run coroutines, and builds and animates the caster container at StartPoint.
 * FlyStart builds the shell, which Fly moves. FlyEnd builds the sword and particles at EndPoint
 * and starts a countdown of animationLength seconds. When it ends, the containers are destroyed,
 * the visual deactivates and the helper object is destroyed. A cancel jumps to EndPoint and ends
 * the flight.
 */
using System.Collections;
using UnityEngine;

namespace Battle.Visual
{
	public class AbilityActiveWeakness : AbilityActiveP2PVisual
	{	
		[SerializeField] Transform shellPrefab;			
		[SerializeField] Transform castHeroPrefab;			
		[SerializeField] Transform damageSwordPrefab;			
		[SerializeField] Transform damageParticlesPrefab;
		[SerializeField] float animationLength = 5f;
		
		MonoBehaviour coroutiner;
		Transform shell;
		Transform castHero;
		Transform damageSword;
		Transform damageParticles;
		AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber ();
		AnimatorUtilityGrabber grabberShell = new AnimatorUtilityGrabber ();
		
		/// <summary>
		/// Empty MonoBehaviour. Prepare adds it to a new GameObject so that coroutines can be
		/// started on that component.
		/// </summary>
		private class Coroutiner : MonoBehaviour
		{
		}
		
		public bool IsMainEffect { get; set; }
		
		protected override void Prepare ()
		{
			base.Prepare ();

			//修正Z坐标
			Vector3 pos = StartPoint;
			pos.z += depthOffset;
			StartPoint = pos;
			
			pos = EndPoint;
			pos.z += depthOffset;
			EndPoint = pos;

			GameObject go = new GameObject ("coroutiner");
			coroutiner = go.AddComponent<Coroutiner> ();
			PlaceObjectInSelf(go, true);
			
			castHero = BuildContainer (StartPoint, castHeroPrefab);
			grabber.GrabAnimationsFromObject (castHero.gameObject, true, 0f);
			grabber.PlayGrabbedAnimations (coroutiner, 1f, 0f, 0f);
		}
		
		protected override void FlyStart ()
		{
			base.FlyStart ();
			shell = BuildContainer (StartPoint, shellPrefab);
		}
		
		protected override void Fly (Vector3 position)
		{
			base.Fly (position);
			
			// The shell exists only after FlyStart, so Fly must not run before it.
			shell.position = position;
		}
		
		protected override void FlyEnd ()
		{
			base.FlyEnd ();
			CreateDamage ();
			coroutiner.StartCoroutine (DeactivateWithDelay (animationLength));
		}
		
		IEnumerator DeactivateWithDelay (float delay)
		{
			// Counts down by frame time; with the default 5 seconds at 60 frames per second this
			// takes about 300 frames.
			while (delay > 0f) 
			{
				delay -= Time.deltaTime;
				yield return null;
			}
			
			DestroyContainers ();
			OnDeactivate ();
			// The helper object goes last, because this coroutine runs on it.
			Object.Destroy (coroutiner.gameObject);
		}
		
		void CreateDamage ()
		{
			damageSword = BuildContainer (EndPoint, damageSwordPrefab);
			damageParticles = BuildContainer (EndPoint, damageParticlesPrefab);

			// Puts the sword 1 unit further toward negative z than the particles.
			damageSword.position += new Vector3 (0f, 0f, -1f);

			grabber.GrabAnimationsFromObject(damageSword.gameObject, true, 0f);
			grabber.GrabAnimationsFromObject(damageParticles.gameObject, true, 0f);
		}	
		
		protected override void OnEffectCancel ()
		{
			base.OnEffectCancel();
			
			Fly(EndPoint);
			FlyEnd();
		}
	}
}
