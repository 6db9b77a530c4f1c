// Stand-in for Unity's 2D colliders: there is no physics, so nothing collides.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }
}
