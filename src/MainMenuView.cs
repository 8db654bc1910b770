/*
 * Drives the in-game menu panel. Each public handler is meant to be wired to a UI button, and most
 * of them route through SwitchToView so that only one sub-panel (version info, save list, load
 * list, settings or credits) is active at a time. The menu hides itself in Awake. Whenever it is
 * re-enabled, it recomputes which save and load buttons may be pressed and falls back to the
 * version panel. Save and load use the same SaveLoadView type, told its mode on each call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace LostInBardo
{
    public class MainMenuView : MonoBehaviour
    {
        [SerializeField] SaveLoadView SaveView;
        [SerializeField] SaveLoadView LoadView;
        [SerializeField] SettingsView _settingsView;
        [SerializeField] VersionView _versionView;
        [SerializeField] GameObject _credits;
        [SerializeField] Text _langButtonText;
        [SerializeField] Button _saveGameButton;
        [SerializeField] Button _loadBGameutton;

        /// <summary>
        /// Panel currently shown; it stays null until the first OnEnable.
        /// </summary>
        GameObject _currentView;

        void Awake()
        {
            // Deactivates the menu as soon as it first wakes, so it is only seen once something
            // enables it again.
            gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            // Saving is blocked in the scene named "1_Act_MainScene" and, like loading, while an
            // interface event is in progress.
            _saveGameButton.interactable = SceneManager.GetActiveScene().name != "1_Act_MainScene" && !GameManager.InterfaceManager.EventInProgress;
            _loadBGameutton.interactable = !GameManager.InterfaceManager.EventInProgress;
            SwitchToView(_versionView.gameObject);
        }


        public void OnNewGame()
        {
            // Resets the time scale to 1 before the new game starts, so a scale changed elsewhere
            // does not carry into it.
            Time.timeScale = 1f;
            GameManager.NewGame();
        }

        public void OnSave()
        {
            SwitchToView(SaveView.gameObject);
            // Show sets the panel's mode and also refreshes its slot labels.
            SaveView.Show(SaveLoadView.Mode.Save);
        }

        public void OnLoad()
        {
            SwitchToView(LoadView.gameObject);
            LoadView.Show(SaveLoadView.Mode.Load);
        }

        public void OnCredits()
        {
            SwitchToView(_credits);
        }

        public void OnFacebook()
        {
            Application.OpenURL(Localisation.GetString("FacebookUrl"));
        }

        public void OnSteam()
        {
            Application.OpenURL(Localisation.GetString("SteamUrl"));
        }

        public void OnExit()
        {
            Application.Quit();
        }
        
        public void OnSettings() {
            SwitchToView(_settingsView.gameObject);
        }

        public void OnLanguage() {
            // Toggles between the two locales: English becomes Russian, and any other current
            // locale becomes English.
            Localisation.InitWithLocale(Localisation.CurrentLocale == Locale.Eng ? Locale.Rus : Locale.Eng);
            _langButtonText.text = Localisation.CurrentLocale == Locale.Eng ? "(English)" : "(Russian)";

            // FindObjectsOfTypeAll also returns inactive objects, so texts inside hidden panels
            // are relocalised too.
            foreach(var t in Resources.FindObjectsOfTypeAll<LocalisableText>()) {
                t.Localise();
            }
        }
        
        void SwitchToView(GameObject view)
        {
            // The previous panel is hidden only if it differs, so asking for the panel already
            // shown leaves it active.
            if (_currentView != null && _currentView != view)
            {
                _currentView.SetActive(false);
            }
            _currentView = view;
            // A null view clears the current panel and leaves none shown.
            if (_currentView != null)
            {
                _currentView.SetActive(true);
            }
        }


    }
}
