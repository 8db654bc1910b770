/*
 * Runs an interactive item through a graph of ScenarioState assets, where NextState is the state
 * the next click plays. Interact runs the welcome scenario and then OnFinishInteract, which
 * executes NextState and then any state mapped to the held item or to an empty click. After a
 * state's scenario finishes, OnFinishExecuteState applies its variable and moves NextState.
 * Integer variables live in the parallel VarNames and Vars lists, and the NextState name is saved
 * and resolved again on load.
 */
namespace LostInBardo
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	public class StateItem : ItemInteractive
	{
		[SerializeField, Header("Scenario states")]
		protected Scenario _welcomeScenario;

		[SerializeField, HideInInspector]
		protected List<ScenarioState> _scenarioStates = new List<ScenarioState>();

		[HideInInspector]
		public ScenarioState NextState;

		public List<ScenarioState> ScenarioStates
		{
			get
			{
				// Returns a new list, so callers cannot add or remove states in the stored list
				// through it.
				return this._scenarioStates.ToList();
			}
		}

		#region save load
		public override SaveValues OnSave()
		{
			var values = base.OnSave();
			if (this.NextState != null) {
				values.AddString("nextState", this.NextState.Name);
			}

			return values;
		}

		public override void OnLoad(SaveValues values)
		{
			base.OnLoad(values);
			if (values.Strings != null && values.Strings.ContainsKey("nextState")) {
				// An unknown saved name resolves to null.
				this.NextState = this.GetScenarioState(values.Strings["nextState"]);
			}
		}
		#endregion

		public string[] StatesNames
		{
			get
			{
				var result = new string[this.ScenarioStates.Count];
				for (var i = 0; i < result.Length; i++)
				{
					result[i] = this.ScenarioStates[i].Name;
				}
				return result;
			}
		}

		/// <summary>
		/// Parallel lists: Vars[i] is the value of the variable named VarNames[i].
		/// </summary>
		public List<string> VarNames = new List<string>();
		public List<int> Vars = new List<int>();

		public void Awake()
		{
			if (this.NextState == null && this._scenarioStates.Any()) {
				this.NextState = this._scenarioStates.First();
			}
		}

		public void RemoveScenarioState(ScenarioState state)
		{
			this._scenarioStates.Remove(state);
			DestroyImmediate(state);
		}

		public void SetNextState(string name)
		{
			NextState = GetScenarioState(name);
		}


		/// <summary>
		/// Expects state to carry its new name already; every by-name reference to oldName in this
		/// item's states is rewritten, so renaming A to B turns SetNextStateTo A into B. Returns
		/// whether the name changed.
		/// </summary>
		public bool StateRename(ScenarioState state, string oldName)
		{
			if (state.Name != oldName)
			{
				foreach (var item in this.ScenarioStates)
				{
					if (item.SetNextStateTo == oldName)
					{
						item.SetNextStateTo = state.Name;
					}
					if (item.ExecuteStateOnClick == oldName)
					{
						item.ExecuteStateOnClick = state.Name;
					}
					var conditional = item as ConditionalState;
					if (conditional != null)
					{
						if (conditional.ConditionTrueState == oldName)
							conditional.ConditionTrueState = state.Name;
						if (conditional.ConditionFalseState == oldName)
							conditional.ConditionFalseState = state.Name;
					}
					if (item.StatesOnItemsValues == null)
						continue;
					for (var j = 0; j < item.StatesOnItemsValues.Count; j++)
					{
						if (item.StatesOnItemsValues[j] == oldName)
						{
							item.StatesOnItemsValues[j] = state.Name;
						}
					}
				}
			}

			return state.Name != oldName;
		}





		public override void Interact(ItemInteractive inHandItem)
		{
			// Items that NextState does not map skip the welcome scenario; with executeState false
			// and a non-null item, OnFinishInteract ends in base.Interact.
			if (inHandItem == null || NextState.StatesOnItemsKeys.Contains(inHandItem)) {
				ScenarioExecuteHelper.ExecuteNullableScenario(_welcomeScenario, () => this.OnFinishInteract(inHandItem));
			}
			else {
				this.OnFinishInteract(inHandItem, false);
			}
		}

		public void ExecuteState(string name)
		{
			ExecuteState(this.GetScenarioState(name));
		}

		public virtual void ExecuteState(ScenarioState state)
		{
			Debug.Log("[Scenario State] Execute " + state.Name);
			ConditionalState conditionalState = state as ConditionalState;
			if (conditionalState != null) {
				// An unknown VarName makes the conditional state run as an ordinary state, and a
				// branch that is itself conditional is resolved recursively.
				int index = this.VarNames.IndexOf(conditionalState.VarName);
				if (index >= 0) {
					ExecuteState(GetScenarioState(this.Vars[index] == conditionalState.VarCondition ? conditionalState.ConditionTrueState : conditionalState.ConditionFalseState));
					return;
				}
			}

			ScenarioExecuteHelper.ExecuteNullableScenario(state.Scenario, () => OnFinishExecuteState(state));
		}

		protected ScenarioState GetScenarioState(string name)
		{
			return this._scenarioStates.FirstOrDefault(scenarioState => scenarioState.Name == name);
		}

		protected void OnFinishInteract(ItemInteractive inHandItem, bool executeState = true)
		{
			if (executeState) {
				// When the state's scenario is null, its finish runs at once, so NextState may
				// already have moved before the item checks below read it.
				ExecuteState(this.NextState);
			}

			if (this.NextState.StatesOnItemsKeys.Contains(inHandItem)) {
				var index = NextState.StatesOnItemsKeys.IndexOf(inHandItem);
				// The remove-flag list may be shorter than the keys; a missing flag keeps the item
				// in hand.
				if (index >= 0 && NextState.StatesOnItemsRemove.Count > index && NextState.StatesOnItemsRemove[index]) {
					GameManager.InterfaceManager.RemoveItemFromHand(false);
				}

				var currentState = this.NextState.StatesOnItemsValues[this.NextState.StatesOnItemsKeys.IndexOf(inHandItem)];
				ExecuteState(this.GetScenarioState(currentState));
				return;
			}
			else if (this.NextState.DoExecuteStateOnClick && inHandItem == null) {
				ExecuteState(GetScenarioState(NextState.ExecuteStateOnClick));
			}
			else {
				base.Interact(inHandItem);
			}		
		}

		private void OnFinishExecuteState(ScenarioState state)
		{
			if (state.SetVariable)	{
				var varIndex = this.VarNames.IndexOf(state.VariableName);
				if (varIndex >= 0) {
					this.Vars[varIndex] = state.VariableValue;
				}
			}

			if (state.SetNextState) {
				var newNextState = this.GetScenarioState(state.SetNextStateTo);
				// An unknown SetNextStateTo leaves NextState as it was;
				// ExecuteNextStateImmediately chains straight into the new state.
				if (newNextState != null) {
					this.NextState = newNextState;
					if (state.ExecuteNextStateImmediately) {
						this.ExecuteState(this.NextState);
					}
				}
			}
		}
	}
}
