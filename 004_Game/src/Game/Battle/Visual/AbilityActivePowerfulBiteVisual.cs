/*
 * Flies a projectile along a curve from a start point to an end point. Execute lowers the z of
 * both points by 10; FlyStart spawns the arrow as a child, aims the whole object at the target and
 * sets the curve's start and end tangents from the slot's BezierParams, and Fly moves the whole
 * object. FlyEnd skips the base step: it spawns the damage effect, waits flyEndDelay, detaches the
 * arrow's particle systems so they can fade, destroys the arrow and deactivates.
 */
namespace Game.Battle.Visual {
    using System.Collections;
    using UnityEngine;

    public class AbilityActivePowerfulBiteVisual : AbilityActiveP2PVisual {
        [SerializeField]
        private float shotDelay = 0.1f;
        public float ShotDelay { get { return this.shotDelay; } }

        [SerializeField]
        private GameObject arrowPrefab;
        [SerializeField]
        private GameObject damagePrefab;
        [SerializeField]
        private float damageLifeTime = 1f;
        [SerializeField]
        private float flyEndDelay = 0.2f;
        public bool IsFullEnemySquad { get; set; }
        public bool IsHeroSlotInner { get; set; }
        /// <summary>
        /// Multiplies both curve angles; a value of -1 mirrors the bend to the other side.
        /// </summary>
        public float ShellDir { get; set; }
        
        private GameObject arrow;
        private GameObject damage;

        public override void Execute(bool isEnemy) {
            base.Execute(isEnemy);
            var startPoint = this.StartPoint;
            startPoint.z -= 10f;
            this.StartPoint = startPoint;
            var EndPoint = this.EndPoint;
            EndPoint.z -= 10f;
            this.EndPoint = EndPoint;
        }

        private void CreateDamage() {
            this.damage = Object.Instantiate(this.damagePrefab);
            this.damage.transform.position = this.EndPoint;
            // Placed via PlaceObjectInSelf with its scale reset to one, then destroyed after
            // damageLifeTime.
            this.PlaceObjectInSelf(this.damage);
            this.damage.transform.localScale = Vector3.one;
            Destroy(this.damage, this.damageLifeTime);
        }
	    
        protected override void FlyStart() {
            base.FlyStart();

            // Created at the origin with local placement, then the whole object moves to
            // StartPoint, so the arrow sits at this object's pivot.
            this.arrow = Object.Instantiate(this.arrowPrefab, Vector3.zero, Quaternion.identity);
            this.arrow.transform.SetParent(this.transform, false);
            this.transform.position = this.StartPoint;
            this.transform.rotation = Quaternion2DHelper.RotationWithDirection(this.EndPoint - this.StartPoint, -90f * Mathf.Deg2Rad);
            this.ConstructBezierPoints();
        }
        
        [System.Serializable]
        private struct BezierParams {
            public float StartAngle;
            public float EndAngle;
            
            public float StartDirLength;
            public float EndDirLength;
        }

        [SerializeField]
        private BezierParams edgeSlotBezierParam;
        [SerializeField]
        private BezierParams innerSlotBezierParam;
        
        private void ConstructBezierPoints() {
            // bp is a copy of the serialized struct, so the ShellDir scaling below never changes
            // the inspector values.
            BezierParams bp;
            if (this.IsHeroSlotInner) {
                bp = this.innerSlotBezierParam;
            }
            else {
                bp = this.edgeSlotBezierParam;
            }
            
            bp.EndAngle *= this.ShellDir;
            bp.StartAngle *= ShellDir;
            
            // When the target is below the start, the start tangent points down and the end
            // tangent up before rotation; otherwise both flip and the angles are negated. Example:
            // StartAngle 30, ShellDir 1, StartDirLength 2 with the start above gives (0,-2)
            // rotated 30 degrees about z.
            if (this.StartPoint.y > this.EndPoint.y) {
                Quaternion startRotation = Quaternion.AngleAxis(bp.StartAngle, Vector3.forward);
                Quaternion endRotation = Quaternion.AngleAxis(bp.EndAngle, Vector3.forward);

                this.bezierDirectionStart = startRotation * new Vector3(0, -bp.StartDirLength);
                this.bezierDirectionEnd = endRotation * new Vector3(0, bp.EndDirLength);
            }
            else {
                Quaternion startRotation = Quaternion.AngleAxis(-bp.StartAngle, Vector3.forward);
                Quaternion endRotation = Quaternion.AngleAxis(-bp.EndAngle, Vector3.forward);

                this.bezierDirectionStart = startRotation * new Vector3(0, bp.StartDirLength);
                this.bezierDirectionEnd = endRotation * new Vector3(0, -bp.EndDirLength);
            }
        }

        protected override void Fly(Vector3 position) {
            base.Fly(position);
            // Moves the whole object, arrow included.
            this.transform.position = position;
        }

        protected override void FlyEnd() {
            // The base FlyEnd is not called; the follow-up steps run through Coroutiner instead of
            // this component's StartCoroutine.
            Coroutiner.StartCoroutine(this.FlyEndPostActions());
        }

        private IEnumerator FlyEndPostActions() {
            // The damage effect appears at once while the arrow lingers for flyEndDelay.
            this.CreateDamage();
	        
            yield return new WaitForSeconds(this.flyEndDelay);

            // If another run already destroyed the arrow, this run stops here, after spawning its
            // own damage effect.
            if (this.arrow == null) yield break;

            // Systems marked with ParticleSystemAutoDestroy are stopped, set not to loop and moved
            // under this object, so their remaining particles can play out after the arrow is
            // destroyed.
            var dontDestroy = this.arrow.GetComponentsInChildren<ParticleSystemAutoDestroy>();
            foreach (var ps in dontDestroy) {
                var particleSystem = ps.GetComponent<ParticleSystem>();
                if (particleSystem != null) {
                    particleSystem.Stop();
                    particleSystem.loop = false;
                }
                this.PlaceObjectInSelf(ps);
            }
	        
            Destroy(this.arrow);
            this.arrow = null;
	        
            this.OnDeactivate();
        }

        protected override void OnEffectCancel() {
            base.OnEffectCancel();
            this.Fly(this.EndPoint);
            this.FlyEnd();
        }
    }
}
