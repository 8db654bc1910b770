// Stand-in for the engine: the Animator with its parameters and a controller that the host builds
// (states, transitions on a trigger or a bool or after a time, StateMachineBehaviours whose
// OnStateEnter runs on entry), AnimationCurve, and the effect and rendering components, which
// remember what they were asked to show.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public struct AnimatorStateInfo
    {
        internal string Name;
        public int fullPathHash => Animator.StringToHash("Base Layer." + Name);
        public int shortNameHash => Animator.StringToHash(Name);
        public bool IsName(string name) => name == Name || name == "Base Layer." + Name;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex,
            Experimental.Director.AnimatorControllerPlayable controller) { }
    }

    /// <summary>Built by the host: the engine's controller asset is art.</summary>
    public class RuntimeAnimatorController : Object
    {
        internal sealed class State
        {
            public string Name;
            public List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();
        }

        internal sealed class Transition
        {
            public string From;
            public string To;
            public string Parameter;
            public bool BoolValue;
            public float ExitTime;
        }

        internal readonly List<State> States = new List<State>();
        internal readonly List<Transition> Transitions = new List<Transition>();
        internal readonly List<AnimatorControllerParameter> Parameters = new List<AnimatorControllerParameter>();

        /// <summary>The first state added is the default one.</summary>
        public RuntimeAnimatorController AddState(string name, params StateMachineBehaviour[] behaviours)
        {
            States.Add(new State { Name = name, Behaviours = behaviours.ToList() });
            return this;
        }

        public RuntimeAnimatorController AddParameter(string name, AnimatorControllerParameterType type)
        {
            Parameters.Add(new AnimatorControllerParameter { name = name, type = type });
            return this;
        }

        /// <summary>
        /// From a state (null: from any state) to another when the trigger is set or the bool has
        /// the value; with no parameter, after exitTime seconds in the state.
        /// </summary>
        public RuntimeAnimatorController AddTransition(string from, string to, string parameter, bool boolValue = true, float exitTime = 0f)
        {
            Transitions.Add(new Transition { From = from, To = to, Parameter = parameter, BoolValue = boolValue, ExitTime = exitTime });
            return this;
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        [NonSerialized] readonly HashSet<string> _triggers = new HashSet<string>();
        [NonSerialized] string _state;
        [NonSerialized] float _stateTime;

        public AnimatorControllerParameter[] parameters =>
            runtimeAnimatorController != null ? runtimeAnimatorController.Parameters.ToArray() : new AnimatorControllerParameter[0];

        public int parameterCount => parameters.Length;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (var ch in name) hash = (hash ^ ch) * 16777619;
                return hash;
            }
        }

        /// <summary>
        /// Neither triggers nor bools check that the controller has the parameter; Unity logs a
        /// warning for an unknown name, while this stub stores it silently.
        /// </summary>
        public void SetTrigger(string name) => _triggers.Add(name);
        public void ResetTrigger(string name) => _triggers.Remove(name);
        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out var v) && v;

        /// <summary>For the host: whether a trigger is still waiting to be used.</summary>
        public bool IsTriggerSet(string name) => _triggers.Contains(name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureState();
            return new AnimatorStateInfo { Name = _state ?? string.Empty };
        }

        /// <summary>
        /// The layer and normalizedTime are ignored, and the state is entered within this call, so
        /// OnStateEnter runs at once; Unity switches state at the animator's next update.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (runtimeAnimatorController == null || runtimeAnimatorController.States.All(s => s.Name != stateName))
            {
                Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName);
                return;
            }
            Enter(stateName);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var state = runtimeAnimatorController?.States.FirstOrDefault(s =>
                StringToHash(s.Name) == stateNameHash || StringToHash("Base Layer." + s.Name) == stateNameHash);
            if (state == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found: " + stateNameHash);
                return;
            }
            Enter(state.Name);
        }

        void EnsureState()
        {
            if (_state == null && runtimeAnimatorController != null && runtimeAnimatorController.States.Count > 0)
                Enter(runtimeAnimatorController.States[0].Name);
        }

        void Enter(string stateName)
        {
            _state = stateName;
            _stateTime = 0f;
            var info = new AnimatorStateInfo { Name = stateName };
            foreach (var b in runtimeAnimatorController.States.First(s => s.Name == stateName).Behaviours)
            {
                b.OnStateEnter(this, info, 0);
                b.OnStateEnter(this, info, 0, null);
            }
        }

        /// <summary>One transition a frame, as the engine evaluates the controller after Update.</summary>
        void LateUpdate()
        {
            if (runtimeAnimatorController == null) return;
            EnsureState();
            _stateTime += Time.deltaTime;
            foreach (var t in runtimeAnimatorController.Transitions)
            {
                if (t.From != null && t.From != _state || t.From == null && t.To == _state) continue;
                bool go;
                // ExitTime is counted in seconds spent in the state, unlike Unity, where exit time
                // is a fraction of the state's length.
                if (string.IsNullOrEmpty(t.Parameter)) go = _stateTime >= t.ExitTime;
                else if (_triggers.Contains(t.Parameter)) { go = true; _triggers.Remove(t.Parameter); }
                else go = _bools.ContainsKey(t.Parameter) && _bools[t.Parameter] == t.BoolValue &&
                          runtimeAnimatorController.Parameters.Any(p => p.name == t.Parameter && p.type == AnimatorControllerParameterType.Bool);
                if (!go) continue;
                // The switch is instant, unlike a Unity transition, which can blend the two states
                // over its duration.
                Enter(t.To);
                return;
            }
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        /// <summary>Linear between the keys, held flat beyond them.</summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    var a = keys[i - 1];
                    var b = keys[i];
                    // Keys are joined by straight lines; Unity interpolates along each key's
                    // tangents, so a curve of plain Keyframes, which have flat tangents, eases
                    // between keys there.
                    return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            return keys[keys.Length - 1].value;
        }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Always returns true and stays playing; Unity's Play returns false when there is no
        /// default clip, and its isPlaying turns false when the clip ends.
        /// </summary>
        public bool Play() => isPlaying = true;
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public float emissionRate = 10f;
        public Color startColor = Color.white;
        [NonSerialized] bool _playing;

        public bool isPlaying => _playing;
        public void Play() => _playing = true;
        public void Stop() => _playing = false;

        void Awake()
        {
            if (playOnAwake) _playing = true;
        }
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Texture2D : Object
    {
        public int width;
        public int height;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect, name = texture.name };
    }
}

namespace UnityEngine.Experimental.Director
{
    public class AnimatorControllerPlayable { }
}
