/*
 * Holds static references to the game's main managers so any code can reach them through this
 * class. Awake fills each empty reference by searching the loaded scene; a reference that is still
 * set is kept. NewGame uses these references in order: it removes the autosave, switches to the
 * first act scene, closes the main menu if it is open, and puts the player into idle.
 */
using UnityEngine;

namespace LostInBardo
{
    public class GameManager : MonoBehaviour
    {
        public static PlayerController PlayerController { get; private set; }
        public static InterfaceManager InterfaceManager { get; private set; }
        public static InventoryData InventoryData { get; private set; }
        public static SoundDispatcher SoundDispatcher { get; private set; }
        public static SaveSystem SaveSystem { get; private set; }
        public static SceneSwitcher SceneSwitcher { get; private set; }
        public static CameraController CameraController { get; private set; }

        public static void NewGame()
        {
            GameManager.SaveSystem.DeleteAutosave();
            GameManager.SceneSwitcher.SwitchLevel("1_Act_MainScene", "autosave", true);
            if (GameManager.InterfaceManager.MainMenu)
                GameManager.InterfaceManager.ToggleMainMenu();
            // Instance is a static member of the PlayerController type. C# resolves it through the
            // same-named property.
            PlayerController.Instance.PlayIdle();
        }

        /// <summary>
        /// Awake runs before any Start, so components can use these references from Start on.
        /// FindObjectOfType returns null when no active object of that type exists, which leaves
        /// the property null.
        /// </summary>
        void Awake()
        {
            if (PlayerController == null)
                PlayerController = FindObjectOfType<PlayerController>();
            if (InterfaceManager == null)
                InterfaceManager = FindObjectOfType<InterfaceManager>();
            if (InventoryData == null)
                InventoryData = FindObjectOfType<InventoryData>();
            if (CameraController == null)
                CameraController = FindObjectOfType<CameraController>();
            if (SoundDispatcher == null)
                SoundDispatcher = FindObjectOfType<SoundDispatcher>();

            if (SaveSystem == null)
                SaveSystem = FindObjectOfType<SaveSystem>();
            if (SceneSwitcher == null)
                SceneSwitcher = FindObjectOfType<SceneSwitcher>();
        }

        void OnApplicationQuit()
        {
            // Writes pending PlayerPrefs changes to storage before the application exits.
            PlayerPrefs.Save();
        }
    }
}
