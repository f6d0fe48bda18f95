/*
 * Drives a resource counter badge: the resource icon, a count label on a badge that scales in and
 * out, a sprite swap once the count reaches MaxValue, and an optional fill image. Setting
 * ResourceType or Value ends in the Value setter, which chooses show or hide, starts the scale
 * animation and updates text, sprite and fill. Show and hide share one coroutine handle, and
 * starting a new animation stops the running one first.
 */
using System.Collections;
using Client;
using Hull.Unity.Animation;
using Shared.Model;
using UnityEngine;
using UnityEngine.UI;

namespace UI.ViewControllers {
    public abstract class AbstractProductionCounterVC : MonoBehaviour {
#pragma warning disable 0649
        [SerializeField]
        protected Image _resourceIcon;
        [SerializeField]
        protected Image _counter;
        [SerializeField]
        private Text _countText;
        [SerializeField]
        private Sprite _counterNormalSprite;
        [SerializeField]
        private Sprite _counterFilledSprite;

        [SerializeField]
        protected Image _filler;
#pragma warning restore 0649

        /// <summary>
        /// Awake sets this to -1, so the first assignment of any real count passes the change check
        /// in Value.
        /// </summary>
        private int _value;
        private ResourceType _resourceType;
        private bool _fullfilled;
        private Vector3 _originalCounterScale;
        private bool _fulfilled;
        private Coroutine _counterCoroutine;

        virtual protected bool ShowOnlyStoreCapatity => false;
        public virtual int MaxValue { get; set; }

        public virtual bool AlwaysShowValueLabel => false;
        public virtual bool HideValueLabel => false;

        protected Image Filler => _filler;

        virtual protected void Awake() {
            _originalCounterScale = _counter.transform.localScale;
            _value = -1;
        }

        public virtual ResourceType ResourceType {
            get { return _resourceType; }
            set {
                if(_resourceType != value) {
                    _resourceType = value;
                    _resourceIcon.sprite = PrefabsHolder.Prefabs.UI.ResourceIcons[(int) value];
                    // Resetting to -1 and reassigning forces the Value setter to rerun for the new
                    // type; e.g. a count of 5 differs from -1, so label, badge and fill refresh.
                    // If no count was set yet, -1 equals -1 and nothing happens.
                    var v = _value;
                    _value = -1;
                    Value = v;
                }
            }
        }

        public virtual int Value {
            get { return _value; }
            set {
                if(_value != value) {
                    _value = value;

                    // Reads as (count is zero and the label isn't forced on) or the label is
                    // forced off.
                    if(_value == 0 && !AlwaysShowValueLabel || HideValueLabel) {
                        // Hides only a visible badge or one mid-animation; the show branch below
                        // mirrors this for an inactive badge.
                        if(_counter.gameObject.activeInHierarchy || _counterCoroutine != null) {
                            if(_counterCoroutine != null) {
                                Client.Game.Instance.StopCoroutine(_counterCoroutine);
                            }
                            _counterCoroutine = Client.Game.Instance.StartCoroutine(HideCounter());
                        }
                    } else {
                        if(!HideValueLabel) {
                            if(!_counter.gameObject.activeInHierarchy || _counterCoroutine != null) {
                                if(_counterCoroutine != null) {
                                    Client.Game.Instance.StopCoroutine(_counterCoroutine);
                                }
                                _counterCoroutine = Client.Game.Instance.StartCoroutine(ShowCounter());
                            }
                        }
                        _countText.text = (ShowOnlyStoreCapatity) ? "-" : value.ToString();
                    }
                    // With MaxValue 10, a count of 10 sets the filled sprite and a fill of 1; a
                    // count of 4 keeps the normal sprite and fills 0.4.
                    Fullfilled = _value >= MaxValue;
                    if(_filler) {
                        _filler.fillAmount = (float) _value/MaxValue;
                    }
                }
            }
        }

        virtual protected bool Fullfilled {
            get { return _fulfilled; }
            set {
                if(_fulfilled != value) {
                    _fulfilled = value;
                    _counter.sprite = value ? _counterFilledSprite : _counterNormalSprite;
                }
            }
        }

        private IEnumerator HideCounter() {
            // While paused the badge snaps to zero scale at once instead of tweening.
            if(Client.Game.Model.GeneralModel.IsPaused.V) {
                _counter.transform.localScale = Vector3.zero;
            } else {
                yield return new Tweener(0.5f, p => _counter.transform.localScale = Vector3.Lerp(_originalCounterScale, Vector3.zero, p), Easing.CubicEaseOut);
            }
            _counter.gameObject.SetActive(false);
            _counterCoroutine = null;
        }

        private IEnumerator ShowCounter() {
            // Scale goes to zero before activation so the badge never shows at full size before
            // the tween starts.
            _counter.transform.localScale = Vector3.zero;
            _counter.gameObject.SetActive(true);
            if(Client.Game.Model.GeneralModel.IsPaused.V) {
                _counter.transform.localScale = _originalCounterScale;
            } else {
                yield return new Tweener(0.5f, p => _counter.transform.localScale = Vector3.Lerp(Vector3.zero, _originalCounterScale, p), Easing.CubicEaseOut);
            }
            _counterCoroutine = null;
        }
    }
}
