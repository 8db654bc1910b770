/*
 * A timeline action that sets the next state of the actor's StateItem to a named state and, if
 * asked, runs that state at once. The actor must carry a StateItem, or OnStart fails.
 */
using UnityEngine;

namespace LostInBardo
{
    public class SetScenarioStateAction : EventAction
    {
        [SerializeField] private string _setNextStateTo;
        [SerializeField] private bool _executeImmediately;

        private string[] _stateNames;

        protected override string TimelineDescription =>
            Actor != null ? $"Set {Actor.name} to {_setNextStateTo}" : "Set scenario state";

        protected override void OnStart(float startTime)
        {
            var item = Actor.GetComponent<StateItem>();
            item.SetNextState(_setNextStateTo);

            if (_executeImmediately)
            {
                // A dialog item also has any queued Exit trigger cleared before Start is set on
                // its animator.
                if (item is DialogItem)
                {
                    var anim = item.GetComponent<Animator>();
                    anim.ResetTrigger("Exit");
                    anim.SetTrigger("Start");
                }

                item.ExecuteState(_setNextStateTo);
            }
        }
    }
}
