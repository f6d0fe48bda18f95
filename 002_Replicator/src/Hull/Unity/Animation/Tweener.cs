using System;
using System.Collections;
using UnityEngine;

namespace Hull.Unity.Animation
{
    /// <summary>
    /// A coroutine that runs for a duration and calls back each frame with the eased progress,
    /// from 0 on the first step to exactly 1 on the last, after which it ends. Scaled time stops
    /// while the game is paused; with unscaledTime the tween runs on.
    /// </summary>
    public class Tweener : IEnumerator
    {
        private readonly float _duration;
        private readonly Action<float> _onUpdate;
        private readonly Func<float, float> _easing;
        private readonly bool _unscaledTime;
        private float _elapsed;
        private bool _started;
        private bool _done;

        public Tweener(float duration, Action<float> onUpdate, Func<float, float> easing = null, bool unscaledTime = false)
        {
            _duration = duration;
            _onUpdate = onUpdate;
            _easing = easing;
            _unscaledTime = unscaledTime;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            if (_done)
                return false;
            if (_started)
                _elapsed += _unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            _started = true;

            var t = _duration > 0f ? Mathf.Clamp01(_elapsed / _duration) : 1f;
            _done = t >= 1f;
            _onUpdate(_done ? 1f : _easing != null ? _easing(t) : t);
            return !_done;
        }

        public void Reset()
        {
            _elapsed = 0f;
            _started = _done = false;
        }
    }
}
