// Stand-in for Unity's Random (engine math), written from the game's callers.
namespace UnityEngine
{
    // One shared generator, as the engine has.
    public static class Random
    {
        private static System.Random Generator = new System.Random();

        // Restarts the sequence from a seed (tests make their runs repeatable with it).
        public static void InitState(int seed)
        {
            Generator = new System.Random(seed);
        }

        // An int from min up to but not including max; min when they are equal.
        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            return min < max ? Generator.Next(min, max) : Generator.Next(max + 1, min + 1);
        }
    }
}
