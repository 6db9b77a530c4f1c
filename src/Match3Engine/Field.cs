/*
 * The size of the board a level is built on.
 */
namespace Match3Engine
{
    public class Field
    {
        public int width;
        public int height;

        public Field(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
