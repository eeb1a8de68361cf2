/*
 * Plays pooled Unity particle systems on request as timed bursts. Awake registers the singleton,
 * then clones, stops and parents one instance of every prefab found under PATH_TO_UNITY_PARTICLES,
 * keyed by the loaded prefab asset. EmitInPosition and EmitInTransform queue an EmissionTask for a
 * cached prefab, and Update ticks every task each frame until it reports completion. Each task
 * moves the shared system instance to its target plus a drifting offset and calls Emit. Several
 * tasks for one prefab therefore reuse one system, which is repositioned before each emit.
 */
using UnityEngine;
using Elsarex.Framework;
using System.Collections.Generic;

public partial class ParticleSystemsController : MonoCached
{
    public const string PATH_TO_UNITY_PARTICLES = "particles/unityParticles";

    private static ParticleSystemsController instance;
    public static ParticleSystemsController Instance { get { return instance; } }

    private Dictionary<ParticleSystem, ParticleSystemCache> cacheSystems = new Dictionary<ParticleSystem, ParticleSystemCache>();
    private List<EmissionTask> emissionTasks = new List<EmissionTask>();

    /// <summary>
    /// Wraps the single scene instance of one prefab. It is built during Awake and parents itself
    /// under Instance, so it relies on instance already pointing at this controller.
    /// </summary>
    private class ParticleSystemCache
    {
        private ParticleSystem system;
        private Transform cachedTransform;

        public ParticleSystemCache(ParticleSystem prefab)
        {
            system = Instantiate(prefab);
            cachedTransform = system.transform;
            cachedTransform.parent = ParticleSystemsController.Instance.selfTransform;

            system.Stop();
        }

        public ParticleSystem System { get { return system; } }

        public Transform CachedTransform { get { return cachedTransform; } }

        /// <summary>
        /// Adds the offset to its own copy of emitPosition, moves the whole system there and emits
        /// emitCount particles at once.
        /// </summary>
        public void EmitInPosition(Vector3 emitPosition, int emitCount, Vector3 positionOffset)
        {
            emitPosition.x += positionOffset.x;
            emitPosition.y += positionOffset.y;
            emitPosition.z += positionOffset.z;

            cachedTransform.position = emitPosition;
            system.Emit(emitCount);
        }

        /// <summary>
        /// Reads the transform's position on each call, so a task bound to a moving transform
        /// follows it frame by frame.
        /// </summary>
        public void EmitInTransform(Transform emitTransform, int emitCount, Vector3 positionOffset)
        {
            Vector3 emitPosition = emitTransform.position;
            emitPosition.x += positionOffset.x;
            emitPosition.y += positionOffset.y;
            emitPosition.z += positionOffset.z;

            cachedTransform.position = emitPosition;
            system.Emit(emitCount);
        }
    }

    private class EmissionTask : IEmissionTask
    {
        /// <summary>
        /// Seconds of emission left. It is checked only after an emission, so emissionTime 0 still
        /// gives exactly one burst.
        /// </summary>
        private float remainTime = 0;

        private float remainDelay = 0;

        private float remainStopDelay = 0;

        private float velocityDamping;

        private bool commandToStop;

        private Vector3 positionOffset = Vector3.zero;

        private Vector3 velocity = Vector3.zero;

        public EmissionTask(ParticleSystemCache cache, Vector3 velocity, float velocityDamping,
                            Transform emitTransform = null, Vector3? emitPosition = null,
                            int emitCount = 1, float emissionTime = 0, float emissionDelay = 0, bool useUnscaledDeltaTime = false)
        {
            Cache = cache;
            EmitCount = emitCount;
            remainTime = EmissionTime = emissionTime;
            remainDelay = EmissionDelay = emissionDelay;
            UseUnscaledDeltaTime = useUnscaledDeltaTime;
            EmitTransform = emitTransform;

            if (emitPosition != null)
                EmitPosition = emitPosition.Value;
            commandToStop = false;
            this.velocity = velocity;
            this.velocityDamping = velocityDamping;
        }

        //Parameters-----------------------------------------------------------------------------

        public ParticleSystemCache Cache { get; private set; }

        public float EmissionTime { get; private set; }

        public float EmissionDelay { get; private set; }

        public bool UseUnscaledDeltaTime { get; private set; }

        public int EmitCount { get; private set; }

        public Transform EmitTransform { get; private set; }

        public Vector3 EmitPosition { get; private set; }

        /// <summary>
        /// Returns true when the task is finished and should be dropped. Nothing is emitted while
        /// remainDelay is positive; after that, every call emits EmitCount particles, so the total
        /// depends on the frame rate.
        /// </summary>
        public bool UpdateTask()
        {
            float deltaTime = UseUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;
            remainDelay -= deltaTime;
            if (remainDelay <= 0f)
            {
                remainTime -= deltaTime;
                // Damping is a fixed scale on the drift, not a decay over time. Damping 0.25 with
                // velocity (4,0) moves the offset 3 units per second, and damping 1 stops the
                // drift.
                float velocityDt = deltaTime * (1f - velocityDamping);

                positionOffset.x += velocity.x * velocityDt;
                positionOffset.y += velocity.y * velocityDt;
                // z is assigned from velocity.z rather than accumulated, so the z offset stays
                // constant.
                positionOffset.z = velocity.z;

                // A destroyed Transform compares equal to null in Unity. A transform task whose target
                // is gone ends here instead of falling back to EmitPosition, which it never set.
                if (!object.ReferenceEquals(EmitTransform, null) && EmitTransform == null)
                    return true;
                if (EmitTransform == null)
                    Cache.EmitInPosition(EmitPosition, EmitCount, positionOffset);
                else
                    Cache.EmitInTransform(EmitTransform, EmitCount, positionOffset);

                if (remainTime <= 0f)
                    return true;
            }

            // This runs after any emission in the same call, so a stop delay of 0 can still let
            // one last burst out before the task ends. It also runs during the initial delay, so a
            // stop can end a task that never emitted.
            if (commandToStop)
            {
                remainStopDelay -= deltaTime;
                if (remainStopDelay <= 0f)
                    return true;
            }

            return false;
        }

        public void StopTask(float delay)
        {
            commandToStop = true;
            remainStopDelay = delay;
        }
    }

    /// <summary>
    /// Returns null and queues nothing on devices where Constants.IsPowerfulDevice is false, or
    /// when the prefab is not one of the assets loaded in Awake. The lookup is by that asset
    /// reference, so a scene copy of the prefab does not match.
    /// </summary>
    public IEmissionTask EmitInPosition(ParticleSystem prefab, Vector3 emitPosition, int emitCount, Vector3 velocity, float damping,
                                        float emitTime = 0, float emitDelay = 0, bool useUnscaledDeltaTime = false)
    {
        if (!Constants.IsPowerfulDevice) return null;

        ParticleSystemCache cache = null;
        if (cacheSystems.TryGetValue(prefab, out cache))
        {
            var task = new EmissionTask(cache, velocity, damping, null, emitPosition, emitCount, emitTime, emitDelay, useUnscaledDeltaTime);
            emissionTasks.Add(task);
            return task;
        }
        return null;
    }

    public IEmissionTask EmitInTransform(ParticleSystem prefab, Transform emitTransform, int emitCount, Vector3 velocity, float damping,
                                         float emitTime = 0, float emitDelay = 0, bool useUnscaledDeltaTime = false)
    {
        if (!Constants.IsPowerfulDevice) return null;

        ParticleSystemCache cache = null;
        if (cacheSystems.TryGetValue(prefab, out cache))
        {
            var task = new EmissionTask(cache, velocity, damping, emitTransform, null, emitCount, emitTime, emitDelay, useUnscaledDeltaTime);
            emissionTasks.Add(task);
            return task;
        }
        return null;
    }

    /// <summary>
    /// Only tasks created by this controller can be stopped; null and other IEmissionTask types are
    /// ignored.
    /// </summary>
    public void StopTask(IEmissionTask task, float delay = 0)
    {
        if (task == null) return;

        var emissionTask = task as EmissionTask;
        if (emissionTask != null)
            emissionTask.StopTask(delay);
    }

    protected override void Awake()
    {
        base.Awake();
        instance = this;

        var systems = Resources.LoadAll<ParticleSystem>(PATH_TO_UNITY_PARTICLES);
        if (systems != null && systems.Length > 0)
        {
            foreach (var system in systems)
            {
                // Keeps the same asset from being registered twice if it appears more than once in
                // the loaded array.
                if (!cacheSystems.ContainsKey(system))
                    cacheSystems.Add(system, new ParticleSystemCache(system));
            }
        }
    }

    protected virtual void OnDestroy()
    {
        instance = null;

        foreach (var cache in cacheSystems)
        {
            // Destroys the cloned instances at once, so the UnloadUnusedAssets call below can free
            // the prefabs loaded from Resources.
            DestroyImmediate(cache.Value.System.gameObject, false);
        }

        cacheSystems.Clear();

        Resources.UnloadUnusedAssets();
    }

    protected virtual void Update()
    {
        // Decrementing i after RemoveAt keeps the task that shifts into slot i from being skipped.
        for (int i = 0; i < emissionTasks.Count; i++)
        {
            if (emissionTasks[i].UpdateTask())
            {
                emissionTasks.RemoveAt(i);
                i--;
            }
        }
    }
}
