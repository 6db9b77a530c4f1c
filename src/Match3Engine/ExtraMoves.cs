/*
 * Goods that add moves to the running level (a free-moves cap grants them).
 */
namespace Match3Engine
{
    public class ExtraMoves
    {
        public int Count;
    }
}
