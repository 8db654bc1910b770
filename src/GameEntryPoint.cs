using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LostInBardo
{
    /// <summary>
    /// This is the first piece of logic that is called when
    /// the game is run. It can be used to load and initialise
    /// other settings/logic that are required ahead of the splash menu.
    /// </summary>
    public class GameEntryPoint : MonoBehaviour
    {
        #region VARIABLES

        [SerializeField]
        private string _sceneName;

        private GameObject _cachedInventory;

        #endregion

        #region PRIVATE METHODS

        private void Start ()
        {
            // The root with the player, the interface and the managers outlives the scene loads.
            DontDestroyOnLoad(gameObject);
            // Player and inventory stay hidden while localisation starts and the first scene
            // loads.
            GameManager.PlayerController.SetActive(false);
            GameManager.InventoryData.SetVisibility(false);
            // Init localisation
            Localisation.Init();

            // Localisation is set up before the scene load begins.
            StartCoroutine(LoadSceneAsync());
        }

        private IEnumerator LoadSceneAsync ()
        {
            //load splash menu scene
            yield return SceneManager.LoadSceneAsync(_sceneName);
            // This resumes only once the async load has finished, so the player and inventory come
            // back in the new scene.
            GameManager.PlayerController.SetActive(true);
            GameManager.InventoryData.SetVisibility(true);
            GameManager.InventoryData.ManipulateInventory(InventoryAction.Show);
            GameManager.SaveSystem.LoadCurrentScene(null);
        }

        #endregion
    }
}
