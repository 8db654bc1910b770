/*
 * A dictionary from interactive items to their actions that Unity can save. Before serialization
 * its pairs are copied into two parallel serialized lists, and after deserialization the
 * dictionary is rebuilt from those lists by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo
{
    [Serializable]
    public class ActionContainer : Dictionary<ItemInteractive, ItemInteractiveAction>, ISerializationCallbackReceiver
    {
        [SerializeField]
        private List<ItemInteractive> keys = new List<ItemInteractive>();

        [SerializeField]
        private List<ItemInteractiveAction> values = new List<ItemInteractiveAction>();

        private bool _foldout;

        /// <summary>
        /// Returns null when the item has no entry, because TryGetValue leaves the out value at its
        /// default.
        /// </summary>
        public ItemInteractiveAction GetAction(ItemInteractive item)
        {
            ItemInteractiveAction r;
            TryGetValue(item, out r);
            return r;
        }

        public void Draw()
        {
        }

        public void OnBeforeSerialize()
        {
            // Clearing first means each save holds only the current pairs, with keys[i] matching
            // values[i].
            keys.Clear();
            values.Clear();

            foreach (KeyValuePair<ItemInteractive, ItemInteractiveAction> pair in this)
            {
                keys.Add(pair.Key);
                values.Add(pair.Value);
            }
        }

        // load dictionary from lists
        public void OnAfterDeserialize()
        {
            // Clearing first stops a repeated deserialization from re-adding keys, which Add would
            // reject with an exception. Add also throws if the lists contain the same key twice.
            Clear();

            if (keys.Count != values.Count)
                throw new System.Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));

            for (int i = 0; i < keys.Count; i++)
                Add(keys[i], values[i]);
        }
    }
}
