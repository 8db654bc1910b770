/*
 * Lists save slots and acts on a chosen slot in either save or load mode; Show fixes the mode
 * before the buttons are used. Slot index 0 stands for the autosave, and indices from 1 map to
 * saves named by their number. Saving sets the shared EventInProgress flag until the save system's
 * callback refreshes the list and clears it. Every action is refused while that flag is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace LostInBardo
{
    public class SaveLoadView : MonoBehaviour
    {
        /// <summary>
        /// Format for a filled slot: the label, then, on a new line, the save date inside a small
        /// rich-text size tag.
        /// </summary>
        const string _saveName = "{0}\n<size=4>({1})</size>";
        const string _emptyText = "---- Empty ----";
        const string _autosaveText = "Autosave";
        const string _saveText = "Save file ";

        [SerializeField] Text _autosave;
        [SerializeField] List<Text> _saveButtons;

        public enum Mode { Save, Load }

        List<SaveFile> _cachedSaves;
        Mode _currentMode;

        public void SaveSystemActon(int i)
        {
            if (GameManager.InterfaceManager.EventInProgress) return;

            // For example, i = 3 uses the save named "3", while 0 or any negative value uses
            // "autosave".
            string save = i > 0 ? i.ToString() : "autosave";

            switch (_currentMode)
            {
                case Mode.Save:
                    GameManager.InterfaceManager.EventInProgress = true;
                    GameManager.SaveSystem.Save(true, save, () =>
                    {
                        UpdateSaveList();
                        GameManager.InterfaceManager.EventInProgress = false;
                    });
                    break;
                case Mode.Load:
                    // Resets the time scale and toggles the main menu before handing off to the
                    // load.
                    Time.timeScale = 1f;
                    GameManager.InterfaceManager.ToggleMainMenu();
                    GameManager.SaveSystem.Load(save);
                    break;
            }
        }

        public void Show(Mode mode)
        {
            _currentMode = mode;
            UpdateSaveList();
        }

        public void UpdateSaveList()
        {
            _cachedSaves = GameManager.SaveSystem.GetSavesList();
            // Every slot is reset to the empty label first, so slots whose saves are gone do not
            // keep stale text.
            foreach (var b in _saveButtons) {
                b.text = _emptyText;
            }
            var saves = _cachedSaves.Where(save => save.Name != "autosave" && save.Scenes.Any());
            foreach(var save in saves) {
                if (save.Scenes.Count == 0) {
                    continue;
                }
                
                int i;
                // Names that are not numbers parse to 0 and are skipped. For example, a save named
                // "4" fills button index 3, but only when at least four buttons exist.
                int.TryParse(save.Name, out i);
                if (i > 0 && _saveButtons.Count > i - 1) {
                    _saveButtons[i-1].text = String.Format(_saveName, _saveText + i, save.Date);
                }
            }

            // The autosave label is optional; without it, only the numbered slots are updated.
            if (_autosave == null) return;
            var autosave = GameManager.SaveSystem.Autosave;
            if (autosave != null && autosave.Scenes.Count > 0)
            {
                _autosave.text = autosave != null ? String.Format(_saveName, _autosaveText, autosave.Date) : _autosaveText;
            }
            else
            {
                _autosave.text = _autosaveText;
            }
            
        }
    }
}
