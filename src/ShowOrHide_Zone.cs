/*
 * Fades a cover sprite as the player moves through a 2D trigger zone. On entry the sprite fades
 * from black to clear over 0.4 seconds, and on exit it fades back to black. The _inside flag stops
 * entry or exit from firing twice in a row. Colliders without a PlayerController, or a player
 * whose target is reached, are ignored.
 */
using System.Collections;
using UnityEngine;

namespace LostInBardo
{
    public class ShowOrHide_Zone : MonoBehaviour
    {
        [SerializeField] private bool _fadeInitiallyHidden;

        public SpriteRenderer fadePicture;
        private bool _inside;

        public void Awake()
        {
            // Awake only decides whether the sprite is active; its starting color stays as set in
            // the scene.
            fadePicture.gameObject.SetActive(!_fadeInitiallyHidden);
        }

        public void OnTriggerEnter2D(Collider2D other)
        {
            var player = other.GetComponent<PlayerController>();
            if (_inside || player == null || player.TargetReached) return;
            _inside = true;
            StartCoroutine(FadeIn(0.4f));
        }

        public void OnTriggerStay2D(Collider2D other)
        {
            if (_inside)
                return;
            // Retrying entry each frame lets a player ignored on entry, for example while its
            // target was reached, still trigger the fade once that changes.
            OnTriggerEnter2D(other);
        }

        public void OnTriggerExit2D(Collider2D other)
        {
            var player = other.GetComponent<PlayerController>();
            if (!_inside || player == null || player.TargetReached) return;
            _inside = false;
            StartCoroutine(FadeOut(0.4f));
        }

        /// <summary>
        /// The duration is in seconds. Entering takes the cover from black to clear.
        /// </summary>
        public IEnumerator FadeIn(float duration)
        {
            yield return StartCoroutine(Fade(fadePicture, duration, Color.black, Color.clear));
        }

        public IEnumerator FadeOut(float duration)
        {
            yield return StartCoroutine(Fade(fadePicture, duration, Color.clear, Color.black));
        }

        private IEnumerator Fade(SpriteRenderer picture, float duration, Color startColor, Color endColor)
        {
            // Nothing runs if the sprite already has the end color, for example when an exit
            // happens while it is still black.
            if (picture.color == endColor)
                yield break;
            float start = Time.time;
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed = Time.time - start;
                // Clamping makes the last step land exactly on the end color: 0.45 seconds elapsed
                // of 0.4 gives 1.
                float normalisedTime = Mathf.Clamp(elapsed / duration, 0f, 1f);
                picture.color = Color.Lerp(startColor, endColor, normalisedTime);
                yield return null;
            }
        }
    }
}
