/*
 * Branching state: if the variable VarName equals VarCondition, ConditionTrueState runs; otherwise
 * ConditionFalseState runs.
 */
namespace LostInBardo
{
	public class ConditionalState: ScenarioState
	{
		public string VarName;
		public int VarCondition;

		public string ConditionTrueState;
		public string ConditionFalseState;
	}
}
