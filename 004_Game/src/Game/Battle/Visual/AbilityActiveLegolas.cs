/*
 * Drives one shot of a volley fired from a shared archer icon. Each instance flies a shell along
 * the inherited point-to-point path, and ShotIndex staggers its start. Only the main instance
 * creates the icon and adds it to iconPrefabList and iconList, which the caller must share between
 * all shots of a volley; every shot reads entry 0 to aim the icon and fire its animator. When its
 * flight starts, each shot places a damage effect near the target. Each shot tears itself down
 * after animationLength on its own coroutine host.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveLegolas : AbilityActiveP2PVisual
    {
        [Header("Prefabs")]
        [SerializeField]
        private Transform iconPrefab;
        
        [SerializeField]
        private Transform damagePrefab;

        [Header("Delays")]
        [SerializeField]
        private float damageDelay;

        [SerializeField]
        private float firstAnimDelay;

        [Header("Offsets")]
        [SerializeField]
        private float iconXOffset;

        [SerializeField]
        private float iconYOffset;

        [SerializeField]
        private float shellPeakOffset;

        [SerializeField] private float damageXOffset;

        [SerializeField]
        private float damageYOffset;

        [SerializeField]
        private float animationLength = 5f;
        
        [SerializeField]
        private float shellFlyInterval = 0.15f;

        /// <summary>
        /// Assigned from outside and not serialized. It holds scene instances of the icon prefab,
        /// and the first Animator of entry 0 receives the shot triggers.
        /// </summary>
        [System.NonSerialized]
        public List<Transform> iconPrefabList;
        
        [System.NonSerialized]
        public List<Transform> iconList;

        private MonoBehaviour coroutiner;

        private Transform shell;
        private Transform icon;

        private Transform damageEffect;
        private float startDelay;
        private int iconSibling = 0;

        private Vector3 damageEndPoint = Vector3.zero;

        public bool IsMainEffect { get; set; }

        public int ShotIndex { get; set; }


        public bool IsPlayerAttack { get; set; }
        
        public int AimsCount { get; internal set; }

        protected override void Prepare()
        {
            base.Prepare();
            Vector3 temp;

            // The start is moved by the icon offsets in x and y and by depthOffset in z.
            temp = StartPoint;
            temp.x += IsPlayerAttack ? iconXOffset : iconXOffset;
            temp.y += IsPlayerAttack ? iconYOffset : iconYOffset;
            temp.z += depthOffset;
            StartPoint = temp;

            // The end is pushed past the target along the flight direction by shellPeakOffset.
            // With a shifted start (0, 0), a target (3, 4) and an offset of 5, the new end is (6,
            // 8).
            Vector2 tempEP = EndPoint;
            Vector2 peakOffset = ((EndPoint - StartPoint).normalized * shellPeakOffset);
            tempEP += peakOffset;

            temp = EndPoint;

            // The damage point keeps the unshifted target plus its own offsets, and takes its z
            // from the shifted end.
            damageEndPoint.x = temp.x + damageXOffset;
            damageEndPoint.y = temp.y + damageYOffset;

            
            temp.x = tempEP.x;
            temp.y = tempEP.y;
            temp.z += depthOffset;
            EndPoint = temp;


            damageEndPoint.z = temp.z;

            var coroutinerObj = new GameObject("coroutiner");
            coroutiner = coroutinerObj.AddComponent<CoroutineHost>();

            PlaceObjectInSelf(coroutinerObj, true);

            if (IsMainEffect)
            {
                Transform prefabIcon = Object.Instantiate(iconPrefab, StartPoint, Quaternion.identity);
                icon = BuildContainerBaseWithoutInit(StartPoint, prefabIcon, false);

                iconPrefabList.Add(prefabIcon);
                iconList.Add(icon);

                // The main shot aims the icon right away; the other shots aim it when their own
                // RotateAndShoot runs.
                RotateIcon(iconList[0]);
            }

            // Shot n fires the icon after firstAnimDelay + shellFlyInterval × n. With
            // firstAnimDelay 0 and the default interval of 0.15, shot 2 fires at 0.3 s.
            StartCoroutine(InvokeActionAfterDelay(firstAnimDelay + shellFlyInterval * ShotIndex, () => { RotateAndShoot(); }));
                
            if (icon != null && iconSibling == 0)
            {
                iconSibling = icon.GetSiblingIndex();
            }

            // Runs on the separate host, so stopping this component's fly coroutine leaves the
            // teardown running.
            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));

            // Wait counts this down before the inherited delayBeforeFly begins. For example,
            // damageDelay 0.5 and shot 2 give 0.8 s.
            startDelay = damageDelay + shellFlyInterval * ShotIndex;
        }

        private void RotateAndShoot()
        {
            if (!IsMainEffect)
            {
                RotateIcon(iconList[0]);
            }
            // Reads index 0 of both shared lists, so the main shot's Prepare must have run before
            // any shot gets here.
            var anim = iconPrefabList[0].GetComponents<Animator>()[0];

            anim.SetTrigger("zalp");

            // Only the last of AimsCount shots sets the ended flag.
            if (ShotIndex == AimsCount - 1)
            {
                anim.SetBool("ended", true);
            }

        }

        protected override bool Wait()
        {
            startDelay -= Time.deltaTime;

            bool needWait = startDelay > 0;

            return needWait;
        }
        protected override void FlyStart()
        {
            base.FlyStart();

            damageEffect = BuildContainerBase(damageEndPoint, damagePrefab, damagePrefab.rotation, false);
            RotateDamage(damageEffect);
        }

        private void RotateIcon(Transform tr)
        {
            // The direction's z is replaced by the icon's own z before the look rotation is built,
            // and the x euler angle is cleared afterwards.
            Vector3 direction = EndPoint - tr.position;
            direction = new Vector3(direction.x, direction.y, tr.position.z);
            
            tr.rotation = Quaternion.LookRotation(direction, -Vector3.forward);
            Vector3 euler = tr.rotation.eulerAngles;
            euler.x = 0;
            tr.rotation = Quaternion.Euler(euler);
        }

        private void RotateDamage(Transform tr)
        {
            var fromVec = Vector2.down;
            var toVec = (Vector2)(EndPoint - StartPoint);

            // Turns the damage effect about its own forward axis by the angle from straight down
            // to the flight direction.
            float angle = CalculateAngle(fromVec, toVec);
            
            tr.RotateAround(tr.position, tr.forward, angle);
        }


        /// <summary>
        /// Returns an angle in degrees between 0 and 360. Acos gives 0 to 180; when vectorTo.x is
        /// positive that value is returned, otherwise it is subtracted from 360. For (1, 0) this
        /// gives 90, and for (-1, 0) it gives 270.
        /// </summary>
        private float CalculateAngle(Vector2 vectorFrom, Vector2 vectorTo)
        {
            float radians = Mathf.Acos ( (vectorFrom.x * vectorTo.x + vectorFrom.y * vectorTo.y) / (vectorFrom.magnitude * vectorTo.magnitude) );
    
            float angle= radians * 180 / Mathf.PI;

            if ((vectorTo - Vector2.down).x > 0)
                return  angle;
            return  360 - angle;
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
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

        /// <summary>
        /// A cancelled shot deactivates through the base, then calls Fly with EndPoint and FlyEnd,
        /// so fly-end listeners still fire.
        /// </summary>
        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }

        /// <summary>
        /// Empty component that only hosts coroutines.
        /// </summary>
        private class CoroutineHost : MonoBehaviour
        {
        }
    }
}
