/*
 * Loads another level: it records the active scene's name on the scene's PlayerSpawnPosition, then
 * asks the scene switcher to switch to the configured level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LostInBardo
{
	public class EnterTheDoorEvent : EventAction
	{
		#region Public Variables

		[SerializeField]
		private string _levelName;

		#endregion

		protected override string TimelineDescription
		{
			get
			{
				return _levelName;
			}
		}

		void Awake ()
		{
			Duration = 0.1f;
		}

		protected override void OnStart (float startTime)
		{
			PlayerSpawnPosition spawn = FindObjectOfType<PlayerSpawnPosition>();
			spawn.PreviousScene = SceneManager.GetActiveScene().name;

			GameManager.SceneSwitcher.SwitchLevel (_levelName, null, true, null);
		}
	}
}
