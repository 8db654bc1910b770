using UnityEngine;

namespace LostInBardo
{
    public class Test_play_FX_onEnterCollider : MonoBehaviour
    {

        public void OnTriggerEnter2D(Collider2D other)
        {
            if(other.GetComponent<PlayerController>() == null) return;
            // Each player entry spawns a new copy of the prefab at the locator's position, using
            // the prefab's own local rotation. Nothing here destroys the copies.
            ParticleSystem fxPartSystem = this.GetComponent<PlayFxbyAnimationEvent>().partsysPrefab;
            Vector3 fxOrientation = new Vector3(fxPartSystem.transform.localRotation.eulerAngles.x,
                fxPartSystem.transform.localRotation.eulerAngles.y,
                fxPartSystem.transform.localRotation.eulerAngles.z);
            GameObject locator = this.GetComponent<PlayFxbyAnimationEvent>()._Fxlocator;
            Instantiate(fxPartSystem, locator.transform.position, Quaternion.Euler(fxOrientation));


        }
    }
}
