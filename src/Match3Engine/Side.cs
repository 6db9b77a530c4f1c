/*
 * The four straight directions from a slot to its neighbours (Top is the row above: y + 1).
 */
namespace Match3Engine
{
    public enum Side
    {
        Top,
        Bottom,
        Right,
        Left
    }
}
