// Stand-in for the engine: GameObject, Component, Behaviour and MonoBehaviour. Components get the
// engine's messages through EngineLoop; a UI component turns its object's Transform into a
// RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal Transform _transform;
        [NonSerialized] internal SceneData _scene;
        [NonSerialized] bool _activeSelf = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            _scene = EngineLoop.SceneForNewObjects;
            _transform = new Transform();
            Attach(_transform);
            EngineLoop.AllObjects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public Scene scene => new Scene(_scene);
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);

        /// <summary>An object in a loaded scene that is not a prefab gets messages.</summary>
        internal bool IsLive => !_destroyed && _scene != null && _scene.Loaded;

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive == activeInHierarchy || !IsLive || EngineLoop.Building) return;
            if (value) EngineLoop.Activate(this);
            else EngineLoop.Deactivate(this);
        }

        internal void SetActiveQuiet(bool value) => _activeSelf = value;

        internal void MoveToScene(SceneData scene)
        {
            _scene = scene;
            foreach (Transform child in _transform) child.gameObject.MoveToScene(scene);
        }

        public bool CompareTag(string t) => tag == t;

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go._components.OfType<T>());
            foreach (Transform child in go._transform) Collect(child.gameObject, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(_transform is RectTransform)) _transform.BecomeRect();
                return _transform;
            }
            if (typeof(IRectComponent).IsAssignableFrom(type) && !(_transform is RectTransform))
                _transform.BecomeRect();
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (IsLive && activeInHierarchy && !EngineLoop.Building) EngineLoop.Wake(c);
            return c;
        }

        public static GameObject Find(string name) =>
            EngineLoop.LiveObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);

        public static GameObject FindWithTag(string tag) =>
            EngineLoop.LiveObjects().FirstOrDefault(go => go.activeInHierarchy && go.tag == tag);

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;
        [NonSerialized] internal bool _enabledState;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject._transform;
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }

        public override string name
        {
            get => _gameObject != null ? _gameObject.name : base.name;
            set { if (_gameObject != null) _gameObject.name = value; else base.name = value; }
        }

        public bool CompareTag(string t) => _gameObject.CompareTag(t);
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (_gameObject != null && _gameObject.IsLive && _gameObject.activeInHierarchy && _awoken)
                    EngineLoop.SetEnabledState(this, value);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && _gameObject.activeInHierarchy;
    }

    /// <summary>Marks the UI components whose object gets a RectTransform.</summary>
    internal interface IRectComponent { }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public static void print(object message) => Debug.Log(message);
    }
}
