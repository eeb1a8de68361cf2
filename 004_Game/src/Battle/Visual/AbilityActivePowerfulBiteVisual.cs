/*
 * Animates a bite shot that flies from StartPoint to EndPoint along a curve. Execute pulls both
 * endpoints 10 units along negative z. FlyStart spawns the arrow under this transform, aims the
 * transform at the target and sets the inherited curve direction vectors, and Fly then moves the
 * whole transform so the arrow follows. When the flight ends, a coroutine on Core.Coroutiner
 * spawns the damage effect, waits flyEndDelay, winds down the arrow's auto-destroying particles
 * and destroys the arrow before deactivating. Cancelling jumps straight to the end point and runs
 * the same ending.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActivePowerfulBiteVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private GameObject arrowPrefab;

        [SerializeField]
        private GameObject damagePrefab;

        /// <summary>
        /// Curve settings used when IsHeroSlotInner is false; innerSlotBezierParam is used
        /// otherwise.
        /// </summary>
        [SerializeField]
        private BezierParams edgeSlotBezierParam;

        [SerializeField]
        private BezierParams innerSlotBezierParam;

        [SerializeField]
        private float shotDelay = 0.1f;

        [SerializeField]
        private float damageLifeTime = 1f;

        [SerializeField]
        private float flyEndDelay = 0.2f;

        private GameObject arrow;
        private GameObject damage;

        public float ShotDelay { get { return shotDelay; } }

        public bool IsFullEnemySquad { get; set; }

        public bool IsHeroSlotInner { get; set; }

        /// <summary>
        /// Multiplies both curve angles in ConstructBezierPoints; for example, -1 turns a
        /// StartAngle of 30 into -30, which mirrors the bend.
        /// </summary>
        public float ShellDir { get; set; }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            var sp = StartPoint;
            sp.z -= 10;
            StartPoint = sp;

            sp = EndPoint;
            sp.z -= 10;
            EndPoint = sp;
        }

        protected override void Prepare()
        {
            base.Prepare();
        }

        private void CreateDamage()
        {
            // The damage effect is placed at the world EndPoint and handed to PlaceObjectInSelf,
            // then reset to unit scale; it destroys itself after damageLifeTime seconds.
            damage = Instantiate(damagePrefab);
            damage.transform.position = EndPoint;
            PlaceObjectInSelf(damage);
            damage.transform.localScale = Vector3.one;
            Destroy(damage, damageLifeTime);
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            arrow = (GameObject)Instantiate(arrowPrefab, StartPoint, Quaternion.identity);
            arrow.transform.SetParent(transform, false);
            // The arrow sits at this transform's origin, so when Fly moves this transform the
            // arrow is carried along with it.
            arrow.transform.localPosition = Vector3.zero;
            transform.position = StartPoint;
            // Turns the transform to face along the start-to-end direction, with a -π/2 offset.
            transform.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI / 2);

            ConstructBezierPoints();
        }

        private void ConstructBezierPoints()
        {
            BezierParams bezierParam;
            if (IsHeroSlotInner)
                bezierParam = innerSlotBezierParam;
            else
                bezierParam = edgeSlotBezierParam;

            // BezierParams is a struct, so this scales a local copy and the serialized values stay
            // the same on every shot.
            bezierParam.EndAngle *= ShellDir;
            bezierParam.StartAngle *= ShellDir;

            Quaternion rotationStart, rotationEnd;

            Vector3 sp = StartPoint;

            // Downward shots use the angles and lengths as given. Upward shots negate both angles
            // and both vertical lengths, so the curve leaves the start and enters the end from the
            // matching sides.
            if (sp.y > EndPoint.y)
            {
                rotationStart = Quaternion.AngleAxis(bezierParam.StartAngle, Vector3.forward);
                rotationEnd = Quaternion.AngleAxis(bezierParam.EndAngle, Vector3.forward);

                bezierDirectionStart = rotationStart * new Vector3(0, -bezierParam.StartDirLength, 0);
                bezierDirectionEnd = rotationEnd * new Vector3(0, bezierParam.EndDirLength, 0);
            }
            else
            {
                rotationStart = Quaternion.AngleAxis(-bezierParam.StartAngle, Vector3.forward);
                rotationEnd = Quaternion.AngleAxis(-bezierParam.EndAngle, Vector3.forward);

                bezierDirectionStart = rotationStart * new Vector3(0, bezierParam.StartDirLength, 0);
                bezierDirectionEnd = rotationEnd * new Vector3(0, -bezierParam.EndDirLength, 0);
            }
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
            transform.position = position;
        }

        protected override void FlyEnd()
        {
            Core.Coroutiner.StartCoroutine(FlyEndPostActions());
        }

        private System.Collections.IEnumerator FlyEndPostActions()
        {
            CreateDamage();

            yield return new WaitForSeconds(flyEndDelay);
            // Particles marked for auto-destroy are stopped, set not to loop and passed to
            // PlaceObjectInSelf before the arrow is destroyed.
            var dontDestroy = arrow.GetComponentsInChildren<ParticleSystemAutoDestroy>();
            foreach (var i in dontDestroy)
            {
                ParticleSystem ps = i.GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    ps.Stop();
                    ps.loop = false;
                }
                PlaceObjectInSelf(i);
            }
            Destroy(arrow);
            arrow = null;
            OnDeactivate();
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }

        [System.Serializable]
        private struct BezierParams
        {
            public float StartAngle;
            public float EndAngle;
            public float StartDirLength;
            public float EndDirLength;
        }
    }
}
