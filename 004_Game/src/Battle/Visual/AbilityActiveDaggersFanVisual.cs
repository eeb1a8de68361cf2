/*
 * Throws a single dagger toward a point pushed past the target. Execute saves the hit spot from
 * the unmoved target, applies depthOffset to both ends and extends the end by spearPeakOffset.
 * FlyStart spawns and aims the dagger, then pulls the end back by its blade length. On arrival the
 * hit effect is spawned and the dagger is detached, then removed after daggerLifeTimeAfterFly.
 */
using System.Collections;
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveDaggersFanVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private GameObject daggerPrefab;
        [SerializeField]
        private GameObject damagePrefab;

        [Header("Offsets")]
        [SerializeField]
        private float spearPeakOffset;

        private GameObject dagger;
        private GameObject damage;
        private Transform daggerTransform;
        [SerializeField]
        private float shotDelay = 0.1f;
        [SerializeField]
        private float damageLifeTime = 1.0f;
        [SerializeField]
        private float daggerLifeTimeAfterFly = 1.0f;
        [SerializeField]
        private float bladeLength = 90.0f;

        private Vector3 damagePosition = Vector3.zero;

        public float ShotDelay{ get{return shotDelay;}}

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            // Taken before any other offset and moved 10 units toward negative z, so the hit
            // effect stays on the real target.
            damagePosition = EndPoint;
            damagePosition.z -= 10.0f;

            Vector3 startPoint = StartPoint;
            startPoint.z += depthOffset;
            StartPoint = startPoint;

            Vector3 endPoint = EndPoint;
            endPoint.z += depthOffset;
            //CAST TO VECTOR2 to prevent jumping
            Vector2 distByCoordinates = ((Vector2)(EndPoint - StartPoint)).normalized * spearPeakOffset;
            endPoint.x += distByCoordinates.x;
            endPoint.y += distByCoordinates.y;
            EndPoint = endPoint;
        }

        protected override void Prepare()
        {
            base.Prepare();
        }

        private void CreateDamage()
        {
            damage = (GameObject)Instantiate(damagePrefab);
            damage.transform.SetParent(this.transform.parent, false);
            damage.transform.position = damagePosition;

            Destroy(damage, damageLifeTime);
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            dagger = (GameObject)Instantiate(daggerPrefab, StartPoint, Quaternion.identity);
            dagger.transform.SetParent(this.transform, false);
            daggerTransform = dagger.transform;
            daggerTransform.position = StartPoint;
            daggerTransform.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI/2.0f);

            // TransformVector applies the dagger's rotation and scale, so the amount taken off
            // EndPoint follows how the dagger is turned and sized.
            Vector3 localBladeVector = daggerTransform.TransformVector(new Vector3(0.0f, bladeLength, 0.0f));
            EndPoint -= localBladeVector;
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);

            daggerTransform.position = position;
        }

        protected override void FlyEnd()
        {
            Coroutiner.StartCoroutine(RemoveDagger(daggerLifeTimeAfterFly));
            CreateDamage();
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();

            Fly(EndPoint);
            FlyEnd();
        }

        private IEnumerator RemoveDagger(float delay)
        {
            // Reparenting to the grandparent while keeping world position leaves the dagger where
            // it landed, independent of this object.
            daggerTransform.SetParent(daggerTransform.parent.parent, true);

            yield return new WaitForSeconds(delay);

            Destroy(dagger);
            dagger = null;
            daggerTransform = null;

            OnDeactivate();
        }
    }
}
