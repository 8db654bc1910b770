/*
 * On start, sets the interface's event-in-progress flag to the inverse of _enableInteraction, so
 * enabling interaction clears it.
 */
using UnityEngine;

namespace LostInBardo
{
    public class ToggleInteraction : EventAction
    {
        [SerializeField] private bool _enableInteraction;

        protected override void OnStart(float startTime)
        {
            GameManager.InterfaceManager.EventInProgress = !_enableInteraction;
        }
    }
}
