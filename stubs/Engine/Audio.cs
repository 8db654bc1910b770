// Stand-in for the engine: audio with no sound device. What plays is remembered for the host; the
// mixer keeps its parameters and the snapshot last transitioned to.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Every Play, for the host to read.</summary>
        internal static readonly List<(string clip, float volume, float pitch)> Played = new List<(string, float, float)>();

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool ignoreListenerVolume;
        public bool playOnAwake = true;
        public AudioRolloffMode rolloffMode;
        [NonSerialized] float _playEnd = -1f;

        public bool isPlaying => loop ? _playEnd >= 0 : Time.unscaledTime < _playEnd;

        public void Play()
        {
            if (clip == null) return;
            Played.Add((clip.name, volume, pitch));
            _playEnd = Time.unscaledTime + clip.length / Math.Max(pitch, 0.01f);
        }

        public void Stop() { _playEnd = -1f; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        /// <summary>For the host: the snapshot last transitioned to.</summary>
        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;

        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null) audioMixer.CurrentSnapshot = this;
        }
    }
}
