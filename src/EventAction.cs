using UnityEngine;

namespace LostInBardo
{
	/// <summary>
	/// One step on a Scenario's timeline. It starts when the timeline reaches StartTime and stops
	/// when it reaches EndTime; while it plays it is updated every frame and may hold or move the
	/// timeline's current time.
	/// </summary>
	public abstract class EventAction : MonoBehaviour
	{
		#region Public Variables

		public GameObject	Actor;
		public float		StartTime;
		/// <summary>
		/// Some actions fix it in Awake, overriding the Inspector value.
		/// </summary>
		public float		Duration;

		#endregion

		/// <summary>
		/// The scenario playing this action, set when that scenario starts.
		/// </summary>
		protected Scenario _scenario;

		public float EndTime
		{
			get { return StartTime + Duration; }
		}

		public bool NowPlaying { get; private set; }

		/// <summary>
		/// Label of the step in the scenario editor.
		/// </summary>
		protected virtual string TimelineDescription
		{
			get { return GetType().Name; }
		}

		/// <summary>
		/// Ends the action now: OnStop runs while NowPlaying is still true, then the action stops
		/// playing. A stopped action is not started again in the same run.
		/// </summary>
		public void Stop ()
		{
			OnStop ();
			NowPlaying = false;
		}

		protected virtual void OnStart (float startTime)
		{
		}

		/// <summary>
		/// Called every frame while playing. Setting currentTime holds or moves the whole timeline.
		/// </summary>
		protected virtual void OnUpdate (ref float currentTime)
		{
		}

		protected virtual void OnStop ()
		{
		}

		protected virtual void OnReset ()
		{
		}

		#region Timeline

		/// <summary>
		/// Called for every action when its scenario starts.
		/// </summary>
		internal void ResetAction (Scenario scenario)
		{
			_scenario = scenario;
			NowPlaying = false;
			OnReset ();
		}

		internal void StartAction (float startTime)
		{
			NowPlaying = true;
			OnStart (startTime);
		}

		internal void UpdateAction (ref float currentTime)
		{
			OnUpdate (ref currentTime);
		}

		#endregion
	}
}
