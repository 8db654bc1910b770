/*
 * Matches when the ingredient count falls in a range, optionally requiring every ingredient to be
 * one specific item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo {
    [Serializable]
    public class IngredientsCountReceipt : BoilerReceipt {
        [SerializeField]
        public ItemInteractive SameItem;

        [SerializeField]
        public int CountFrom;

        [SerializeField]
        public int CountTo;

        public override bool CanCook(List<ItemInteractive> items) {
            // A CountTo of 0 removes the upper bound. Example: CountFrom 2, CountTo 0, SameItem
            // null matches any 5 items but not 1.
            if (items.Count >= CountFrom && (CountTo == 0 || items.Count <= CountTo)) {
                if (SameItem != null) {
                    foreach (var item in items) {
                        // Compares item references, not Item_Id.
                        if (item != SameItem) {
                            return false;
                        }
                    }
                }

                return true;
            }

            return false;
        }

        public override void EditorDraw() {
            return;
        }
    }
}
