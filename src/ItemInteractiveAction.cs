/*
 * Pairs an item to give with a localisation key to speak.
 */
using UnityEngine;
using System;

namespace LostInBardo
{
    [Serializable]
    public class ItemInteractiveAction
    {
        [SerializeField]
        public ItemInteractive  GetIt;

        [SerializeField]
        public string             SayIt;

        public bool Foldout;
    }
}
