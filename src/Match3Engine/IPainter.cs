/*
 * Something that takes the colour of a chip colour id (0-5), such as a firework's rocket.
 */
namespace Match3Engine
{
    public interface IPainter
    {
        void SetColor(int colorId);
    }
}
