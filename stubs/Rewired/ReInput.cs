// Stand-in for the Rewired input plug-in: ReInput (players, controllers) and a Player whose
// actions a host drives. Host-only members, kept minimal: Player.SetButton(action, down) and
// Player.SetAxis(action, value) set what the devices report, ReInput.controllers.joystickCount
// says how many gamepads are connected, and ReInput.NextFrame(deltaTime) starts a frame: what was
// set becomes this frame's state and the previous one is kept for Down/Up. The host calls it once
// per frame before the game's Update.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public interface IControllerTemplate { }

    public interface IControllerTemplateAxis { }

    public static class ReInput
    {
        public static bool isReady { get { return true; } }
        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();

        public static void NextFrame(float deltaTime)
        {
            foreach (var p in players.All.Values) p.NextFrame(deltaTime);
        }
    }

    public sealed class PlayerHelper
    {
        internal readonly Dictionary<int, Player> All = new Dictionary<int, Player>();

        public Player GetPlayer(int playerId)
        {
            if (!All.TryGetValue(playerId, out var p)) All[playerId] = p = new Player();
            return p;
        }
    }

    public sealed class ControllerHelper
    {
        public int joystickCount { get; set; }
    }

    public sealed class Player
    {
        /// <summary>A held button repeats after this delay, then at this rate (seconds).</summary>
        private const float RepeatDelay = 0.5f, RepeatRate = 0.1f;

        private readonly Dictionary<string, bool> _setButtons = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> _setAxes = new Dictionary<string, float>();
        private readonly HashSet<string> _now = new HashSet<string>(), _before = new HashSet<string>(), _repeat = new HashSet<string>();
        private readonly Dictionary<string, float> _held = new Dictionary<string, float>();
        private Dictionary<string, float> _axes = new Dictionary<string, float>();

        internal Player() { }

        public void SetButton(string actionName, bool down) { _setButtons[actionName] = down; }

        public void SetAxis(string actionName, float value) { _setAxes[actionName] = value; }

        internal void NextFrame(float deltaTime)
        {
            _before.Clear();
            _before.UnionWith(_now);
            _repeat.Clear();
            foreach (var b in _setButtons)
            {
                if (!b.Value)
                {
                    _now.Remove(b.Key);
                    _held.Remove(b.Key);
                    continue;
                }
                _now.Add(b.Key);
                // Repeats fall on the first frame, then each time the held time passes delay + n * rate.
                var was = _held.TryGetValue(b.Key, out var t) ? t : -1f;
                var held = was < 0 ? 0f : was + deltaTime;
                _held[b.Key] = held;
                if (was < 0 || (held >= RepeatDelay && (was < RepeatDelay ||
                    (int)((held - RepeatDelay) / RepeatRate) > (int)((was - RepeatDelay) / RepeatRate))))
                    _repeat.Add(b.Key);
            }
            _axes = new Dictionary<string, float>(_setAxes);
        }

        public bool GetButton(string actionName) { return _now.Contains(actionName); }
        public bool GetButtonDown(string actionName) { return _now.Contains(actionName) && !_before.Contains(actionName); }
        public bool GetButtonUp(string actionName) { return !_now.Contains(actionName) && _before.Contains(actionName); }
        public bool GetButtonRepeating(string actionName) { return _repeat.Contains(actionName); }

        public float GetAxis(string actionName) { return _axes.TryGetValue(actionName, out var v) ? v : 0f; }

        public Vector2 GetAxis2D(string xAxisActionName, string yAxisActionName)
        {
            return new Vector2(GetAxis(xAxisActionName), GetAxis(yAxisActionName));
        }
    }
}
