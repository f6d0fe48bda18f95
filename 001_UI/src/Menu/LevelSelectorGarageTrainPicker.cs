/*
 * Controls one epoch's row in the garage: a main icon for the chosen train and a slide-out panel
 * of nine variant icons. The garage calls SetAvailability with the unlock flags, star costs,
 * persistent key and base slot, which restores the stored choice. Clicking the main icon slides
 * the panel out, asks the garage to hide the other rows and show the fade. Clicking a variant
 * selects it, slides the panel back and asks the garage to show that train's info. Every change of
 * Selected writes the absolute slot (base + index) to persistent data.
 */
using System;
using Hull.Unity.Animation;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class LevelSelectorGarageTrainPicker : MonoBehaviour
    {
        [SerializeField] private Image _selectedIcon;
        [SerializeField] private Image[] _otherIcons;

        [SerializeField] private Button _iconButton;
        [SerializeField] private Button[] _otherIconButtons;

        [SerializeField] private GameObject[] _otherIconStars;
        [SerializeField] private Text[] _otherIconsValues;

        [SerializeField] private RectTransform _otherIconsPanel;

        [SerializeField] private Image[] _selectors;

        [SerializeField] private Sprite[] _disabledIcons;
        [SerializeField] private Sprite[] _enabledIcons;

        [SerializeField] private LevelSelectorGarage _garage;

        private string _persistentId;
        private int _baseTrain;
        private int _selected;

        /// <summary>
        /// The setter shows only the selector at the chosen index, sets the main icon to the
        /// enabled sprite and saves base + index. It does no range check, so callers keep the value
        /// inside the icon arrays.
        /// </summary>
        public int Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;

                for (int i = 0; i < _selectors.Length; i++)
                {
                    _selectors[i].sprite = _disabledIcons[i];
                    _selectors[i].gameObject.SetActive(_selected == i);
                }

                _selectedIcon.sprite = _enabledIcons[_selected];

                Client.PersistentData.SetInt(_persistentId, _baseTrain + _selected);
            }
        }

        public int Available { get; private set; }

        public bool Expanded { get; private set; }

        /// <summary>
        /// Slides the panel left by its own width while the main icon fades to clear, using an
        /// ExpoEaseOut curve over 0.35 s.
        /// </summary>
        public void OnIconClick()
        {
            var start = _otherIconsPanel.localPosition;
            var end = Vector3.left*_otherIconsPanel.sizeDelta.x;

            StartCoroutine(new Tweener(0.35f, f =>
            {
                _otherIconsPanel.localPosition = Vector3.Lerp(start, end, f);
                _selectedIcon.color = Color.Lerp(Color.white, Color.clear, f);
            }, Easing.ExpoEaseOut));

            _garage.HideOthers(this);
            _garage.ShowFade();

            Expanded = true;
        }

        private Coroutine _hide;

        /// <summary>
        /// Called by the garage once per load, before any click. The persistent key and base are
        /// stored first because setting Selected below writes with them.
        /// </summary>
        public void SetAvailability(
            bool a, bool b, bool c, bool d, bool e, bool f, bool g, bool h, bool i,
            int starsB, int starsC, int starsD, int starsE, int starsF, int starsG, int starsH, int starsI,
            string persistentId, int baseTrain
            )
        {
            _persistentId = persistentId;
            _baseTrain = baseTrain;

            // Available counts unlocked flags; Update and the clamp below use it as the upper
            // bound of the selectable range.
            Available = (a ? 1 : 0) + (b ? 1 : 0) + (c ? 1 : 0) + (d ? 1 : 0) + (e ? 1 : 0) + (f ? 1 : 0) + (g ? 1 : 0) + (h ? 1 : 0) + (i ? 1 : 0);
            // Turns the stored absolute slot back into an index and clamps it. Example: key
            // "EnginePrefab2" holds 24, base 20, Available 3, so 4 is clamped to 2 and 22 is
            // written back. With no stored value the default is the base, giving index 0.
            Selected = Mathf.Clamp(Client.PersistentData.GetInt(persistentId, baseTrain) - baseTrain, 0, Math.Max(0, Available - 1));

            // Replaces the sprite the Selected setter just set, so a row whose first variant is
            // locked shows the disabled sprite.
            _selectedIcon.sprite = a ? _enabledIcons[_selected] : _disabledIcons[_selected];

            _otherIcons[0].sprite = a ? _enabledIcons[0] : _disabledIcons[0];
            _otherIcons[1].sprite = b ? _enabledIcons[1] : _disabledIcons[1];
            _otherIcons[2].sprite = c ? _enabledIcons[2] : _disabledIcons[2];
            _otherIcons[3].sprite = d ? _enabledIcons[3] : _disabledIcons[3];
            _otherIcons[4].sprite = e ? _enabledIcons[4] : _disabledIcons[4];
            _otherIcons[5].sprite = f ? _enabledIcons[5] : _disabledIcons[5];
            _otherIcons[6].sprite = g ? _enabledIcons[6] : _disabledIcons[6];
            _otherIcons[7].sprite = h ? _enabledIcons[7] : _disabledIcons[7];
            _otherIcons[8].sprite = i ? _enabledIcons[8] : _disabledIcons[8];

            _iconButton.interactable = a;
            _otherIconButtons[0].interactable = a;
            _otherIconButtons[1].interactable = b;
            _otherIconButtons[2].interactable = c;
            _otherIconButtons[3].interactable = d;
            _otherIconButtons[4].interactable = e;
            _otherIconButtons[5].interactable = f;
            _otherIconButtons[6].interactable = g;
            _otherIconButtons[7].interactable = h;
            _otherIconButtons[8].interactable = i;

            // The star cost marker is shown only on locked variants.
            _otherIconStars[0].SetActive(!a);
            _otherIconStars[1].SetActive(!b);
            _otherIconStars[2].SetActive(!c);
            _otherIconStars[3].SetActive(!d);
            _otherIconStars[4].SetActive(!e);
            _otherIconStars[5].SetActive(!f);
            _otherIconStars[6].SetActive(!g);
            _otherIconStars[7].SetActive(!h);
            _otherIconStars[8].SetActive(!i);

            // Only variants 1–8 get a cost label; variant 0 is never given a value.
            _otherIconsValues[1].text = starsB.ToString();
            _otherIconsValues[2].text = starsC.ToString();
            _otherIconsValues[3].text = starsD.ToString();
            _otherIconsValues[4].text = starsE.ToString();
            _otherIconsValues[5].text = starsF.ToString();
            _otherIconsValues[6].text = starsG.ToString();
            _otherIconsValues[7].text = starsH.ToString();
            _otherIconsValues[8].text = starsI.ToString();
        }

        /// <summary>
        /// Maps the clicked button to its variant index and selects it (which saves it). It then
        /// hides the panel, shows that train's info and lifts the fade.
        /// </summary>
        public void OnOtherIconClick(Button button)
        {
            var index = Array.IndexOf(_otherIconButtons, button);

            Selected = index;

            Hide();

            _garage.ShowTrainInfo(_baseTrain + index);
            _garage.HideFade();
        }

        /// <summary>
        /// Slides the panel back to zero and restores the main icon's colour with ExpoEaseIn over
        /// 0.35 s. While a hide tween is still running, a new call starts none, but Expanded is
        /// cleared in every case.
        /// </summary>
        public void Hide()
        {
            var start = _otherIconsPanel.localPosition;
            var end = Vector3.zero;

            var colorA = _selectedIcon.color;

            if (_hide == null)
                _hide = StartCoroutine(new Tweener(0.35f, f =>
                {
                    _otherIconsPanel.localPosition = Vector3.Lerp(start, end, f);
                    _selectedIcon.color = Color.Lerp(colorA, Color.white, f);
                    // Clearing _hide at the end of the tween lets the next Hide start a new one.
                    if (f >= 1)
                        _hide = null;
                }, Easing.ExpoEaseIn));

            Expanded = false;
        }
    }
}
