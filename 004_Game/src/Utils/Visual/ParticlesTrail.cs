/*
 * Emits particles from every particle system on this object or its children in proportion to how
 * far that system moved since the last frame, and spreads them along the path so fast movement
 * leaves an even trail. Awake stops the systems so they emit only through this script and sizes
 * per-system buffers. Start records positions and enables the component, Stop disables it, and
 * LateUpdate emits while enabled.
 */
using Elsarex.Framework;
using UnityEngine;

namespace Utils.Visual
{
    public sealed class ParticlesTrail : MonoCached
    {
        private ParticleSystem[] trails;
        private float[] accumDist;
        private Vector3[] lastPos;
        private ParticleSystem.Particle[][] particles;
        [SerializeField] private float scale = 1;
        [SerializeField] private bool useScale = true;

        public void Start()
        {
            for (int i = 0, c = this.lastPos.Length; i < c; i++)
                this.lastPos[i] = this.trails[i].transform.position;
            this.enabled = true;
        }

        public void Stop()
        {
            this.enabled = false;
        }

        protected override void Awake()
        {
            base.Awake();
            foreach (ParticleSystem particle in this.trails = this.GetComponentsInChildren<ParticleSystem>())
                particle.Stop();
            this.accumDist = new float[this.trails.Length];
            this.lastPos = new Vector3[this.trails.Length];
            this.particles = new ParticleSystem.Particle[this.trails.Length][];
            for (int i = 0, c = this.accumDist.Length; i < c; i++)
            {
                this.accumDist[i] = 0;
                this.particles[i] = new ParticleSystem.Particle[this.trails[i].maxParticles];
            }
            if (this.enabled) this.Start();
        }

        private void LateUpdate()
        {
            for (int i = 0, c = this.trails.Length; i < c; i++)
            {
                ParticleSystem trail = this.trails[i];
                Transform child = trail.transform;
                Vector3 currentPos = child.position;
                if (currentPos == this.lastPos[i]) continue;
                float currentScale = this.useScale ? child.lossyScale.x : 1;

                // A scale of 0.1 or less skips this trail for this frame.
                if (currentScale <= 0.1f)
                {
                    this.lastPos[i] = currentPos;
                    continue;
                }

                // Vector2.Distance drops z, so only x/y movement counts. The distance is measured
                // in the trail's unscaled units and then multiplied by scale.
                float dist = (Vector2.Distance(currentPos, this.lastPos[i]) / currentScale) * this.scale;
                // Example at rate 10: a dist of 0.04 gives n = 0 and carries 0.04. A following
                // dist of 0.35 gives n = floor(10 × 0.39) = 3, and the carry becomes max(0, 0.39 -
                // 0.3) = 0.09.
                int n = Mathf.FloorToInt(trail.emission.rate.constantMax * (dist + this.accumDist[i]));

                if (n < 1)
                {
                    this.accumDist[i] += dist;
                }
                else
                {
                    this.accumDist[i] = Mathf.Max(0, (dist + this.accumDist[i]) - (n / trail.emission.rate.constantMax));
                }

                trail.Emit(n);

                // Takes the n just-emitted particles to be the last n returned; the index check
                // covers a buffer too small to hold them all.
                int firstNew = trail.GetParticles(this.particles[i]) - n;
                for (int k = 0; k < n; ++k)
                {
                    ParticleSystem.Particle[] trailParticles = this.particles[i];
                    int index = k + firstNew;
                    if (0 <= index && index < trailParticles.Length)
                    {
                        // For n = 3 the particles sit at fractions 0, 1/3 and 2/3 of the segment.
                        trailParticles[index].position = Mathf.Lerp(this.lastPos[i], currentPos, (float)k / n);
                        trailParticles[index].startSize *= currentScale * this.scale;
                    }
                }
                trail.SetParticles(this.particles[i], firstNew + n);
                this.lastPos[i] = currentPos;
            }
        }
    }
}
