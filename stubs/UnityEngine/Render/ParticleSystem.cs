// Stand-in for Unity's ParticleSystem (UnityEngine), with the legacy start* properties, the
// emission module and Particle. Nothing is drawn and nothing emits by itself: Emit and
// SetParticles add particles, which then move and age with game time and die at the end of their life.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant) { constantMin = constant; constantMax = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
            public MinMaxCurve rate { get { return system.emissionRate; } set { system.emissionRate = value; } }
            public MinMaxCurve rateOverTime { get { return system.emissionRate; } set { system.emissionRate = value; } }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float rotation { get; set; }
            public Vector3 rotation3D { get; set; }

            // Legacy names.
            public float size { get { return startSize; } set { startSize = value; } }
        }

        private List<Particle> particles = new List<Particle>();
        private float lastAdvance;
        private float playStart;
        private bool playing;
        private bool paused;

        internal bool emissionEnabled = true;
        internal MinMaxCurve emissionRate = new MinMaxCurve(10f);

        // A copy made by Instantiate starts stopped and empty.
        internal override void OnCloned()
        {
            particles = new List<Particle>();
            playing = false;
            paused = false;
        }

        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public float startDelay { get; set; }
        public float startRotation { get; set; }
        public Vector3 startRotation3D { get; set; }
        public int maxParticles { get; set; } = 1000;
        public float gravityModifier { get; set; }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { return playing && !paused; } }
        private bool isEmitting { get { return isPlaying && (loop || Time.time - playStart < startDelay + duration); } }

        public int particleCount { get { Advance(); return particles.Count; } }

        private void Advance()
        {
            float now = Time.time;
            float dt = paused ? 0f : now - lastAdvance;
            lastAdvance = now;
            if (dt <= 0f) return;
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Particle p = particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { particles.RemoveAt(i); continue; }
                p.velocity += Physics.gravity * gravityModifier * dt;
                p.position += p.velocity * dt;
                particles[i] = p;
            }
        }

        private IEnumerable<ParticleSystem> Targets(bool withChildren)
        {
            if (withChildren) return GetComponentsInChildren<ParticleSystem>();
            return new[] { this };
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Advance();
                if (!ps.paused) ps.playStart = Time.time;
                ps.playing = true;
                ps.paused = false;
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Advance();
                ps.playing = false;
                ps.paused = false;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Advance();
                ps.paused = true;
            }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren)) ps.particles.Clear();
        }

        // Alive while emitting or while any particle lives.
        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
                if (ps.isEmitting || ps.particleCount > 0) return true;
            return false;
        }

        public void Emit(int count)
        {
            Advance();
            // Particles are kept in the system's local space.
            Vector3 origin = Vector3.zero;
            Vector3 direction = Vector3.forward;
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
            {
                Particle p = new Particle();
                p.position = origin;
                p.velocity = direction * startSpeed;
                p.startSize = startSize;
                p.startColor = startColor;
                p.startLifetime = startLifetime;
                p.remainingLifetime = startLifetime;
                p.rotation = startRotation;
                p.rotation3D = startRotation3D;
                particles.Add(p);
            }
        }

        public int GetParticles(Particle[] particles)
        {
            Advance();
            int n = Math.Min(particles.Length, this.particles.Count);
            this.particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            Advance();
            this.particles.Clear();
            for (int i = 0; i < size && i < particles.Length && i < maxParticles; i++)
                if (particles[i].remainingLifetime > 0f) this.particles.Add(particles[i]);
        }
    }
}
