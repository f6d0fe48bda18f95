/*
 * Shows a rotating promotional banner whose entries come from a JSON document downloaded from
 * Environment.PromoUrl. Reload fetches and filters the entries into static state, starts a texture
 * download for each one, rebuilds the page dots and fires Loaded. Update then draws the selected
 * entry, auto-advances every five seconds through FadeNext, which cross-fades and then calls
 * OnNextClick, and keeps any countdown current. The button handlers move the selection and reset
 * the swap timer.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Networking;

using Hull.Unity.Animation;

using System.Linq;
using System.Collections.Generic;
using Hull.Unity.Pooling;

namespace Menu
{
    using static Pellaren.Vendors;
	public class PromoBanner : MonoBehaviour
	{
        #region Serializable Fields
        [SerializeField] private LayoutElement _layoutElement;
        [SerializeField] private RawImage _image;
        [SerializeField] private RawImage _frontImage;
        [SerializeField] private Button _prevButton;
        [SerializeField] private Button _nextButton;
        [SerializeField] private Transform _pageTemplate;

        [SerializeField] private GameObject _countdownPanel;
        [SerializeField] private Text _daysText;
        [SerializeField] private Text _hoursText;
        [SerializeField] private Text _minutesText;
        [SerializeField] private Text _secondsText;
        #endregion Serializable Fields
        #region Private Fields
        private Coroutine _fadeCoroutine;
        /// <summary>
        /// Static, so every banner instance shares one in-flight request; a second Reload while one
        /// is pending does nothing.
        /// </summary>
        private static bool _pending;
        private static PromoEntry[] _entries;
        private int _selectedIndex;
        private float _swapTime;

        [Serializable]
        private class PromoJSON
        {
            public PromoEntry[] main;
        }

        [Serializable]
        private class PromoEntry
        {
            public string id;
            public string img;
            public string url;
            /// <summary>
            /// Unix seconds (UTC); 0 means the entry never expires.
            /// </summary>
            public uint exp;
            public uint start;
            public bool countdown;
            /*NOT SERIALIZED*/
            [NonSerialized]
            public Texture2D texture = null;

            /// <summary>
            /// Nonzero values are gathered into PromoLevels after loading.
            /// </summary>
            public ulong level;
        }

        #endregion Private Fields
        #region Unity Methods
        private void Start()
        {
            // Stays hidden, so Update does not run, until a load produces at least one entry.
            gameObject.SetActive(false);

            if (!string.IsNullOrEmpty(Environment.PromoUrl))
            {
                Reload();
            }
        }
        private void Reload()
        {
            if (!_pending)
            {
                _pending = true;
                DownloadHandlerBuffer dl = new DownloadHandlerBuffer();
                UnityWebRequest request = new UnityWebRequest(Environment.PromoUrl, "GET", dl, null);
                request.SendWebRequest().completed += (AsyncOperation ao0) =>
                {
                    // Cleared before parsing so a later Reload can retry even if this response is
                    // unusable.
                    _pending = false;
                    gameObject.SetActive(false);
                    PromoJSON json = null;
                    try
                    {
                        string text = System.Text.Encoding.UTF8.GetString(dl.data);
                        json = JsonUtility.FromJson<PromoJSON>(text);
                    }
                    catch (Exception)
                    {

                    }
                    // Unparseable or empty data leaves the banner hidden.
                    if (json == null || json.main == null)
                    {
                        return;
                    }
                    uint time = (uint)System.DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                    // Keeps entries that have started and not expired. With time = 1000: start 500
                    // and exp 0 is kept; exp 900 is dropped; start 1000 is dropped because start
                    // must be strictly earlier.
                    _entries = json.main.Where(t => (t.exp == 0 || t.exp > time) && t.start < time).ToArray();
                    _promoLevels = _entries.Where(l => l.level != 0).Select(l => l.level).ToArray();

                    if (_entries.Length == 0)
                    {
                        return;
                    }

                    // The banner is shown before any texture arrives; Update keeps redrawing while
                    // the image has no texture, so each picture appears once its download
                    // finishes.
                    foreach (PromoEntry et in _entries)
                    {
                        PromoEntry e = et;
                        DownloadHandlerTexture tdl = new DownloadHandlerTexture();
                        UnityWebRequest trequest = new UnityWebRequest(et.img, "GET", tdl, null);
                        trequest.SendWebRequest().completed += (AsyncOperation ao1) =>
                        {
                            e.texture = tdl.texture;
                        };
                    }
                    // Dots and arrows only make sense with two or more entries.
                    if (_entries.Length > 1)
                    {
                        _prevButton.gameObject.SetActive(true);
                        _nextButton.gameObject.SetActive(true);
                        Transform pageParent = _pageTemplate.parent;
                        pageParent.gameObject.SetActive(true);

                        // Removes the dots from a previous load, keeping the template; walking
                        // backward keeps the indices still to visit valid if a child is removed at
                        // once.
                        for (int p = pageParent.childCount - 1; p >= 0; p--)
                        {
                            Transform c = pageParent.GetChild(p);

                            if (c != _pageTemplate)
                            {
                                Pool.Destroy(c);
                            }
                        }



                        for (int p = 0; p < _entries.Length; p++)
                        {
                            Transform t = Pool.Instantiate(_pageTemplate);
                            t.SetParent(pageParent, false);
                            // Child 0 is the highlight; only the first dot starts highlighted.
                            t.GetChild(0).gameObject.SetActive(p == 0);
                            t.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        _prevButton.gameObject.SetActive(false);
                        _nextButton.gameObject.SetActive(false);
                        _pageTemplate.parent.gameObject.SetActive(false);
                    }
                    _selectedIndex = 0;
                    // -1 forces the next Update to redraw even though the index is 0 again.
                    _showingIndex = -1;

                    _showingIndex = -1;
                    _swapTime = Time.realtimeSinceStartup;
                    Loaded?.Invoke();
                    gameObject.SetActive(true);
                };
            }
        }
        private int _showingIndex = -1;
        private void Update()
        {
            // Skips drawing when the index is out of range.
            if (_selectedIndex >= 0 && _selectedIndex < _entries.Length)
            {
                PromoEntry entry = _entries[_selectedIndex];
                // Redraws on a selection change, and also on every frame while the texture is
                // still missing.
                if (_selectedIndex != _showingIndex || _image.texture == null)
                {
                    _showingIndex = _selectedIndex;

                    // Hides the cross-fade layer, which FadeNext filled with this same picture
                    // just before advancing.
                    _frontImage.color = Color.clear;

                    if (_image.texture != entry.texture)
                    {
                        _image.texture = entry.texture;
                    }
                    if (entry.texture != null)
                    {
                        // Keeps the aspect ratio at the current width: an 800-wide, 400-high
                        // texture in a 600-wide rect gives a height of 300.
                        _layoutElement.preferredHeight = (((float)entry.texture.height / entry.texture.width) * ((RectTransform)_layoutElement.transform).sizeDelta.x);
                    }

                    Transform pages = _pageTemplate.parent;

                    int active = 0;
                    // Only active children count as dots, so the inactive template is skipped; the
                    // nth active dot is highlighted when n equals the selected index.
                    for (int p = 0; p < pages.childCount; p++)
                    {
                        Transform c = pages.GetChild(p);
                        if (c.gameObject.activeSelf)
                        {
                            c.GetChild(0).gameObject.SetActive(active == _selectedIndex);
                            active++;
                        }
                    }

                    _countdownPanel.SetActive(entry.countdown);

                }
                // Auto-advance after five seconds of real time, unaffected by time scale.
                if (_swapTime + 5 < Time.realtimeSinceStartup)
                {
                    _swapTime = Time.realtimeSinceStartup;
                    FadeNext();
                }
                if (entry.countdown)
                {
                    uint time = (uint)System.DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                    // Clamped at 0 because the values are unsigned. Example: diff 90061 gives 1
                    // day, 01:01:01.
                    uint diff = entry.exp > time ? (entry.exp - time) : 0;
                    uint diffMinute = diff / 60;
                    uint diffHour = diffMinute / 60;
                    uint diffDay = diffHour / 24;
                    _secondsText.text = (diff % 60).ToString("D2");
                    _minutesText.text = (diffMinute % 60).ToString("D2");
                    _hoursText.text = (diffHour % 24).ToString("D2");
                    _daysText.text = diffDay.ToString();

                    // Reached only when diff is 0; reloading drops the expired entry. The _pending
                    // guard keeps the per-frame calls from sending more requests.
                    if (diff <= 0)
                    {
                        Reload();
                    }
                }


            }
        }
        #endregion Unity Methods
        #region Private Methods
        private void FadeNext()
        {
            if (_fadeCoroutine != null)
            {
                StopCoroutine(_fadeCoroutine);
            }

            _frontImage.color = Color.clear;

            PromoEntry entry;
            // Wraps to the first entry after the last.
            entry = _entries[(_selectedIndex + 1) % _entries.Length];
            _frontImage.texture = entry.texture;

            // With no texture yet, no fade runs and the selection does not move; the timer was
            // already reset, so the next try comes five seconds later.
            if (entry.texture != null)
            {

                _fadeCoroutine = StartCoroutine(new Tweener(0.5f, delegate (float t)
                {
                    // Fades the next picture in over 0.5 seconds on top of the current one, then
                    // advances the selection.
                    _frontImage.color = Color.Lerp(Color.clear, Color.white, t);
                    if (t >= 1f)
                    {
                        OnNextClick();
                    }
                }, null, false));

            }
        }
        #endregion Private Methods
        #region Public Methods
        public void OnPromoClick()
        {
            // An entry without a url is not clickable. Opens the link and logs a promo_click event
            // with the entry id.
            if (!string.IsNullOrEmpty(_entries[_selectedIndex].url))
            {
                Environment.ShowWebPage(_entries[_selectedIndex].url, true);

                UnityEngine.Analytics.Analytics.CustomEvent("promo_click", new Dictionary<string, object>()
                {
                    { "id", _entries[_selectedIndex].id }
                });

            }
        }
        public void OnNextClick()
        {
            if (_fadeCoroutine != null)
            {
                StopCoroutine(_fadeCoroutine);
            }
            // Resetting the swap timer gives the newly chosen entry a full five seconds.
            _selectedIndex = (_selectedIndex + 1) % _entries.Length;
            _swapTime = Time.realtimeSinceStartup;
        }
        public void OnPrevClick()
        {
            if (_fadeCoroutine != null)
            {
                StopCoroutine(_fadeCoroutine);
            }
            _swapTime = Time.realtimeSinceStartup;
            // Adding Length keeps the operand non-negative: from index 0 with 3 entries, (0 - 1 +
            // 3) % 3 = 2.
            _selectedIndex = (_selectedIndex - 1 + _entries.Length) % _entries.Length;
        }

        /*RELATIVE TO PROMO.JSON*/
        private static ulong[] _promoLevels = new ulong[0];
        /// <summary>
        /// Nonzero level values from the last successful load; an empty array until then.
        /// </summary>
        public static ulong[] PromoLevels => _promoLevels;

        public void OnPromoLevelClick()
        {
            // Opens the url of the first entry whose id matches the literal below; nothing happens
            // if none matches.
            for (int i = 0; i < _entries.Length; i++)
            {
                PromoEntry e = _entries[i];
                if (e.id == "discord")
                {
                    Environment.ShowWebPage(e.url, true);
                    break;
                }
            }
        }

        #endregion Public Methods
        #region Events
        /// <summary>
        /// Raised after a load that leaves at least one entry, just before the banner is shown.
        /// </summary>
        public event Action Loaded;
        #endregion Events
    }
}
