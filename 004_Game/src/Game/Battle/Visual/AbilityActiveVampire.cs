/*
 * Shows a hero-cast effect, flies a shell from StartPoint and shows a hit effect near Target.
 * Prepare offsets HeroPoint, builds the hero effect for the main shot, and starts two countdowns
 * on a child CoroutineHost: one builds the damage after damageDelay, the other tears everything
 * down after animationLength. Wait returns true for a staggered delay. After that delay, and for
 * the main shot only, it builds the shell. Fly then moves the shell and swings it sideways near
 * both ends of the flight.
 */
using System;
using UnityEngine;
using System.Collections;
using Match3.Common;

namespace Game.Battle.Visual
{
	public class AbilityActiveVampire : AbilityActiveP2PVisual
	{
		[Header("Prefabs")]
		[SerializeField] private Transform heroPrefab;
		[SerializeField] private Transform shellPrefab;
		[SerializeField] private Transform enemyPrefab;
		
		[Header("Delays")]
		[SerializeField] private float shellCreateDelay = 1.5f;
		[SerializeField] private float shellFlyInterval = 0.15f;
		[SerializeField] private float damageDelay;
		[SerializeField] private float FlyTimeToOffset;
		[SerializeField] private float animationLength = 5f; 
		[Header("Offsets")]
		[SerializeField] private float castHeroXOffset;
		[SerializeField] private float castHeroYOffset;
		[SerializeField] private float damageXOffset;
		[SerializeField] private float damageYOffset;
		[SerializeField] private float ShellYOffset;
		[SerializeField] private float FlyXShellOffset = 1f;
		
		private AbilityActiveVisual.CoroutineHost coroutiner;
		
		private Transform shell;
		private Transform damageEffect;
				
		private float startDelay;
		private int castHeroSibling;

		private Vector3 damageEndPoint = Vector3.zero;
		public bool IsMainEffect{ get; set; }
		public int ShotIndex { get; set; }
		public bool IsPlayerAttack { get; set; }
		[NonSerialized] public Vector3 Target;
		[NonSerialized] public Vector3 HeroPoint;
		[NonSerialized] public bool StartFromLeft;
		[NonSerialized] public bool EndToRight;
		private float FlyTimeStart;
		protected override void Prepare ()
		{
			base.Prepare();
			Vector3 eP = HeroPoint;
			eP.x += castHeroXOffset;
			eP.y += castHeroYOffset;
			eP.z += depthOffset;
			HeroPoint = eP;

			if(IsMainEffect)
				BuildContainer(HeroPoint, heroPrefab);
			
			var go = new GameObject("coroutiner");
			coroutiner = go.AddComponent<CoroutineHost>();
			PlaceObjectInSelf(go);
			coroutiner.StartCoroutine(StartWithDelay(animationLength, Deactivate));
			// Staggers each shot. With shellCreateDelay 1.5, shellFlyInterval 0.15 and ShotIndex
			// 2, Wait returns true for 1.8 seconds.
			startDelay = shellCreateDelay + shellFlyInterval * ShotIndex;
			coroutiner.StartCoroutine(StartWithDelay(damageDelay, BuildDamage));
		}
		
		protected override bool Wait()
		{
			startDelay -= Time.deltaTime;
			var shouldWait = startDelay > 0 ;
			if (shell == null && !shouldWait && IsMainEffect) {
				shell = BuildContainer(StartPoint, shellPrefab);
			}
			return shouldWait;
		}

		protected override void FlyStart ()
		{
			base.FlyStart();
			FlyTimeStart = Time.fixedTime;
		}

		protected override void Fly (Vector3 position)
		{
			base.Fly(position);
			if(shell != null){
				shell.position = position;
				var currentTime = Time.fixedTime - FlyTimeStart;
				var endOfflineTimer = FlyTimeStart + flyTime - Time.fixedTime;
				if(currentTime < FlyTimeToOffset || endOfflineTimer < FlyTimeToOffset){
					// The start window wins when the flight is shorter than twice FlyTimeToOffset.
					// The end window uses the negated curve.
					var timer = currentTime < FlyTimeToOffset ? currentTime : endOfflineTimer;
					var y =currentTime < FlyTimeToOffset ? Curve(timer) : -Curve(timer);
					// The direction flips at the start unless StartFromLeft is set, and at the end
					// unless EndToRight is set.
					if(currentTime < FlyTimeToOffset && !StartFromLeft || currentTime >= FlyTimeToOffset && !EndToRight){
						y= -y;
					}
					var s = shell.position;
					s.x += y;
					shell.position = s;
				}
			}
		}

		/// <summary>
		/// A parabola that is 0 at x = 0 and at x = FlyTimeToOffset, with its peak of
		/// FlyXShellOffset halfway between. With h = 1 and w = 0.4, x = 0.1 gives 1 - 4·0.01/0.16 =
		/// 0.75.
		/// </summary>
		private float Curve(float x){
			var h = FlyXShellOffset;
			var w = FlyTimeToOffset;
			var d = x - w / 2;
			return -4 * h * d * d / (w * w) + h;
		}
		
		private void BuildDamage()
		{
			damageEndPoint.x = Target.x + damageXOffset;
			damageEndPoint.y = Target.y + damageYOffset;
			damageEndPoint.z = Target.z+ depthOffset;
			BuildContainer(damageEndPoint, enemyPrefab);
		}
		
		/// <summary>
		/// Counts the delay down by frame time, once per frame, then calls the action. A delay of
		/// zero or less calls it at once.
		/// </summary>
		private IEnumerator StartWithDelay(float delay, Action deactivate)
		{
			while (delay > 0)
			{
				delay -= Time.deltaTime;
				yield return null;
			}
			
			deactivate();
		}
		
		private void Deactivate() {
			DestroyContainers();
			OnDeactivate();
			Destroy(coroutiner.gameObject);
		}
		protected override void OnEffectCancel()
		{
			base.OnEffectCancel();
			Fly(EndPoint);
			FlyEnd();
		}
	}
}
