/*
 * Button-driven smoke effect. When anything enters the trigger, it plays the button's animation,
 * turns the button material and light green, and starts the smoke particles; when anything leaves,
 * the particles stop and both turn red. These handlers take no collider argument, so they react to
 * every object, not only the player.
 */
using UnityEngine;

namespace LostInBardo
{
    public class playSmoke : MonoBehaviour {
        
        public GameObject smokeFx;
        public Renderer button ;
        public Light buttonLight;
        
        bool onTriger = true;
        

            void OnTriggerEnter2D ()
            {
                button.GetComponent<Animation>().Play();
                onTriger = true;
                button.material.color = Color.green;
                buttonLight.color = Color.green;
                smokeFx.GetComponent<ParticleSystem>().Play();
                
            }
            
            void OnTriggerStay2D ()
            {
                onTriger = true;
               
            }
            void OnTriggerExit2D ()
            {
                 smokeFx.GetComponent<ParticleSystem>().Stop();
                 
                 button.material.color = Color.red;
                 buttonLight.color = Color.red;
                 
            }
	
	
	
        
        
    }
}
