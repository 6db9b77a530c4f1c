/*
 * What each scene holds: the components Unity's scenes would carry, made when the scene loads.
 */
using UnityEngine;

namespace Start
{
    public static class Scenes
    {
        public static void Register()
        {
            Player.RegisterScene("GameStart", BuildGameStart);
        }

        private static void BuildGameStart()
        {
            new GameObject("App").AddComponent<App>();
        }
    }
}
