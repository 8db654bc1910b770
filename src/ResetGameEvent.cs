/*
 * Hides any speech bubble and starts a new game when the event starts.
 */
namespace LostInBardo
{
	public class ResetGameEvent : EventAction
	{
		private const string NewGame = "Start new game";
		protected override string TimelineDescription
		{
			get
			{
				return NewGame;
			}
		}

		protected override void OnStart (float startTime)
		{
			GameManager.InterfaceManager.HidePhrase ();
			GameManager.NewGame ();
		}
	}
}
