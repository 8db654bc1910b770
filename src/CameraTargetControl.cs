/*
 * Steers the game camera for the span of a timed event: at start it clears the target or aims it
 * at the event's actor, and at stop it hands it back to the player.
 */
using UnityEngine;

namespace LostInBardo
{
    public class CameraTargetControl : EventAction
    {
        #region Public Variables

		[SerializeField]
		private bool _turnOffTargetingAtStart;
		[SerializeField]
		private bool _turnOnTargetingAtEnd;
		[SerializeField]
		private bool _targetActorInstedOfPlayerAtStart;
		[SerializeField]
		private bool _targetPlayerInTheEnd;

		#endregion

		protected override void OnStart (float startTime)
		{
			// When both start flags are set, clearing the target wins and the actor is never
			// targeted.
			if (_turnOffTargetingAtStart)
			{
				GameManager.CameraController.SetTarget (null);
			}
			else if (_targetActorInstedOfPlayerAtStart)
			{
				GameManager.CameraController.SetTarget (Actor.transform);
			}
		}

		protected override void OnStop ()
		{
			if (_turnOnTargetingAtEnd || _targetPlayerInTheEnd)
			{
				GameManager.CameraController.SetTarget (GameManager.PlayerController.transform);
			}
		}
	}
}
