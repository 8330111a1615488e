// Stand-in for the Unity engine's 2D rendering and asset types (Renderer, SpriteRenderer, Material, Sprite, AudioClip, AudioSource): they hold state, nothing is drawn or played.
namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material ownMaterial;

        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        public Material material
        {
            get => ownMaterial ??= new Material { name = name + " (Instance)" };
            set => ownMaterial = value;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class AudioClip : Object
    {
    }

    // A placeholder clip holds no samples, so a source that plays it has finished at once.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying => false;

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    // A particle effect plays from the moment its object is enabled until its duration and the particles' lifetime have passed.
    public sealed class ParticleSystem : Component
    {
        float duration = 5f;
        float lifetime = 5f;
        float playStart;

        public MainModule main => new MainModule(this);

        public bool IsAlive() => Time.time < playStart + duration + lifetime;

        void OnEnable() => playStart = Time.time;

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration { get => system.duration; set => system.duration = value; }
            public ParticleSystemMinMaxCurve startLifetime { get => system.lifetime; set => system.lifetime = value.constant; }
        }
    }

    public struct ParticleSystemMinMaxCurve
    {
        public float constant;

        public static implicit operator ParticleSystemMinMaxCurve(float constant) => new ParticleSystemMinMaxCurve { constant = constant };
    }
}
