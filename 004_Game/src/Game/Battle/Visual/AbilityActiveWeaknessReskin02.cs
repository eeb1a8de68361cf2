/*
 * Shows a cast effect at StartPoint for the main shot only, flies a shell to EndPoint and places a
 * sword hit there. Prepare shifts both points by depthOffset and creates a child CoroutineHost.
 * After landing, a countdown of animationLength seconds on that host destroys every container,
 * reports deactivation and removes the host.
 */
using UnityEngine;
using System.Collections;

namespace Game.Battle.Visual
{
	public class AbilityActiveWeaknessReskin02 : AbilityActiveP2PVisual
	{
		[SerializeField] private Transform shellPrefab;
		[SerializeField] private Transform castHeroPrefab;
		[SerializeField] private Transform damageSwordPrefab;

		private AbilityActiveVisual.CoroutineHost coroutiner;
		
		private Transform shell;
		private Transform castHero;
		private Transform damageSword;

		[SerializeField] private float animationLength = 5f; 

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
			// Non-main shots skip the cast effect but still fly their own shell.
			if(IsMainEffect){
				castHero = BuildContainer(StartPoint, castHeroPrefab);
			}
		}

		protected override void FlyStart ()
		{
			base.FlyStart();
			shell = BuildContainer(StartPoint, shellPrefab);
		}

		/// <summary>
		/// Needs the shell built by FlyStart.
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
			// The sword sits one unit further along negative z than EndPoint.
			damageSword.position += new Vector3(0, 0, -1);
		}
		
		protected override void OnEffectCancel()
		{
			base.OnEffectCancel();
			Fly(EndPoint);
			FlyEnd();
		}
	}
}
