using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LostInBardo
{
	/// <summary>
	/// A cut-scene: the EventActions on this object and its children, played on one timeline.
	/// The interface is blocked while it plays.
	/// </summary>
	public class Scenario : MonoBehaviour
	{
		public bool InProgress { get; private set; }

		public EventAction[] Actions
		{
			get { return GetComponentsInChildren<EventAction>(); }
		}

		/// <summary>
		/// Plays the actions from time 0; actions starting at 0 start within this call, and a
		/// scenario with nothing to play finishes within it. While it plays a new call is ignored.
		/// </summary>
		public void Execute (Action onFinish = null)
		{
			if (InProgress)
			{
				return;
			}

			InProgress = true;
			StartCoroutine (Timeline (Actions, onFinish));
		}

		/// <summary>
		/// Each frame every action is checked in order: it starts once currentTime reaches its
		/// StartTime, is updated in the frames after while playing (which may hold or move
		/// currentTime), and stops once currentTime reaches its EndTime. Time grows by
		/// Time.deltaTime, so it stands still while the game is paused.
		/// </summary>
		private IEnumerator Timeline (EventAction[] actions, Action onFinish)
		{
			GameManager.InterfaceManager.EventInProgress = true;

			foreach (EventAction action in actions)
			{
				action.ResetAction (this);
			}

			var started = new HashSet<EventAction> ();
			float currentTime = 0f;

			while (true)
			{
				foreach (EventAction action in actions)
				{
					// An action is first updated in the frame after it starts.
					if (!started.Contains (action) && currentTime >= action.StartTime)
					{
						started.Add (action);
						action.StartAction (currentTime);
					}
					else if (action.NowPlaying)
					{
						action.UpdateAction (ref currentTime);
					}

					// An action stopped by its own Stop during the update is not playing any
					// more and is not stopped twice.
					if (action.NowPlaying && currentTime >= action.EndTime)
					{
						action.Stop ();
					}
				}

				if (started.Count == actions.Length && !actions.Any (action => action.NowPlaying))
				{
					break;
				}

				yield return null;
				currentTime += Time.deltaTime;
			}

			InProgress = false;
			// Released before onFinish, so a scenario started from onFinish blocks it again; a
			// level still loading or another scenario still playing keeps it blocked.
			if (!GameManager.InterfaceManager.LevelLoading && !FindObjectsOfType<Scenario> ().Any (s => s.InProgress))
			{
				GameManager.InterfaceManager.EventInProgress = false;
			}

			if (onFinish != null)
			{
				onFinish ();
			}
		}
	}
}
