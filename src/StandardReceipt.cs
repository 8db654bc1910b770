/*
 * Matches when the contents equal the ingredient list as a multiset, ignoring order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


namespace LostInBardo {
    [Serializable] 
    public class StandardReceipt : BoilerReceipt {
        [SerializeField]
        public List<ItemInteractive> Ingridients = new List<ItemInteractive>();

        public override bool CanCook(List<ItemInteractive> items) 
        {
            if (Ingridients.Count != items.Count) 
            {
                return false;
            }
            var result              = true;
            // A working copy lets each found ingredient be removed, so duplicates must be matched
            // once each. Example: list [A, A, B] against contents [A, B, B] fails on the second A.
            var ingredientsToCheck  = new List<ItemInteractive>(items);

            for (var i = 0; i < Ingridients.Count; i++)
            {
                var ingridient = Ingridients[i];
                if (!ingredientsToCheck.Contains(ingridient)) 
                {
                    result = false;
                    break;
                }

                ingredientsToCheck.Remove(ingridient);
            }

            return result;
        }

        private GUIContent xIcon;
        private GUIContent plusIcon;

        public override void EditorDraw() {
            return;
        }
    }
}
