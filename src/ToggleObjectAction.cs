/*
 * A timeline action lasting 0.1 seconds that, on start, either flips the actor's active state or
 * sets it to _enable.
 */
using UnityEngine;

namespace LostInBardo
{
    public class ToggleObjectAction : EventAction
    {
        [SerializeField] private bool _toggle = false;
        [SerializeField] private bool _enable = true;

        protected override string TimelineDescription =>
            Actor != null ? $"Toggle {Actor.name} enabled {_enable}" : "Toggle action";

        private void Awake()
        {
            Duration = 0.1f;
        }

        protected override void OnStart(float startTime)
        {
            // When _toggle is set, _enable is ignored.
            Actor.SetActive(_toggle ? !Actor.activeSelf : _enable);
        }
    }
}
