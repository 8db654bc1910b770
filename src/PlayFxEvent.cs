/*
 * Spawns a copy of a particle system under a locator object when the event starts and destroys
 * that copy when it stops; only the latest copy is kept in _fxPrefab, so each start must be
 * matched by one stop.
 */
using UnityEngine;

namespace LostInBardo
{
    public class PlayFxEvent : EventAction
    {
        public const string ActionName = "Play FX";

        #region Public Variables

        [SerializeField]
        private GameObject _locator;
        [SerializeField]
        private ParticleSystem _fx;

        #endregion

        private ParticleSystem _fxPrefab;

		protected override string TimelineDescription
		{
			get
			{
				return "Play Fx  " + (_fx != null ? _fx.name : "???");
			}
		}

		protected override void OnStart (float startTime)
        {
            _fxPrefab = Instantiate(_fx, _fx.transform.position, Quaternion.Euler(_fx.transform.localRotation.eulerAngles));
            _fxPrefab.transform.SetParent(_locator.transform);
		}

		protected override void OnStop ()
		{
			DestroyImmediate (_fxPrefab.gameObject);
		}
	}
}
