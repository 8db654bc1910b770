/*
 * Fires animator triggers at the start and end of a timed event. On start it can first mirror the
 * player to face left or right, and on stop it can move the player to where its animator ended up.
 * SetTrigger picks the target animator anew on each call.
 */
using UnityEngine;

namespace LostInBardo
{
	public class CharacterAnimEvent : EventAction
	{
		private const string TRIGGER_ON_START_RU		= "Триггер, выставляемый в момент старта события";
		private const string TRIGGER_ON_END_RU			= "Триггер, выставляемый в конце события";
		private const string ANIMATE_PLAYER_RU			= "ИСпользовать в качестве цели анимации - объект главного героя";
		private const string MANUAL_SETUP_RU			= "Задать цель анимации и триггеры по имени - они будут найдены в сцене на рантайме";
		private const string CHANGE_DIRECTION_RU		= "Изменить направление поворота персонажа";
		private const string LOOKING_RIGHT_RU			= "Персонаж будет смотреть вправо; иначе влево";
		private const string RESET_POSITION_RU			= "Если положение персонажа менялось анимацией - в конце события его фактическое " +
														  "положение сбросится до анимированного";

        #region Public Variables

		[SerializeField]
        private string _triggerOnStart;
		[SerializeField]
		private string _triggerAtEnd;
		[SerializeField]
		private bool _animatePlayer;
		[SerializeField]
		private bool _manualSetup;
		[SerializeField]
		private string _manualObjectName;
		[SerializeField]
		private bool _changeDirection;
		[SerializeField]
		private bool _lookingRight;
		[SerializeField]
		private bool _resetPlayerPosition;

		#endregion

		protected override string TimelineDescription
		{
			get
			{
				// Shows the start trigger, plus " / " and the end trigger only when one is set,
				// e.g. "Jump / Land".
				return _triggerOnStart + (string.IsNullOrEmpty (_triggerAtEnd) ? string.Empty : " / " + _triggerAtEnd);
			}
		}

	    protected override void OnStart (float startTime)
	    {
		    if (_changeDirection)
		    {
			    GameManager.PlayerController.transform.localScale = new Vector3 (_lookingRight ? 1 : -1, 1, 1);
		    }

			SetTrigger (_triggerOnStart);
		}

		protected override void OnStop ()
		{
			SetTrigger (_triggerAtEnd);

			if (_resetPlayerPosition)
			{
				// Reads the animator's world position into the player root before overwriting it
				// with the zero vector; swapping the two lines would move the player to the
				// origin.
				GameManager.PlayerController.transform.position = GameManager.PlayerController.Animator.transform.position;
				GameManager.PlayerController.Animator.transform.position = Vector3.zero;
			}
		}

		void SetTrigger (string trigger)
		{
			if (string.IsNullOrEmpty (trigger))
			{
				return;
			}

			// Precedence: a scene object found by name when manual setup has a non-empty name,
			// else the player's animator object, else the actor.
			GameObject target = _manualSetup && !string.IsNullOrEmpty (_manualObjectName) ?
				GameObject.Find (_manualObjectName) : 
				_animatePlayer ? GameManager.PlayerController.Animator.gameObject : Actor;

			Animator animator = null;
			if (target)
			{
				animator = target.GetComponent<Animator> ();
			}

			if (animator == null)
			{
				return;
			}

			// Fires only if the controller has a Trigger parameter of exactly that name, so a
			// missing or non-trigger parameter is ignored.
			for (int i = 0; i < animator.parameterCount; i++)
			{
				AnimatorControllerParameter parameter = animator.parameters[i];
				if (parameter.type == AnimatorControllerParameterType.Trigger && parameter.name == trigger)
				{
					animator.SetTrigger (trigger);
				}
			}
		}
	}
}
