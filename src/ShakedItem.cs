/*
 * Flicks the object when the mouse crosses it. Pointer position is recorded on enter, and on exit
 * the movement since then becomes the velocity.
 */
using UnityEngine;

namespace LostInBardo 
{
    [RequireComponent (typeof (Collider2D))]
    public class ShakedItem : MonoBehaviour 
    {
        float _x, _y;
        [SerializeField] private float _shakePower = 5.0f;

        void OnMouseExit () 
        {
            var newCoord = new Vector2 (Input.mousePosition.x - _x, Input.mousePosition.y - _y);

            // Movements of 10 pixels or less do nothing. A 20-pixel move with power 5 gives a
            // speed of 0.05 × 20 = 1.
            if (newCoord.magnitude > 10) 
            {
                gameObject.GetComponent<Rigidbody2D>().velocity = _shakePower / 100f * newCoord;
            }
        }

        void OnMouseEnter () 
        {
            _x = Input.mousePosition.x;
            _y = Input.mousePosition.y;
        }
    }   
}
