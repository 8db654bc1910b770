/*
 * Starts every particle system in partSystems when a collider carrying PlayerController enters
 * this trigger; nothing is stopped on exit.
 */
using UnityEngine;

namespace LostInBardo
{
    public class runFXbyTrigger : MonoBehaviour
    {
        public ParticleSystem[] partSystems ;

        void Start()
        {

        }

        void Update()
        {

        }

        public void OnTriggerEnter2D(Collider2D other)
        {
            if(other.GetComponent<PlayerController>() == null) return;
            for(int i = 0, n = partSystems.Length ; i < n; i++)
            {
                partSystems[i].Play();
            }

        }
    }
}
