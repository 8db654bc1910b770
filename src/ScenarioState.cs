/*
 * One node of an item's scenario graph, linked to other states by name: the scenario to play, the
 * next state, item-specific jumps and a variable to set.
 */
namespace LostInBardo
{
	using System.Collections.Generic;
	using UnityEngine;

	public class ScenarioState: ScriptableObject
	{
		[SerializeField]
		private string _name = string.Empty;

		public string Description;
		public Scenario Scenario;

		public bool SetNextState;
		public bool ExecuteNextStateImmediately;
		public string SetNextStateTo;

		/// <summary>
		/// Parallel lists: for the held item at index i, StatesOnItemsValues[i] names the state to
		/// run, and StatesOnItemsRemove[i] says whether the item leaves the hand.
		/// </summary>
		public List<BaseItem> StatesOnItemsKeys = new List<BaseItem>();
		public List<string> StatesOnItemsValues = new List<string>();
		public List<bool> StatesOnItemsRemove = new List<bool>();

		public bool DoExecuteStateOnClick;
		public string ExecuteStateOnClick;

		public bool CancelInteraction;

		public bool SetVariable;
		public string VariableName;
		public int VariableValue;

		public Rect LastRect = new Rect(100, 100, 250, 100);

		public string Name
		{
			get
			{
				return this._name;
			}

			set
			{
				this._name = value;
				base.name = value;
			}
		}
	}
}
