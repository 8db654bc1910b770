using UnityEngine;
using UnityEngine.SceneManagement;

namespace LostInBardo
{
	/// <summary>
	/// Sits on a door; the player teleports through it on arriving at the door.
	/// </summary>
	public class EnterTheDoor : MonoBehaviour
	{
		#region Public Variables

		[SerializeField]
		private string _levelName;

		#endregion

		/// <summary>
		/// Records the scene being left, so the next scene can pick the spawn point, and switches
		/// to the door's level. A PlayerSpawnPosition must exist in the scene.
		/// </summary>
		public virtual void Teleport ()
		{
			PlayerSpawnPosition spawn = FindObjectOfType<PlayerSpawnPosition>();
			spawn.PreviousScene = SceneManager.GetActiveScene().name;

			GameManager.SceneSwitcher.SwitchLevel (_levelName, null, true, null);
		}
	}
}
