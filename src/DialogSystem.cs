/*
 * Shows a line of text in the main speech bubble for a set time. Show starts a coroutine, and
 * ShowTimed sets the bubble's text, position and colour, waits, and then clears the text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace LostInBardo
{
    public class DialogSystem : MonoBehaviour
    {
        #region VARIABLES

        [SerializeField] private Text _mainBubble;
        [SerializeField] private Text _npcBubble;
        [SerializeField] private float _timeToDisplay;
        [SerializeField] private Collider2D _collider;

        [SerializeField] private Color _mainBubbleColor;
        [SerializeField] private Color _npcBubbleColor;

        #endregion

        private void Show (string text, Color color, Vector3 pos)
        {
            // Each call runs its own timer. An earlier call therefore still clears the bubble when
            // its time runs out, even if a later text is on screen by then.
            StartCoroutine(ShowTimed(text, color, pos, _timeToDisplay));
        }

        private IEnumerator ShowTimed(string text, Color color, Vector3 pos, float timeToDisp)
        {
            _mainBubble.text = text;
            _mainBubble.transform.position = pos;
            _mainBubble.color = color;

            float elapsed = 0;

            // The wait counts frame time. With a display time of zero the loop is skipped, so the
            // text is cleared in the same frame and never drawn.
            while (elapsed < timeToDisp)
            {
                elapsed += Time.deltaTime;
                yield return null;
            }

            _mainBubble.text = string.Empty;
        }
    }
}
