/*
 * Lays out one level on the scrolling road and reacts to it being picked. The panel builds its own
 * coloured background quads from the size of the rails collider, and shows the caption, level
 * number, star icons, a top-percent panel and an arrow. LevelSelector fills in the public fields
 * after taking the panel from the pool, and links active panels through PrevPanel and NextPanel.
 * When the gamepad is used, Update deselects this panel and parks the neighbour in _nextSelected,
 * and LateUpdate scrolls to it and selects it. Confirm runs the level through
 * LevelSelector.RunLevel, and MenuAlt opens the victory screen in ratings mode.
 */
using Hull.Unity.Extensions;
using Hull.Unity.Pooling;
using System;
using UI.Gamepad;
using UI.ViewControllers;
using UnityEngine;
using UnityEngine.UI;

using Client;
using Hull.Unity.Types;
using Shared.Model;
using UI;
using UnityEngine.SceneManagement;

namespace Menu
{
    /// <summary>
    /// Update also runs in the editor, where Build is called every frame so the background quads
    /// follow changes to the rails collider.
    /// </summary>
    [ExecuteInEditMode]
    public class LevelPanel : MonoBehaviour
    {
        [SerializeField]
        private Material _plateMaterial;

        [SerializeField]
        private Material _flatMaterial;

        [SerializeField]
        private BoxCollider _railsCollider;

        [SerializeField]
        private Transform _icon;

        [SerializeField]
        private Localized _captionText;

        [SerializeField]
        private RectTransform _starsPanel;

        /// <summary>
        /// Each star kind (filled, empty, not obtained) has a normal prefab and an alternative one,
        /// and AlternativeStars picks between them.
        /// </summary>
        [SerializeField]
        private GameObject _starPrefab, _emptyStarPrefab, _starAltPrefab, _emptyStarAltPrefab, _notGetStarPrefab, _notGetAltStarPrefab;

        [SerializeField]
        private Text _levelNumber;
        
        [SerializeField]
        private Transform _backgroundTransform;

        [SerializeField]
        private Sprite _replaySprite;

        [SerializeField]
        private Image _arrowImage;

        [SerializeField]
        private GameObject _topPanel;

        [SerializeField]
        private Text _topPanelText;

        [SerializeField]
        private Text _timeText;

        [SerializeField]
        private Canvas _canvas;

        /// <summary>
        /// These are the planes BuildPlane creates. They are serialized so later Build calls reuse
        /// the same objects instead of creating new ones.
        /// </summary>
        [SerializeField, HideInInspector]
        private GameObject _background1, _background2, _background3, _levelBackground, _selector;

        [SerializeField]
        private GameObject _gamepadButtonStart, _gamepadButtonTop;

        /// <summary>
        /// Tints the selector plane and, after blending with grey in Build, the level background.
        /// </summary>
        [NonSerialized]
        public Color SelectorColor;

        [NonSerialized]
        public String SeasonBundle;

        [NonSerialized]
        public int LevelIndex;

        [NonSerialized]
        public LevelSelector LevelSelector;

        [NonSerialized]
        public LevelPanel NextPanel;

        [NonSerialized]
        public LevelPanel PrevPanel;

        [NonSerialized]
        public LevelSelectorGarage Garage;

        [NonSerialized]
        public String Author;

        /// <summary>
        /// Must be set before StarsCount, because the StarsCount setter reads it to choose prefabs.
        /// </summary>
        [NonSerialized]
        public bool AlternativeStars;

        private int _starsCount;

        private bool _active;

        private int _globalLevelNumber;

        /// <summary>
        /// Holds the panel to select next. Update sets it and LateUpdate consumes it, so the
        /// hand-over happens after every panel has run its Update for the frame.
        /// </summary>
        private LevelPanel _nextSelected;

        /// <summary>
        /// The setter only calls SetActive when the state actually changes.
        /// </summary>
        public bool IsSelectorVisible
        {
            get { return _selector.activeSelf; }
            set
            {
                if (_selector.activeSelf != value)
                {
                    _selector.SetActive(value);
                }
            }
        }

        private bool _selected;

        /// <summary>
        /// Setting true goes through OnMouseEnter, which shows the selector only when the panel is
        /// Active and no overlay screen is open. Setting false hides it.
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                if (value)
                    OnMouseEnter();
                else
                    OnMouseExit();
            }
        }

        /// <summary>
        /// Clears any earlier icon, then parents the new one with worldPositionStays false and
        /// centres it on _icon.
        /// </summary>
        public Transform Icon
        {
            set
            {
                _icon.RemoveAllChildren();
                value.SetParent(_icon, false);
                value.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Gives the world-space vector across the rails collider's local x extent, from the +x
        /// half-corner to the mirrored -x half-corner. For example, an unrotated, unscaled box of
        /// size (4,1,1) gives (2,.5,.5) and (-2,.5,.5), so the result is (-4,0,0). LevelSelector
        /// steps each panel along by this vector so the panels join end to end.
        /// </summary>
        public Vector3 Delta
        {
            get
            {
                Vector3 vector3 = _railsCollider.size * .5f;
                Vector3 v0 = _railsCollider.transform.TransformPoint(Vector3.zero);
                Vector3 v1 = _railsCollider.transform.TransformPoint(vector3) - v0;

                vector3.x *= -1;

                Vector3 result = _railsCollider.transform.TransformPoint(vector3) - v0 - v1;

                return result;
            }
        }

        public String Caption
        {
            set { _captionText.SetKey(value); }
        }

        /// <summary>
        /// A negative count shows five "not obtained" stars. Otherwise it shows value filled stars
        /// and pads to five with empty ones: 3 gives 3 filled and 2 empty, while 7 gives 7 filled
        /// and no empty stars. Build also reads this value to grey out the background.
        /// </summary>
        public int StarsCount
        {
            get { return _starsCount; }
            set
            {
                _starsCount = value;
                _starsPanel.RemoveAllChildren();
                if (value < 0)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        GameObject obj = Pool.Instantiate(AlternativeStars ? _notGetAltStarPrefab : _notGetStarPrefab);
                        obj.transform.SetParent(_starsPanel, false);
                    }
                }
                else
                {
                    for (int i = 0; i < value; i++)
                    {
                        GameObject obj = Pool.Instantiate(AlternativeStars ? _starAltPrefab : _starPrefab);
                        obj.transform.SetParent(_starsPanel, false);
                    }

                    for (int i = value; i < 5; i++)
                    {
                        GameObject obj = Pool.Instantiate(AlternativeStars ? _emptyStarAltPrefab : _emptyStarPrefab);
                        obj.transform.SetParent(_starsPanel, false);
                    }
                }
            }
        }

        /// <summary>
        /// Values from 0 to 100 show the top panel with a percent label, so 42 shows "42%". Any
        /// other value hides the panel.
        /// </summary>
        private int TopValue
        {
            set
            {
                if (value < 101 && value >= 0)
                {
                    _topPanel.SetActive(true);
                    if (_topPanelText)
                    {
                        _topPanelText.text = value + "%";
                    }
                }
                else
                {
                    _topPanel.SetActive(false);
                }
            }
        }

        private String TimeValue
        {
            set
            {
                _timeText.text = value;
            }
        }

        /// <summary>
        /// Shows or hides the selector, the level background and the arrow together with the state.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                _selector.gameObject.SetActive(value);
                _levelBackground.gameObject.SetActive(value);
                _arrowImage.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Stores the 1-based global number. RunLevel receives it minus 1, and LateUpdate scrolls
        /// using it minus 2.
        /// </summary>
        public int LevelNumber
        {
            set
            {
                _globalLevelNumber = value;
                _levelNumber.text = value.ToString();
            }
        }

        /// <summary>
        /// Setting false hides the top panel but does not put back the arrow sprite that was
        /// replaced with _replaySprite.
        /// </summary>
        public bool LevelPassed
        {
            set
            {
                _topPanel.SetActive(value);
                if (value)
                    _arrowImage.sprite = _replaySprite;
            }
        }

        /// <summary>
        /// The canvas is given the main camera so that world-space UI renders and receives events
        /// against it.
        /// </summary>
        private void Start()
        {
            Build();

            _canvas.worldCamera = Camera.main;
        }
        
        private void Update()
        {
            if (!Application.isPlaying)
            {
                Build();
            }

            // Gamepad navigation only works while a gamepad is present, the garage is collapsed
            // and hotkeys are not suspended. Otherwise only the button hints are hidden.
            if (GamepadInfo.IsAlive && !Garage.Expanded && !Hotkey.Suspend)
            {
                var gamepad = GamepadInfo.Player;
                if (Selected)
                {
                    // If Up and Down both repeat in the same frame, Down wins because it
                    // overwrites _nextSelected last.
                    if (NextPanel && gamepad.GetButtonRepeating("SelectUp"))
                    {
                        Selected = false;
                        _nextSelected = NextPanel;
                    }
                    if (PrevPanel && gamepad.GetButtonRepeating("SelectDown"))
                    {
                        Selected = false;
                        _nextSelected = PrevPanel;
                    }
                    if (gamepad.GetButtonDown("Confirm"))
                    {
                        OnPanelClick();
                    }
                    if (gamepad.GetButtonDown("MenuAlt"))
                    {
                        OnTopClick();
                    }
                }
                _gamepadButtonStart.SetActive(Selected);
                _gamepadButtonTop.SetActive(Selected);
                // While a gamepad is in use, the selector follows Selected every frame, whatever
                // the hover state.
                _selector.SetActive(Selected);
            }
            else
            {
                _gamepadButtonStart.SetActive(false);
                _gamepadButtonTop.SetActive(false);
            }
        }

        private void LateUpdate()
        {
            if (_nextSelected)
            {
                // The panel's 0-based index is its number minus 1, so this scrolls to one panel
                // before the new selection. Selecting level 5 scrolls to index 3, and level 1
                // gives -1, which the camera clamps.
                LevelSelector.ScrollToLevel(_nextSelected._globalLevelNumber - 2);
                _nextSelected.Selected = true;
                _nextSelected = null;
            }
        }

        private void OnMouseEnter()
        {
            // Both VictoryScreenVC and NewTrainScreen must be assigned before any hover or
            // selection, because they are read here.
            if (VictoryScreenVC.gameObject.activeSelf == false && NewTrainScreen.activeSelf == false)
            {
                IsSelectorVisible = Active;
            }
        }

        private void OnMouseExit()
        {
            IsSelectorVisible = false;
        }

        [NonSerialized]
        public VictoryScreenVC VictoryScreenVC;

        [NonSerialized]
        public GameObject NewTrainScreen;

        public void OnPanelClick()
        {
            if (Active)
            {
                // Passes the 0-based global index, which RunLevel saves as the last level.
                // StartCoroutine is this panel's own, so the loading coroutine runs on it.
                LevelSelector.RunLevel(SeasonBundle, LevelIndex, _globalLevelNumber - 1, _captionText.Label.text, Author, StartCoroutine);
            }
        }

        /// <summary>
        /// l, m and r are positions along local z. background3 covers -12 to -2, background1 covers
        /// -2 to .35 and background2 covers .35 to 3.5, all at full width. The level background and
        /// selector are shrunk to 0.7 width. The small depth values -.012, -.011 and -.01 give
        /// overlapping planes separate depths, which fixes their front-to-back order.
        /// </summary>
        private void Build()
        {
            int l = -2;
            float m = .35f;
            float r = 3.5f;
            float yK = 0.7f;
            BuildPlane(ref _background1, l, m, 1, -.012f, new Color32(244, 237, 218, 255), _plateMaterial);
            BuildPlane(ref _background2, m, r, 1, -.012f, new Color32(202, 198, 190, 255), _plateMaterial);
            BuildPlane(ref _background3, l - 10, l, 1, -.012f, new Color32(229, 225, 209, 255), _plateMaterial);

            // A level with a negative star count gets plain grey (166). Any other level gets the
            // midpoint between SelectorColor and that grey.
            Color baseColor = Color.Lerp(SelectorColor, new Color32(166, 166, 166, 255), StarsCount < 0 ? 1 : 0.5f);

            BuildPlane(ref _levelBackground, m, r, yK, -.011f, baseColor, _plateMaterial);
            BuildPlane(ref _selector, l, r, yK, -.01f, SelectorColor, _plateMaterial);

            // The selector starts hidden, and hover or gamepad selection shows it later.
            _selector.SetActive(false);
        }

        /// <summary>
        /// Creates the plane under _backgroundTransform and its MeshRenderer and MeshFilter only
        /// when they are missing, then rewrites the shared mesh in place. The quad spans the rails'
        /// x extent scaled by yK, centred, and runs right minus left along forward.
        /// </summary>
        private void BuildPlane(ref GameObject plane, float left, float right, float yK, float z, Color color, Material mat)
        {
            if (plane == null)
            {
                plane = new GameObject("Background");

                plane.transform.SetParent(_backgroundTransform, false);
            }

            MeshRenderer mr = plane.GetComponent<MeshRenderer>();
            if (mr == null)
            {
                mr = plane.AddComponent<MeshRenderer>();
            }

            mr.material = mat;

            MeshFilter mf = plane.GetComponent<MeshFilter>();
            if (mf == null)
            {
                mf = plane.AddComponent<MeshFilter>();
            }

            // Reuses the existing mesh, so repeated edit-mode Build calls overwrite it instead of
            // allocating a new one.
            Mesh mesh = mf.sharedMesh ?? (mf.sharedMesh = new Mesh());

            Vector3 vector3 = _railsCollider.size * .5f;
            Vector3 v0 = _railsCollider.transform.TransformPoint(Vector3.zero);
            Vector3 v1 = _railsCollider.transform.TransformPoint(vector3) - v0;

            vector3.x *= -1;

            Vector3 v2 = _railsCollider.transform.TransformPoint(vector3) - v0;

            // After recentring, v1 and v2 are opposite half-vectors across the rails. For a
            // (4,1,1) box they are (2,0,0) and (-2,0,0), which become (1.4,0,0) and (-1.4,0,0)
            // with yK 0.7.
            v0 = (v1 + v2) * .5f;
            v2 -= v0;
            v1 -= v0;

            v2 *= yK;
            v1 *= yK;

            // Clearing first keeps the old triangle indices from being checked against the new
            // vertex array.
            mesh.Clear();
            mesh.vertices = new[]
                {
                    v1,

                    v1           +         Vector3.forward*(right - left),
                    v2           +         Vector3.forward*(right - left),
                    v2
                };
            mesh.normals = new[]
                {
                    Vector3.up,
                    Vector3.up,
                    Vector3.up,
                    Vector3.up
                };
            // Two triangles cover the four corners, and the corners are ordered so that both
            // triangles share the 1 to 3 diagonal.
            mesh.triangles = new[]
                {
                    0, 3, 1,
                    2, 1, 3
                };
            // Every vertex gets the same UV point, so the plane's look comes from the vertex
            // colours below.
            mesh.uv = new[]
                {
                    Vector2.one,
                    Vector2.one,
                    Vector2.one,
                    Vector2.one
                };
            mesh.colors = new[]
                {
                    color,
                    color,
                    color,
                    color
                };

            // The z argument goes on local x and left goes on local z, so each quad starts at its
            // left edge along the road.
            plane.transform.localPosition = new Vector3(z, 0, left);
        }

        /// <summary>
        /// Opens the ratings view for this level. Only the caption, the histogram and the best
        /// result come from the level, and the other arguments to Show are fixed.
        /// LevelLoader.CurrentParameters is reset to default before the screen is shown.
        /// </summary>
        public void OnTopClick()
        {
            string levelId = HighScores.GetLevelId(SeasonBundle, LevelIndex);
            HighScores.LevelHisto histo = HighScores.GetHistogram(levelId);
            HighScores.LevelResult best = HighScores.GetBest(levelId);

            Client.LevelLoader.CurrentParameters = default(Client.GameRunParameters);

            VictoryScreenVC.Show(VictoryScreenVC.Mode.Ratings,
                _captionText.Label.text,
                 3,
                 ChallengeType.BlowUpXTrains,
                 0,
                 0,
                 true,
                 ChallengeType.BlowUpXTrains,
                 0,
                 0,
                 true,
                 0,
                 0,
                 0,
                 histo,
                 best,
                 best,
                 0,
                 null,
                 null);

            VictoryScreenVC.enabled = true;
            VictoryScreenVC.gameObject.SetActive(true);
        }
    }
}
