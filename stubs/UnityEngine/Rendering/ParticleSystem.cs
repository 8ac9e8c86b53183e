// Stand-in for the Unity engine (UnityEngine): ParticleSystem keeping its playing state and module settings, with no particles; ParticleSystemGradientMode. Draws nothing.

namespace UnityEngine
{
    public enum ParticleSystemGradientMode { RandomColor = 4 }

    /// <summary>Modules are views onto the system, as in Unity: a value set on a module copy reaches the system.</summary>
    public class ParticleSystem : Component
    {
        bool emissionEnabled = true;
        MinMaxGradient startColor;
        MinMaxCurve sizeCurve;

        public bool isPlaying { get; private set; }

        /// <summary>Always 0: nothing is emitted.</summary>
        public int particleCount => 0;

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);

        public void Play() { Play(true); }
        /// <summary>
        /// withChildren is ignored, so child particle systems keep their own state, while Unity
        /// also plays them. Stop(bool) below likewise ignores it, where Unity also stops the
        /// children.
        /// </summary>
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { isPlaying = false; }

        /// <summary>
        /// Nothing is written into particles, and SetParticles keeps nothing, so a later
        /// GetParticles still gives 0.
        /// </summary>
        public int GetParticles(Particle[] particles) => 0;
        public void SetParticles(Particle[] particles, int size) { }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        public struct SizeOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal SizeOverLifetimeModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve size { get => system.sizeCurve; set => system.sizeCurve = value; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Gradient gradient) { this.gradient = gradient; mode = default; }
            public Gradient gradient { get; set; }
            public ParticleSystemGradientMode mode { get; set; }
        }

        public struct MinMaxCurve
        {
            public AnimationCurve curve { get; set; }
        }

        public struct Particle
        {
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
        }
    }
}
