/*
 * Wraps a terrain cell as a gamepad-selectable target for a bridge or tunnel: selecting plans it
 * there, and the primary action builds it.
 */
using Client;
using Shared.Model.Utils;
using UI.Controllers;
using UI.Gamepad;
using UnityEngine;

namespace UI.ViewControllers {
    public class BridgeSelectable : ISelectableWithGamepad {
        private readonly int _cellIndex;
        private readonly bool _isTunnel;
        private bool _selected;

        public BridgeSelectable(int cellIndex, bool isTunnel) {
            _cellIndex = cellIndex;
            _isTunnel = isTunnel;
        }

        public bool Selected {
            get { return _selected; }
            set {
                _selected = value;
                // Plans on every assignment, true or false alike.
                RailsController.PlanBridge(Client.Game.Model.TerrainModel.GetCell(_cellIndex), _isTunnel);
            }
        }

        public Vector2 Position {
            get {
                var cell = Client.Game.Model.TerrainModel.GetCell(_cellIndex);
                // Projects the cell centre to screen on each read, so the position tracks the
                // camera.
                return CameraVC.Main.WorldToScreenPoint(Client.Game.Model.TerrainModel.GetCellCenter(cell.X, cell.Y));
            }
        }

        public void OnGamepadAction(bool alternative) {
            // The alternative action does nothing.
            if(!alternative) {
                InterfaceVC.DelayAutoSwithModeOff();
                RailsController.BuildBridgeOrTunnel();
            }
        }

        public bool Active => true;
    }
}
