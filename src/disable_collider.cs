/*
 * Switches off the EdgeCollider2D on the same object while the player is inside this trigger and
 * switches it back on when they leave; colliders without PlayerController are ignored.
 */
using UnityEngine;

namespace LostInBardo
{
    public class disable_collider : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
    
    public void OnTriggerEnter2D(Collider2D other) {
            if (other.GetComponent<PlayerController>() == null) return;
            this.GetComponent<EdgeCollider2D>().enabled = false;
            
        }
        
    public void OnTriggerExit2D(Collider2D other) {
        if (other.GetComponent<PlayerController>() == null) return;
            this.GetComponent<EdgeCollider2D>().enabled = true;
        }
        

    }
}
