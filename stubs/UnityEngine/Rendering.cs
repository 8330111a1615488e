// Stand-in for the Unity engine's 2D rendering and asset types (Renderer, SpriteRenderer, Material, Sprite, AudioClip): they hold state, nothing is drawn or played.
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
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class AudioClip : Object
    {
    }
}
