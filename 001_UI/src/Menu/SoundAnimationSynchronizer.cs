/*
 * Keeps an audio clip in step with an animation's looping playback. Each frame it starts audio
 * while the animation plays forward and restarts the audio from the start whenever the animation
 * wraps into a new loop. It stops the audio when the animation halts or its speed is not positive.
 */
using Hull.Unity.Types;
using UnityEngine;

namespace Menu
{
    public class SoundAnimationSynchronizer : CachedComponentsBehaviour
    {
        [SerializeField]
        [CacheComponent]
        private Animation _animation;

        [SerializeField]
        [CacheComponent]
        private AudioSource _audioSource;

        private float _lastAnimationTime;

        private void Update()
        {
            // The clip's state is looked up by the default clip's name, so only that clip is
            // tracked; a speed of zero or below counts as not playing.
            if (_animation.isPlaying && _animation[_animation.clip.name].speed > 0)
            {
                if (!_audioSource.isPlaying)
                {
                    _audioSource.Play();
                }

                // Taking the fraction keeps looped time in 0..1, for example 2.3 becomes 0.3.
                float normalizedTime = _animation[_animation.clip.name].normalizedTime % 1.0f;

                // A drop such as 0.95 to 0.05 means the animation wrapped, so the audio is rewound
                // to realign with the new cycle.
                if (normalizedTime < _lastAnimationTime)
                {
                    _audioSource.Stop();
                    _audioSource.time = 0.0f;
                    _audioSource.Play();
                }

                _lastAnimationTime = normalizedTime;
            }
            else
            {
                if (_audioSource.isPlaying)
                {
                    _audioSource.Stop();
                }
            }
        }
    }
}
