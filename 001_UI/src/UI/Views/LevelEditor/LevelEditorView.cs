/*
 * Keeps the level editor panel in sync with the level editor runtime: every Changed event rebuilds
 * the visible panels, control values, mode buttons, level list and vertex markers from that state.
 * Subscription follows the component's enabled state, and Start runs one refresh so the UI matches
 * before any event fires. With no active mode the editor elements are hidden and the gizmo
 * selection is cleared.
 */
using Client.Replicas;
using Client.Runtime;
using Client.Runtime.Utils;
using Hull.Extensions;
using Hull.Types;
using Hull.Unity.Extensions;
using Hull.Unity.Pooling;
using Shared.Model;
using System.Collections.Generic;
using Client;
using Shared.Model.Utils;
using TerrainModel = Shared.Model.TerrainModel;
using UI.Controllers.LevelEditor;
using UI.LevelEditor;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views.LevelEditor {
    [DisallowMultipleComponent]
    public sealed class LevelEditorView : MonoBehaviour {
#pragma warning disable 0649
        [SerializeField]
        private GameObject[] _hideableElements;

        [SerializeField]
        private Button _changeLevelMode;
        [SerializeField]
        private Button _setLevelMode;
        [SerializeField]
        private Button _paintMode;
        [SerializeField]
        private Button _railsMode;
        [SerializeField]
        private Button _settingsMode;

        [SerializeField]
        private GameObject _brushPanel;
        [SerializeField]
        private Button _circleBrush;
        [SerializeField]
        private Button _squareBrush;
        [SerializeField]
        private Text _brushSizeValue;
        [SerializeField]
        private Slider _brushSizeSlider;

        [SerializeField]
        private GameObject _changeLevelPanel;

        [SerializeField]
        private GameObject _setLevelPanel;
        [SerializeField]
        private Text _targetLevelValue;
        [SerializeField]
        private Slider _targetLevelSlider;

        [SerializeField]
        private GameObject _paintPanel;
        [SerializeField]
        private RawImage _textureAtlas;
        [SerializeField]
        private RawImage _texturePreview;

        [SerializeField]
        private GameObject _railsPanel;
        [SerializeField]
        private Toggle _buildBridgeToggle;
        [SerializeField]
        private Toggle _buildTunnelToggle;

        [SerializeField]
        private GameObject _settingsPanel;
        [SerializeField]
        private Text _levelNameLabel;

        [SerializeField]
        private GameObject _openLevelPanel;
        [SerializeField]
        private Transform _levelsList;
#pragma warning restore 0649

        private bool _pointerEventProcessed;

        /// <summary>
        /// Markers spawned for the current vertex selection; all are returned to the pool and
        /// recreated on each refresh.
        /// </summary>
        private readonly List<GameObject> _vertexMarkers = new List<GameObject>();

        private void OnEnable() {
            Client.Game.Runtime.LevelEditorRuntime.Changed += OnRuntimeChange;
        }

        private void OnDisable() {
            Client.Game.Runtime.LevelEditorRuntime.Changed -= OnRuntimeChange;
        }

        private void Start() {
            OnRuntimeChange();
        }

        private void OnRuntimeChange() {
            var r = Client.Game.Runtime.LevelEditorRuntime;

            var active = r.Mode != LevelEditorRuntime.LevelEditorStateMode.None;
            // Only toggles objects whose state differs, avoiding redundant SetActive calls.
            _hideableElements.ForEach(e => { if(e.activeSelf != active) e.SetActive(active); });

            if(active) {
                var changeLevel = r.Mode == LevelEditorRuntime.LevelEditorStateMode.ChangeLevel;
                var setLevel = r.Mode == LevelEditorRuntime.LevelEditorStateMode.SetLevel;
                var paint = r.Mode == LevelEditorRuntime.LevelEditorStateMode.Paint;
                var rails = r.Mode == LevelEditorRuntime.LevelEditorStateMode.Rails;
                var settings = r.Mode == LevelEditorRuntime.LevelEditorStateMode.Settings;
                var openLevel = r.Mode == LevelEditorRuntime.LevelEditorStateMode.OpenLevel;

                // The brush panel serves the three terrain-editing modes: change level, set level
                // and paint.
                _brushPanel.SetActive(changeLevel | setLevel | paint);
                _brushSizeSlider.value = r.BrushSize;
                _brushSizeSlider.minValue = LevelEditorRuntime.MinBrushSize;
                _brushSizeSlider.maxValue = LevelEditorRuntime.MaxBrushSize;
                _brushSizeValue.text = r.BrushSize.ToString();
                _circleBrush.interactable = r.BrushShape != LevelEditorRuntime.LevelEditorStateBrushShape.Circle;
                _squareBrush.interactable = r.BrushShape != LevelEditorRuntime.LevelEditorStateBrushShape.Square;

                _changeLevelPanel.SetActive(changeLevel);

                _setLevelPanel.SetActive(setLevel);
                _targetLevelSlider.value = r.TargetLevel;
                _targetLevelValue.text = r.TargetLevel.ToString();

                _paintPanel.SetActive(paint);
                _textureAtlas.texture = PrefabsHolder.Prefabs.TerrainObject.Material.mainTexture;
                _texturePreview.texture = PrefabsHolder.Prefabs.TerrainObject.Material.mainTexture;
                // The atlas is a grid of TexturesCountX by TexturesCountY tiles, so each tile's UV
                // size is the reciprocal of the counts.
                var tileW = 1f / World.TerrainObject.TexturesCountX;
                var tileH = 1f / World.TerrainObject.TexturesCountY;
                // Column is index modulo the column count, row is index divided by it; e.g. with a
                // 4 by 4 atlas, index 6 is column 2, row 1, giving the rect (0.5, 0.25, 0.25,
                // 0.25).
                _texturePreview.uvRect = new Rect((r.TextureIndex % World.TerrainObject.TexturesCountX) * tileW, (r.TextureIndex / World.TerrainObject.TexturesCountX) * tileH, tileW, tileH);

                _railsPanel.SetActive(rails);
                _buildBridgeToggle.SetValueSilently(r.BuildingBridge);
                _buildTunnelToggle.SetValueSilently(r.BuildingTunnel);

                _settingsPanel.SetActive(settings);

                // The button of the current mode is disabled, so the mode buttons act like tabs.
                _changeLevelMode.interactable = !changeLevel;
                _setLevelMode.interactable = !setLevel;
                _paintMode.interactable = !paint;
                _railsMode.interactable = !rails;
                _settingsMode.interactable = !settings;
                _levelNameLabel.text = Client.Game.Model.GeneralModel.LevelName.V;

                // The file list is rebuilt from ModelSerializer.LevelNames on each change while
                // this mode is active, each item opening its level through
                // LevelEditorController.OpenLevel.
                if(openLevel) {
                    _levelsList.transform.RemoveAllChildren();
                    foreach(var file in ModelSerializer.LevelNames) {
                        var item = Pool.Instantiate(PrefabsHolder.Prefabs.LevelEditor.OpenFileItemUI);
                        item.FileName = file;
                        item.ItemClicked = LevelEditorController.OpenLevel;
                        item.transform.SetParent(_levelsList, false);
                    }
                }
                _openLevelPanel.SetActive(openLevel);
            } else
                global::LevelEditor.GizmoObject.Instance.Selection = null;

            // Runs in every mode, including None, so markers always follow the current selection.
            UpdateVertexMarkers();
        }

        private void UpdateVertexMarkers() {
            _vertexMarkers.ForEach(Pool.Destroy);
            _vertexMarkers.Clear();

            var state = Client.Game.Runtime.LevelEditorRuntime;
            var terrainState = Client.Game.Model.TerrainModel;
            var halfCellSize = Vector3.one*0.5f;

            state.SelectedVertices.ForEach(v => {
                var marker = Pool.Instantiate(PrefabsHolder.Prefabs.LevelEditor.TerrainVertexMarker);
                var vx = (float)v.X;
                var vz = (float)v.Y;
                // Centered markers shift by half a cell on x and z, e.g. vertex (3, 5) becomes
                // (3.5, 5.5), the centre of the cell rather than its corner.
                if(state.AreMarkersCentered()) {
                    vx += halfCellSize.x;
                    vz += halfCellSize.z;
                }
                // The position is resolved on the terrain surface, so the marker sits at the
                // terrain's height there.
                marker.transform.position = TerrainReplica.GetPointOnSurface(terrainState, vx, vz);
                _vertexMarkers.Add(marker);
            });
        }
    }
}
