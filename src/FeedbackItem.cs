/*
 * An interactive item that opens the feedback panel when it is examined, or used with an empty
 * hand. If the item is flagged takeable, the base item behaviour runs instead.
 */
using UnityEngine;

namespace LostInBardo
{
    public class FeedbackItem : ItemInteractive
    {
        public void ShowPoster(ItemInteractive inHandItem = null)
        {
            // Using a held item on the poster does nothing.
            if (inHandItem != null)
                return;
            GameManager.InterfaceManager.ToggleFeedback(true);
        }

        public override void Examine()
        {
            if (Item_Interactive_Take)
                base.Examine();
            else
                ShowPoster();
        }

        public override void Interact(ItemInteractive inHandItem)
        {
            if (Item_Interactive_Take)
                base.Interact(inHandItem);
            else
                ShowPoster(inHandItem);
        }
    }
}
