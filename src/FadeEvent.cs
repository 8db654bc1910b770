/*
 * Fades the screen at both ends of a timed event: a fade in at start, skipped when its time is
 * zero or less, and a fade out started once time reaches EndTime minus the fade-out length.
 */
using UnityEngine;

namespace LostInBardo
{
    public class FadeEvent : EventAction
    {
        private const string FORCE_FADE_RU = "Выставить необходимые значения альфы фейда независимо от его текущего состояния"; 
        
        #region Public Variables

		[SerializeField]
		private float _fadeInTime = 0.5f;
		[SerializeField]
        private float _fadeOutTime = 0.5f;
        [SerializeField]
        private bool _forceFadeSettings = true;

		#endregion

	    private float _fadeOutStart;
		private bool _fadeOutStarted;
		private bool _blackStarted;

		private const char R = '\n';
		private const char S = 's';
		private const string BLACK = "Black";
		private const string FADE_IN = "Fade in";
		private const string FADE_OUT = "Fade out";
		protected GUIStyle BlackStyle;
		protected GUIStyle GrayStyle;

		protected override void OnStart (float startTime)
		{
		    _fadeOutStarted = false;
			_blackStarted = false;
			// E.g. an EndTime of 5 with a 0.5 fade out gives 4.5, so the fade out spans the
			// event's last half second.
			_fadeOutStart = EndTime - _fadeOutTime;

			if (_fadeInTime > 0)
			{
				GameManager.InterfaceManager.Fade.Fade (FadeInOut.FadeDirection.In, _fadeInTime, _forceFadeSettings, null);
			}
		}

        protected override void OnUpdate (ref float currentTime)
		{
			if (!_fadeOutStarted && currentTime >= _fadeOutStart)
			{
				// The flag, reset in OnStart, makes the fade out fire once per run.
				_fadeOutStarted = true;
				GameManager.InterfaceManager.Fade.Fade (FadeInOut.FadeDirection.Out, _fadeOutTime, _forceFadeSettings, null);
			}
		}
	}
}
