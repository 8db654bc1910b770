/*
 * Shows a localized speech bubble over the player or the actor, sets a talking bool on the
 * speaker's animator for the event's span, and lets the player skip the line. A static
 * current-event slot ensures only the latest talk event listens for skip requests: setting it
 * unsubscribes the previous one, and the actual subscription happens on the next update. A skip
 * hides the bubble and jumps time to the next nested action or to the event's end.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace LostInBardo
{
    public class CharacterTalkEvent : EventAction
    {
        public const string ActionName = "Character talk";

		#region Public Variables

		[SerializeField]
		private bool _playerTalk = true;
		[SerializeField]
		private string _talk;
		[SerializeField]
		private bool _defaultColor = true;
		[SerializeField]
		private Color _color;
		[SerializeField]
		private float _offestX;
		[SerializeField]
		private float _offestY;
		[SerializeField]
		private bool _defaultTiming;
		[SerializeField]
		private bool _applyOffest;

        [SerializeField]
		private bool _setAnimatorBool = true;
		[SerializeField]
		private string _animatorBoolName = "Talking";
		[SerializeField]
		private int _selectCategory;
		[SerializeField]
		private int _selectedKey;
		[SerializeField]
		protected bool _unskippable;

		private Animator _animator;
		private bool _tryToSkip;
		private bool _skipped;
		private bool _subscribePending;

		#endregion

		private static CharacterTalkEvent _currentTalkEvent;
		private static CharacterTalkEvent CurrentTalkEvent
		{
			get { return _currentTalkEvent; }
			// Also clears the old event's pending flag, so a stale deferred subscription is never
			// made; unskippable events never get one.
			set
			{
				if (_currentTalkEvent != null)
				{
					GameManager.InterfaceManager.TryToSkipEvent -= _currentTalkEvent.OnTryToSkipEvent;
					_currentTalkEvent._subscribePending = false;
				}

				_currentTalkEvent = value;

				if (_currentTalkEvent != null && !_currentTalkEvent._unskippable)
				{
					_currentTalkEvent._subscribePending = true;
				}
			}
		}

		protected override void OnStart (float startTime)
		{
			if (_skipped)
			{
				return;
			}

			CurrentTalkEvent = this;

			Transform locator = _playerTalk ? GameManager.PlayerController.BubbleLocator : Actor.transform;
			Vector3 offset = _applyOffest ? new Vector3 (_offestX, _offestY, 0) : Vector3.zero;
			// Default timing replaces the event's own Duration with the interface-wide phrase
			// timing.
			float duration = _defaultTiming ? GameManager.InterfaceManager.PhraseTiming : Duration;
			Color color = _defaultColor ?
				(_playerTalk ? GameManager.InterfaceManager.PlayerBubbleColor : GameManager.InterfaceManager.NpcBubbleColor) :
				_color;

			_animator = _playerTalk ?
				GameManager.PlayerController.Animator :
				Actor.GetComponent<Animator> ();

			if (_setAnimatorBool && _animator != null)
			{
				_animator.SetBool (_animatorBoolName, true);
			}

			GameManager.InterfaceManager.ShowPhrase (Localisation.GetString (_talk), locator, color, duration, offset);
		}

		protected override void OnUpdate (ref float currentTime)
		{
			if (!NowPlaying)
			{
				return;
			}

			// When _subscribePending is set, this is the current event, since the setter clears
			// the flag on any event it replaces.
			if (_subscribePending)
			{
				_subscribePending = false;
				GameManager.InterfaceManager.TryToSkipEvent += CurrentTalkEvent.OnTryToSkipEvent;
			}
			else if (!_unskippable && _tryToSkip)
			{
				_tryToSkip = false;
				// _skipped stops OnStart from showing the line again until OnReset clears it.
				_skipped = true;
				GameManager.InterfaceManager.HidePhrase ();

				// Picks the earliest action that starts after this one and ends within it; e.g. if
				// this talk spans 2–6 and an action spans 3–4, time jumps to 3. Without such an
				// action, time jumps to EndTime.
				EventAction nextAction = _scenario.Actions
					.Where (action => action.StartTime > StartTime && action.EndTime <= EndTime)
					.OrderBy (action => action.StartTime)
					.FirstOrDefault ();

				currentTime = nextAction != null ? nextAction.StartTime : EndTime;
				Stop ();
			}
		}

		protected void OnTryToSkipEvent ()
		{
			_tryToSkip = true;
		}

	    protected override void OnStop ()
		{
			if (!NowPlaying)
			{
				return;
			}

			if (CurrentTalkEvent == this)
			{
				CurrentTalkEvent = null;
			}

			if (_setAnimatorBool && _animator != null)
			{
				_animator.SetBool (_animatorBoolName, false);
			}
		}

		protected override void OnReset ()
		{
			_tryToSkip = false;
			_skipped = false;
		}
	}
}
