/*
 * After a scene loads, moves the player to the spawn point registered for the scene it came from,
 * or to the scene's default spawn point, and centres the camera on the player.
 */
using UnityEngine;

namespace LostInBardo
{
    public class PlayerSpawnPosition : MonoBehaviour
    {
        //previous scene name, used to determine spawn position 
        public string PreviousScene;

        private void OnLevelWasLoaded(int level)
        {
            PlayerController player = FindObjectOfType<PlayerController>();

            SceneSettings sceneSettings = FindObjectOfType<SceneSettings>();

            //default position
            Vector3 playerPos = player.transform.position;

            // Without a SceneSettings object in the scene, the player keeps its current position.
            if (sceneSettings != null)
            {
                SceneSettings.SpawnPoint point = sceneSettings.SpawnPoints.Find(
                    (SceneSettings.SpawnPoint p) => p.FromScene == PreviousScene);

                // An entry whose FromScene is null or empty counts as no match, so the player goes
                // to DefaultSpawnPoint.
                playerPos = !string.IsNullOrEmpty(point.FromScene) ?
                    point.SpawnPosition.position : sceneSettings.DefaultSpawnPoint.position;
            }

            player.transform.position = playerPos;

            // The camera keeps its own z and sits above the player by HeightOffset. For example, a
            // player at (3, 1) with an offset of 2 puts the camera at (3, 3).
            Camera.main.transform.position = new Vector3(playerPos.x, playerPos.y + CameraController.HeightOffset, Camera.main.transform.position.z);
        }
    }
}
