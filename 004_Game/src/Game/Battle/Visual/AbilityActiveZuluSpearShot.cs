/*
 * Plays a spear throw. For the main shot, an icon and a weapon appear at StartPoint; each shot
 * then triggers the weapon's shoot animation and flies a projectile to a point past EndPoint.
 * Prepare schedules everything from ShotIndex: weapon creation after weaponShowDelay, the shoot
 * trigger after firstShootDelay plus a per-shot stagger, OnShoot about 0.1 seconds earlier than
 * the stagger, and teardown after animationLength. Wait returns true for damageDelay plus the same
 * stagger, and Fly moves and aims the projectile.
 */
using System;
using UnityEngine;
using System.Collections;

namespace Game.Battle.Visual
{
	public class AbilityActiveZuluSpearShot : AbilityActiveP2PVisual1
	{
		[Header("Prefabs")]
		[SerializeField] private Transform iconPrefab;
		[SerializeField] private Transform weaponPrefab;
		[SerializeField] private Transform damagePrefab;
		
		[Header("Delays")]
		[SerializeField] private float weaponShowDelay;
		[SerializeField] private float firstShootDelay;
		[SerializeField] private float shellFlyInterval = 0.15f;
		[SerializeField] private float damageDelay;
		[SerializeField] private float animationLength = 5f; 
		
		[Header("Offsets")]
		[SerializeField] private float iconXOffset;
		[SerializeField] private float iconYOffset;
		[SerializeField] private float shellPeakOffset;
		[SerializeField] private float damageXOffset;
		[SerializeField] private float damageYOffset;
		
		private Vector3 damageEndPoint = Vector3.zero;

		public System.Action OnShoot = () => {};
		[NonSerialized] public System.Collections.Generic.List<Transform> weaponPrefabList;
		[NonSerialized] public System.Collections.Generic.List<Transform> weaponList;
		
		private AbilityActiveVisual.CoroutineHost coroutiner;
		
		private Transform shell;
		private Transform icon;
		private Transform weapon;
		private Transform damageEffect;
		private float startDelay;
		private Transform dam;

		public bool IsMainEffect{ get; set; }
		public int ShotIndex { get; set; }
		public bool IsPlayerAttack { get; set; }
		public int AimsCount{ get; internal set; }
		protected override void Prepare ()
		{
			base.Prepare();
			var op = (Vector2)EndPoint;
			var offset = (Vector2)((EndPoint - StartPoint).normalized * shellPeakOffset);
			op += offset;
			var ep = EndPoint;
			// damageEndPoint is taken from the original EndPoint, before EndPoint is replaced by
			// the overshoot point below.
			damageEndPoint.x = ep.x + damageXOffset;
			damageEndPoint.y = ep.y + damageYOffset;
			ep.x = op.x;
			ep.y = op.y;
			EndPoint = ep;
			damageEndPoint.z = ep.z;
			var go = new GameObject("coroutiner");
			coroutiner = go.AddComponent<CoroutineHost>();
			PlaceObjectInSelf(go);
			
			if(IsMainEffect)
			{
				var p = StartPoint;
				// Enemy attacks use half the icon offset: iconXOffset 2 gives 2 for the player and
				// 1 otherwise.
				p.x += IsPlayerAttack ? iconXOffset : iconXOffset * 0.5f;
				p.y += IsPlayerAttack ? iconYOffset : iconYOffset * 0.5f;
				icon = BuildContainerBase(p, iconPrefab, Quaternion.identity);
				StartCoroutine(InvokeActionAfterDelay(weaponShowDelay, () =>
				{
					InitWeapon();
				}));
			}
		
				// With firstShootDelay 0.5, shellFlyInterval 0.15 and ShotIndex 2, this shot fires
				// after 0.8 seconds.
				StartCoroutine(InvokeActionAfterDelay(firstShootDelay + shellFlyInterval*ShotIndex, () =>
				{
					RotateAndShoot();
				}));
			StartCoroutine(InvokeActionAfterDelay(shellFlyInterval * ShotIndex - 0.1f, () =>
			{
				TryInvokeAction(OnShoot);
			}));
			coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));
			startDelay = damageDelay + shellFlyInterval*ShotIndex;
			
		}
		
		/// <summary>
		/// weaponPrefabList and weaponList must be assigned before this runs. The new instance and
		/// its container are appended, and the first container is aimed.
		/// </summary>
		private void InitWeapon()
		{
			var w = Instantiate(weaponPrefab, StartPoint, Quaternion.identity);
			
			weapon = BuildContainerBaseWithoutInit(StartPoint, w);
			weaponPrefabList.Add(w);
			weaponList.Add(weapon);
			RotateWeapon(weaponList[0]);
		}

		/// <summary>
		/// Non-main shots never add to the lists, so index 0 must already hold a weapon, supplied
		/// once the main shot's weaponShowDelay has passed.
		/// </summary>
		private void RotateAndShoot () {
			if(!IsMainEffect){
				RotateWeapon(weaponList[0]);
			}
			var anim = weaponPrefabList[0].GetComponents<Animator>()[0];
			anim.SetTrigger("shoot");
			// Marks the last shot: with AimsCount 3, ShotIndex 2 sets finished.
			if(ShotIndex == AimsCount - 1){
				anim.SetBool("finished", true);
			}
		}
		
		protected override bool Wait() 
		{
			startDelay -= Time.deltaTime;
			bool shouldWait = startDelay > 0;
			return shouldWait;
		}
		
		protected override void FlyStart ()
		{
			base.FlyStart();
			dam = BuildContainer(StartPoint, damagePrefab);
			// dam and damageEffect are the same transform; Fly overwrites this position on every
			// step.
			dam.position = StartPoint;
			damageEffect = dam.transform;
			damageEffect.position = EndPoint;
		}

		protected override void Fly (Vector3 position)
		{
			base.Fly(position);
			dam.position = position;
			dam.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -1.5707965f);
		}

		private static Action arl;
		private void RotateWeapon(Transform tr) {
			// Aims toward EndPoint in xy, using the weapon's own z as the z component, with up set
			// to negative forward.
			Vector3 relativePosition = EndPoint - tr.position;
			relativePosition = new Vector3(relativePosition.x, relativePosition.y, tr.position.z);
			tr.rotation = Quaternion.LookRotation(relativePosition, -Vector3.forward);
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
		
		protected override void OnEffectCancel()
		{
			base.OnEffectCancel();
			Fly(EndPoint);
			FlyEnd();
		}
	}
}
