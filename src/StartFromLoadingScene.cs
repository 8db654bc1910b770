/*
 * Loads the first build scene when no object named LevelManager exists, then destroys its own
 * object either way.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LostInBardo
{
    public class StartFromLoadingScene : MonoBehaviour
    {
        private void Start()
        {
            if (GameObject.Find("LevelManager") == null)
            {
                SceneManager.LoadScene(0);
            }
            Destroy(gameObject);
        }
    }
}
