/*
 * Plays one named sound through the game's sound dispatcher, either when Play is called directly,
 * when the object is enabled, or when it is clicked, depending on the serialized trigger mode.
 */
using UnityEngine;

namespace LostInBardo
{
    public class PlaySound : MonoBehaviour
    {
        private enum PlayWhen
        {
            Manual,
            OnEnable,
            OnClick
        }

        [SerializeField] private string _soundName;
        [SerializeField] private PlayWhen _playWhen;

        public void Play()
        {
            GameManager.SoundDispatcher.PlaySound(_soundName);
        }

        private void OnEnable()
        {
            if (_playWhen == PlayWhen.OnEnable)
            {
                Play();
            }
        }

        /// <summary>
        /// Unity sends mouse-down only to objects with a collider, so OnClick mode needs one.
        /// </summary>
        private void OnMouseDown()
        {
            if (_playWhen == PlayWhen.OnClick)
            {
                Play();
            }
        }

    }
}
