/*
 * An animator state behaviour that runs its assigned scenario, with a null argument, each time the
 * state is entered. Nothing happens when no scenario is assigned.
 */
using System.Collections;
using UnityEngine;

namespace LostInBardo
{
    public class StartScenarioState : StateMachineBehaviour
    {
        [SerializeField] private Scenario _scenario;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex,
            UnityEngine.Experimental.Director.AnimatorControllerPlayable controller)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex, controller);
            // Unity object truthiness also treats a destroyed scenario as missing.
            if (_scenario)
            {
                _scenario.Execute(null);
            }
        }

        private IEnumerator ExitAfterScenario(Animator animator, float duration)
        {
            var endTime = Time.time + duration;
            while (Time.time < endTime)
            {
                yield return null;
            }
            animator.SetTrigger("Exit");
        }
    }
}
