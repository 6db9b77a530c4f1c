// Stand-in for what Unity's player does around the scripts: the life cycle of components
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), the coroutine and Invoke
// scheduler, the simulated clock, deferred Destroy, scene loading from what the host registers,
// and the application messages. Not a Unity API: the host (start/) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        /// <summary>Seconds the simulated clock advances each frame.</summary>
        public static float FrameStep = 0.02f;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<MessageKey, MethodInfo> _methods = new Dictionary<MessageKey, MethodInfo>();
        private static string _pendingScene;
        private static int _assetDepth;
        private static int _batchDepth;
        private static readonly List<Component> _batchAdded = new List<Component>();
        private static bool _batchPlaceholders;
        private static bool _quitRequested;

        /// <summary>True once Application.Quit was handled: the host's loop ends.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>The folder that Resources.Load reads (the game's Resources/ beside the binaries).</summary>
        public static string ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The folder behind Application.persistentDataPath; the host sets it.</summary>
        public static string PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data");

        /// <summary>The host says what each scene holds: the action builds its objects.</summary>
        public static void RegisterScene(string sceneName, Action build)
        {
            _scenes[sceneName] = build;
        }

        internal static bool BuildingAsset
        {
            get { return _assetDepth > 0; }
        }

        /// <summary>Objects made inside this scope are assets (prefabs): in no scene, never awake.</summary>
        internal static IDisposable AssetScope()
        {
            _assetDepth++;
            return new Scope(() => _assetDepth--);
        }

        /// <summary>
        /// Objects made inside this scope wake together when it ends, as a loaded scene or an
        /// instantiated prefab does; with placeholders, the references that nothing wired get them.
        /// </summary>
        public static IDisposable Batch(bool placeholders)
        {
            if (_batchDepth++ == 0)
            {
                _batchPlaceholders = placeholders;
            }
            return new Scope(EndBatch);
        }

        private static void EndBatch()
        {
            if (_batchDepth == 1 && _batchPlaceholders)
            {
                Serialization.FillPlaceholders(_batchAdded.ToList());
            }
            if (--_batchDepth > 0)
            {
                return;
            }
            List<Component> added = _batchAdded.ToList();
            _batchAdded.Clear();
            foreach (MonoBehaviour mb in added.OfType<MonoBehaviour>())
            {
                if (!mb.destroyed && !mb.awoken && IsInScene(mb.gameObject) && mb.gameObject.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        internal static bool IsInScene(GameObject go)
        {
            return go.transform.root.gameObject.sceneHandle != 0;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return _objects.Where(g => !g.destroyed && IsInScene(g)).ToList();
        }

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            _behaviours.Add(mb);
            if (_batchDepth > 0)
            {
                _batchAdded.Add(c);
            }
            else if (IsInScene(c.gameObject) && c.gameObject.activeInHierarchy)
            {
                Wake(mb);
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            mb.awoken = true;
            CallMessage(mb, "Awake", null);
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                SendEnabled(mb, true);
            }
        }

        /// <summary>Sends OnEnable or OnDisable, unless it was the last of the two sent.</summary>
        private static void SendEnabled(MonoBehaviour mb, bool enabled)
        {
            if (mb.onEnableSent != enabled)
            {
                mb.onEnableSent = enabled;
                CallMessage(mb, enabled ? "OnEnable" : "OnDisable", null);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || !IsInScene(go) || _batchDepth > 0)
            {
                return;
            }
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (mb.destroyed)
                {
                    continue;
                }
                if (now && mb.gameObject.activeInHierarchy)
                {
                    if (!mb.awoken)
                    {
                        Wake(mb);
                    }
                    else if (mb.enabled)
                    {
                        SendEnabled(mb, true);
                    }
                }
                else if (!now)
                {
                    mb.StopAllCoroutines();
                    SendEnabled(mb, false);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !mb.awoken || mb.gameObject == null || !mb.gameObject.activeInHierarchy || _batchDepth > 0)
            {
                return;
            }
            SendEnabled(mb, mb.enabled);
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                return Serialization.CloneAsset(original);
            }
            using (Batch(false))
            {
                Dictionary<Object, Object> map = Serialization.CopyTree(source);
                var copy = (GameObject)map[source];
                copy.name = source.name + "(Clone)";
                copy.sceneHandle = SceneManagement.SceneManager.GetActiveScene().handle;
                if (parent != null)
                {
                    copy.transform.SetParent(parent, false);
                    if (worldSpace && position == null)
                    {
                        copy.transform.position = source.transform.position;
                        copy.transform.rotation = source.transform.rotation;
                    }
                }
                if (position != null)
                {
                    copy.transform.position = position.Value;
                    copy.transform.rotation = rotation.Value;
                }
                return map[original];
            }
        }

        internal static void ScheduleDestroy(Object obj, float at)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, at));
        }

        /// <summary>
        /// A Transform passed on its own is left as it is, with no message, while Unity logs an
        /// error that a Transform can't be destroyed.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            var component = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy && IsInScene(go))
                {
                    go.SetActive(false);
                }
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                _objects.Remove(go);
                go.destroyed = true;
            }
            else if (component != null && !(component is Transform))
            {
                var mb = component as MonoBehaviour;
                if (mb != null)
                {
                    SendEnabled(mb, false);
                }
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else if (component == null)
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                _invokes.RemoveAll(i => i.owner == mb);
                if (mb.awoken)
                {
                    CallMessage(mb, "OnDestroy", null);
                }
                _behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static IEnumerable<Coroutine> CoroutinesOf(MonoBehaviour mb)
        {
            return _coroutines.Where(c => c.owner == mb && !c.finished).ToList();
        }

        private static void Advance(Coroutine c)
        {
            while (!c.stopped)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.finished = true;
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.finished = true;
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator && !(current is CustomYieldInstruction))
                {
                    c.stack.Push((IEnumerator)current);
                    continue;
                }
                var wait = current as WaitForSeconds;
                if (wait != null)
                {
                    c.resumeAt = Time.time + wait.seconds;
                }
                c.waitingFor = current;
                c.stepFrame = Time.frameCount;
                return;
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.waitingFor;
            if (w is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || c.stepFrame >= Time.frameCount)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= c.resumeAt;
            }
            if (w is CustomYieldInstruction)
            {
                return !((CustomYieldInstruction)w).keepWaiting;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).finished || ((Coroutine)w).stopped;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToList())
            {
                if (c.stopped || c.finished)
                {
                    continue;
                }
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    c.stopped = true;
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(c, endOfFrame);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.stopped = true;
                    continue;
                }
                if (ready)
                {
                    Advance(c);
                }
            }
            _coroutines.RemoveAll(c => c.stopped || c.finished);
        }

        private class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            _invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            _invokes.RemoveAll(i => i.owner == owner && i.method == method);
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry i in _invokes.ToList())
            {
                if (!_invokes.Contains(i) || Time.time < i.at)
                {
                    continue;
                }
                _invokes.Remove(i);
                if (i.owner && i.owner.isActiveAndEnabled)
                {
                    CallMessage(i.owner, i.method, null);
                }
            }
        }

        private struct MessageKey : IEquatable<MessageKey>
        {
            public Type type;
            public string name;
            public int args;

            public bool Equals(MessageKey o)
            {
                return type == o.type && name == o.name && args == o.args;
            }

            public override int GetHashCode()
            {
                return type.GetHashCode() ^ name.GetHashCode() ^ args;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = new MessageKey { type = type, name = name, args = args };
            MethodInfo found;
            if (_methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition);
            }
            _methods[key] = found;
            return found;
        }

        /// <summary>Calls a message by name as Unity does; exceptions are logged, not thrown.</summary>
        internal static bool CallMessage(Component target, string name, object arg)
        {
            MethodInfo m = arg != null ? FindMethod(target.GetType(), name, 1) : null;
            if (m == null)
            {
                m = FindMethod(target.GetType(), name, 0);
            }
            if (m == null)
            {
                return false;
            }
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                // Here any message whose method returns an IEnumerator runs as a coroutine, Update
                // included, while Unity allows this for Start and a few other messages and reports
                // an error for frame messages such as Update.
                var routine = result as IEnumerator;
                var mb = target as MonoBehaviour;
                if (routine != null && mb != null && mb.gameObject.activeInHierarchy)
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            return _behaviours.Where(b => !b.destroyed && b.awoken && IsInScene(b.gameObject)).ToList();
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step()
        {
            if (HasQuit)
            {
                return;
            }
            // The clock moves by the fixed FrameStep each frame, not by the real time the frame
            // took as Unity's clock does.
            Time.Advance(FrameStep);
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    CallMessage(mb, "Start", null);
                }
            }
            // FixedUpdate is never sent here, while Unity's loop sends it at its own fixed rate
            // before Update.
            SendToStarted("Update");
            RunInvokes();
            RunCoroutines(false);
            SendToStarted("LateUpdate");
            // OnGUI is called once per frame here, while Unity calls it once for each GUI event,
            // so at least for layout and for repaint.
            SendToStarted("OnGUI");
            RunCoroutines(true);
            ProcessDestroyQueue();
            if (_pendingScene != null)
            {
                string sceneName = _pendingScene;
                _pendingScene = null;
                DoLoadScene(sceneName);
                ProcessDestroyQueue();
            }
            if (_quitRequested)
            {
                // Only OnApplicationQuit is sent here, while on quit Unity goes on to tear the
                // scene down and sends OnDisable and OnDestroy to the behaviours.
                SendToAll("OnApplicationQuit", null);
                HasQuit = true;
            }
        }

        /// <summary>Sends a frame message to each started behaviour that is active and enabled.</summary>
        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    CallMessage(mb, message, null);
                }
            }
        }

        private static void ProcessDestroyQueue()
        {
            foreach (KeyValuePair<Object, float> d in _destroyQueue.ToList())
            {
                if (d.Value <= Time.time)
                {
                    _destroyQueue.Remove(d);
                    DestroyNow(d.Key);
                }
            }
        }

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !HasQuit; i++)
            {
                Step();
            }
        }

        /// <summary>Runs frames until the condition holds; false if it never did within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !HasQuit; i++)
            {
                if (condition())
                {
                    return true;
                }
                // An answer on its way arrives before the next frame, however busy the machine is.
                System.Threading.SpinWait.SpinUntil(() => Networking.WebRequests.Pending == 0, 5000);
                Step();
            }
            return condition();
        }

        /// <summary>Moves the simulated clock forward without running frames.</summary>
        public static void AdvanceClock(float seconds)
        {
            Time.Advance(seconds);
        }

        public static void Pause(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
        }

        public static void Focus(bool focused)
        {
            SendToAll("OnApplicationFocus", focused);
        }

        internal static void RequestQuit()
        {
            _quitRequested = true;
        }

        private static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.destroyed)
                {
                    CallMessage(mb, message, arg);
                }
            }
        }

        internal static void QueueScene(string sceneName)
        {
            _pendingScene = sceneName;
        }

        internal static bool HasScene(string sceneName)
        {
            return _scenes.ContainsKey(sceneName);
        }

        private static void DoLoadScene(string sceneName)
        {
            SceneManagement.Scene old = SceneManagement.SceneManager.GetActiveScene();
            foreach (GameObject root in _objects.Where(g => !g.destroyed && g.transform.parent == null && g.sceneHandle > 0).ToList())
            {
                DestroyNow(root);
            }
            SceneManagement.Scene scene = SceneManagement.Scene.Open(sceneName);
            using (Batch(true))
            {
                _scenes[sceneName]();
            }
            SceneManagement.SceneManager.RaiseLoaded(old, scene);
        }

        /// <summary>Destroys every object and clears the loop, the clock and the scene events (tests).</summary>
        public static void Reset()
        {
            foreach (GameObject root in _objects.Where(g => !g.destroyed && g.transform.parent == null).ToList())
            {
                DestroyNow(root);
            }
            _objects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroyQueue.Clear();
            _pendingScene = null;
            _quitRequested = false;
            HasQuit = false;
            Time.ResetClock();
            SceneManagement.SceneManager.ResetScenes();
            Application.ClearLogHandlers();
        }

        private sealed class Scope : IDisposable
        {
            private Action _end;

            public Scope(Action end)
            {
                _end = end;
            }

            public void Dispose()
            {
                Action end = _end;
                _end = null;
                if (end != null)
                {
                    end();
                }
            }
        }
    }
}
