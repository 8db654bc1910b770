/*
 * Moves the game to another scene. It stops the player, marks the interface as loading, optionally
 * waits for a fade to finish, then loads the scene asynchronously and restores save state. With no
 * save name, the current state is saved before leaving and again after arriving. With a save name,
 * that save is loaded and copied into the autosave. The loading flag is cleared and the callback
 * runs only after the new scene has loaded.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LostInBardo
{
    public class SceneSwitcher : MonoBehaviour
    {
        public void SwitchLevel(string name, string saveName = null, bool fadeIn = true, Action callback = null)
        {
            GameManager.PlayerController.Stop();
            GameManager.InterfaceManager.LevelLoading = true;
            if (fadeIn)
            {
                GameManager.InterfaceManager.Fade.Fade(FadeInOut.FadeDirection.In, false, () =>
                {
                    StartCoroutine(LoadSceneAsync(name, saveName, callback));
                });
            }
            else
            {
                StartCoroutine(LoadSceneAsync(name, saveName, callback));
            }
        }

        private IEnumerator LoadSceneAsync(string sceneName, string saveName, Action callback)
        {
            // A null or empty save name selects the carry-over path instead of loading a named
            // save.
            var saveCurrent = string.IsNullOrEmpty(saveName);
            if (saveCurrent)
            {
                GameManager.SaveSystem.Save(false, null, null);
            }
            yield return SceneManager.LoadSceneAsync(sceneName);

            GameManager.SaveSystem.LoadCurrentScene(saveName);
            if (saveCurrent)
            {
                GameManager.SaveSystem.Save(true, null, null);
            }
            else
            {
                // If no save matches the name, Autosave is left unchanged.
                var save = GameManager.SaveSystem.GetSavesList().FirstOrDefault(s => s.Name == saveName);
                if (save != null)
                {
                    GameManager.SaveSystem.Autosave = new SaveFile(save);
                }
            }
            GameManager.InterfaceManager.LevelLoading = false;
            callback?.Invoke();
        }
    }
}
