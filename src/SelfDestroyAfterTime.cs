using UnityEngine;

namespace LostInBardo
{
    public class SelfDestroyAfterTime : MonoBehaviour
    {
        private float i = 0;
        public float timer = 2f;
        void Update()
        {

            // Time accumulates from the first Update, so with timer 2 the object is destroyed
            // after just over 2 s.
            i += Time.deltaTime;
            if(i > timer)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
