/*
 * Animates a production building and keeps its sound, pitch and smoke in step with the animation
 * and with the game's pause and speed. Awake caches the AnimationState of the Animation's default
 * clip. AnimationEnabled freezes or resumes that state by setting its speed to 0 or 1, seeks the
 * audio to the animation's time on resume, and pauses or resumes every Smoke emitter. Update
 * reapplies AnimationEnabled each frame, restarts the audio whenever a looping animation wraps,
 * stops it when a non-looping one ends, and sets the pitch to the game speed, or to 0 when paused
 * or disabled.
 */
using System;
using Client;
using Hull.Unity.Types;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

namespace World
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(LevelObject))]
    [AddComponentMenu("Train Valley 2/Production Object")]
    public class ProductionObject : CachedComponentsBehaviour
    {
        [SerializeField] private Shared.Model.ProductionObjectParameters _parameters;

        [SerializeField] private Animation _animation;
        [SerializeField] private AnimationClip[] _clips;
        [SerializeField] private GameObject _constructionPrefab;
        [SerializeField] private Smoke[] _smoke;

        [CacheComponent, SerializeField] private AudioSource _audio;

        private float _lastAnimationProgress;
        private AnimationState _animationState;
        private AnimationClip _current;
        private bool _animationEnabled = true;
        private float _pitch = -1;

        protected override void Awake()
        {
            base.Awake();

            // Null when there is no Animation or no default clip; the setter and Update then skip
            // all animation-time syncing.
            _animationState = _animation && _animation.clip ? _animation[_animation.clip.name] : null;
        }

        public Shared.Model.ProductionObjectParameters Parameters
        {
            get { return _parameters; }
        }

        public void RewindAnimation(bool play = true)
        {
            _animation.Rewind();
            _animation.Sample();
            if (play)
                _animation.Play();
        }

        public bool AnimationPlaying
        {
            get { return _animation.isPlaying; }
        }

        public bool AnimationEnabled
        {
            get { return _animationEnabled; }
            set
            {
                if (_animationState)
                {
                    // Also runs when the flag is unchanged but the audio's playing state disagrees
                    // with it, so Update's self-assignment restarts stopped audio while the
                    // animation is enabled.
                    if (_animationEnabled != value || _audio != null && _audio.isPlaying != value)
                    {
                        _animationState.speed = value ? 1 : 0;
                        if (value && _audio && _audio.clip)
                        {
                            // Clamped to 0.1 s before the audio clip's end so seeking never goes
                            // past it; e.g. animation time 5.0 with a 3 s clip seeks to 2.9.
                            _audio.time = Math.Min(_animationState.time, _audio.clip.length - 0.1f);
                            _audio.Play();
                        }
                    }
                }
                _animationEnabled = value;
                if (_smoke != null)
                {
                    foreach (var smoke in _smoke)
                        smoke.Paused = !_animationEnabled;
                }
            }
        }
        
        public AnimationClip[] Clips
        {
            get { return _clips; }
        }

        public AnimationClip Clip
        {
            get { return _current; }
            set
            {
                if (_current != value)
                {
                    _current = value;
                    // Re-enabling before Play unpauses the smoke and the state speed whenever a
                    // new clip is chosen.
                    AnimationEnabled = true;
                    _animation.Play(_current.name);
                }
            }
        }

        private void Update()
        {
            if (_audio && _audio.clip != null)
            {
                AnimationEnabled = AnimationEnabled;
                if (_animationEnabled && _animation && _animationState)
                {
                    if (_animation.clip.wrapMode == WrapMode.Loop)
                    {
                        // Fractional part of normalizedTime; a drop, e.g. from 0.98 to 0.02, marks
                        // a loop wrap and restarts the sound from its start.
                        var progress = _animationState.normalizedTime % 1.0f;
                        if (progress < _lastAnimationProgress)
                        {
                            _audio.time = 0;
                            _audio.Play();
                        }
                        _lastAnimationProgress = progress;
                    }
                    else if (!_animation.isPlaying)
                        _audio.Stop();
                }
                // Pitch follows game speed, e.g. speed 2 plays the sound twice as fast; it is 0
                // while the game is paused or the animation is disabled.
                var value = _animationEnabled
                    ? (Game.Model.GeneralModel.IsPaused.V ? 0 : Game.Model.GeneralModel.Speed.V)
                    : 0;
                // _pitch starts at -1 so the first Update always writes the pitch; after that it
                // is written only on change.
                if (_pitch != value)
                {
                    _audio.pitch = value;
                    _pitch = value;
                }
            }
        }

        public GameObject ConstructionPrefab
        {
            get { return _constructionPrefab; }
        }
    }
}
