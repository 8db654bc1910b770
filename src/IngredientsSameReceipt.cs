/*
 * Matches exactly Count ingredients that all share the first one's Item_Id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo {
    [Serializable]
    public class IngredientsSameReceipt : BoilerReceipt {
        [SerializeField]
        public int Count;

        public override bool CanCook(List<ItemInteractive> items) {
            if (items.Count == Count) {
                var sameItems = true;
                foreach (var itemInteractive in items) {
                    // A single mismatch makes the result false. With Count 0, an empty pot
                    // matches.
                    sameItems &= (itemInteractive.Item_Id == items[0].Item_Id);
                }

                return sameItems;
            }

            return false;
        }

        public override void EditorDraw() {
            return;
        }
    }
}
