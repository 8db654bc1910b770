/*
 * Walks the player to a scene transform, or halts it where it stands, and keeps the event running
 * until the player arrives; on stop it can set the facing direction.
 */
using UnityEngine;

namespace LostInBardo
{
    public class CharacterMoveEvent : EventAction
    {
        #region Public Variables

		[SerializeField]
		private bool _makePlayerStop;
		[SerializeField]
		private Transform _targetPosition;
		[SerializeField]
		private bool _changeDirection;
		[SerializeField]
		private bool _lookingRight;

		#endregion
       
		protected override string TimelineDescription
		{
			get
			{
				return "Move to " + (_targetPosition != null ? _targetPosition.name : "???");
			}
		}

		void Awake ()
		{
			Duration = 0.1f;
		}

		protected override void OnStart (float startTime)
		{
			PlayerController controller = GameManager.PlayerController;
			// Stopping works by targeting the player's current X and Y, dropping Z;
			// _targetPosition is not read in that case.
			controller.TargetPos = _makePlayerStop ?
				new Vector2 (controller.transform.position.x, controller.transform.position.y) :
				new Vector2 (_targetPosition.position.x, _targetPosition.position.y);
		}

		protected override void OnUpdate (ref float currentTime)
		{
			if (_makePlayerStop)
			{
				return;
			}

			// Until TargetReached, time is written back to StartTime each update so the event
			// cannot end; once reached, time jumps to EndTime.
			currentTime = GameManager.PlayerController.TargetReached ? EndTime : StartTime;
		}

		protected override void OnStop ()
		{
			if (_changeDirection)
			{
				GameManager.PlayerController.transform.localScale = new Vector3 (_lookingRight ? 1 : -1, 1, 1);
			}
		}
	}
}
