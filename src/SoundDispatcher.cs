/*
 * Plays named sounds from a SoundsLibrary loaded from Resources and drives the music and effects
 * volumes of an audio mixer. Volumes are kept as 0-to-1 values. They are mapped through an
 * animation curve to the mixer's Music and SFX parameters and stored in PlayerPrefs. Saved values
 * are restored a frame after Awake. A sound played without a source uses a source added to this
 * object and reused per clip. A sound played on a caller's source scales that source's volume by
 * the effects volume for the clip's length.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace LostInBardo
{
    public class SoundDispatcher : MonoBehaviour
    {
        private const float Db = 80f;

        [HeaderAttribute("Values from 0 to 1")]
        [SerializeField] private float _defaultMusicVolume = 0.75f;
        [SerializeField] private float _defaultSoundsVolume = 1f;

        [SerializeField] private UnityEngine.Audio.AudioMixer _mixer;
        /// <summary>
        /// Maps a 0-to-1 volume to the value written to the mixer parameter.
        /// </summary>
        [SerializeField] private AnimationCurve _volumeDistribution;

        private float _musicVolume;
        private float _soundsVolume;

        private SoundsLibrary _library;

        public float MusicVolume
        {
            get { return _musicVolume; }
            set
            {
                _musicVolume = value;
                // Every assignment also writes PlayerPrefs, including the restore in DelayedInit.
                _mixer.SetFloat("Music", _volumeDistribution.Evaluate(value));
                PlayerPrefs.SetFloat("MusicVol", value);
            }
        }

        public float SoundsVolume
        {
            get { return _soundsVolume; }
            set
            {
                _soundsVolume = value;
                _mixer.SetFloat("SFX", _volumeDistribution.Evaluate(value));
                PlayerPrefs.SetFloat("SoundVol", value);
            }
        }

        private readonly List<AudioSource> _cachedSources = new List<AudioSource>();
        /// <summary>
        /// Holds each caller source's volume from before PlaySound scaled it, until its reset
        /// coroutine removes the entry.
        /// </summary>
        private readonly Dictionary<AudioSource, float> _baseVolumes = new Dictionary<AudioSource, float>();

        private void Awake()
        {
            StartCoroutine(DelayedInit());
        }

        private IEnumerator DelayedInit()
        {
            // Resumes a frame later, after Start has run, then applies the saved volumes or the
            // serialized defaults.
            yield return null;
            MusicVolume = PlayerPrefs.GetFloat("MusicVol", _defaultMusicVolume);
            SoundsVolume = PlayerPrefs.GetFloat("SoundVol", _defaultSoundsVolume);
        }

        public void Start()
        {
            _library = Resources.Load<SoundsLibrary>("SoundsLibrary");
            if (_library == null)
            {
                Debug.LogError("[SoundDispatcher] Couldn't find sounds library!");
            }
        }

        public void PlaySound(string clipName, AudioSource source = null)
        {
            // Needs Start to have loaded _library first, since _library is null until then.
            var clip = _library.GetAudioClip(clipName);
            if (clip != null)
            {
                if (source == null)
                {
                    // The new or cached source gets the library's volume for this name times the
                    // effects volume.
                    var newSource = CreateAudioSource(clip, false, _library.GetVolume(clipName), _library.GetPitch(clipName));
                    newSource.Play();
                }
                else
                {
                    // Scales the caller's source for this clip only. For example, a base of 0.8
                    // with SoundsVolume 0.5 plays at 0.4 and returns to 0.8 after clip.length
                    // seconds. A source played again meanwhile keeps its first base.
                    if (!_baseVolumes.TryGetValue(source, out var baseVolume))
                        _baseVolumes[source] = baseVolume = source.volume;
                    source.volume = baseVolume * SoundsVolume;
                    source.clip = clip;
                    source.Play();
                    StartCoroutine(ResetSourceVolume(clip.length, source, baseVolume));
                }
            }
            else
            {
                Debug.LogError($"[SoundDispatcher] Couldn't find sound {clipName}");
            }
        }

        private IEnumerator ResetSourceVolume(float time, AudioSource source, float volume)
        {
            yield return new WaitForSeconds(time);
            source.volume = volume;
            _baseVolumes.Remove(source);
        }

        private AudioSource CreateAudioSource(AudioClip clip, bool loop = false, float volume = 1f, float pitch = 1f)
        {
            // Sources are matched by clip, so each clip gets at most one source, and replaying a
            // clip reuses and restarts it. Pitch and loop are set only when the source is created.
            var cachedSource = _cachedSources.Find((AudioSource audioSource) =>
            {
                return audioSource.clip == clip;
            });
            if (cachedSource != null)
            {
                cachedSource.volume = volume * _soundsVolume;
                return cachedSource;
            }

            var source = gameObject.AddComponent<AudioSource>();
            _cachedSources.Add(source);
            source.clip = clip;
            source.volume = volume * _soundsVolume;
            source.pitch = pitch;
            source.loop = loop;
            // The source ignores AudioListener.volume, so only its own volume and the mixer affect
            // its loudness.
            source.ignoreListenerVolume = true;
            source.playOnAwake = false;
            source.rolloffMode = AudioRolloffMode.Linear;
            return source;
        }
    }
}
