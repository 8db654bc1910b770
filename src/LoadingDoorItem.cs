/*
 * Door that reflects the latest save. On Start it loads the saved inventory if a save exists. The
 * door shows as open, with the save's date as its description, only when that save contains
 * scenes; otherwise it stays closed. Its displayed name is the localised open or closed name
 * chosen by State.
 */
using UnityEngine;

namespace LostInBardo
{
    public class LoadingDoorItem : BaseItem
    {
        public enum LoadingDoorState
        {
            DoorUnknown,
            DoorOpen,
            DoorClose,
        }

        [SerializeField] private Sprite _openDoorSprite;
        [SerializeField] private Sprite _closeDoorSprite;
        [SerializeField] private string _doorNameOpenId;
        [SerializeField] private string _doorNameCloseId;
        private EnterTheDoor _enterTheDoor;

        private LoadingDoorState State { get; set; }

        private SaveFile _latestSave;

        void Start ()
        {
            _enterTheDoor = GetComponent<EnterTheDoor>();

            // The inventory is loaded even when the save has no scenes, so the door can stay
            // closed after loading items.
            _latestSave = GameManager.SaveSystem.LatestSave;
            if (_latestSave != null) 
            {
                InventoryData.Instance.LoadInventory(_latestSave.Inventory);
            }

            var spriteRenderer = GetComponent<SpriteRenderer>();

            // Check if we have save files
            if (_latestSave != null && _latestSave.Scenes.Count > 0)
            {
                spriteRenderer.sprite           = _openDoorSprite;
                State                           = LoadingDoorState.DoorOpen;
                Item_description_Override       = _latestSave.Date.ToString();
            } else 
            {
                spriteRenderer.sprite   = _closeDoorSprite;
                State                   = LoadingDoorState.DoorClose;
            }
        }

        public override string Item_Name 
        {
            get {
                switch (State) {
                    case LoadingDoorState.DoorClose:
                        return Localisation.GetString(_doorNameCloseId);
                    case LoadingDoorState.DoorOpen:
                        return Localisation.GetString(_doorNameOpenId);
                    default:
                        // DoorUnknown, the state before Start runs, gives an empty name.
                        return string.Empty;
                }
            }
        }
    }
}
