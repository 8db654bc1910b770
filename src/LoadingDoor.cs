/*
 * Loads the latest save, falling back to the ordinary door teleport when there is none or its last
 * scene is empty or the one listed.
 */
namespace LostInBardo
{
	public class LoadingDoor : EnterTheDoor
	{
		public override void Teleport ()
		{
			SaveFile save = GameManager.SaveSystem.LatestSave;
			if (save == null || string.IsNullOrEmpty (save.LastScene) || save.LastScene == "1_Act_MainScene")
			{
				base.Teleport ();
			}
			else
			{
				GameManager.SaveSystem.Load (save);
			}
		}
	}
}
