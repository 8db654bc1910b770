/*
 * Fires a "Materialize" trigger on the assigned animator when an object carrying PlayerController
 * enters this 2D trigger, and "Dematerialize" when it leaves; all other colliders are ignored.
 */
using UnityEngine;

namespace LostInBardo
{
    public class MainSceneMaterialization : MonoBehaviour
    {
        public Animator AnimatedBack;
        public void OnTriggerEnter2D(Collider2D other)
        {
            if(other.GetComponent<PlayerController>() == null) return;
            AnimatedBack.SetTrigger("Materialize");
        }

        public void OnTriggerExit2D(Collider2D other)
        {
            if(other.GetComponent<PlayerController>() == null) return;
            AnimatedBack.SetTrigger("Dematerialize");
        }
    }
}
