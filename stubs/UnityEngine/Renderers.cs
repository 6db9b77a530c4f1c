// Stand-in for Unity's renderers (Renderer, SpriteRenderer): they keep the values the scripts set;
// nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }
}
