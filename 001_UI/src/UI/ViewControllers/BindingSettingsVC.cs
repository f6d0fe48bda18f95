/*
 * Edits one hotkey row: shows the primary and alternative key bound to Key, and after a button
 * click listens for the next released key to store as that binding. A static field holds the
 * single row currently listening, so clicking any row first resets the previous one.
 */
using System;
using Client;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UI.ViewControllers {
    public class BindingSettingsVC : MonoBehaviour {
#pragma warning disable 0649
        [SerializeField]
        private Localized _label;
        [SerializeField]
        private Text _primaryText;
        [SerializeField]
        private Text _secondaryText;
        [SerializeField]
        private Button _primaryButton;
        [SerializeField]
        private Button _secondaryButton;
#pragma warning restore 0649

        public string Key;
        private bool _awaitingKey;
        private bool _awaitingAlternative;
        /// <summary>
        /// Shared by every row; non-null only while some row waits for a key.
        /// </summary>
        private static BindingSettingsVC _awaitingBs = null;

        private void Start() {
            Init();
        }

        public void Init() {
            // An empty Key gets an empty label key, any other the "Hotkey" prefix.
            if(Key == "") {
                _label.SetKey("");
            } else {
                _label.SetKey("Hotkey" + Key);
            }
            _primaryText.text = InputManager.GetKeyCode(Key).ToString();
            _secondaryText.text = InputManager.GetKeyCode(Key, KeyCode.None, true).ToString();
            _primaryButton.interactable = true;
            _secondaryButton.interactable = true;
            _awaitingKey = false;
        }

        public void OnPrimaryClick() {
            // The row still waiting, this one or another, is reset first, so only one row listens at a
            // time.
            if(_awaitingBs) {
                _awaitingBs.Init();
            }
            _primaryButton.interactable = false;
            _awaitingKey = true;
            _awaitingAlternative = false;
            _awaitingBs = this;
        }

        public void OnSecondaryClick() {
            if(_awaitingBs) {
                _awaitingBs.Init();
            }
            _secondaryButton.interactable = false;
            _awaitingKey = true;
            _awaitingAlternative = true;
            _awaitingBs = this;
        }

        private void LateUpdate() {
            if(_awaitingKey) {
                foreach(KeyCode c in Enum.GetValues(typeof(KeyCode))) {
                    // Left and right mouse buttons are skipped, so the release of the click on the
                    // binding button is not taken as the new key.
                    if(c != KeyCode.Mouse0 && c != KeyCode.Mouse1 && Input.GetKeyUp(c)) {
                        _awaitingKey = false;
                        _awaitingBs = null;
                        // Escape stores KeyCode.None, clearing this binding, rather than binding
                        // Escape itself.
                        if(c == KeyCode.Escape) {
                            PersistentData.SetString((_awaitingAlternative ? "HotkeyA:" : "Hotkey:") + Key, KeyCode.None.ToString());
                            InputManager.ClearCaches();
                        } else {
                            // The pressed key is passed to SettingsVC.Unbind before being stored
                            // under this row.
                            SettingsVC.Unbind(c);
                            PersistentData.SetString((_awaitingAlternative ? "HotkeyA:" : "Hotkey:") + Key, c.ToString());
                            // Caches are cleared after each write so InputManager reads the new
                            // binding.
                            InputManager.ClearCaches();
                        }
                        Object.FindObjectOfType<SettingsVC>().UpdateBindings();
                        // Only the first released key found in enumeration order is used.
                        break;
                    }
                }
            }
        }
    }
}
