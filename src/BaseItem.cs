using System.Linq;
using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// A scene object the player can point at: named and described from Item_Id, examined with a
    /// right click, and shown under the cursor while hovered.
    /// </summary>
    public class BaseItem : Saveable
    {
        public const string DefaultExamineStringBox = "SaySomethingAboutItem";

        public string Item_Id;

        /// <summary>
        /// When not empty, shown on hover instead of Item_description.
        /// </summary>
        [HideInInspector]
        public string Item_description_Override;

        public bool Item_Interactive_Take;

        /// <summary>
        /// A door: a left click walks the player to it instead of interacting.
        /// </summary>
        public bool Item_Interactive_Enter;

        /// <summary>
        /// The BoxWithStrings box whose next line Examine says.
        /// </summary>
        public string ExamineStringBox = DefaultExamineStringBox;

        /// <summary>
        /// Nothing in the base reads it; DialogItem hides it with its own property.
        /// </summary>
        public bool IsHidden;

        public virtual string Item_Name
        {
            get { return Localisation.GetString(Item_Id); }
        }

        /// <summary>
        /// Same key InventoryCell uses for the description: Item_Id + "_Description".
        /// </summary>
        public string Item_description
        {
            get { return Localisation.GetString(Item_Id + "_Description"); }
        }

        /// <summary>
        /// The player says the next line of ExamineStringBox. Without a BoxWithStrings, or with an
        /// unknown box, nothing is said.
        /// </summary>
        public virtual void Examine()
        {
            var strings = GetComponent<BoxWithStrings>();
            if (strings != null)
                GameManager.InterfaceManager.ShowMainCharacterPhrase(strings.GetNextString(ExamineStringBox));
        }

        /// <summary>
        /// True when ExamineStringBox has at least one line; checking does not advance the box.
        /// </summary>
        public bool HasExamineString()
        {
            var strings = GetComponent<BoxWithStrings>();
            return strings != null && strings.GetAllKeys(ExamineStringBox).Any(line => !string.IsNullOrEmpty(line));
        }

        #region save load
        public override SaveValues OnSave()
        {
            return new SaveValues(gameObject.name);
        }

        /// <summary>
        /// Enabled state and transform are restored by the save system itself.
        /// </summary>
        public override void OnLoad(SaveValues values)
        {
        }
        #endregion

        #region Mouse events
        /// <summary>
        /// Called every frame while hovered. Re-takes the hover if it was lost while the interface
        /// was busy; a right click examines.
        /// </summary>
        protected virtual void OnMouseOver()
        {
            if (GameManager.InterfaceManager.IsBusy) return;
            if (GameManager.InterfaceManager.CurrentlyMouseOver != this)
                Hover();
            if (Input.GetMouseButtonDown(1))
                Examine();
        }

        private void OnMouseEnter()
        {
            if (GameManager.InterfaceManager.IsBusy) return;
            Hover();
        }

        /// <summary>
        /// The hover is released even while busy, so a click on the ground after an event is not
        /// taken for a click on this item; the cursor is left to the event.
        /// </summary>
        private void OnMouseExit()
        {
            if (GameManager.InterfaceManager.CurrentlyMouseOver == this)
                GameManager.InterfaceManager.CurrentlyMouseOver = null;
            if (GameManager.InterfaceManager.IsBusy) return;
            Cursor.SetCursor(GameManager.InterfaceManager.MainCursor, Vector2.zero, CursorMode.Auto);
        }

        private void Hover()
        {
            GameManager.InterfaceManager.CurrentlyMouseOver = this;
            if (Item_Interactive_Enter)
                Cursor.SetCursor(GameManager.InterfaceManager.DoorCursor, Vector2.zero, CursorMode.Auto);
            else if (HasExamineString())
                Cursor.SetCursor(GameManager.InterfaceManager.MainCursorWithEye, Vector2.zero, CursorMode.Auto);
        }
        #endregion
    }
}
