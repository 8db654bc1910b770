/*
 * Handle that resets the pot: using it plays a reset sound, shakes and clears the linked Boiler,
 * then speaks the next "ClearBoiler" line.
 */
using UnityEngine;

namespace LostInBardo {
    public class BoilerHandle : ItemInteractive {
        [SerializeField] private Boiler _boiler;
        private BoxWithStrings          _stringBox;

        private void Awake() {
            _stringBox = GetComponent<BoxWithStrings>();
        }

        public override void Interact(ItemInteractive item) {
            GameManager.SoundDispatcher.PlaySound("Kitchen_BoilerReset", null);
            _boiler.ShakeBoiler();
            _boiler.ClearBoiler();
            GameManager.InterfaceManager.ShowMainCharacterPhrase(_stringBox.GetNextString("ClearBoiler"), 1.0f);
        }
    }
}
