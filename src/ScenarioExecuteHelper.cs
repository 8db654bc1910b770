/*
 * Runs a scenario with its completion callback, or calls the callback at once when the scenario is
 * null.
 */
namespace LostInBardo
{
	using System;

	public static class ScenarioExecuteHelper
	{
		public static void ExecuteNullableScenario(this Scenario scenario, Action onFinish = null)
		{
			if (scenario != null) {
				scenario.Execute(onFinish);
			}
			else if (onFinish != null) {
				onFinish();
			}
		}
	}
}
