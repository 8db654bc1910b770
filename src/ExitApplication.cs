using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// Allows you to close the game application.
    /// </summary>
    public class ExitApplication : MonoBehaviour
    {
        public void ExitApp()
        {
            // Quit only acts while the main menu is up; otherwise the call is ignored.
            if (GameManager.InterfaceManager.MainMenu)
            {
                Application.Quit();
            }
        }
    }
}
