/*
 * Plays a meteorite sound and drives an Animation component through three clips: a start clip,
 * then a loop clip once the start clip's length has elapsed, and an end clip when stopped from
 * outside.
 */
using System.Collections;
using Client;
using UnityEngine;

namespace World
{
    public class MeteoriteRock : MonoBehaviour
    {
        [SerializeField] private Animation _animation;
        [SerializeField] private AnimationClip _start;
        [SerializeField] private AnimationClip _loop;
        [SerializeField] private AnimationClip _end;

        public void StartAnimation()
        {
            Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.Meteorite);
            StartCoroutine(StartAnimationRoutine());
        }

        /// <summary>
        /// Rewind before each Play restarts the clip from its first frame; the wait uses the start
        /// clip's length in scaled time.
        /// </summary>
        private IEnumerator StartAnimationRoutine()
        {
            _animation.clip = _start;
            _animation.Rewind();
            _animation.Play();
            yield return new WaitForSeconds(_start.length);
            _animation.clip = _loop;
            _animation.Rewind();
            _animation.Play();
        }

        public void StopAnimation()
        {
            _animation.clip = _end;
            _animation.Rewind();
            _animation.Play();
        }
    }
}
