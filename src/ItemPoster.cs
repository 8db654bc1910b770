/*
 * A poster item that either acts as an ordinary takeable item or opens its Poster object through
 * the interface manager, depending on Item_Interactive_Take.
 */
using UnityEngine;

namespace LostInBardo
{
    public class ItemPoster : ItemInteractive
    {
        [SerializeField]
        GameObject Poster;    

        public void ShowPoster(ItemInteractive inHandItem = null)
        {
            // The poster opens only when the player's hand is empty. Using any held item on it
            // does nothing.
            if (inHandItem != null)
            {
                return;
            }
            GameManager.InterfaceManager.TogglePoster(true, Poster);
        }

        public override void Examine()
        {
            if (Item_Interactive_Take)
            {
                base.Examine();
            }
            else
            {
                ShowPoster();
            }
        }

        public override void Interact(ItemInteractive inHandItem)
        {
            if (Item_Interactive_Take)
            {
                base.Interact(inHandItem);
            }
            else
            {     
                // No argument is passed here, so the poster opens whatever item is in hand.
                ShowPoster();
            }
        }
    }
}
