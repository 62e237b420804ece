// Stand-in for the Unity engine (UnityEngine): ParticleSystem. Emit places particles at the emitter moving
// along its forward axis; each frame moves them, ends their lifetime and, with the collision module on, a
// particle meeting a collider of a layer in collidesWith sends OnParticleCollision to the system's object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSortMode { None = 0, Distance = 1, OldestInFront = 2, YoungestInFront = 3 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 velocity { get; internal set; }
        public Component colliderComponent { get; internal set; }
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            collisionEvents.AddRange(ps.collisionEvents.Where(e => e.colliderComponent != null && e.colliderComponent.gameObject == go));
            return collisionEvents.Count;
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemSortMode sortMode { get; set; }
    }

    public class ParticleSystem : Component
    {
        static bool hooked;
        readonly List<Particle> live = new List<Particle>();
        internal readonly List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();
        float emitAccumulator, playTime;
        bool playing, emitting;
        // The modules' settings are serialized (kept by Instantiate), as the engine's are.
        [SerializeField] internal MinMaxCurve startLifetimeValue = 5f, startSpeedValue = 5f, startSizeValue = 1f, rateValue = 10f;
        [SerializeField] internal MinMaxGradient startColorValue = new MinMaxGradient(Color.white);
        [SerializeField] internal int maxParticlesValue = 1000;
        [SerializeField] internal float durationValue = 5f, simulationSpeedValue = 1f, lifetimeLossValue, radiusScaleValue = 1f;
        [SerializeField] internal bool loopValue = true, playOnAwakeValue, emissionEnabled = true, collisionEnabled;
        [SerializeField] internal LayerMask collidesWithValue = -1;

        public ParticleSystem()
        {
            if (!hooked) { Engine.FrameSimulation += SimulateAll; hooked = true; }
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public CollisionModule collision => new CollisionModule(this);
        public int particleCount => live.Count;
        public bool isPlaying => playing;
        public bool isEmitting => playing && emitting;
        public bool isStopped => !playing && live.Count == 0;
        /// <summary>
        /// playTime keeps growing past duration while a looping system plays, whereas Unity's time
        /// goes back to zero at each loop.
        /// </summary>
        public float time => playTime;

        void Awake() { if (playOnAwakeValue) Play(false); }

        IEnumerable<ParticleSystem> Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (ParticleSystem ps in Tree(withChildren)) { if (!ps.playing) ps.playTime = 0f; ps.playing = ps.emitting = true; } }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior behavior)
        {
            foreach (ParticleSystem ps in Tree(withChildren))
            {
                ps.emitting = false;
                if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear) { ps.live.Clear(); ps.playing = false; }
            }
        }

        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (ParticleSystem ps in Tree(withChildren)) ps.playing = false; }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (ParticleSystem ps in Tree(withChildren)) ps.live.Clear(); }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) => Tree(withChildren).Any(ps => ps.live.Count > 0 || ps.isEmitting);

        /// <summary>
        /// Every emitted particle starts at the transform's position and heads along its forward
        /// axis at the sampled speed, with rotation left at zero. Unity instead places and aims
        /// particles through the shape module, which is a cone by default.
        /// </summary>
        public void Emit(int count)
        {
            Vector3 direction = transform.rotation * Vector3.forward;
            for (int i = 0; i < count && live.Count < maxParticlesValue; i++)
            {
                float lifetime = startLifetimeValue.Sample();
                live.Add(new Particle
                {
                    position = transform.position,
                    velocity = direction * startSpeedValue.Sample(),
                    startLifetime = lifetime,
                    remainingLifetime = lifetime,
                    startSize = startSizeValue.Sample(),
                    startColor = startColorValue.color,
                    randomSeed = (uint)Random.Range(0, int.MaxValue),
                });
            }
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, live.Count);
            for (int i = 0; i < n; i++) particles[i] = live[i];
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            live.Clear();
            for (int i = 0; i < size && i < particles.Length; i++)
                if (particles[i].remainingLifetime > 0f) live.Add(particles[i]);
        }

        public void SetParticles(Particle[] particles) => SetParticles(particles, particles.Length);

        static void SimulateAll()
        {
            foreach (ParticleSystem ps in Engine.AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<ParticleSystem>()).ToList())
                if (!ps.destroyed) ps.Simulate(Time.deltaTime * ps.simulationSpeedValue);
        }

        void Simulate(float dt)
        {
            collisionEvents.Clear();
            if (dt <= 0f) return;
            if (playing)
            {
                playTime += dt;
                if (emitting && emissionEnabled)
                {
                    emitAccumulator += rateValue.Sample() * dt;
                    int n = (int)emitAccumulator;
                    emitAccumulator -= n;
                    Emit(n);
                }
                if (!loopValue && playTime >= durationValue) emitting = false;
                if (!emitting && live.Count == 0) playing = false;
            }
            // Only Collider2D components on layers in collidesWith are tested.
            var colliders = collisionEnabled ? Engine.AllGameObjects().Where(g => g.activeInHierarchy && (collidesWithValue.value & (1 << g.layer)) != 0)
                .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.Live).ToList() : new List<Collider2D>();
            var hitObjects = new List<GameObject>();
            for (int i = live.Count - 1; i >= 0; i--)
            {
                Particle p = live[i];
                Vector3 from = p.position;
                p.position += p.velocity * dt;
                p.remainingLifetime -= dt;
                // The particle meets the first collider along its path this step (or one it ends inside).
                Vector2 to = p.position, seg = to - (Vector2)from;
                Collider2D met = null;
                float nearest = float.MaxValue;
                Vector2 normal = -seg.normalized;
                foreach (Collider2D c in colliders)
                {
                    Vector2 n = -seg.normalized;
                    float t = seg.sqrMagnitude > 0f ? Physics2D.RayDistance(from, seg.normalized, c, out n) : -1f;
                    if (t < 0f || t > seg.magnitude) { if (!c.OverlapPoint(to)) continue; t = seg.magnitude; n = -seg.normalized; }
                    if (t >= nearest) continue;
                    nearest = t; met = c; normal = n;
                }
                // A particle that meets a collider keeps its velocity and carries on, losing only
                // lifetime. Unity's collision module also bounces and dampens it. Unity also
                // scales the particle's collision radius by radiusScale, which this stub stores
                // but never reads.
                if (met != null)
                {
                    Vector2 at = (Vector2)from + seg.normalized * nearest;
                    collisionEvents.Add(new ParticleCollisionEvent { intersection = new Vector3(at.x, at.y, from.z), normal = normal, velocity = p.velocity, colliderComponent = met });
                    if (!hitObjects.Contains(met.gameObject)) hitObjects.Add(met.gameObject);
                    p.remainingLifetime -= p.startLifetime * lifetimeLossValue;
                }
                if (p.remainingLifetime <= 0f) live.RemoveAt(i);
                else live[i] = p;
            }
            foreach (GameObject go in hitObjects)
            {
                if (!destroyed && gameObject.activeInHierarchy) Engine.SendToObject(gameObject, "OnParticleCollision", go);
                if (go) Engine.SendToObject(go, "OnParticleCollision", gameObject);
            }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float rotation { get; set; }
            public uint randomSeed { get; set; }
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constant = max; constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
            /// <summary>
            /// Curve and TwoCurves modes give constant here, because this stub holds no curves;
            /// Unity evaluates the curves.
            /// </summary>
            internal float Sample() => mode == ParticleSystemCurveMode.TwoConstants ? Random.Range(constantMin, constantMax) : constant;
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startLifetime { get => ps.startLifetimeValue; set => ps.startLifetimeValue = value; }
            public MinMaxCurve startSpeed { get => ps.startSpeedValue; set => ps.startSpeedValue = value; }
            public MinMaxCurve startSize { get => ps.startSizeValue; set => ps.startSizeValue = value; }
            public MinMaxGradient startColor { get => ps.startColorValue; set => ps.startColorValue = value; }
            public int maxParticles { get => ps.maxParticlesValue; set => ps.maxParticlesValue = value; }
            public float duration { get => ps.durationValue; set => ps.durationValue = value; }
            public bool loop { get => ps.loopValue; set => ps.loopValue = value; }
            public bool playOnAwake { get => ps.playOnAwakeValue; set => ps.playOnAwakeValue = value; }
            public float simulationSpeed { get => ps.simulationSpeedValue; set => ps.simulationSpeedValue = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rateValue; set => ps.rateValue = value; }
        }

        public struct CollisionModule
        {
            readonly ParticleSystem ps;
            internal CollisionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.collisionEnabled; set => ps.collisionEnabled = value; }
            public LayerMask collidesWith { get => ps.collidesWithValue; set => ps.collidesWithValue = value; }
            public float lifetimeLoss { get => ps.lifetimeLossValue; set => ps.lifetimeLossValue = value; }
            public float radiusScale { get => ps.radiusScaleValue; set => ps.radiusScaleValue = value; }
        }
    }
}
