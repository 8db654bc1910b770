/*
 * Destroys its own game object once accumulated frame time exceeds timer seconds; with the default
 * of 2, that happens on the first frame after 2 seconds have passed.
 */
using UnityEngine;

namespace LostInBardo
{
    public class SelfDestroyAfterTime : MonoBehaviour
    {
        private float _elapsed = 0;
        public float timer = 2f;
        void Update()
        {

            _elapsed += Time.deltaTime;
            if(_elapsed > timer)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
