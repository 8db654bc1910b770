using UnityEngine;

namespace LostInBardo
{
	public class PlaySoundEvent : EventAction 
	{
		private static SoundsLibrary _library;

		#region Public Variables

		[SerializeField]
		private string _audioClipName;
		[SerializeField]
		private AudioSource _customAudioSource;

		#endregion

		protected override string TimelineDescription
		{
			get
			{
				return "Play sound: " + (string.IsNullOrEmpty(_audioClipName) ? "<none>" : _audioClipName);
			}
		}

		protected override void OnStart (float startTime)
		{
			// The clip is found by name; the custom AudioSource is passed through as given.
			GameManager.SoundDispatcher.PlaySound (_audioClipName, _customAudioSource);
		}
	}
}
