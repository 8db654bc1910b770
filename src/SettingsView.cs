/*
 * Binds the music and sound volume sliders and the fullscreen toggle to the sound dispatcher and
 * the screen mode. Awake copies the current values into the controls first and subscribes only
 * afterwards, so the initial assignment does not call the handlers and write the same values back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo
{
    public class SettingsView : MonoBehaviour
    {
        [SerializeField] Slider _musicVolume;
        [SerializeField] Slider _soundVolume;
        [SerializeField] Toggle _fullscreenToggle;

        void Awake()
        {
            _musicVolume.value = GameManager.SoundDispatcher.MusicVolume;
            _soundVolume.value = GameManager.SoundDispatcher.SoundsVolume;
            _fullscreenToggle.isOn = Screen.fullScreen;

            _musicVolume.onValueChanged.AddListener(OnMusicVolumeChanged);
            _soundVolume.onValueChanged.AddListener(OnSoundVolumeChanged);
            _fullscreenToggle.onValueChanged.AddListener(OnFullscreenChanged);
        }

        void OnFullscreenChanged(bool val)
        {
            Screen.fullScreen = _fullscreenToggle.isOn;
        }

        void OnMusicVolumeChanged(float vol)
        {
            GameManager.SoundDispatcher.MusicVolume = vol;
        }

        void OnSoundVolumeChanged(float vol)
        {
            GameManager.SoundDispatcher.SoundsVolume = vol;
        }
    }
}
