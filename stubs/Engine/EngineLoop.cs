// Stand-in for the engine: the frame loop that the host drives. It keeps the objects and scenes,
// sends the engine's messages by name (private ones too, with or without their parameter), runs
// coroutines, loads scenes and destroys objects at the end of the frame. Time advances by a fixed
// simulated step, so runs repeat exactly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public static SceneData DontDestroy = new SceneData("DontDestroyOnLoad", -1) { Loaded = true };

        public readonly string Name;
        public readonly int BuildIndex;
        public bool Loaded;

        public SceneData(string name, int buildIndex) { Name = name; BuildIndex = buildIndex; }
    }

    internal static class EngineLoop
    {
        public const float Step = 0.02f;

        public static List<GameObject> AllObjects = new List<GameObject>();
        public static List<Object> Assets = new List<Object>();
        public static List<Object> PendingDestroy = new List<Object>();
        public static Dictionary<string, (int index, Action build)> ScenesByName = new Dictionary<string, (int, Action)>();
        public static SceneData ActiveScene;
        public static SceneData BuildingScene;
        public static bool Building;
        public static bool PrefabMode;
        public static bool QuitRequested;
        static bool _quitSent;
        static readonly Queue<(string name, AsyncOperation op)> _loads = new Queue<(string, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        public static SceneData SceneForNewObjects => PrefabMode ? null : BuildingScene ?? ActiveScene;

        public static void Reset()
        {
            foreach (var go in AllObjects)
            {
                go._destroyed = true;
                foreach (var c in go._components) c._destroyed = true;
            }
            foreach (var a in Assets) a._destroyed = true;
            AllObjects = new List<GameObject>();
            Assets = new List<Object>();
            PendingDestroy.Clear();
            ScenesByName.Clear();
            _loads.Clear();
            ActiveScene = BuildingScene = null;
            Building = PrefabMode = QuitRequested = _quitSent = false;
            SceneData.DontDestroy = new SceneData("DontDestroyOnLoad", -1) { Loaded = true };
            Coroutines.Clear();
            Time.Reset();
        }

        public static List<GameObject> LiveObjects() => AllObjects.Where(go => go.IsLive).ToList();

        static bool Receives(Component c) =>
            !c._destroyed && c._awoken && c._gameObject.IsLive && c._gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        // Messages

        static MethodInfo FindMethod(Type type, string message)
        {
            if (_methods.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            return _methods[(type, message)] = found;
        }

        public static bool HasMessage(Component c, string message) => FindMethod(c.GetType(), message) != null;

        public static void Send(Component c, string message, object arg = null)
        {
            var m = FindMethod(c.GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>To every enabled component of the active objects of the loaded scenes.</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (var go in LiveObjects())
                foreach (var c in go._components.ToList())
                    if (Receives(c) && HasMessage(c, message)) Send(c, message, arg);
        }

        /// <summary>To the enabled components of one object, as the engine sends mouse and trigger messages.</summary>
        public static void SendToObject(GameObject go, string message, object arg = null)
        {
            foreach (var c in go._components.ToList())
                if (Receives(c)) Send(c, message, arg);
        }

        // Activation

        public static void Wake(Component c)
        {
            if (c._awoken || Building) return;
            c._awoken = true;
            Send(c, "Awake");
            if (!c._destroyed && c._gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
                SetEnabledState(c, true);
        }

        public static void SetEnabledState(Component c, bool on)
        {
            if (c._enabledState == on) return;
            c._enabledState = on;
            Send(c, on ? "OnEnable" : "OnDisable");
        }

        public static void Activate(GameObject go)
        {
            if (Building || !go.IsLive || !go.activeInHierarchy) return;
            foreach (var c in go._components.ToList())
            {
                if (!go.activeInHierarchy) return;
                if (!c._awoken) Wake(c);
                else if (!(c is Behaviour b) || b.enabled) SetEnabledState(c, true);
            }
            foreach (Transform child in go._transform) Activate(child.gameObject);
        }

        public static void Deactivate(GameObject go)
        {
            if (Building) return;
            foreach (var c in go._components.ToList())
                if (c._enabledState) SetEnabledState(c, false);
            Coroutines.StopFor(go);
            foreach (Transform child in go._transform) Deactivate(child.gameObject);
        }

        // Destruction

        public static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    foreach (Transform child in go._transform) DestroyNow(child.gameObject);
                    foreach (var c in go._components.ToList()) DestroyComponent(c);
                    go._transform._parent?._children.Remove(go._transform);
                    go._destroyed = true;
                    Coroutines.StopFor(go);
                    AllObjects.Remove(go);
                    break;
                case Transform t:
                    DestroyNow(t.gameObject);
                    break;
                case Component c:
                    DestroyComponent(c);
                    c._gameObject._components.Remove(c);
                    break;
                default:
                    obj._destroyed = true;
                    Assets.Remove(obj);
                    break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c._enabledState) SetEnabledState(c, false);
            if (c._awoken) Send(c, "OnDestroy");
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            c._destroyed = true;
        }

        // Scenes

        public static AsyncOperation QueueLoad(string name)
        {
            var op = new AsyncOperation();
            _loads.Enqueue((name, op));
            return op;
        }

        public static void LoadNow(string name, bool sendLevelLoaded)
        {
            if (!ScenesByName.TryGetValue(name, out var entry))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var go in AllObjects.ToList())
                if (go._scene != null && go._scene != SceneData.DontDestroy && go._transform._parent == null && !go._destroyed)
                    DestroyNow(go);
            if (ActiveScene != null) ActiveScene.Loaded = false;
            var scene = new SceneData(name, entry.index) { Loaded = true };
            ActiveScene = BuildingScene = scene;
            Building = true;
            try { entry.build(); }
            finally { Building = false; BuildingScene = null; }
            foreach (var go in AllObjects.ToList())
                if (go._scene == scene && go._transform._parent == null) Activate(go);
            if (sendLevelLoaded) Broadcast("OnLevelWasLoaded", entry.index);
        }

        public static string SceneNameAt(int index) => ScenesByName.FirstOrDefault(p => p.Value.index == index).Key;

        // The frame

        public static void Frame()
        {
            Time.Advance(Step);
            RunStarts();
            Physics2D.Simulate();
            MouseEvents.Process();
            RunStarts();
            Broadcast("Update");
            Coroutines.Tick();
            Broadcast("LateUpdate");
            if (_loads.Count > 0)
            {
                var (name, op) = _loads.Dequeue();
                LoadNow(name, true);
                op.isDone = true;
            }
            foreach (var obj in PendingDestroy.ToList()) DestroyNow(obj);
            PendingDestroy.Clear();
            if (QuitRequested && !_quitSent)
            {
                _quitSent = true;
                Broadcast("OnApplicationQuit");
            }
            Input.EndFrame();
        }

        static void RunStarts()
        {
            bool any;
            do
            {
                any = false;
                foreach (var go in LiveObjects())
                    foreach (var c in go._components.ToList())
                        if (!c._started && Receives(c))
                        {
                            c._started = true;
                            any = true;
                            Send(c, "Start");
                        }
            } while (any);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress => isDone ? 1f : 0f;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<System.Collections.IEnumerator> Stack = new Stack<System.Collections.IEnumerator>();
        internal object Wait;
        internal int WaitFrame;
        internal float WaitUntil;
        internal bool Done;
    }

    /// <summary>Coroutines stop when their object is disabled or destroyed.</summary>
    internal static class Coroutines
    {
        static List<Coroutine> _running = new List<Coroutine>();

        public static void Clear() => _running = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, System.Collections.IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { Owner = owner };
            c.Stack.Push(routine);
            _running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                var e = c.Stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Finish(c);
                    return;
                }
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0) Finish(c);
                    continue;
                }
                if (e.Current is System.Collections.IEnumerator nested)
                {
                    c.Stack.Push(nested);
                    continue;
                }
                c.Wait = e.Current;
                c.WaitFrame = Time.frameCount;
                if (c.Wait is WaitForSeconds w) c.WaitUntil = Time.time + w.Seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.Done = true;
            _running.Remove(c);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.Wait)
            {
                case WaitForSeconds _: return Time.time >= c.WaitUntil && Time.frameCount > c.WaitFrame;
                case Coroutine other: return other.Done;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.WaitDone();
                default: return Time.frameCount > c.WaitFrame;
            }
        }

        public static void Tick()
        {
            foreach (var c in _running.ToList())
            {
                if (c.Done) continue;
                if (!c.Owner || !c.Owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c)) Advance(c);
            }
        }

        public static void Stop(Coroutine c)
        {
            if (c != null) Finish(c);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in _running.Where(c => c.Owner == (object)owner).ToList()) Finish(c);
        }

        public static void StopFor(GameObject go)
        {
            foreach (var c in _running.Where(c => ReferenceEquals(c.Owner.gameObject, go)).ToList()) Finish(c);
        }
    }

    public static class Time
    {
        static float _timeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = Math.Max(0f, value);
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * _timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            frameCount = 0;
            _timeScale = 1f;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly SceneData _data;
        internal Scene(SceneData data) { _data = data; }

        /// <summary>Empty for prefabs and assets, which are in no scene.</summary>
        public string name => _data?.Name;
        public int buildIndex => _data?.BuildIndex ?? -1;
        public bool isLoaded => _data != null && _data.Loaded;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(EngineLoop.ActiveScene);

        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineLoop.QueueLoad(sceneName);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => EngineLoop.QueueLoad(EngineLoop.SceneNameAt(sceneBuildIndex));

        /// <summary>As in the engine, the load happens at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex);

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
    }
}
