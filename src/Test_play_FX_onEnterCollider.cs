/*
 * When a collider with PlayerController enters this trigger, spawns a copy of the particle prefab
 * held by the sibling PlayFxbyAnimationEvent at that component's locator position.
 */
using UnityEngine;

namespace LostInBardo
{
    public class Test_play_FX_onEnterCollider : MonoBehaviour
    {

        public void OnTriggerEnter2D(Collider2D other)
        {
            if(other.GetComponent<PlayerController>() == null) return;
            ParticleSystem fxPartSystem = this.GetComponent<PlayFxbyAnimationEvent>().partsysPrefab;
            GameObject locator = this.GetComponent<PlayFxbyAnimationEvent>()._Fxlocator;
            // The prefab's own local rotation is reused as the world rotation of the spawned copy.
            Instantiate(fxPartSystem, locator.transform.position, Quaternion.Euler(fxPartSystem.transform.localRotation.eulerAngles));


        }
    }
}
