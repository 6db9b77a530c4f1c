// Stand-in for Unity's renderers (Renderer, SpriteRenderer): they keep the values the scripts set;
// nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        public Material material
        {
            get { return _material ?? (_material = new Material { name = name + " (Instance)" }); }
            set { _material = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }

        public bool flipY { get; set; }
    }
}
