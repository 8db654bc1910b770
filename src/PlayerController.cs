/*
 * Moves the player through a PolyNav agent and keeps its walking animation in step. Setting
 * TargetPos sends the agent off. The agent's started, point-reached and arrival events then update
 * facing, the vertical walk triggers and the walking flag, and arrival teleports through
 * TargetDoor if one was set. Instance holds the controller that woke most recently, and the player
 * object starts inactive.
 */
namespace LostInBardo
{
	using UnityEngine;

	public class PlayerController : MonoBehaviour
	{
		private const string IdleKey = "idle";
		private const string HandsWarmingTriggerKey = "StartWarmUpHands";
		private const string WalkingKey = "walking";
		private const string WalkingVerticalKey = "walking_vertical";
		private const string WalkingUpKey = "walking_up";
		private const string WalkingDownKey = "walking_down";

		public static PlayerController Instance;

		#region Public variables
		[Space]
		public GameObject player;
		public Transform playerMain;
		public Transform BubbleLocator;

		public float moveSpeed;
		public EnterTheDoor TargetDoor;
		public float moveSpeedRun;
		#endregion

		#region Private variables
		private Animator _anim;

		private Vector2 _targetPos;
		#endregion

		private Vector2 _prevPoint;
		private PolyNavAgent _navigator;

		#region Walking animation variables
		[Header("Vertical move animation triggers")]
		[SerializeField] private float _verticalMoveDiff = 2.5f;
		[SerializeField] private float _verticalMoveIgnore = 1.0f;
		#endregion

		public Vector2 TargetPos
		{
			get
			{
				return this._targetPos;
			}

			set
			{
				// Only a new target resets the hands-warming trigger and TargetReached, but the
				// destination is always sent, so repeating a target asks for the path again.
				if (this._targetPos != value) {
					this.Animator.ResetTrigger(HandsWarmingTriggerKey);
					this.TargetReached = false;
					this._targetPos = value;
				}

				this._navigator.SetDestination(value);
			}
		}
		public bool TargetReached { get; set; }
		public Animator Animator
		{
			get
			{				
				return this._anim;
			}
		}

		private void Awake()
		{
			Instance = this;
			this._anim = GetComponentInChildren<Animator>();
			this._navigator = GetComponent<PolyNavAgent>();
			this._navigator.OnDestinationReached += this.OnDestinationReached;
			this._navigator.OnNavigationStarted += this.OnNavigationStarted;
			this._navigator.OnNavigationPointReached += this.OnNavigationPointReached;

			this.SetActive(false);
		}

		public void PlayState(int stateHash)
		{
			// Normalised time 1 starts the state at its end.
			this.Animator.Play(stateHash, 0, 1f);
		}

		public void PlayIdle()
		{
			this.Animator.ResetTrigger(HandsWarmingTriggerKey);
			this.Animator.Play(IdleKey, 0, 1f);
		}

		public void Stop()
		{
			this._navigator.Stop();
			// Runs the arrival logic by hand, so a pending door still teleports.
			OnDestinationReached();
		}

		private void SetWalkingDirection(Vector2 nextPoint)
		{
			if (nextPoint == this._prevPoint) {
				return;
			}

			// Mathf.Sign gives 1 for zero, so a purely vertical step faces right.
			var direction = Mathf.Sign(nextPoint.x - this._prevPoint.x);
			this.transform.localScale = new Vector3(direction, 1.0f, 1.0f);

			// Vertical animation needs a near-vertical step from the current position: from (0,0),
			// a next point of (1,3) has dx 1 ≤ 2.5 and dy 3 > 1, so walking_up fires, while (4,3)
			// stays horizontal.
			if (Mathf.Abs(transform.position.x - nextPoint.x) <= this._verticalMoveDiff) {
				if (Mathf.Abs(transform.position.y - nextPoint.y) > this._verticalMoveIgnore) {
					this._anim.SetBool(WalkingVerticalKey, true);
					this._anim.SetTrigger((transform.position.y <= nextPoint.y) ? WalkingUpKey : WalkingDownKey);
					this._prevPoint = nextPoint;
					return;
				}
			}
			this._anim.SetBool(WalkingVerticalKey, false);

			this._prevPoint = nextPoint;
		}

		private void OnNavigationPointReached(Vector2 nextPoint)
		{
			SetWalkingDirection(this._navigator.pathPending ? nextPoint : this._navigator.primeGoal);
		}

		private void OnNavigationStarted()
		{
			this.TargetReached = false;
			this._prevPoint = transform.position;
			SetWalkingDirection(this._navigator.nextPoint);
			this._anim.SetBool(WalkingKey, true);
		}

		private void OnDestinationReached()
		{
			this.TargetReached = true;
			this._anim.SetBool(WalkingKey, false);

			if (this.TargetDoor == null) {
				return;
			}

			var door = this.TargetDoor;
			// Cleared before Teleport so each door is used once; later arrivals need a new
			// TargetDoor.
			this.TargetDoor = null;
			door.Teleport();
		}

		public void StopAndSetAnimationTrigger(string trigger)
		{
			Debug.Log("[PlayerController] set animation trigger " + trigger);
			this._navigator.Stop();
			this.TargetReached = true;
			// Written to the field, not the property, so no new destination is sent to the agent.
			this._targetPos = transform.position;
			this._anim.ResetTrigger("Skip");
			this._anim.SetTrigger(trigger);
		}

		public void SetActive(bool value)
		{
			player.SetActive(value);
		}
	}
}
