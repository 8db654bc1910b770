/*
 * Alternates between two audio mixer snapshots each time the player leaves this trigger, using an
 * almost instant 0.01-second transition. The first exit switches to the secondary snapshot and the
 * next one back to the main, alternating from then on. Entering the trigger does nothing.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace LostInBardo
{
    public class VolumeFader : MonoBehaviour
    {
        [SerializeField] AudioMixerSnapshot _mainShapshot;
        [SerializeField] AudioMixerSnapshot _secondaryShapshot;

        private bool _enter;

        private void OnTriggerExit2D(Collider2D col)
        {
            if(col.GetComponent<PlayerController>() == null) return;
            if(_enter)
            {
                _mainShapshot.TransitionTo(0.01f);
                _enter = false;
            }
            else
            {
                _secondaryShapshot.TransitionTo(0.01f);
                _enter = true;
            }


        }

    }
}
