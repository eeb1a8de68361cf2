/*
 * Shows a cast effect at StartPoint, flies a shell to EndPoint and shows a sword and particle hit
 * there. Prepare shifts both points by depthOffset, creates a child CoroutineHost and plays the
 * cast effect's animations on it. FlyEnd builds the hit. After animationLength seconds of frame
 * time, it destroys every container, reports deactivation and removes the host.
 */
using UnityEngine;
using System.Collections;

namespace Game.Battle.Visual
{
	public class AbilityActiveWeakness : AbilityActiveP2PVisual
	{
		[SerializeField] private Transform shellPrefab;
		[SerializeField] private Transform castHeroPrefab;
		[SerializeField] private Transform damageSwordPrefab;
		[SerializeField] private Transform damageParticlesPrefab;
		
		private AbilityActiveVisual.CoroutineHost coroutiner;
		
		private Transform shell;
		private Transform castHero;
		private Transform damageSword;
		private Transform damageParticles;
		
		[SerializeField] private float animationLength = 5f; 
		
		private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
		private AnimatorUtilityGrabber grabberShell = new AnimatorUtilityGrabber();
		
		public bool IsMainEffect{ get; set; }
		
		protected override void Prepare ()
		{
			base.Prepare();
			var sp = StartPoint;
			sp.z += depthOffset;
			StartPoint = sp;
			sp = EndPoint;
			sp.z += depthOffset;
			EndPoint = sp;
			var go = new GameObject("coroutiner");
			coroutiner = go.AddComponent<CoroutineHost>();
			PlaceObjectInSelf(go);
			castHero = BuildContainer(StartPoint, castHeroPrefab);
			grabber.GrabAnimationsFromObject(castHero.gameObject);
			grabber.PlayGrabbedAnimations(coroutiner);
		}

		protected override void FlyStart ()
		{
			base.FlyStart();
			shell = BuildContainer(StartPoint, shellPrefab);
		}

		/// <summary>
		/// Depends on FlyStart having built the shell; OnEffectCancel also calls this.
		/// </summary>
		protected override void Fly (Vector3 position)
		{
			base.Fly(position);
			shell.position = position;
		}
		
		protected override void FlyEnd()
		{
			base.FlyEnd();
			CreateDamage();
			coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));
		}
		
		/// <summary>
		/// Runs on the child host. Destroying that host is the last step, after the containers are
		/// gone.
		/// </summary>
		private IEnumerator DeactivateWithDelay(float delay) 
		{
			while (delay > 0)
			{
				delay -= Time.deltaTime;
				yield return null;
			}
			
			DestroyContainers();
			OnDeactivate();       
			Destroy(coroutiner.gameObject);
		}
		
		private void CreateDamage()
		{
			damageSword = BuildContainer (EndPoint, damageSwordPrefab);
			damageParticles = BuildContainer (EndPoint, damageParticlesPrefab);
			// Moves the sword one unit further along negative z than the particles built at the
			// same point.
			damageSword.position += new Vector3(0, 0, -1);
			grabber.GrabAnimationsFromObject(damageSword.gameObject);
			grabber.GrabAnimationsFromObject(damageParticles.gameObject);
		}
		
		protected override void OnEffectCancel()
		{
			base.OnEffectCancel();
			Fly(EndPoint);
			FlyEnd();
		}
	}
}
