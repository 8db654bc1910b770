/*
 * Fades an Image's alpha between 0 and 1 over a set time with a coroutine, and can run a callback
 * at the end. The colour's RGB stays fixed and only alpha changes. Each Fade call stops this
 * component's running coroutines first, so a new fade replaces one in progress.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace LostInBardo
{
    [RequireComponent(typeof(Image))]
    public class FadeInOut : MonoBehaviour
    {
        public enum FadeDirection
        {
            In,
            Out
        }

        [SerializeField]
        private float _fadeInTime;

        [SerializeField]
        private float _fadeOutTime;

        public float Alpha
        {
            get { return GetComponent<Image>().color.a; }
        }

        public void Fade(FadeDirection direction, bool forceFadeSettings = false, System.Action action = null)
        {
            // The duration is picked by direction: an Out fade uses _fadeInTime and an In fade
            // uses _fadeOutTime.
            Fade(direction, direction == FadeDirection.Out ? _fadeInTime : _fadeOutTime, forceFadeSettings, action);
        }

        public void Fade(FadeDirection direction, float time, bool forceFadeSettings = false, System.Action action = null)
        {
            StopAllCoroutines();
            StartCoroutine(FadeCoroutine(direction, time, forceFadeSettings, action));
        }

        public void SetAlpha(float a)
        {
            var image = GetComponent<Image>();
            image.color = new Color(image.color.r, image.color.g, image.color.b, a);
        }

        IEnumerator FadeCoroutine(FadeDirection direction, float time, bool forceFadeSettings, System.Action action = null)
        {
            var target = GetComponent<Image>();
            float from = direction == FadeDirection.Out ? 1f : 0;
            float to = direction == FadeDirection.Out ? 0 : 1f;
            var c = target.color;
            // For example, time 2 started at Time.time 10 gives targetTime 12. At Time.time 11 the
            // progress is (2 - (12 - 11)) / 2 = 0.5, so alpha is halfway.
            float targetTime = Time.time + time;

            // When alpha already equals the end value, the end time becomes now. The loop then
            // runs once, at progress 1, and jumps to the end value.
            if (forceFadeSettings)
                target.color = new Color(c.r, c.g, c.b, from);
            else if (target.color.a == to)
                targetTime = Time.time;

            while (Time.time <= targetTime)
            {
                target.color = new Color(c.r, c.g, c.b, Mathf.Lerp(from, to, (time - (targetTime - Time.time)) / time));
                yield return null;
            }
            // The loop's last frame can stop short of the end alpha, so it is set exactly here
            // before the callback runs.
            target.color = new Color(c.r, c.g, c.b, to);

            if (action != null)
                action.Invoke();
        }
    }
}
