/*
 * Base recipe asset for the Boiler. It holds the soup colour, the examine and description keys,
 * the container actions and a sequence of character phrases. Subclasses supply the matching rule
 * through CanCook.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo {
    [Serializable]
    public class BoilerReceipt : ScriptableObject {
        [SerializeField]
        public string Name;

        [SerializeField]
        public Color SoupColor;

        [SerializeField]
        public ReceiptTypes Type;

        [SerializeField]
        public string ExamineString;
        
        [SerializeField]
        public string DescriptionString;
        
        [SerializeField]
        public ActionContainer _actions = new ActionContainer();
        
        [SerializeField]
        public List<string>  CharacterPhrasesId = new List<string>();

        public bool FoldoutState { get; set; }

        private int phraseNum;

        /// <summary>
        /// A receipt of this base type never matches.
        /// </summary>
        public virtual bool CanCook(List<ItemInteractive> items) {
            return false;
        }

        /// <summary>
        /// The Boiler uses this to decide what a soup container gets once this receipt is cooked.
        /// </summary>
        public ItemInteractiveAction GetAction(ItemInteractive item) {
            return _actions.GetAction(item);
        }

        public virtual void EditorDraw() 
        {
           _actions.Draw();
        }
        
        public void ClearPhraseNum()
        {
            phraseNum = 0;
        }

        /// <summary>
        /// Returns phrases in order, one per call, and then an empty string once all have been
        /// used, until ClearPhraseNum restarts the sequence.
        /// </summary>
        public virtual string GetCharacterPhraseId()
        {
            if (CharacterPhrasesId.Count > phraseNum)
            {
                return CharacterPhrasesId[phraseNum++];
            }

            return string.Empty;
        }
        
    }
}
