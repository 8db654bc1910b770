/*
 * At event start, tells the save system's autosave to set the named object in the named scene
 * enabled or disabled.
 */
using UnityEngine;

namespace LostInBardo
{
	public class ModifySavedObjectAction : EventAction
	{
		#region Public Variables

		[SerializeField]
		private bool _enabled;
		[SerializeField]
		private string _sceneName = string.Empty;
		[SerializeField]
		private string _objName = string.Empty;

		#endregion

		protected override string TimelineDescription
		{
			get
			{
				return "Set " + _objName + " in " + _sceneName + " enabled " + _enabled;
			}
		}

		protected override void OnStart (float startTime)
		{
			// Runs if either name is set, so one of the two may still reach ModifyAutoSave blank.
			if (!string.IsNullOrEmpty (_sceneName) || !string.IsNullOrEmpty (_objName))
			{
				GameManager.SaveSystem.ModifyAutoSave (_sceneName, _objName, _enabled);
			}
		}
	}
}
