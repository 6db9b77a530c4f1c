// Stand-in for Unity's SceneManager and Scene: a scene's objects come from what the host
// registered (Player.RegisterScene); loading replaces every object not kept by DontDestroyOnLoad.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal const int DontDestroyOnLoadHandle = -1;
        private static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        private static int _nextHandle = 1;
        internal static int activeHandle;

        public int handle { get; private set; }

        public string name
        {
            get
            {
                string n;
                return _names.TryGetValue(handle, out n) ? n : null;
            }
        }

        internal static Scene ByHandle(int h)
        {
            return new Scene { handle = h };
        }

        internal static Scene Open(string sceneName)
        {
            var scene = new Scene { handle = _nextHandle++ };
            _names[scene.handle] = sceneName;
            _names[DontDestroyOnLoadHandle] = "DontDestroyOnLoad";
            activeHandle = scene.handle;
            return scene;
        }

        internal static void ResetAll()
        {
            _names.Clear();
            activeHandle = 0;
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.handle == b.handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.handle != b.handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).handle == handle;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    /// <summary>
    /// Unity's LoadSceneMode also has Additive, but here Single is the only mode, so sceneLoaded
    /// always reports Single and each load replaces the current scene.
    /// </summary>
    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene()
        {
            return Scene.ByHandle(Scene.activeHandle);
        }

        public static Scene GetSceneByName(string name)
        {
            Scene active = GetActiveScene();
            return active.name == name ? active : Scene.ByHandle(0);
        }

        public static void LoadScene(string sceneName)
        {
            if (!Player.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Player.QueueScene(sceneName);
        }

        internal static void RaiseLoaded(Scene old, Scene scene)
        {
            if (sceneLoaded != null)
            {
                sceneLoaded(scene, LoadSceneMode.Single);
            }
            if (activeSceneChanged != null)
            {
                activeSceneChanged(old, scene);
            }
        }

        internal static void ResetScenes()
        {
            sceneLoaded = null;
            activeSceneChanged = null;
            Scene.ResetAll();
        }
    }
}
