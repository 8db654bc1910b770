/*
 * Drives a dialog NPC that starts hidden, appears on an empty-handed click and plays scenario
 * states through its animator. A click reveals it and runs the welcome scenario. OnWelcomeFinish
 * then either hides it again or starts the dialog animation and queues the next state's scenario
 * in _currentScenario. Update runs that queued scenario once the animator reaches the Dialog
 * state, and watches for HIDE_NPC to mark the NPC hidden.
 */
namespace LostInBardo
{
	using System;
	using UnityEngine;
	using System.Linq;

	public class DialogItem : StateItem
	{
		public bool _isHiden = true;
		Scenario _currentScenario;
		private Animator _animator;
		private BoxWithStrings _strings;

		/// <summary>
		/// Hides the base property; a change of value swaps the description override, and each
		/// reveal advances the description box.
		/// </summary>
		new public bool IsHidden
		{
			get	{
				return this._isHiden;
			}
			set {
				if (value != this.IsHidden)
				{
					this._isHiden = value;
					if (this._isHiden)
					{
						this.Item_description_Override = String.Empty;
					}
					else
					{
						this.Item_description_Override = this._strings.GetNextString("Duckworth_Discription");
					}
				}
			}
		}


		public override string Item_Name
		{
			get
			{
				if (!IsHidden)
				{
					// Every read while shown advances the Duckworth_Name box, so a box with
					// several keys gives a different name on each read.
					return this._strings.GetNextString("Duckworth_Name");
				}
				return base.Item_Name;
			}
		}

		public void Awake()
		{
			this._animator = GetComponent<Animator>();
			this._strings = GetComponent<BoxWithStrings>();
			if (this.NextState == null && this._scenarioStates.Any()) {
				this.NextState = this._scenarioStates.First();
			}

				
			base.Awake();
		}

		public void Update()
		{		
			if (this._animator.GetCurrentAnimatorStateInfo(0).IsName("Dialog")) {
				// ExecuteScenario does nothing while a scenario is running or none is queued, so
				// calling it every frame starts the queued one only once.
				ExecuteScenario(() => {
					this._animator.ResetTrigger("Start");
					this._animator.SetTrigger("Exit");
				});		
			}
			else if (!this.IsHidden) {
				this.IsHidden = this._animator.GetCurrentAnimatorStateInfo(0).IsName("HIDE_NPC");
			}
		}

		void ExecuteScenario(Action onFinish)
		{
			if (this._currentScenario != null && this._currentScenario.InProgress == false)
			{
				this._currentScenario.Execute(
				() => {
					this._currentScenario = null;
					if (onFinish != null) {
						onFinish();
					}
				});
			}
		}

		public override void Interact(ItemInteractive inHandItem)
		{
			if (this.IsHidden) {
				//if player have item then cancell all actions with this item because NPC is hiden
				if (inHandItem != null) {
					// Passes null with executeState false, so StateItem goes on to its click or
					// base handling as if the hand were empty.
					OnFinishInteract(null, false);
				}
				else {
					this.IsHidden = false;

					ScenarioExecuteHelper.ExecuteNullableScenario(_welcomeScenario, OnWelcomeFinish);
				}
			}
			else {
				this.OnFinishInteract(inHandItem, false);
			}
		}

		private void OnWelcomeFinish()
		{
			// With CancelInteraction, the state's scenario runs directly without the dialog
			// animation, and the NPC hides again.
			if (this.NextState.CancelInteraction)
			{
				this.IsHidden = true;
				if (this.NextState.Scenario != null)
				{
					this.NextState.Scenario.Execute();
				}
				if (this.NextState.SetNextState)
				{
					NextState = GetScenarioState(this.NextState.SetNextStateTo);
				}
				return;
			}

			this._animator.ResetTrigger("Exit");
			this._animator.SetTrigger("Start");
			this.ExecuteState(this.NextState);
		}

		//по умолчанию используется тригер DialogStart
		public override void ExecuteState(ScenarioState state)
		{
			// Unlike the base version, the variable and the next state are applied at once, and
			// the scenario is only stored; Update runs it when the animator enters Dialog.
			Debug.Log("[Scenario State] Execute " + state.Name);
			ConditionalState conditionalState = state as ConditionalState;
			if (conditionalState != null) {
				int index = this.VarNames.IndexOf(conditionalState.VarName);
				if (index >= 0) {
					ExecuteState(GetScenarioState(this.Vars[index] == conditionalState.VarCondition ? conditionalState.ConditionTrueState : conditionalState.ConditionFalseState));
					return;
				}
			}

			if (state.SetVariable)
			{
				var varIndex = this.VarNames.IndexOf(state.VariableName);
				if (varIndex >= 0)
				{
					this.Vars[varIndex] = state.VariableValue;
				}
			}

			if (state.SetNextState)
			{
				var newNextState = this.GetScenarioState(state.SetNextStateTo);
				if (newNextState != null) {
					this.NextState = newNextState;
				}
			}

			this._currentScenario = state.Scenario;
			if (this._animator) {
				this._animator.SetTrigger("DialogStart");
			}
		}

	}
}
