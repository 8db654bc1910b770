/*
 * Character interaction that plays one of its scenarios depending on what the player holds;
 * holding any item other than the two bottles falls back to the base interaction.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LostInBardo
{
    public class Willard : ItemInteractive
    {
        public ItemInteractive BottleWithBoiledBeet;
        public ItemInteractive BottleOldWine;
        [SerializeField] List<Scenario> Scenarios = new List<Scenario>();
        int DialogNumber;

        public override void Interact(ItemInteractive inHandItem)
        {
            if (inHandItem != null && inHandItem != BottleWithBoiledBeet && inHandItem != BottleOldWine)
            {
                base.Interact(inHandItem);
                return;
            }
            // Giving the old wine removes it from the hand and plays the third scenario.
            if (inHandItem == BottleOldWine) {
                GameManager.InterfaceManager.RemoveItemFromHand(false);
                Scenarios.ElementAt(2).Execute();
                return;
            }

            // An empty hand or the beet bottle plays the first scenario on the first talk and the
            // second on every later one, since DialogNumber is 0 until it is set to 1 here.
            Scenarios.ElementAt(DialogNumber).Execute();
            DialogNumber = 1;
        }
    }
}
